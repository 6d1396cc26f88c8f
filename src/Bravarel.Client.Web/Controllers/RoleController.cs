/*
 * Adds a single call to the inherited Client.Controllers.RoleController that fetches all
 * application roles as a paged result. The accessor and httpJwtToken are set up as in the other
 * controllers, but GetAllRoles does not read the token.
 */
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Bravarel.Client.Factories;
using Bravarel.Client.Model;
using Bravarel.Client.Model.User.Role;
using Bravarel.Client.Registration;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Bravarel.Client.Web.Controllers
{
    public class RoleController : Client.Controllers.RoleController
    {
        private readonly IHttpContextAccessor _httpContextAccessor;
        private const string bearerPrefix = "Bearer ";
        /// <summary>
        /// Removes every "Bearer " substring. With no Authorization header the result is an empty
        /// string.
        /// </summary>
        protected string httpJwtToken => _httpContextAccessor.HttpContext.Request.Headers["Authorization"].ToString().Replace(bearerPrefix, string.Empty);
        public RoleController(IServiceProvider serviceProvider, PerformanceClientOptions performanceClientOptions, IHttpClientFactory httpClientFactory, UrlFactory urlFactory, 
            Func<string, JsonSerializerSettings> serializerSnapshot, 
                IHttpContextAccessor httpContextAccessor)
            : base(serviceProvider, performanceClientOptions, httpClientFactory, urlFactory, serializerSnapshot) 
        {
            this._httpContextAccessor = httpContextAccessor;
        }

        public async Task<PagedResult<ApplicationRole>> GetAllRoles()
        {
            // The type argument tells GetResponse to read the body as
            // PagedResult<ApplicationRole>.
            var response = await this.GetResponse<PagedResult<ApplicationRole>>(string.Empty);
            // GetResponse returns a tuple. Only its entity, the paged roles, is returned.
            return response.entity;
        }
    }
}
