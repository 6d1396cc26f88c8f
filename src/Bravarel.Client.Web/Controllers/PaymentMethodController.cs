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
    /// Payment method calls, with the token from the current request passed to the base.
    /// </summary>
    public class PaymentMethodController : Bravarel.Client.Web.Controllers.PaymentBase.PaymentMethodController
    {
        private readonly IHttpContextAccessor _httpContextAccessor;

        private const string bearerPrefix = "Bearer ";
        /// <summary>
        /// Evaluated for each call. Every "Bearer " substring is stripped, and a missing header
        /// yields an empty string.
        /// </summary>
        protected string httpJwtToken => _httpContextAccessor.HttpContext.Request.Headers["Authorization"].ToString().Replace(bearerPrefix, string.Empty);

        public PaymentMethodController(IServiceProvider serviceProvider, PerformanceClientOptions performanceClientOptions, IHttpClientFactory httpClientFactory, UrlFactory urlFactory, Func<string, JsonSerializerSettings> serializerSnapshot, IHttpContextAccessor httpContextAccessor)
            : base(serviceProvider, performanceClientOptions, httpClientFactory, urlFactory, serializerSnapshot, httpContextAccessor) => _httpContextAccessor = httpContextAccessor;

        /// <summary>
        /// Gets the customer payment method by id.
        /// </summary>
        /// <param name="id">The payment method id.</param>
        /// <returns>The payment method.</returns>
        public Task<Stripe.PaymentMethod> Get(string id) => Get(httpJwtToken, id);

        /// <summary>
        /// Gets a list of payment methods.
        /// </summary>
        /// <returns>The payment methods.</returns>
        public Task<List<Stripe.PaymentMethod>> List() => base.List(httpJwtToken);

        /// <summary>
        /// Gets a list of payment methods.
        /// </summary>
        /// <param name="customer">The customer to fetch the payment methods for.</param>
        /// <param name="type">The payment method type.</param>
        /// <returns>The payment methods.</returns>
        public Task<List<Stripe.PaymentMethod>> List(string customer = null, string type = null) => List(httpJwtToken, customer, type);

        /// <summary>
        /// Creates the customer payment method.
        /// </summary>
        /// <param name="model">The new customer payment method model.</param>
        /// <returns>The created payment method.</returns>
        public Task<Stripe.PaymentMethod> Create(Stripe.PaymentMethod model) => Create(model, httpJwtToken);

        /// <summary>
        /// Updates the customer payment method.
        /// </summary>
        /// <param name="model">The existing customer payment method model.</param>
        /// <returns>The updated payment method.</returns>
        public Task<Stripe.PaymentMethod> Update(Stripe.PaymentMethod model) => Update(model, httpJwtToken);

        /// <summary>
        /// Attaches the payment method to a customer.
        /// </summary>
        /// <param name="id">The payment method id.</param>
        /// <param name="model">The attach options.</param>
        /// <returns>The attached payment method.</returns>
        public Task<Stripe.PaymentMethod> Attach(string id, Stripe.PaymentMethodAttachOptions model) => Attach(httpJwtToken, id, model);

        /// <summary>
        /// Detaches the payment method from its customer.
        /// </summary>
        /// <param name="id">The payment method id.</param>
        /// <returns>The detached payment method.</returns>
        public Task<Stripe.PaymentMethod> Detach(string id) => Detach(httpJwtToken, id);
    }
}
