/*
 * Adapts the base knowledge-milestone client controller to a web request. Its create and update
 * calls take the bearer token from the current request's Authorization header and pass it to the
 * base overloads that accept a token.
 */
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Bravarel.Client.Controllers;
using Bravarel.Client.Factories;
using Bravarel.Client.Model;
using Bravarel.Client.Model.Customers;
using Bravarel.Client.Registration;
using Bravarel.Data.Web.Customers;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Bravarel.Client.Web.Controllers
{
    public class UserKnowledgeMilestoneController : Bravarel.Client.Controllers.UserKnowledgeMilestoneController
    {
        private readonly IHttpContextAccessor _httpContextAccessor;

        private const string bearerPrefix = "Bearer ";
        /// <summary>
        /// Strips "Bearer " from the header, so "Bearer xyz" becomes "xyz". This needs an active
        /// HttpContext.
        /// </summary>
        protected string httpJwtToken => _httpContextAccessor.HttpContext.Request.Headers["Authorization"].ToString().Replace(bearerPrefix, string.Empty);

        /// <summary>
        /// Only this subclass keeps the accessor; the base constructor never receives it.
        /// </summary>
        public UserKnowledgeMilestoneController(
            IServiceProvider serviceProvider,
            PerformanceClientOptions performanceClientOptions,
            IHttpClientFactory httpClientFactory,
            UrlFactory urlFactory,
            Func<string, JsonSerializerSettings> serializerSnapshot,
            IHttpContextAccessor httpContextAccessor) : 
            base(serviceProvider, performanceClientOptions, httpClientFactory, urlFactory, serializerSnapshot)
        {
            _httpContextAccessor = httpContextAccessor;
        }

        public new async Task<StatisticsContainer<UserKnowledgeMilestone>> Create(UserKnowledgeMilestone userKnowledgeMilestone)
        {
            // The extra token argument makes this bind to the base two-parameter Create rather
            // than recurse into itself.
            return await Create(userKnowledgeMilestone, httpJwtToken);
        }

        public new async Task<StatisticsContainer<UserKnowledgeMilestone>> Update(UserKnowledgeMilestoneUpdate userKnowledgeMilestoneUpdate)
        {
            // Update takes a separate update model, and the token again goes last.
            return await Update(userKnowledgeMilestoneUpdate, httpJwtToken);
        }
    }
}
