using System.ComponentModel.DataAnnotations.Schema;
using Bravarel.Data.Base;
using Bravarel.Data.Base.Attributes;

namespace Bravarel.Data.Meta
{
    /// <summary>
    /// Reference entry for the how reliably a described problem can be reproduced.
    /// </summary>
    public class Reproducibility : IInt16EntityID, IEntityName
    {
        [JsonEncrypt]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public short? ID { get; set; }

        public string Name { get; set; }
    }
}
