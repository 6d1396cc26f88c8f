/*
 * Wraps payment intent get, list, create, update and cancel around ApiController<PaymentIntent>.
 * Most members are expression-bodied and return the base task directly. Cancel instead calls Send
 * with the DELETE method and a "Cancel" action name, and returns only the entity.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Bravarel.Client.Controllers;
using Bravarel.Client.Factories;
using Bravarel.Client.Registration;
using System;
using System.Net.Http;
using Stripe;

namespace Bravarel.Client.Web.Controllers.PaymentBase
{
    public class PaymentIntentController : ApiController<PaymentIntent>, IControllerCRULStripe<PaymentIntent>
    {
        public PaymentIntentController(
            IServiceProvider serviceProvider,
            PerformanceClientOptions performanceClientOptions,
            IHttpClientFactory httpClientFactory,
            UrlFactory urlFactory,
            Func<string, JsonSerializerSettings> serializerSnapshot,
            IHttpContextAccessor httpContextAccessor)
            : base(
                   serviceProvider,
                   performanceClientOptions,
                   httpClientFactory,
                   urlFactory,
                   serializerSnapshot,
                   httpContextAccessor)
        { }
        /// <summary>
        /// Looks up a payment intent by a single "id" query pair through the generic Get.
        /// </summary>
        public Task<PaymentIntent> Get(string jwtToken, string id)
            => Get<PaymentIntent>(jwtToken,
                QueryStringValue.Create(nameof(id), id));
        /// <summary>
        /// Sends no filters or paging values, only the token.
        /// </summary>
        public Task<List<PaymentIntent>> List(string jwtToken)
            => ListStripe(jwtToken);

        /// <summary>
        /// The model goes to the base Create as is; nothing is added to the query.
        /// </summary>
        public Task<PaymentIntent> Create(PaymentIntent model, string jwtToken)
            => base.Create(model, jwtToken);

        public Task<PaymentIntent> Update(PaymentIntent model, string jwtToken)
            => base.Update(model, jwtToken);

        public async Task<PaymentIntent> Cancel(string jwtToken, string id, string reason)
        {
            // Cancel sends HttpMethod.Delete with the action name "Cancel". The reason is passed
            // as Send's third argument, and the response half of the returned tuple is dropped.
            var (response, entity) = await Send<PaymentIntent>(HttpMethod.Delete, "Cancel", reason, jwtToken, QueryStringValue.Create("id", id));
            return entity;
        }

    }

}
