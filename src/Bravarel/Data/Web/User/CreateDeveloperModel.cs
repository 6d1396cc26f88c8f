namespace Bravarel.Data.Web.User
{
    /// <summary>
    /// A new developer account; it takes the same fields as any new user.
    /// </summary>
    public class CreateDeveloperModel : CreateUserModel
    {
    }
}
