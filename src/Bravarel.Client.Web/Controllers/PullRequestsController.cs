/*
 * Serves pull request listing over the generic AuthCRUApiController<PullRequest> base, which
 * receives the accessor and a fixed "PullRequests" string at construction. Only the paged List is
 * added here, passing the bearer token read from the current request.
 */
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Bravarel.Client.Factories;
using Bravarel.Client.Model;
using Bravarel.Client.Model.Issues;
using Bravarel.Client.Registration;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Bravarel.Client.Web.Controllers
{
    public class PullRequestsController : AuthCRUApiController<PullRequest>
    {
        private readonly IHttpContextAccessor _httpContextAccessor;
        private const string bearerPrefix = "Bearer ";
        /// <summary>
        /// Every "Bearer " occurrence is removed, and an absent header leaves an empty string.
        /// </summary>
        protected string httpJwtToken => _httpContextAccessor.HttpContext.Request.Headers["Authorization"].ToString().Replace(bearerPrefix, string.Empty);
        public PullRequestsController(IServiceProvider serviceProvider, PerformanceClientOptions performanceClientOptions, IHttpClientFactory httpClientFactory, UrlFactory urlFactory, Func<string, JsonSerializerSettings> serializerSnapshot, 
            IHttpContextAccessor httpContextAccessor)
            : base(serviceProvider, performanceClientOptions, httpClientFactory, urlFactory, serializerSnapshot, httpContextAccessor, "PullRequests") 
        {
            this._httpContextAccessor = httpContextAccessor;
        }

        /// <summary>
        /// Asks the base for PullRequestResponse items, not PullRequest items. The query keys
        /// "startPage" and "pageSize" come from nameof.
        /// </summary>
        public async Task<PagedResult<PullRequestResponse>> List(int startPage, int pageSize)
        {
            return await base.List<PullRequestResponse>(httpJwtToken, QueryStringValue.Create(nameof(startPage), startPage.ToString()), QueryStringValue.Create(nameof(pageSize), pageSize.ToString()));
        }
    }
}
