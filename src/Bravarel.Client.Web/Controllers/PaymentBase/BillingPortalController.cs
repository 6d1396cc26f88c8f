/*
 * Requests a Stripe billing portal session from the remote API over HTTP. It forwards the caller's
 * JWT and sends the flow type and return URL as query string values.
 */
using Microsoft.AspNetCore.Http;
using Bravarel.Client.Registration;
using Bravarel.Data.Account;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Bravarel.Client.Web.Controllers.PaymentBase
{
    public class BillingPortalController : ApiController<Stripe.BillingPortal.Session>
    {
        /// <summary>
        /// Unlike CalculationController, which passes null as the last base argument, this one
        /// passes its own class name.
        /// </summary>
        public BillingPortalController(
            IServiceProvider serviceProvider,
            PerformanceClientOptions performanceClientOptions,
            IHttpClientFactory httpClientFactory,
            Factories.UrlFactory urlFactory,
            Func<string, Newtonsoft.Json.JsonSerializerSettings> serializerSnapshot,
            IHttpContextAccessor httpContextAccessor
            ) : 
            base(serviceProvider, performanceClientOptions, httpClientFactory, urlFactory, serializerSnapshot, httpContextAccessor, nameof(BillingPortalController))
        {

        }

        /// <summary>
        /// The flow type is sent as its enum member name. Enum.GetName gives null for a value not
        /// defined in FlowType. returnUrl defaults to null and is still passed to
        /// QueryStringValue.Create.
        /// </summary>
        public async Task<Stripe.BillingPortal.Session> CreateFlow(string jwtToken, FlowType flowType, string returnUrl = null)
        {
            (HttpResponseMessage responseMessage, Stripe.BillingPortal.Session session) = await base.Send<Stripe.BillingPortal.Session>(
                    HttpMethod.Get,
                    action: nameof(CreateFlow),
                    jwtToken,
                    QueryStringValue.Create(nameof(flowType), Enum.GetName(typeof(FlowType), flowType)),
                    QueryStringValue.Create(nameof(returnUrl), returnUrl)
            );

            // The HTTP response message is not inspected, so the deserialized session is returned
            // whatever the status code was.
            return session;
        }
    }
}
