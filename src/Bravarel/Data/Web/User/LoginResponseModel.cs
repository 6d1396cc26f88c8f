namespace Bravarel.Data.Web.User
{
    /// <summary>
    /// A successful user login: the bearer token for later calls and the customer it signs in to.
    /// </summary>
    public class LoginResponseModel : LoginResponseModelBase
    {
        public string AccessToken { get; set; }

        public string CustomerName { get; set; }
    }
}
