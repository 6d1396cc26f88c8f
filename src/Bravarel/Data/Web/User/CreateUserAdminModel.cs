namespace Bravarel.Data.Web.User
{
    /// <summary>
    /// A new user created by an administrator, who names the customer the user belongs to.
    /// </summary>
    public class CreateUserAdminModel : CreateUserModel
    {
        public string CustomerID { get; set; }
    }
}
