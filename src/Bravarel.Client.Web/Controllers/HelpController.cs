/*
 * Exposes the base help controller's help lookup to web callers and supplies the bearer token
 * taken from the current request, so callers need not pass one.
 */
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Bravarel.Client.Controllers;
using Bravarel.Client.Factories;
using Bravarel.Client.Model;
using Bravarel.Client.Model.Meta;
using Bravarel.Client.Registration;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Bravarel.Client.Web.Controllers
{
    public class HelpController : Bravarel.Client.Controllers.HelpController
    {
        private readonly IHttpContextAccessor _httpContextAccessor;

        private const string bearerPrefix = "Bearer ";
        /// <summary>
        /// On every access, reads the current request's Authorization header and removes each
        /// occurrence of the bearer prefix, turning "Bearer abc" into "abc".
        /// </summary>
        protected string httpJwtToken => _httpContextAccessor.HttpContext.Request.Headers["Authorization"].ToString().Replace(bearerPrefix, string.Empty);

        public HelpController(IServiceProvider serviceProvider, PerformanceClientOptions performanceClientOptions, IHttpClientFactory httpClientFactory, UrlFactory urlFactory, Func<string, JsonSerializerSettings> serializerSnapshot, IHttpContextAccessor httpContextAccessor)
            : base(serviceProvider, performanceClientOptions, httpClientFactory, urlFactory, serializerSnapshot) => _httpContextAccessor = httpContextAccessor;

        public Task<StatisticsContainer<ContactHelp>> GetAllHelp() => GetAllHelp(httpJwtToken);
    }
}
