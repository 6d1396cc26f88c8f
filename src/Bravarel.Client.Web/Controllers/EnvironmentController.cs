using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Bravarel.Client.Controllers;
using Bravarel.Client.Factories;
using Bravarel.Client.Model;
using Bravarel.Client.Model.Environments;
using Bravarel.Client.Registration;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Environment = Bravarel.Client.Model.Environments.Environment;

namespace Bravarel.Client.Web.Controllers
{
    /// <summary>
    /// Adds the request's bearer token to the base environment calls.
    /// </summary>
    public class EnvironmentController : Client.Controllers.EnvironmentController
    {
        private readonly IHttpContextAccessor _httpContextAccessor;

        private const string bearerPrefix = "Bearer ";
        /// <summary>
        /// Evaluated per call. "Bearer x" becomes "x", and with no header it is an empty string.
        /// With no active HttpContext this throws a NullReferenceException.
        /// </summary>
        protected string httpJwtToken => _httpContextAccessor.HttpContext.Request.Headers["Authorization"].ToString().Replace(bearerPrefix, string.Empty);

        public EnvironmentController(IServiceProvider serviceProvider, PerformanceClientOptions performanceClientOptions, IHttpClientFactory httpClientFactory, UrlFactory urlFactory, Func<string, JsonSerializerSettings> serializerSnapshot, IHttpContextAccessor httpContextAccessor)
            : base(serviceProvider, performanceClientOptions, httpClientFactory, urlFactory, serializerSnapshot) => this._httpContextAccessor = httpContextAccessor;

        /// <summary>
        /// Gets the environment.
        /// </summary> 
        /// <param name="id">The environment identifier.</param>
        /// <returns>Returns a StatisticsContainer. Use the Entity property to return the result.</returns>
        public async Task<StatisticsContainer<Environment>> Get(string id) => await base.GetS(httpJwtToken, id);

        /// <summary>
        /// Creates an environment.
        /// </summary> 
        /// <param name="createEntity">The environment.</param>
        /// <returns>Returns a StatisticsContainer. Use the Entity property to return the modified entity.</returns>
        public Task<StatisticsContainer<Environment>> Create(Environment createEntity) => base.CreateS(createEntity, httpJwtToken);

        /// <summary>
        /// Updates an environment.
        /// </summary> 
        /// <param name="updateEntity">The environment.</param>
        /// <returns>Returns a StatisticsContainer. Use the Entity property to return the modified entity.</returns> 
        public async Task<StatisticsContainer<Environment>> Update(Environment updateEntity)
        {
            return await UpdateS(updateEntity, httpJwtToken);
        }

        /// <summary>
        /// Lists all environment models that are accessible to the user.
        /// </summary>
        /// <param name="startPage">The index of the first 'page' of records to return.
        /// Records counting starts at 0.</param>
        /// <param name="pageSize">The number of records per page.</param>
        /// <returns>Returns a PagedResult of type Environment.</returns>
        public async Task<PagedResult<Environment>> List(int startPage, int pageSize)
        {
            // The page values travel as query-string text, so startPage 0 and pageSize 20 are sent
            // as "startPage=0" and "pageSize=20".
            return await List<Environment>(httpJwtToken, QueryStringValue.Create("startPage", startPage.ToString()), QueryStringValue.Create("pageSize", pageSize.ToString()));
        }

        /// <summary>
        /// Deletes environment with specific name If Exists
        /// </summary>
        /// <param name="name">Environment name</param>
        /// <returns>Returns a StatisticsContainer. Use the Entity property to return the deleted entity.</returns>
        public Task<StatisticsContainer<Environment>> Delete(string name) => DeleteS(httpJwtToken, QueryStringValue.Create("name", name));
    }
}
