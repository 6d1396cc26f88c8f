using System;

namespace Bravarel.Data.Web.User
{
    /// <summary>
    /// Reply to a profiler's API-key login: the bearer token, the customer the key belongs to and
    /// the session that the profiler's uploads are recorded under.
    /// </summary>
    public class LoginProfilerResponseModel : LoginResponseModelBase
    {
        public string AccessToken { get; set; }

        public string CustomerName { get; set; }

        public Guid? SessionID { get; set; }
    }
}
