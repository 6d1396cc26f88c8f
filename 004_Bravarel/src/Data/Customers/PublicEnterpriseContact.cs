using System;
using System.ComponentModel.DataAnnotations.Schema;
using Bravarel.Data.Base.Attributes;

namespace Bravarel.Data.Customers
{
    /// <summary>
    /// A contact request for the enterprise offering, which also gives the size of the customer's
    /// development team.
    /// </summary>
    public class PublicEnterpriseContact : IAdminContactCreate
    {
        [JsonEncrypt]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public Guid? ID { get; set; }

        [JsonEncrypt]
        public Guid? CustomerID { get; set; }

        [JsonEncrypt]
        public short? HelpID { get; set; }

        public ContactMethod? PreferredContact { get; set; }

        [JsonEncrypt]
        public short? StatusID { get; set; }

        public string Summary { get; set; }

        [JsonEncrypt]
        public short? DeveloperCountID { get; set; }
    }
}
