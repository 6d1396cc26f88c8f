/*
 * Gives invoices get, list, create, update, delete and an upcoming lookup, each delegating to
 * ApiController<Invoice> helpers. The plain operations reuse the base Get, Create, Update and
 * ListStripe. Delete and upcoming go through Send with an explicit HTTP method and action name,
 * and keep only the entity from the pair it returns. The filtered list builds its query from
 * whichever filters the caller supplied.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Bravarel.Client.Controllers;
using Bravarel.Client.Factories;
using Bravarel.Client.Registration;
using Stripe;

namespace Bravarel.Client.Web.Controllers.PaymentBase
{
    public class InvoiceController : ApiController<Invoice>, IControllerCRULStripe<Invoice>, IControllerAuthDeleteReason<Invoice>
    {
        public InvoiceController(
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
        public async Task<Invoice> Get(string jwtToken, string id)
        {
             return await base.Get(jwtToken, id);
        }

        /// <summary>
        /// A call with only a token binds here rather than to the filtered overload, because C#
        /// prefers the candidate that needs no default arguments.
        /// </summary>
        public async Task<List<Invoice>> List(string jwtToken)
        {
            return await this.ListStripe(jwtToken);
        }

        public Task<List<Invoice>> List(
            string jwtToken,
            string collectionMethod = null,
            string customerId = null,
            DateTime? dueDateExact = null,
            DateTime? greaterThan = null,
            DateTime? greaterThanOrEqual = null,
            DateTime? lessThan = null,
            DateTime? lessThanOrEqual = null,
            string status = null,
            string subscription = null)
        {
            // Only non-null filters become query pairs, in the fixed order collectionMethod,
            // customerId, status, subscription, then the five dates. For example, customerId
            // "cus_1" with status "open" alone gives an array holding exactly those two pairs, in
            // that order.
            var queryStringValues = new List<QueryStringValue>();
            if (collectionMethod != null)
                queryStringValues.Add(QueryStringValue.Create(nameof(collectionMethod), collectionMethod));
            if (customerId != null)
                queryStringValues.Add(QueryStringValue.Create(nameof(customerId), customerId));
            if (status != null)
                queryStringValues.Add(QueryStringValue.Create(nameof(status), status));
            if (subscription != null)
                queryStringValues.Add(QueryStringValue.Create(nameof(subscription), subscription));
            if (dueDateExact != null)
                queryStringValues.Add(QueryStringValue.Create(nameof(dueDateExact), dueDateExact.ToString()));
            if (greaterThan != null)
                queryStringValues.Add(QueryStringValue.Create(nameof(greaterThan), greaterThan.ToString()));
            if (greaterThanOrEqual != null)
                queryStringValues.Add(QueryStringValue.Create(nameof(greaterThanOrEqual), greaterThanOrEqual.ToString()));
            if (lessThan != null)
                queryStringValues.Add(QueryStringValue.Create(nameof(lessThan), lessThan.ToString()));
            if (lessThanOrEqual != null)
                queryStringValues.Add(QueryStringValue.Create(nameof(lessThanOrEqual), lessThanOrEqual.ToString()));

            // An empty array is passed when no filter was given, leaving just the token.
            return this.ListStripe<Invoice>(jwtToken, queryStringValues.ToArray());
        }

        public async Task<Invoice> Create(Invoice model, string jwtToken)
        {
            return await base.Create(model, jwtToken);
        }

        public async Task<Invoice> Update(Invoice model, string jwtToken)
        {
            return await base.Update(model, jwtToken);
        }

        public async Task<Invoice> Delete(string jwtToken, string id, string reason)

        {
            // The action name is the literal "Delete". The reason goes to Send as its third
            // argument, and the HTTP response half of the tuple is discarded.
            var (response, entity) = await Send<Invoice>(HttpMethod.Delete, "Delete", reason, jwtToken, QueryStringValue.Create("id", id));
            return entity;
        }
        public async Task<Invoice> Upcoming(string jwtToken, string customerId, string reason)
        {
            // customerId is sent under the query key "id", not "customerId", and null takes the
            // argument slot where Delete passes its reason.
            var (response, entity) = await Send<Invoice>(HttpMethod.Get, nameof(Upcoming), null, jwtToken, QueryStringValue.Create("id", customerId));
            return entity;
        }
    }

}
