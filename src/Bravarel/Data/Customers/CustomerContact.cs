using System;
using System.ComponentModel.DataAnnotations.Schema;
using Bravarel.Data.Base.Attributes;

namespace Bravarel.Data.Customers
{
    /// <summary>
    /// A customer's request for contact from support, with the help wanted, how to reach them and
    /// the request's status; the client subclass carries the IDs as encrypted strings.
    /// </summary>
    public class CustomerContact : IAdminContactCreate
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
