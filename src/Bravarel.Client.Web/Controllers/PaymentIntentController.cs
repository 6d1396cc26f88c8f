using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Bravarel.Client.Factories;
using Bravarel.Client.Registration;
using Bravarel.Client.Web.Controllers.PaymentBase;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace Bravarel.Client.Web.Controllers
{
    /// <summary>
    /// Payment intent calls, with the token from the current request passed to the base.
    /// </summary>
    public class PaymentIntentController : Bravarel.Client.Web.Controllers.PaymentBase.PaymentIntentController
    {
        private readonly IHttpContextAccessor _httpContextAccessor;

        private const string bearerPrefix = "Bearer ";
        /// <summary>
        /// Evaluated for each call. Every "Bearer " substring is stripped, and a missing header
        /// yields an empty string.
        /// </summary>
        protected string httpJwtToken => _httpContextAccessor.HttpContext.Request.Headers["Authorization"].ToString().Replace(bearerPrefix, string.Empty);

        public PaymentIntentController(IServiceProvider serviceProvider, PerformanceClientOptions performanceClientOptions, IHttpClientFactory httpClientFactory, UrlFactory urlFactory, Func<string, JsonSerializerSettings> serializerSnapshot, IHttpContextAccessor httpContextAccessor)
            : base(serviceProvider, performanceClientOptions, httpClientFactory, urlFactory, serializerSnapshot, httpContextAccessor) => _httpContextAccessor = httpContextAccessor;

        /// <summary>
        /// Gets a payment intent by id.
        /// </summary>
        /// <param name="id">The payment intent id.</param>
        /// <returns>The payment intent.</returns>
        public Task<Stripe.PaymentIntent> Get(string id) => Get(httpJwtToken, id);

        /// <summary>
        /// Gets a list of payment intents.
        /// </summary>
        /// <returns>The payment intents.</returns>
        public Task<List<Stripe.PaymentIntent>> List() => ListStripe(httpJwtToken);

        /// <summary>
        /// Gets a list of payment intents.
        /// </summary>
        /// <param name="customerId">The customer id.</param>
        /// <param name="created">The creation date.</param>
        public Task<List<Stripe.PaymentIntent>> List(string customerId = null, DateTime? created = null) => ListStripe<Stripe.PaymentIntent>(httpJwtToken, QueryStringValue.Create("customer", customerId), QueryStringValue.Create("created", created));

        /// <summary>
        /// Creates a payment intent.
        /// </summary>
        /// <param name="model">The new payment intent.</param>
        /// <returns>The created payment intent.</returns>
        public Task<Stripe.PaymentIntent> Create(Stripe.PaymentIntent model) => Create(model, httpJwtToken);

        /// <summary>
        /// Updates a payment intent.
        /// </summary>
        /// <param name="model">The existing payment intent.</param>
        /// <returns>The updated payment intent.</returns>
        public Task<Stripe.PaymentIntent> Update(Stripe.PaymentIntent model) => Update(model, httpJwtToken);

        /// <summary>
        /// Cancels a payment intent.
        /// </summary>
        /// <param name="id">The payment intent id.</param>
        /// <param name="reason">The reason for the cancellation.</param>
        /// <returns>The cancelled payment intent.</returns>
        public Task<Stripe.PaymentIntent> Cancel(string id, string reason) => Cancel(httpJwtToken, id, reason);
    }
}
