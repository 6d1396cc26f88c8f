using Bravarel.Client.Factories;
using Bravarel.Client.Model;
using Bravarel.Client.Model.Api;
using Bravarel.Client.Registration;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace Bravarel.Client.Controllers
{
    /// <summary>
    /// Wraps the API key endpoints.
    /// </summary>
    public class ApiKeyController : ApiController
    {
        public ApiKeyController(IServiceProvider serviceProvider, PerformanceClientOptions performanceClientOptions, IHttpClientFactory httpClientFactory, UrlFactory urlFactory, Func<string, Newtonsoft.Json.JsonSerializerSettings> serializerSnapshot)
            : base(serviceProvider, performanceClientOptions, httpClientFactory, urlFactory, serializerSnapshot, "ApiKeyController")
        { }

        /// <summary>
        /// Gets all <see cref="ApiKey"/> items.
        /// </summary>
        /// <param name="startPage">The starting page.</param>
        /// <param name="pageSize">The page size.</param>
        /// <param name="displayDeleted">Display deleted items</param>
        /// <param name="environmentName">The environment name.</param>
        /// <param name="applicationName">The application name.</param>
        /// <param name="jwtToken">The JWT user token.</param>
        /// <returns></returns>
        public async Task<PagedResult<ApiKeyUI>> List(string jwtToken, int startPage, int pageSize, bool displayDeleted, string applicationName = null, string environmentName = null)
        {
            // Null application or environment names still go in as query values; how the base
            // encodes them decides the filter.
            PagedResult<ApiKey> keys = await base.List<ApiKey>(jwtToken, "List", QueryStringValue.Create("startPage", startPage), QueryStringValue.Create("pageSize", pageSize), QueryStringValue.Create("displayDeleted", displayDeleted), QueryStringValue.Create("applicationName", applicationName), QueryStringValue.Create("environmentName", environmentName));
            // Copies paging fields and projects each key to the UI model, leaving out everything
            // but names and secret.
            var results = new PagedResult<ApiKeyUI>();
            results.CurrentPage = keys.CurrentPage;
            results.PageSize = keys.PageSize;
            results.FirstRowIndex = keys.FirstRowIndex;
            results.LastRowIndex = keys.LastRowIndex;
            results.Results = keys.Results.Select(apiKey => new ApiKeyUI()
            {
                ApplicationName = apiKey.Application.Name,
                EnvironmentName = apiKey.Environment.Name,
                Secret = apiKey.Secret
            }).ToList();
            return results;
        }

        /// <summary>
        /// Gets the <see cref="Bravarel.Client.Model.Api.ApiKey"/> by its application and environment name.
        /// </summary>
        /// <param name="applicationName">The applicationName.</param>
        /// <param name="environmentName">The environmentName.</param>
        /// <param name="jwtToken">The JWT user token.</param>
        /// <returns></returns>
        public async Task<StatisticsContainer<ApiKey>> Get(string applicationName, string environmentName, string jwtToken)
        {
            return await base.SendS<ApiKey>(HttpMethod.Get, "Get", null, null, jwtToken, QueryStringValue.Create("applicationName", applicationName), QueryStringValue.Create("environmentName", environmentName));
        }

        /// <summary>
        /// Creates an <see cref="Bravarel.Client.Model.Api.ApiKey"/> for an application and environment.
        /// </summary>
        /// <param name="createApiKey">The model describing the key to create.</param>
        /// <param name="jwtToken">The JWT user token.</param>
        /// <returns></returns>
        public async Task<StatisticsContainer<ApiKey>> Create(CreateAPIKey createApiKey, string jwtToken)
        {
            return await base.SendS<ApiKey>(HttpMethod.Post, "Create", createApiKey, jwtToken);
        }

        /// <summary>
        /// Deletes the <see cref="Bravarel.Client.Model.Api.ApiKey"/> of <paramref name="applicationName"/> in the <paramref name="environmentName"/> environment.
        /// </summary>
        /// <param name="applicationName">The applicationName.</param>
        /// <param name="environmentName">The environmentName.</param>
        /// <param name="jwtToken">The JWT user token.</param>
        /// <returns></returns>
        public async Task<StatisticsContainer<ApiKey>> Delete(string applicationName, string environmentName, string jwtToken)
        {
            // Keys are found by application and environment names, not by an ID.
            return await base.SendS<ApiKey>(HttpMethod.Delete, "Delete", null, null, jwtToken, QueryStringValue.Create("applicationName",applicationName), QueryStringValue.Create("environmentName", environmentName));
        }
    }
}
