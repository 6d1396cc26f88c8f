/*
 * Sales account built on AnonymousIdentity rather than UserIdentity, adding a manager id and a
 * creator id.
 */
namespace Bravarel.Client.Model.User
{
    public class SalesIdentity : AnonymousIdentity
    {
        public string ManagerID { get; set; }
        public string CreatedByID { get; set; }
    }
}
