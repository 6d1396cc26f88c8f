/*
 * Client problem description that adds string ids for the customer, user, reproducibility and
 * audit fields, plus a Customer navigation. It implements the encrypted entity-id and customer-id
 * interfaces.
 */
using Bravarel.Data.Base;
using Bravarel.Data.Base.Client;
using Bravarel.Client.Model.Customers;
using Bravarel.Data.Incidents;
namespace Bravarel.Client.Model.Incidents
{
    public class ProblemDescription : Bravarel.Data.Incidents.ProblemDescription, IEncryptedEntityID, IEncryptedCustomerID
    {
        public string ID { get; set; }
        public string CustomerID { get; set; }
        public Customer Customer { get; set; }
        public string UserID { get; set; }
        public string ReproducibilityID { get; set; }
        public string CreatedByID { get; set; }
        public string UpdatedByID { get; set; }
        public string DeletedByID { get; set; }
    }
}
