/*
 * Offers one method per client exception type, and each one throws that exception with fixed
 * arguments instead of calling the service. The constructor forwards the shared dependencies to
 * the base controller and keeps only the context accessor for itself.
 */
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Bravarel.Client.Exceptions;
using Bravarel.Client.Factories;
using Bravarel.Client.Registration;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Bravarel.Client.Web.Controllers
{
    public class ErrorController : Client.Controllers.ErrorController
    {
        private readonly IHttpContextAccessor _httpContextAccessor;

        private const string bearerPrefix = "Bearer ";
        /// <summary>
        /// Reads the current request's Authorization header again on every access and removes the
        /// bearer prefix, so "Bearer abc" yields "abc".
        /// </summary>
        protected string httpJwtToken => _httpContextAccessor.HttpContext.Request.Headers["Authorization"].ToString().Replace(bearerPrefix, string.Empty);

        public readonly string GoogleUrl = "https://www.google.com";

        public ErrorController(IServiceProvider serviceProvider, PerformanceClientOptions performanceClientOptions, IHttpClientFactory httpClientFactory, 
            UrlFactory urlFactory, Func<string, JsonSerializerSettings> serializerSnapshot, IHttpContextAccessor httpContextAccessor)
            : base(serviceProvider, performanceClientOptions, httpClientFactory, urlFactory, serializerSnapshot) => _httpContextAccessor = httpContextAccessor;

        /// <summary>
        /// Because the method is async, the throw faults the returned task instead of escaping the
        /// call itself, so the exception reaches the caller when the task is awaited; no bool
        /// result is ever produced.
        /// </summary>
        public async Task<bool> NoContentException()
        {
            throw new NoContentException(GoogleUrl);
        }

        public async Task<bool> NotFoundException()
        {
            throw new NotFoundException(GoogleUrl);
        }

        public async Task<bool> ApiMethodNotAllowedException(HttpMethod httpMethod)
        {
            throw new ApiMethodNotAllowedException(httpMethod);
        }

        public async Task<bool> UnauthorizedUrlAccessException()
        {
            throw new UnauthorizedUrlAccessException(GoogleUrl, new[] { "SuperAdmin", "PlanAdmin" });
        }

        public async Task<bool> InvalidServerErrorException()
        {
            throw new InvalidServerErrorException(GoogleUrl, "This is the error message.");
        }
    }
}
