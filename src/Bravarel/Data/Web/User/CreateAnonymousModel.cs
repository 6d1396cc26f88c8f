namespace Bravarel.Data.Web.User
{
    /// <summary>
    /// An identity for someone without an account, such as a visitor describing a problem; it has
    /// no password.
    /// </summary>
    public class CreateAnonymousModel
    {
        public string Name { get; set; }

        public string Email { get; set; }
    }
}
