namespace Bravarel.Data.Web.User
{
    /// <summary>
    /// A user's sign-in with user name and password.
    /// </summary>
    public class LoginRequestModel
    {
        public string UserName { get; set; }

        public string Password { get; set; }
    }
}
