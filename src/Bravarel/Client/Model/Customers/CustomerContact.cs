/*
 * Customer contact for the client, with string ids next to Customer, Status and Help navigation
 * objects.
 */
using Bravarel.Client.Model.Meta;
using Bravarel.Data.Base.Client;
using System.ComponentModel.DataAnnotations;

namespace Bravarel.Client.Model.Customers
{
    public class CustomerContact : Bravarel.Data.Customers.CustomerContact, IEncryptedEntityID, IEncryptedCustomerID
    {
        public string ID { get; set; }
        public string CustomerID { get; set; }
        public Customer Customer { get; set; }
        public string StatusID { get; set; }
        public ContactStatus Status { get; set; }

        /// <summary>
        /// HelpID is the only Required member, so data-annotation validation rejects a null or
        /// empty HelpID.
        /// </summary>
        [Required]
        public string HelpID { get; set; }
        public ContactHelp Help { get; set; }
        public string CreatedByID { get; set; }
        public string UpdatedByID { get; set; }
        public string DeletedByID { get; set; }
    }
}
