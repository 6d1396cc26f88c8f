using System.ComponentModel.DataAnnotations.Schema;
using Bravarel.Data.Base;
using Bravarel.Data.Base.Attributes;

namespace Bravarel.Data.Meta
{
    /// <summary>
    /// Reference entry for the kinds of help a customer contact can ask for.
    /// </summary>
    public class ContactHelp : IInt16EntityID, IEntityName
    {
        [JsonEncrypt]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public short? ID { get; set; }

        public string Name { get; set; }
    }
}
