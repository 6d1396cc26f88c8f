/*
 * Fetches a Stripe tax calculation for a subscription from the remote API. The subscription and
 * the calculation come back together as one tuple. A non-success HTTP status is turned into an
 * exception that carries the response body.
 */
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Bravarel.Client.Registration;
using Stripe;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Bravarel.Client.Web.Controllers.PaymentBase
{
    public class CalculationController : ApiController<Stripe.Tax.Calculation>
    {
        /// <summary>
        /// The base constructor receives null as its final argument, where BillingPortalController
        /// passes its own class name.
        /// </summary>
        public CalculationController(
            IServiceProvider serviceProvider,
            PerformanceClientOptions performanceClientOptions,
            IHttpClientFactory httpClientFactory,
            Factories.UrlFactory urlFactory,
            Func<string, Newtonsoft.Json.JsonSerializerSettings> serializerSnapshot,
            IHttpContextAccessor httpContextAccessor
            ) : 
            base(serviceProvider, performanceClientOptions, httpClientFactory, urlFactory, serializerSnapshot, httpContextAccessor, null)
        {

        }

        /// <summary>
        /// This is a GET, so postBody is given explicitly as null. The subscription id travels as a
        /// query value, and the response body is deserialized into a named tuple of Subscription
        /// and Calculation.
        /// </summary>
        public async Task<(Subscription, Stripe.Tax.Calculation)> Calculate(string jwtToken, string subscriptionId)
        {

            (HttpResponseMessage responseMessage, (Subscription subscription, Stripe.Tax.Calculation calculation) responseModel) = await base.Send<(Subscription subscription, Stripe.Tax.Calculation calculation)>(
                    HttpMethod.Get,
                    action: nameof(Calculate),
                    postBody: null,
                    jwtToken,
                    QueryStringValue.Create(nameof(subscriptionId), subscriptionId)
            );

            // Callers receive the tuple only after a success status. Any other status throws
            // instead of returning a possibly empty model.
            if (!responseMessage.IsSuccessStatusCode)
            {
                string message = await responseMessage.Content.ReadAsStringAsync();
                // The exception message is the fixed prefix followed by the raw response body
                // text.
                throw new InvalidOperationException("Error getting tax calculation: " + message);
            }

            return responseModel;
        }
    }
}
