/*
 * Specialises AuthCRUDLApiController for Machine entities and adds no operations of its own. The
 * context accessor goes both to the base constructor and to the local field that backs the token
 * property.
 */
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Bravarel.Client.Factories;
using Bravarel.Client.Model.Environments;
using Bravarel.Client.Registration;
using System;
using System.Net.Http;
using static Bravarel.Client.Controllers.ApiController;

namespace Bravarel.Client.Web.Controllers
{
    public class MachineController : AuthCRUDLApiController<Machine>
    {
        private readonly IHttpContextAccessor _httpContextAccessor;

        private const string bearerPrefix = "Bearer ";
        /// <summary>
        /// Removes the bearer prefix from the current request's Authorization header on each
        /// access, so "Bearer abc" gives "abc".
        /// </summary>
        protected string httpJwtToken => _httpContextAccessor.HttpContext.Request.Headers["Authorization"].ToString().Replace(bearerPrefix, string.Empty);

        public MachineController(IServiceProvider serviceProvider, PerformanceClientOptions performanceClientOptions, IHttpClientFactory httpClientFactory, UrlFactory urlFactory, Func<string, JsonSerializerSettings> serializerSnapshot, IHttpContextAccessor httpContextAccessor)
            : base(serviceProvider, performanceClientOptions, httpClientFactory, urlFactory, serializerSnapshot, httpContextAccessor) => _httpContextAccessor = httpContextAccessor;
    }
}
