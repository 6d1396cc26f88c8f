/*
 * Forwards subscription get, list, create, update, change calculation and delete to the inherited
 * PaymentBase.SubscriptionController, with the bearer token read from the current request's
 * Authorization header. Get, List, Create and Delete return Stripe types directly. Update and
 * CalculateChanges take a SubscriptionChangeRequestModel and return StatisticsContainer results.
 */
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Bravarel.Client.Factories;
using Bravarel.Client.Model;
using Bravarel.Client.Registration;
using Bravarel.Data.Web.Payment;
using Stripe;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace Bravarel.Client.Web.Controllers
{
    public class SubscriptionController : PaymentBase.SubscriptionController
    {
        private readonly IHttpContextAccessor _httpContextAccessor;
        private const string bearerPrefix = "Bearer ";
        /// <summary>
        /// Replace strips every "Bearer " occurrence, and a missing header gives an empty token.
        /// </summary>
        protected string httpJwtToken => _httpContextAccessor.HttpContext.Request.Headers["Authorization"].ToString().Replace(bearerPrefix, string.Empty);
        public SubscriptionController(IServiceProvider serviceProvider, PerformanceClientOptions performanceClientOptions, IHttpClientFactory httpClientFactory, UrlFactory urlFactory,
            Func<string, JsonSerializerSettings> serializerSnapshot,
                IHttpContextAccessor httpContextAccessor)
            : base(serviceProvider, performanceClientOptions, httpClientFactory, urlFactory, serializerSnapshot, httpContextAccessor) 
        {
            this._httpContextAccessor = httpContextAccessor;
        }

        public Task<Subscription> Get(string id) => base.Get(httpJwtToken, id);

        /// <summary>
        /// A bare List() binds here, not to the overload with defaults. It calls a base List that
        /// takes five empty filter strings rather than six.
        /// </summary>
        public Task<List<Subscription>> List() => base.List(httpJwtToken, "", "", "", "", "");

        public Task<List<Subscription>> List(string collectionMethod = "", string customer = "", string plan = "", string price = "", string status = "", string testClock = "")
            => base.List(httpJwtToken, collectionMethod, customer, plan, price, status, testClock);

        public Task<Subscription> Create(Subscription model) => base.Create(model, httpJwtToken);

        public Task<StatisticsContainer<Subscription>> Update(SubscriptionChangeRequestModel model) => base.Update(model, httpJwtToken);

        /// <summary>
        /// Takes the same request model as Update, but the base answers with a
        /// SubscriptionChangeResponseModel.
        /// </summary>
        public Task<StatisticsContainer<SubscriptionChangeResponseModel>> CalculateChanges(SubscriptionChangeRequestModel model) => base.CalculateChanges(model, httpJwtToken);

        public Task<Subscription> Delete(string id) => base.Delete(httpJwtToken, id);
    }
}
