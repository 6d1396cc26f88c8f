/*
 * Sends payment method requests for a JWT-authenticated caller through the ApiController base:
 * get, create, update, list, Attach and Detach. Each id travels as an "id" query-string value.
 * Attach and Detach return only the deserialized entity from Send and drop the response.
 */
using Bravarel.Client.Controllers;
using Bravarel.Client.Factories;
using Bravarel.Client.Registration;
using Stripe;
using Bravarel.Data.Web.Payment;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace Bravarel.Client.Web.Controllers.PaymentBase
{
    /// <inheritdoc cref="PerformanceClient"/>
    public class PaymentMethodController : ApiController<PaymentMethod>, IControllerCRULStripe<PaymentMethod>
    {
        /// <summary>
        /// Passes every dependency straight to the base, so this class holds no state of its own.
        /// </summary>
        public PaymentMethodController(IServiceProvider serviceProvider, PerformanceClientOptions performanceClientOptions, IHttpClientFactory httpClientFactory, UrlFactory urlFactory, Func<string, Newtonsoft.Json.JsonSerializerSettings> serializerSnapshot, Microsoft.AspNetCore.Http.IHttpContextAccessor httpContextAccessor) : base(serviceProvider, performanceClientOptions, httpClientFactory, urlFactory, serializerSnapshot, httpContextAccessor)
        {

        }

        public Task<PaymentMethod> Get(string jwtToken, string id)
        {
            return base.Get<PaymentMethod>(jwtToken, QueryStringValue.Create("id", id));
        }

        public async Task<PaymentMethod> Create(PaymentMethod model, string jwtToken) => await base.Create(model, jwtToken);
        public async Task<PaymentMethod> Update(PaymentMethod model, string jwtToken) => await base.Update(model, jwtToken);


        public async Task<PaymentMethod> Attach(string jwtToken, string id, PaymentMethodAttachOptions model)
        {
            // Posts the attach options as the body to the action named "Attach", with the id in
            // the query string.
            var (response, entity) = await base.Send<PaymentMethod>(HttpMethod.Post, nameof(Attach), model, jwtToken, QueryStringValue.Create("id", id));

            return entity;
        }

        public async Task<PaymentMethod> Detach(string jwtToken, string id)
        {
            // Uses PUT with no body, so only the id in the query string selects the method.
            var (response, entity) = await base.Send<PaymentMethod>(HttpMethod.Put, nameof(Detach), null, jwtToken, QueryStringValue.Create("id", id));

            return entity;
        }

        public async Task<List<PaymentMethod>> List(string jwtToken)
        {
            return await base.ListStripe(jwtToken);
        }

        /// <summary>
        /// Both filters are always sent, even when null. A call with only a token binds to the
        /// one-argument overload above, because C# prefers the overload that needs no default
        /// arguments.
        /// </summary>
        public async Task<List<PaymentMethod>> List(string jwtToken, string customer = default, string type = default)
        {
            return await ListStripe<PaymentMethod>(jwtToken, QueryStringValue.Create("customer", customer), QueryStringValue.Create("type", type));
        }
    }
}
