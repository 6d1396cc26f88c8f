/*
 * Developer account: a full UserIdentity plus the id of whoever created it.
 */
namespace Bravarel.Client.Model.User
{
    public class DeveloperIdentity : UserIdentity
    {
        public string CreatedByID { get; set; }
    }
}
