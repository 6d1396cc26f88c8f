/*
 * Wraps the inherited Client.Controllers.ProfilerController for profiler configuration, lookup,
 * update, key reset, paging, creation and deletion, adding the bearer token read from the current
 * request. Two methods build their requests here: GetConfiguration sends a GET through SendS, and
 * List calls the generic base List. Both name their query values with nameof, so the parameter
 * names double as the query keys.
 */
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Bravarel.Client.Factories;
using Bravarel.Client.Model.Profiler;
using Bravarel.Client.Model;
using Bravarel.Client.Registration;
using Bravarel.Data.Web.Profiler;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Diagnostics.CodeAnalysis;
using Bravarel.Data.Configuration;

namespace Bravarel.Client.Web.Controllers
{
    public class ProfilerController : Client.Controllers.ProfilerController
    {
        private readonly IHttpContextAccessor _httpContextAccessor;
        private const string bearerPrefix = "Bearer ";
        /// <summary>
        /// Removes every "Bearer " substring. An absent header gives an empty token, and having no
        /// request context throws.
        /// </summary>
        protected string httpJwtToken => _httpContextAccessor.HttpContext.Request.Headers["Authorization"].ToString().Replace(bearerPrefix, string.Empty);
        public ProfilerController(IServiceProvider serviceProvider, PerformanceClientOptions performanceClientOptions, IHttpClientFactory httpClientFactory, UrlFactory urlFactory, Func<string, Newtonsoft.Json.JsonSerializerSettings> serializerSnapshot, 
            IHttpContextAccessor httpContextAccessor)
            : base(serviceProvider, performanceClientOptions, httpClientFactory, urlFactory, serializerSnapshot) 
        {
            this._httpContextAccessor = httpContextAccessor;
        }

        /// <summary>
        /// Query keys come from nameof, so renaming applicationName or environmentName changes the
        /// keys sent. nameof(this.GetConfiguration) likewise yields the literal "GetConfiguration".
        /// </summary>
        public async Task<StatisticsContainer<BootstrapConfiguration>> GetConfiguration(string applicationName, string environmentName)
        {
            return await base.SendS<BootstrapConfiguration>(HttpMethod.Get, nameof(this.GetConfiguration), null, null, httpJwtToken,
                QueryStringValue.Create(nameof(applicationName), applicationName),
                QueryStringValue.Create(nameof(environmentName), environmentName));
        }

        public async Task<StatisticsContainer<Profiler>> GetProfiler(Guid profilerID)
        {
            return await base.GetProfiler(profilerID, httpJwtToken);
        }

        public Task<StatisticsContainer<Profiler>> Update(Profiler profiler) => base.Update(httpJwtToken, profiler);

        public Task<StatisticsContainer<Profiler>> ResetApiKey(string profilerID) => base.ResetApiKey(httpJwtToken, profilerID);

        /// <summary>
        /// Each value is sent as text. For example, startPage 2, pageSize 25 and displayDeleted
        /// true become "2", "25" and "True", because bool.ToString capitalizes.
        /// </summary>
        public async Task<PagedResult<Profiler>> List(int startPage, int pageSize, bool displayDeleted)
        {
            return await base.List<Profiler>(httpJwtToken, nameof(this.List),
                QueryStringValue.Create(nameof(startPage), startPage.ToString()),
                QueryStringValue.Create(nameof(pageSize), pageSize.ToString()),
                QueryStringValue.Create(nameof(displayDeleted), displayDeleted.ToString()));
        }

        /// <summary>
        /// Takes a CreateProfilerModel rather than a Profiler, and the base returns the resulting
        /// Profiler wrapped in a StatisticsContainer.
        /// </summary>
        public Task<StatisticsContainer<Profiler>> Create(CreateProfilerModel profiler) => base.Create(profiler, httpJwtToken);

        public Task<StatisticsContainer<bool>> Delete(string applicationName, string environmentName) => base.Delete(httpJwtToken, applicationName, environmentName);
    }
}
