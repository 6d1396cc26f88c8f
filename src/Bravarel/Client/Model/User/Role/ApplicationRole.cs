namespace Bravarel.Client.Model.User.Role
{
    /// <summary>
    /// A role users can be given.
    /// </summary>
    public class ApplicationRole
    {
        public string Id { get; set; }

        public string Name { get; set; }
    }
}
