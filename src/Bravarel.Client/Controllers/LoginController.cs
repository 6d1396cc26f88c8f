/*
 * Sends login requests and returns the server's reply. When the first Login overload gets a
 * Success status, it reads the body a second time so that callers get the richer
 * LoginResponseModel. The other two calls return the typed result from Send unchanged.
 */
using Bravarel.Client.Factories;
using Bravarel.Client.Model;
using Bravarel.Client.Registration;
using Bravarel.Data.Web.User;
using System;
using System.Net.Http;
using Bravarel.Data.Api;
using Newtonsoft.Json;
using System.Threading.Tasks;

namespace Bravarel.Client.Controllers
{
    public class LoginController : ApiController
    {
        public LoginController(IServiceProvider serviceProvider, PerformanceClientOptions performanceClientOptions, IHttpClientFactory httpClientFactory, UrlFactory urlFactory, Func<string, JsonSerializerSettings> serializerSnapshot)
         : base(serviceProvider, performanceClientOptions, httpClientFactory, urlFactory, serializerSnapshot, "LoginController")
        {
        }

        public async Task<LoginResponseModelBase> Login(LoginRequestModel loginModel)
        {
            // Send hands back both the raw response and the body parsed as the base model, which
            // lets the content be read again below.
            var (httpResponse, loginResponse) = await Send<LoginResponseModelBase>(HttpMethod.Post, "Login", loginModel);

            // Only a Success reply is re-read; any other status returns the base-model parse as it
            // is.
            if (loginResponse.Status == LoginStatus.Success)
            {
                var stringContent = await httpResponse.Content.ReadAsStringAsync();

                // Because this is returned through the LoginResponseModelBase return type, callers
                // must cast to reach the extra fields.
                return Newtonsoft.Json.JsonConvert.DeserializeObject<LoginResponseModel>(stringContent);
            }

            return loginResponse;
        }

        public async Task<LoginProfilerResponseModel> Login(ApiLoginRequest loginRequest)
        {
            // The raw response is discarded, and only the parsed LoginProfilerResponseModel is
            // returned.
            var (httpResponse, loginResponse) = await Send<LoginProfilerResponseModel>(HttpMethod.Post, "LoginProfiler", loginRequest);

            return loginResponse;
        }

        public async Task<LoginResponseModel> LoginSync(LoginRequestModel loginRequest)
        {
            var (httpResponse, loginResponse) = await Send<LoginResponseModel>(HttpMethod.Post, "LoginSync", loginRequest);

            return loginResponse;
        }
    }
}
