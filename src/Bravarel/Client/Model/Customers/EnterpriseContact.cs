/*
 * Enterprise contact built on the public enterprise data class. It has the same ids as
 * CustomerContact, but its Help is an EnterpriseHelp and it adds DeveloperCountID without a
 * navigation object.
 */
using Bravarel.Client.Model.Meta;
using Bravarel.Data.Base.Client;
using System.ComponentModel.DataAnnotations;

namespace Bravarel.Client.Model.Customers
{
    public class EnterpriseContact : Bravarel.Data.Customers.PublicEnterpriseContact, IEncryptedEntityID, IEncryptedCustomerID
    {
        public string ID { get; set; }
        public string CustomerID { get; set; }
        public Customer Customer { get; set; }
        public string StatusID { get; set; }
        public ContactStatus Status { get; set; }

        /// <summary>
        /// A null or empty HelpID fails data-annotation validation.
        /// </summary>
        [Required]
        public string HelpID { get; set; }
        public EnterpriseHelp Help { get; set; }
        public string DeveloperCountID { get; set; }
        public string CreatedByID { get; set; }
        public string UpdatedByID { get; set; }
        public string DeletedByID { get; set; }
    }
}
