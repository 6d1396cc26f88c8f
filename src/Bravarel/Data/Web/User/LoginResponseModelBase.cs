namespace Bravarel.Data.Web.User
{
    /// <summary>
    /// What every login reply carries; a failed login returns only this.
    /// </summary>
    public class LoginResponseModelBase
    {
        public LoginStatus Status { get; set; }
    }
}
