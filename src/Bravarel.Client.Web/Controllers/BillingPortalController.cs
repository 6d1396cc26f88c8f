/*
 * Binds the payment-base billing portal controller to the current HTTP request. CreateFlow reads
 * the bearer token from the request's Authorization header and forwards it, with the flow type and
 * an optional return URL, to the base overload that returns a Stripe billing portal Session. The
 * accessor is passed to the base constructor and also kept here for the token property.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Http;
using Newtonsoft.Json;
using Bravarel.Client.Factories;
using Bravarel.Client.Registration;
using Stripe;
using Stripe.BillingPortal;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Bravarel.Client.Web.Controllers
{
    public class BillingPortalController : Bravarel.Client.Web.Controllers.PaymentBase.BillingPortalController
    {
        private readonly IHttpContextAccessor _httpContextAccessor;
        private const string bearerPrefix = "Bearer ";
        protected string httpJwtToken => _httpContextAccessor.HttpContext.Request.Headers["Authorization"].ToString().Replace(bearerPrefix, string.Empty);

        public BillingPortalController(IServiceProvider serviceProvider, PerformanceClientOptions performanceClientOptions, IHttpClientFactory httpClientFactory, UrlFactory urlFactory, Func<string, JsonSerializerSettings> serializerSnapshot, IHttpContextAccessor httpContextAccessor) : base(serviceProvider, performanceClientOptions, httpClientFactory, urlFactory, serializerSnapshot, httpContextAccessor)
        {
            _httpContextAccessor = httpContextAccessor;
        }

        /// <summary>
        /// returnUrl defaults to null and is passed through as it is.
        /// </summary>
        public Task<Session> CreateFlow(Bravarel.Data.Account.FlowType flowType, string returnUrl = null) => CreateFlow(httpJwtToken, flowType, returnUrl);
    }
}
