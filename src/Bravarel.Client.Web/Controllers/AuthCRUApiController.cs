/*
 * Three request-bound controllers stacked by inheritance: AuthCRUApiController provides Get,
 * Create and Update, AuthCRUDApiController adds Delete, and AuthCRUDLApiController adds a paged
 * List. Each public method only supplies the bearer token read from the current request's
 * Authorization header and forwards to the matching base overload that takes a token, returning
 * what that overload returns. The token property is defined once in the first class and reused by
 * the other two through inheritance.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Bravarel.Client.Extensions;
using Bravarel.Client.Factories;
using Bravarel.Client.Model;
using Bravarel.Client.Registration;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace Bravarel.Client.Web.Controllers
{
    public class AuthCRUApiController<TModel> : Bravarel.Client.Controllers.AuthCRUApiController<TModel> where TModel : class
    {
        private readonly IHttpContextAccessor _httpContextAccessor;
        private const string bearerPrefix = "Bearer ";
        /// <summary>
        /// Removes each "Bearer " occurrence, so "Bearer xyz" becomes "xyz"; a missing header gives
        /// an empty token.
        /// </summary>
        protected string httpJwtToken => _httpContextAccessor.HttpContext.Request.Headers["Authorization"].ToString().Replace(bearerPrefix, string.Empty);

        public AuthCRUApiController(IServiceProvider serviceProvider, PerformanceClientOptions performanceClientOptions, IHttpClientFactory httpClientFactory, UrlFactory urlFactory, Func<string, JsonSerializerSettings> serializerSnapshot, IHttpContextAccessor httpContextAccessor, string controllerOverride = null) : base(serviceProvider, performanceClientOptions, httpClientFactory, urlFactory, serializerSnapshot, controllerOverride)
        {
            _httpContextAccessor = httpContextAccessor;
        }

        /// <summary>
        /// Get takes the token first and the id second, while Create and Update take the entity
        /// first and the token second.
        /// </summary>
        public Task<StatisticsContainer<TModel>> Get(string id) => Get(httpJwtToken, id);

        public Task<StatisticsContainer<TModel>> Create(TModel createEntity) => Create(createEntity, httpJwtToken);

        public Task<StatisticsContainer<TModel>> Update(TModel updateEntity) => Update(updateEntity, httpJwtToken);
    }

    public class AuthCRUDApiController<TModel> : AuthCRUApiController<TModel> where TModel : class
    {
        private readonly IHttpContextAccessor _httpContextAccessor;

        /// <summary>
        /// This constructor has no controllerOverride parameter, so the parent receives its default
        /// of null.
        /// </summary>
        public AuthCRUDApiController(IServiceProvider serviceProvider, PerformanceClientOptions performanceClientOptions, IHttpClientFactory httpClientFactory, UrlFactory urlFactory, Func<string, JsonSerializerSettings> serializerSnapshot, IHttpContextAccessor httpContextAccessor) : base(serviceProvider, performanceClientOptions, httpClientFactory, urlFactory, serializerSnapshot, httpContextAccessor)
        {
            _httpContextAccessor = httpContextAccessor;
        }

        public async Task<StatisticsContainer<TModel>> Delete(string encryptedID)
        {
            return await DeleteS(httpJwtToken, encryptedID);
        }
    }

    public class AuthCRUDLApiController<TModel> : AuthCRUDApiController<TModel> where TModel : class
    {
        private readonly IHttpContextAccessor _httpContextAccessor;

        public AuthCRUDLApiController(IServiceProvider serviceProvider, PerformanceClientOptions performanceClientOptions, IHttpClientFactory httpClientFactory, UrlFactory urlFactory, Func<string, JsonSerializerSettings> serializerSnapshot, IHttpContextAccessor httpContextAccessor) : base(serviceProvider, performanceClientOptions, httpClientFactory, urlFactory, serializerSnapshot, httpContextAccessor)
        {
            _httpContextAccessor = httpContextAccessor;
        }

        /// <summary>
        /// filteredByCustomerID defaults to true, so callers get the customer-filtered list unless
        /// they pass false; startPage and pageSize go through unchanged.
        /// </summary>
        public Task<PagedResult<TModel>> List(int startPage, int pageSize, bool filteredByCustomerID = true) => List<TModel>(httpJwtToken, startPage, pageSize, filteredByCustomerID);
    }
}
