using System.ComponentModel.DataAnnotations.Schema;
using Bravarel.Data.Base;
using Bravarel.Data.Base.Attributes;

namespace Bravarel.Data.Meta
{
    /// <summary>
    /// Reference entry for the time zones a user can choose for being contacted.
    /// </summary>
    public class Timezone : IInt16EntityID, IEntityName
    {
        [JsonEncrypt]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public short? ID { get; set; }

        public string Name { get; set; }
    }
}
