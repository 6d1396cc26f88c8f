namespace Bravarel.Data.Web.User
{
    /// <summary>
    /// A new sales account; the client subclass adds the manager.
    /// </summary>
    public class CreateSalesModel : CreateUserModel
    {
    }
}
