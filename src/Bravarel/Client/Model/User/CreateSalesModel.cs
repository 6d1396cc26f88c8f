/*
 * Sales-user creation request that adds an optional ManagerID string to the web model.
 */
using Bravarel.Data.Web.User;

namespace Bravarel.Client.Model.User
{
    public class CreateSalesModel : Bravarel.Data.Web.User.CreateSalesModel
    {
        public string ManagerID { get; set; }
    }
}
