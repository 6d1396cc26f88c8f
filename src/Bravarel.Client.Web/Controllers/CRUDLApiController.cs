/*
 * Adds public list, get, create, update and delete entry points to the request-bound
 * ApiController. Each takes the bearer token from the current request and returns either a paged
 * result or the entity wrapped with its response statistics.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Bravarel.Client.Extensions;
using Bravarel.Client.Factories;
using Bravarel.Client.Model;
using Bravarel.Client.Registration;
using Stripe;
using Stripe.BillingPortal;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace Bravarel.Client.Web.Controllers
{
    public class CRUDLApiController<TModel> : ApiController<TModel> where TModel : class
    {
        public CRUDLApiController(IServiceProvider serviceProvider, PerformanceClientOptions performanceClientOptions, IHttpClientFactory httpClientFactory, UrlFactory urlFactory, Func<string, JsonSerializerSettings> serializerSnapshot, IHttpContextAccessor httpContextAccessor, string controllerOverride = null) : base(serviceProvider, performanceClientOptions, httpClientFactory, urlFactory, serializerSnapshot, httpContextAccessor, controllerOverride)
        {
        }

        /// <summary>
        /// Page values are sent as query strings, so List(2, 25) sends startPage "2" and pageSize
        /// "25"; no range check happens here.
        /// </summary>
        public async Task<PagedResult<TModel>> List(int startPage, int pageSize)
        {
            return await List<TModel>(httpJwtToken, QueryStringValue.Create("startPage", startPage.ToString()), QueryStringValue.Create("pageSize", pageSize.ToString()));
        }

        public async Task<StatisticsContainer<TModel>> Get(string id)
        {
            // Two strings select a GetS that takes a token, not the one-argument GetS of the
            // parent class.
            return await GetS(httpJwtToken, id);
        }

        public async Task<StatisticsContainer<TModel>> Create(TModel createEntity)
        {
            // The entity comes first and the token second here and in Update, the reverse of Get
            // and Delete.
            return await CreateS(createEntity, httpJwtToken);
        }

        public async Task<StatisticsContainer<TModel>> Update(TModel updateEntity)
        {
            return await UpdateS(updateEntity, httpJwtToken);
        }

        public async Task<StatisticsContainer<TModel>> Delete(string encryptedID)
        {
            // Takes the token first and then the id, the same order as Get.
            return await DeleteS(httpJwtToken, encryptedID);
        }
    }
}
