namespace Bravarel.Client.Model.User
{
    /// <summary>
    /// The least identity: a name and an email address, without an account's profile.
    /// </summary>
    public class AnonymousIdentity
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Email { get; set; }
    }
}
