/*
 * Has the same shape as CustomerContact but is built on the public data class, and HelpID has no
 * Required attribute, so validation accepts a contact without it.
 */
using Bravarel.Client.Model.Meta;
using Bravarel.Data.Base.Client;

namespace Bravarel.Client.Model.Customers
{
    public class PublicCustomerContact : Bravarel.Data.Customers.PublicCustomerContact, IEncryptedEntityID, IEncryptedCustomerID
    {
        public string ID { get; set; }
        public string CustomerID { get; set; }
        public Customer Customer { get; set; }
        public string StatusID { get; set; }
        public ContactStatus Status { get; set; }
        public string HelpID { get; set; }
        public ContactHelp Help { get; set; }
        public string CreatedByID { get; set; }
        public string UpdatedByID { get; set; }
        public string DeletedByID { get; set; }
    }
}
