/*
 * Adapts the shared client ApiController so it can be used inside an ASP.NET Core request. Every
 * wrapper reads the bearer token from the incoming Authorization header through httpJwtToken and
 * passes it to a base-class call, so callers never handle a token. Most operations come in a plain
 * form that returns only the entity, and an S form that sends through GetResponse or Send, keeps
 * the raw response, and pairs response.GetStatistics() with the entity in a StatisticsContainer.
 * The token is read again on every call, so these methods must run while an HTTP request is
 * current.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Primitives;
using Newtonsoft.Json;
using Bravarel.Client.Extensions;
using Bravarel.Client.Factories;
using Bravarel.Client.Model;
using Bravarel.Client.Registration;
using Stripe;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace Bravarel.Client.Web.Controllers
{
    /// <summary>
    /// TEntity is the payload type for every non-generic wrapper below and must be a reference
    /// type.
    /// </summary>
    public class ApiController<TEntity> : Bravarel.Client.Controllers.ApiController<TEntity> where TEntity : class
    {
        private readonly IHttpContextAccessor _httpContextAccessor;
        private const string bearerPrefix = "Bearer ";
        /// <summary>
        /// Removes every case-sensitive occurrence of "Bearer ", so "Bearer abc123" becomes
        /// "abc123" while "bearer abc123" is left unchanged. A missing header gives an empty
        /// string, and a null HttpContext, as outside a request, throws NullReferenceException.
        /// </summary>
        protected string httpJwtToken => _httpContextAccessor.HttpContext.Request.Headers["Authorization"].ToString().Replace(bearerPrefix, string.Empty);

        /// <summary>
        /// The accessor is kept only here; all other arguments, including the optional
        /// controllerOverride, go straight to the base constructor.
        /// </summary>
        public ApiController(IServiceProvider serviceProvider, PerformanceClientOptions performanceClientOptions, IHttpClientFactory httpClientFactory, UrlFactory urlFactory, Func<string, JsonSerializerSettings> serializerSnapshot, IHttpContextAccessor httpContextAccessor, string controllerOverride = null) : base(serviceProvider, performanceClientOptions, httpClientFactory, urlFactory, serializerSnapshot, controllerOverride)
        {
            _httpContextAccessor = httpContextAccessor;
        }

        protected virtual async Task<TEntity> Get(string encryptedID)
        {
            // encryptedID is sent unchanged as the "id" query value; calling ToString on a null
            // string throws before any request is made.
            return await base.Get<TEntity>(httpJwtToken, QueryStringValue.Create("id", encryptedID.ToString()));
        }

        protected async Task<TResponse> GetStripe<TResponse>(string jwtToken, params QueryStringValue[] queryStringValues) where TResponse : StripeEntity
        {
            // The response half of the tuple is dropped. Unlike the other wrappers, this one takes
            // the token from its caller instead of the current request, and TResponse is limited
            // to Stripe entities.
            var (response, entity) = await GetResponse<TResponse>("Get", jwtToken, queryStringValues);
            return entity;
        }

        protected virtual async Task<StatisticsContainer<TEntity>> GetS(string encryptedID)
        {
            // Sends the same id query as Get, but through GetResponse, so the response is still
            // available for its statistics.
            var (response, entity) = await GetResponse<TEntity>("Get", httpJwtToken, QueryStringValue.Create("id", encryptedID.ToString()));
            return new StatisticsContainer<TEntity>(response.GetStatistics(), entity);
        }

        protected virtual async Task<StatisticsContainer<TEntity>> Search(params QueryStringValue[] queryStringValues)
        {
            // The (object) cast stops the array from binding as a params query list. It travels in
            // the slot where CreateS passes the model, with GET as the verb and "Search" as the
            // action name.
            var (response, entity) = await Send<TEntity>(HttpMethod.Get, "Search", (object)queryStringValues, httpJwtToken);
            return new StatisticsContainer<TEntity>(response.GetStatistics(), entity);
        }

        protected virtual async Task<List<TEntity>> ListStripe()
        {
            // The explicit type argument selects the generic base ListStripe rather than this
            // parameterless method.
            return await ListStripe<TEntity>(httpJwtToken);
        }

        protected virtual async Task<TEntity> Create(TEntity model)
        {
            return await base.Create<TEntity>(model, httpJwtToken);
        }

        protected virtual async Task<StatisticsContainer<TEntity>> CreateS(TEntity model)
        {
            // POSTs to the "Create" action with no query values; the statistics come from the same
            // response that carried the created entity.
            var (response, entity) = await Send<TEntity>(HttpMethod.Post, "Create", model, httpJwtToken);
            return new StatisticsContainer<TEntity>(response.GetStatistics(), entity);
        }

        protected virtual async Task<TEntity> Create(TEntity model, params QueryStringValue[] queryStringValues)
        {
            return await base.Create<TEntity>(model, httpJwtToken, queryStringValues);
        }

        protected virtual async Task<StatisticsContainer<TEntity>> CreateS(TEntity model, params QueryStringValue[] queryStringValues)
        {
            var (response, entity) = await Send<TEntity>(HttpMethod.Post, "Create", model, httpJwtToken, queryStringValues);
            return new StatisticsContainer<TEntity>(response.GetStatistics(), entity);
        }

        protected virtual async Task<TEntity> Update(TEntity model, params QueryStringValue[] queryStringValues)
        {
            return await base.Update<TEntity>(model, httpJwtToken, queryStringValues);
        }

        protected virtual async Task<StatisticsContainer<TEntity>> UpdateS(TEntity model, params QueryStringValue[] queryStringValues)
        {
            var (response, entity) = await Send<TEntity>(HttpMethod.Put, "Update", model, httpJwtToken, queryStringValues);
            return new StatisticsContainer<TEntity>(response.GetStatistics(), entity);
        }

        /// <summary>
        /// Lets the request body be a different type from the result: model goes out as
        /// TRequestEntity and the reply is read as TResponseEntity. Both type arguments must be
        /// given explicitly, because TResponseEntity cannot be inferred from the arguments.
        /// </summary>
        protected virtual async Task<StatisticsContainer<TResponseEntity>> UpdateS<TRequestEntity, TResponseEntity>(TRequestEntity model, params QueryStringValue[] queryStringValues)
        {
            var (response, entity) = await Send<TResponseEntity>(HttpMethod.Put, "Update", model, httpJwtToken, queryStringValues);
            return new StatisticsContainer<TResponseEntity>(response.GetStatistics(), entity);
        }

        protected virtual async Task<TEntity> Delete(string encryptedID)
        {
            // The explicit type argument makes this resolve to the generic base Delete, not back
            // to this method.
            return await Delete<TEntity>(httpJwtToken, QueryStringValue.Create("id", encryptedID.ToString()));
        }

        protected virtual async Task<StatisticsContainer<TEntity>> DeleteS(string encryptedID)
        {
            var (response, entity) = await Send<TEntity>(HttpMethod.Delete, "Delete", httpJwtToken, QueryStringValue.Create("id", encryptedID.ToString()));
            return new StatisticsContainer<TEntity>(response.GetStatistics(), entity);
        }

        protected virtual async Task<TEntity> DeleteByName(string entityName)
        {
            // Two string arguments, token first and name second, pick the base overload rather
            // than this one-argument method.
            return await DeleteByName(httpJwtToken, entityName);
        }

        protected virtual async Task<StatisticsContainer<TEntity>> DeleteByNameS(string entityName)
        {
            return await DeleteByNameS(httpJwtToken, entityName);
        }

        protected virtual async Task<TEntity> Delete(params QueryStringValue[] queryStringValues)
        {
            return await Delete<TEntity>(httpJwtToken, queryStringValues);
        }

        protected virtual async Task<StatisticsContainer<TEntity>> DeleteS(params QueryStringValue[] queryStringValues)
        {
            // Unlike CreateS and UpdateS, no body argument is passed: the token follows the action
            // name directly and the query values come after it.
            var (response, entity) = await Send<TEntity>(HttpMethod.Delete, "Delete", httpJwtToken, queryStringValues);
            return new StatisticsContainer<TEntity>(response.GetStatistics(), entity);
        }
    }
}
