/*
 * Wraps Plan requests for a JWT-authenticated caller on the ApiController base: get and delete by
 * id, create, update and list. The filtered list builds its own query-string array.
 */
using Bravarel.Client.Controllers;
using Bravarel.Client.Factories;
using Bravarel.Client.Registration;
using Stripe;
using Bravarel.Data.Web.Payment;
using System.Collections.Generic;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Bravarel.Client.Web.Controllers.PaymentBase
{
    /// <inheritdoc cref="PerformanceClient"/>
    public class PlanController : ApiController<Plan>, IControllerCRUDLStripe<Plan>
    {
        public PlanController(IServiceProvider serviceProvider, PerformanceClientOptions performanceClientOptions, IHttpClientFactory httpClientFactory, UrlFactory urlFactory, Func<string, Newtonsoft.Json.JsonSerializerSettings> serializerSnapshot, Microsoft.AspNetCore.Http.IHttpContextAccessor httpContextAccessor) : base(serviceProvider, performanceClientOptions, httpClientFactory, urlFactory, serializerSnapshot, httpContextAccessor)
        {
        }

        public Task<Plan> Get(string jwtToken, string id)
        {
            return base.Get<Plan>(jwtToken, QueryStringValue.Create("id", id));
        }

        public Task<List<Plan>> List(string jwtToken)
        {
            return base.ListStripe(jwtToken);
        }

        /// <summary>
        /// List(jwt) alone binds to the one-argument overload, so this one is reached only when at
        /// least one filter is given.
        /// </summary>
        public Task<List<Plan>> List(string jwtToken, bool Active = true, string Product = null)
        {
            // Active is always sent under the key "Active", taken from the parameter name, as
            // "True" or "False" from bool.ToString.
            var query = new List<QueryStringValue> { QueryStringValue.Create(nameof(Active), Active.ToString()) };

            // Product is added only when not null, so an empty string still goes out. List(jwt,
            // false, "p1") sends Active=False and Product=p1.
            if (Product is object)
            {
                query.Add(QueryStringValue.Create(nameof(Product), Product));
            }

            return ListStripe<Plan>(jwtToken, query.ToArray());
        }

        public Task<Plan> Create(Plan plan, string jwtToken) => base.Create(plan, jwtToken);

        public Task<Plan> Update(Plan plan, string jwtToken) => base.Update(plan, jwtToken);

        public Task<Plan> Delete(string jwtToken, string id)
        {
            return base.Delete(jwtToken, QueryStringValue.Create("id", id));
        }
    }
}
