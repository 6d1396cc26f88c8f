/*
 * Client knowledge milestone where ID, UserID and CreatedByID are strings hiding the data class's
 * Guid? ones. KnowledgeMilestoneID stays the inherited short?.
 */
using Bravarel.Data.Base;
using Bravarel.Data.Base.Client;
using Bravarel.Data.Customers;

namespace Bravarel.Client.Model.Customers
{
    public class UserKnowledgeMilestone : Bravarel.Data.Customers.UserKnowledgeMilestone, IEncryptedEntityID
    {
        public string ID { get; set; }
        public string UserID { get; set; }
        public string CreatedByID { get; set; }
    }
}
