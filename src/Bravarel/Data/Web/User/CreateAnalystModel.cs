namespace Bravarel.Data.Web.User
{
    /// <summary>
    /// A new analyst account; the client subclass adds the analyst level.
    /// </summary>
    public class CreateAnalystModel : CreateUserModel
    {
    }
}
