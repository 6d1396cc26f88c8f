/*
 * Standalone analyst view with a string Id, a level id with its AnalystLevel navigation, assigned
 * roles and audit ids. Both trace analyses and ownership chains reference it as Analyst.
 */
using Bravarel.Client.Model.Meta;
using Bravarel.Client.Model.User.Role;
using System.Collections.Generic;

namespace Bravarel.Client.Model.User
{
    public class AnalystIdentity
    {
        public string Id { get; set; }
        public string AnalystLevelID { get; set; }
        public AnalystLevel AnalystLevel { get; set; }

        public IList<UserRole> UserRoles { get; set; }
        public string CreatedByID { get; set; }
        public string DeletedByID { get; set; }
    }
}
