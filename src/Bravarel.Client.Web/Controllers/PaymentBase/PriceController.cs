/*
 * Lists, creates, updates and searches prices for a JWT-authenticated caller, with no get or
 * delete. The list and search methods build query-string arrays in which each key is the
 * parameter's own name.
 */
using Bravarel.Client.Controllers;
using Bravarel.Client.Factories;
using Bravarel.Client.Registration;
using Stripe;
using Bravarel.Data.Web.Payment;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace Bravarel.Client.Web.Controllers.PaymentBase
{
    /// <inheritdoc cref="PerformanceClient"/>
    public class PriceController : ApiController<Price>, IControllerAuthCreate<Price>, IControllerAuthUpdate<Price>
    {
        public PriceController(IServiceProvider serviceProvider, PerformanceClientOptions performanceClientOptions, IHttpClientFactory httpClientFactory, UrlFactory urlFactory, Func<string, Newtonsoft.Json.JsonSerializerSettings> serializerSnapshot, Microsoft.AspNetCore.Http.IHttpContextAccessor httpContextAccessor) : base(serviceProvider, performanceClientOptions, httpClientFactory, urlFactory, serializerSnapshot, httpContextAccessor)
        {
        }

        public Task<List<Price>> List(string jwtToken, bool active = true, string product = default)
        {
            // Keys here are lower-case "active" and "product", unlike the capitalised keys in the
            // plan list.
            var query = new List<QueryStringValue> { QueryStringValue.Create(nameof(active), active.ToString()) };

            if (product is object)
            {
                query.Add(QueryStringValue.Create(nameof(product), product));
            }

            return ListStripe<Price>(jwtToken, query.ToArray());
        }

        public Task<Price> Create(Price model, string jwtToken) => base.Create(model, jwtToken);

        public Task<Price> Update(Price model, string jwtToken) => base.Update(model, jwtToken);

        public async Task<Price> Search(string jwtToken, string query, long? limit, string page)
        {
            // Null, empty or whitespace-only queries are rejected before any request is built.
            if (string.IsNullOrWhiteSpace(query))
            {
                throw new ArgumentNullException(nameof(query));
            }

            var queryStringValues = new List<QueryStringValue>() { QueryStringValue.Create(nameof(query), query) };

            // Limit and page are sent only when given, and an empty page string still counts as
            // given. Search(jwt, "x", 10, null) sends query=x and limit=10.
            if (limit is long definedLimit)
            {
                queryStringValues.Add(QueryStringValue.Create(nameof(limit), definedLimit.ToString()));
            }

            if (page is string definedPage)
            {
                queryStringValues.Add(QueryStringValue.Create(nameof(page), definedPage));
            }

            // Sends a GET with no body to the "Search" action and returns only the entity,
            // discarding the response.
            var (response, entity) = await base.Send<Price>(HttpMethod.Get, nameof(Search), jwtToken, queryStringValues.ToArray());

            return entity;
        }
    }
}
