using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Bravarel.Client.Factories;
using Bravarel.Client.Model;
using Bravarel.Client.Model.Customers;
using Bravarel.Client.Registration;
using System;
using System.Net.Http;
using static Bravarel.Client.Controllers.ApiController;

namespace Bravarel.Client.Web.Controllers
{
    /// <summary>
    /// Adds no calls of its own; it exists so the login controller can be built with the request
    /// accessor.
    /// </summary>
    public class LoginController : Client.Controllers.LoginController
    {
        private readonly IHttpContextAccessor _httpContextAccessor;

        private const string bearerPrefix = "Bearer ";
        /// <summary>
        /// The token is read on each access from the live request; it is empty with no header and
        /// throws with no HttpContext.
        /// </summary>
        protected string httpJwtToken => _httpContextAccessor.HttpContext.Request.Headers["Authorization"].ToString().Replace(bearerPrefix, string.Empty);

        /// <summary>
        /// The constructor.
        /// </summary>
        /// <param name="serviceProvider">[Injected] This is the services provider, please don't touch!</param>
        /// <param name="httpClientFactory">[Injected] This is the http client provider, please don't touch!</param>
        /// <param name="urlFactory"> [Injected] This is the environment url provider, please don't touch!</param>
        /// <param name="serializerSnapshot">[Injected] This is the function returning the json serializer settings, please don't touch!</param>
        public LoginController(IServiceProvider serviceProvider, PerformanceClientOptions performanceClientOptions, IHttpClientFactory httpClientFactory, UrlFactory urlFactory, Func<string, JsonSerializerSettings> serializerSnapshot, IHttpContextAccessor httpContextAccessor)
            : base(serviceProvider, performanceClientOptions, httpClientFactory, urlFactory, serializerSnapshot) => _httpContextAccessor = httpContextAccessor;
    }
}
