using System;
using System.ComponentModel.DataAnnotations.Schema;
using Bravarel.Data.Base.Attributes;

namespace Bravarel.Data.Customers
{
    /// <summary>
    /// A contact request made through the public site, with the same fields as a signed-in
    /// customer's request.
    /// </summary>
    public class PublicCustomerContact : IAdminContactCreate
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
    }
}
