namespace Bravarel.Data.Web.User
{
    /// <summary>
    /// A new user account created by a customer for one of its own people; the other create models
    /// add to these fields.
    /// </summary>
    public class CreateUserModel
    {
        public string UserName { get; set; }

        public string Name { get; set; }

        public string Email { get; set; }

        public string Password { get; set; }
    }
}
