/*
 * Binds the payment-base card controller to the current HTTP request, so callers can get, list,
 * create, update and delete Stripe cards without handling a token. Each method puts the token
 * first, read from the Authorization header with "Bearer " removed, and forwards its other
 * arguments in the same order to the base overload.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Bravarel.Client.Factories;
using Bravarel.Client.Registration;
using Stripe;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace Bravarel.Client.Web.Controllers
{
    public class CardController : Bravarel.Client.Web.Controllers.PaymentBase.CardController
    {
        private readonly IHttpContextAccessor _httpContextAccessor;
        private const string bearerPrefix = "Bearer ";
        protected string httpJwtToken => _httpContextAccessor.HttpContext.Request.Headers["Authorization"].ToString().Replace(bearerPrefix, string.Empty);

        public CardController(IServiceProvider serviceProvider, PerformanceClientOptions performanceClientOptions, IHttpClientFactory httpClientFactory, UrlFactory urlFactory, Func<string, JsonSerializerSettings> serializerSnapshot, IHttpContextAccessor httpContextAccessor) : base(serviceProvider, performanceClientOptions, httpClientFactory, urlFactory, serializerSnapshot, httpContextAccessor)
        {
            _httpContextAccessor = httpContextAccessor;
        }

        /// <summary>
        /// Every card call is scoped by customerId, which follows directly after the token.
        /// </summary>
        public Task<Card> Get(string customerId, string id) => Get(httpJwtToken, customerId, id);
        /// <summary>
        /// limit, startingAfter and endingBefore are passed unchanged, so paging follows Stripe's
        /// list cursors; for example, startingAfter takes the id of the last card already seen.
        /// </summary>
        public Task<List<Card>> List(string customerId, long limit, string startingAfter, string endingBefore) => List(httpJwtToken, customerId, limit, startingAfter, endingBefore);
        public Task<Card> Create(string customerId, Card card) => Create(httpJwtToken, customerId, card);
        public Task<Card> Update(string customerId, Card card) => Update(httpJwtToken, customerId, card);
        public Task<Card> Delete(string customerId, string id) => Delete(httpJwtToken, customerId, id);
    }
}
