using System.ComponentModel.DataAnnotations.Schema;
using Bravarel.Data.Base;
using Bravarel.Data.Base.Attributes;

namespace Bravarel.Data.Customers
{
    /// <summary>
    /// Reference entry for the kinds of help an enterprise contact can ask for.
    /// </summary>
    public class EnterpriseHelp : IInt16EntityID, IEntityName
    {
        [JsonEncrypt]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public short? ID { get; set; }

        public string Name { get; set; }
    }
}
