namespace Bravarel.Client.Model.User.Role
{
    /// <summary>
    /// Gives one user one role.
    /// </summary>
    public class UserRole
    {
        public string UserId { get; set; }

        public string RoleId { get; set; }

        public ApplicationRole Role { get; set; }
    }
}
