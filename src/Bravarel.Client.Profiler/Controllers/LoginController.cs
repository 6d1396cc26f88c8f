using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Primitives;
using Newtonsoft.Json;
using Bravarel.Client.Controllers;
using Bravarel.Client.Factories;
using Bravarel.Client.Registration;
using Bravarel.Data.Api;
using Bravarel.Data.Web.User;
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace Bravarel.Client.Profiler.Controllers
{
    /// <summary>
    /// Controller for the profiler login call. It is built on ApiController with the shared
    /// options, the HTTP client factory, the URL factory and the serializer lookup.
    /// </summary>
    public class LoginController : ApiController
    {
        public LoginController(IServiceProvider serviceProvider, PerformanceClientOptions performanceClientOptions, IHttpClientFactory httpClientFactory, UrlFactory urlFactory, Func<string, JsonSerializerSettings> serializerSnapshot)
            : base(serviceProvider, performanceClientOptions, httpClientFactory, urlFactory, serializerSnapshot, nameof(LoginController))
        {
        }

        /// <summary>
        /// This is one of the few standalone API calls that are not tethered to a given API portal
        /// </summary>
        /// <param name="loginRequest">The login request.</param>
        /// <returns>The login response, if any</returns>
        public async Task<LoginProfilerResponseModel?> Login(ApiLoginRequest loginRequest)
        {
            // Posts the request to "LoginProfiler" without a JWT token, since login happens before
            // a token exists. Only the parsed body is returned; the HTTP response is discarded, so
            // a failed call is seen only as a null result when Send yields none.
            var (httpResponse, loginResponse) =
                await Send<LoginProfilerResponseModel>(HttpMethod.Post, "LoginProfiler", loginRequest);

            return loginResponse;
        }
    }
}
