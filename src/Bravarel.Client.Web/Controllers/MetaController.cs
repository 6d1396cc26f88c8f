/*
 * Binds the base meta controller to the web host's injected dependencies and adds no operations.
 * The context accessor stays in this class and is not passed to the base.
 */
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Bravarel.Client.Factories;
using Bravarel.Client.Model;
using Bravarel.Client.Model.Analysis;
using Bravarel.Client.Registration;
using System;
using System.Net.Http;

namespace Bravarel.Client.Web.Controllers
{
    public class MetaController : Client.Controllers.MetaController
    {
        private readonly IHttpContextAccessor _httpContextAccessor;

        private const string bearerPrefix = "Bearer ";
        /// <summary>
        /// Reads the Authorization header anew on each access and removes the bearer prefix, so
        /// "Bearer abc" gives "abc".
        /// </summary>
        protected string httpJwtToken => _httpContextAccessor.HttpContext.Request.Headers["Authorization"].ToString().Replace(bearerPrefix, string.Empty);

        public MetaController(IServiceProvider serviceProvider, PerformanceClientOptions performanceClientOptions, IHttpClientFactory httpClientFactory, UrlFactory urlFactory, Func<string, JsonSerializerSettings> serializerSnapshot, IHttpContextAccessor httpContextAccessor)
            : base(serviceProvider, performanceClientOptions, httpClientFactory, urlFactory, serializerSnapshot) => _httpContextAccessor = httpContextAccessor;
    }
}
