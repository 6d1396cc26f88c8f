namespace Bravarel.Data.Web.User
{
    /// <summary>
    /// Outcome of a login. No member is zero, so a reply that carries no status is never read as
    /// a success.
    /// </summary>
    public enum LoginStatus
    {
        Success = 1,
        /// <summary>
        /// The credentials or API key were not accepted.
        /// </summary>
        Failed = 2
    }
}
