/*
 * Lets callers raise each client exception type on demand. Every method throws at once with fixed
 * arguments and never returns a value. Because the methods are async, the exception surfaces when
 * the returned task is awaited, not at the call itself.
 */
using System;
using System.Net.Http;
using Bravarel.Client.Exceptions;
using System.Collections.Generic;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Bravarel.Client.Registration;
using Bravarel.Client.Factories;
using Newtonsoft.Json;

namespace Bravarel.Client.Controllers
{
    public class ErrorController : ApiController
    {
        /// <summary>
        /// This readonly URL is handed to each thrown exception that takes a URL argument.
        /// </summary>
        public readonly string GoogleUrl = "https://www.google.com";

        

        public ErrorController(IServiceProvider serviceProvider, PerformanceClientOptions performanceClientOptions, IHttpClientFactory httpClientFactory, UrlFactory urlFactory, Func<string, JsonSerializerSettings> serializerSnapshot)
         : base(serviceProvider, performanceClientOptions, httpClientFactory, urlFactory, serializerSnapshot, "ErrorController")
        {
        }

        public async Task<bool> NoContentException()
        {
            throw new NoContentException(GoogleUrl);
        }

        public async Task<bool> NotFoundException()
        {
            throw new NotFoundException(GoogleUrl);
        }

        /// <summary>
        /// The HTTP method passed in is the only input, and it goes straight into the exception.
        /// </summary>
        public async Task<bool> ApiMethodNotAllowedException(HttpMethod httpMethod)
        {
            throw new ApiMethodNotAllowedException(httpMethod);
        }

        public async Task<bool> UnauthorizedUrlAccessException()
        {
            // Besides the URL, the exception gets a role list holding the two literal names
            // "SuperAdmin" and "PlanAdmin".
            throw new UnauthorizedUrlAccessException(this.GoogleUrl, new List<string>
            {
                "SuperAdmin",
                "PlanAdmin"
            });
        }

        public async Task<bool> InvalidServerErrorException()
        {
            throw new InvalidServerErrorException(GoogleUrl, "This is the error message.");
        }
    }
}
