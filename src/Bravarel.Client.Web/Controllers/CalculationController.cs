/*
 * Binds the payment-base tax calculation controller to the current HTTP request. Calculate takes
 * only a subscription id, supplies the bearer token from the request's Authorization header, and
 * returns the base overload's pair of a Stripe subscription and its tax calculation.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Http;
using Newtonsoft.Json;
using Bravarel.Client.Factories;
using Bravarel.Client.Registration;
using Stripe;
using Stripe.Tax;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Bravarel.Client.Web.Controllers
{
    public class CalculationController : Bravarel.Client.Web.Controllers.PaymentBase.CalculationController
    {
        private readonly IHttpContextAccessor _httpContextAccessor;
        private const string bearerPrefix = "Bearer ";
        protected string httpJwtToken => _httpContextAccessor.HttpContext.Request.Headers["Authorization"].ToString().Replace(bearerPrefix, string.Empty);

        public CalculationController(IServiceProvider serviceProvider, PerformanceClientOptions performanceClientOptions, IHttpClientFactory httpClientFactory, UrlFactory urlFactory, Func<string, JsonSerializerSettings> serializerSnapshot, IHttpContextAccessor httpContextAccessor) : base(serviceProvider, performanceClientOptions, httpClientFactory, urlFactory, serializerSnapshot, httpContextAccessor)
        {
            _httpContextAccessor = httpContextAccessor;
        }

        /// <summary>
        /// The tuple is passed back exactly as the base returns it; nothing here reads or checks
        /// either part.
        /// </summary>
        public Task<(Subscription, Calculation)> Calculate(string subscriptionId) => Calculate(httpJwtToken, subscriptionId);
    }
}
