/*
 * Covers product get, filtered list, create, update and delete for a JWT-authenticated caller over
 * the ApiController base. The list method turns each optional filter into a query-string value
 * only when it carries something.
 */
using Bravarel.Client.Controllers;
using Bravarel.Client.Factories;
using Bravarel.Client.Registration;
using Stripe;
using Bravarel.Data.Web.Payment;
using System.Collections.Generic;
using System;
using System.Threading.Tasks;

namespace Bravarel.Client.Web.Controllers.PaymentBase
{
    /// <inheritdoc cref="PerformanceClient"/>
    public class ProductController : ApiController<Product>
    {
        public ProductController(IServiceProvider serviceProvider, PerformanceClientOptions performanceClientOptions, System.Net.Http.IHttpClientFactory httpClientFactory, UrlFactory urlFactory, Func<string, Newtonsoft.Json.JsonSerializerSettings> serializerSnapshot, Microsoft.AspNetCore.Http.IHttpContextAccessor httpContextAccessor) : base(serviceProvider, performanceClientOptions, httpClientFactory, urlFactory, serializerSnapshot, httpContextAccessor)
        {
        }

        public async Task<Product> Get(string jwtToken, string id)
        {
            // Hands the raw id string to the base generic Get, rather than a QueryStringValue as
            // Delete here and the other controllers' getters do.
            return await Get<Product>(jwtToken, id);
        }

        public Task<List<Product>> List(string jwtToken, bool active = true, List<string> ids = null, bool? shippable = null, string type = null, string url = null)
        {
            // Capacity 5 matches the most entries that can be added: active plus four optional
            // filters.
            var queryStringValues = new List<QueryStringValue>(5);

            queryStringValues.Add(QueryStringValue.Create(nameof(active), active.ToString()));

            // Null or empty id lists are skipped. Otherwise the ids are comma-joined, so ["a",
            // "b"] becomes ids=a,b.
            if (ids is object && ids.Count > 0)
            {
                queryStringValues.Add(QueryStringValue.Create(nameof(ids), string.Join(",", ids)));
            }

            // A false value is still sent, as "False"; only null is skipped.
            if (shippable is bool definedShippable)
            {
                queryStringValues.Add(QueryStringValue.Create(nameof(shippable), definedShippable.ToString()));
            }

            // Unlike shippable, type and url are dropped when empty or whitespace as well as when
            // null.
            if (!string.IsNullOrWhiteSpace(type))
            {
                queryStringValues.Add(QueryStringValue.Create(nameof(type), type));
            }

            if (!string.IsNullOrWhiteSpace(url))
            {
                queryStringValues.Add(QueryStringValue.Create(nameof(url), url));
            }

            return ListStripe<Product>(jwtToken, queryStringValues.ToArray());
        }

        public Task<Product> Create(Product model, string jwtToken) => base.Create(model, jwtToken);

        public Task<Product> Update(Product model, string jwtToken) => base.Update(model, jwtToken);

        public Task<Product> Delete(string jwtToken, string id)
        {
            return base.Delete(jwtToken, QueryStringValue.Create("id", id));
        }
    }
}
