/*
 * Handles subscription get, list, create and delete for a JWT-authenticated caller. It adds two
 * calls that post a SubscriptionChangeRequestModel: Update returns a Subscription, and
 * CalculateChanges returns a SubscriptionChangeResponseModel. Unlike the other payment
 * controllers, these two keep the HTTP response from Send. They pair the statistics read from it
 * with the entity in a StatisticsContainer.
 */
using Bravarel.Client.Controllers;
using Bravarel.Client.Factories;
using Bravarel.Client.Model;
using Bravarel.Client.Registration;
using Stripe;
using Bravarel.Data.Web.Payment;
using System.Collections.Generic;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Bravarel.Client.Extensions;

namespace Bravarel.Client.Web.Controllers.PaymentBase
{
    /// <inheritdoc cref="PerformanceClient"/>
    public class SubscriptionController : ApiController<Subscription>
    {
        public SubscriptionController(IServiceProvider serviceProvider, PerformanceClientOptions performanceClientOptions, IHttpClientFactory httpClientFactory, UrlFactory urlFactory, Func<string, Newtonsoft.Json.JsonSerializerSettings> serializerSnapshot, Microsoft.AspNetCore.Http.IHttpContextAccessor httpContextAccessor) : base(serviceProvider, performanceClientOptions, httpClientFactory, urlFactory, serializerSnapshot, httpContextAccessor)
        {
        }

        public Task<Subscription> Get(string jwtToken, string id)
        {
            return base.Get<Subscription>(jwtToken, QueryStringValue.Create("id", id));
        }

        public Task<List<Subscription>> List(string jwtToken)
        {
            return base.ListStripe(jwtToken);
        }

        /// <summary>
        /// All six filters are always sent and default to empty strings rather than null. A call
        /// with just a token binds to the overload above instead.
        /// </summary>
        public Task<List<Subscription>> List(string jwtToken, string collectionMethod = "", string customer = "", string plan = "", string price = "", string status = "", string testClock = "")
        {
            return base.ListStripe<Subscription>(jwtToken, QueryStringValue.Create(nameof(collectionMethod), collectionMethod),
                QueryStringValue.Create(nameof(customer), customer),
                QueryStringValue.Create(nameof(plan), plan),
                QueryStringValue.Create(nameof(price), price),
                 QueryStringValue.Create(nameof(status), status),
                QueryStringValue.Create(nameof(testClock), testClock));
        }

        public Task<Subscription> Create(Subscription model, string jwtToken) => base.Create(model, jwtToken);

        public async Task<StatisticsContainer<Subscription>> Update(SubscriptionChangeRequestModel model, string jwtToken)
        {
            // Posts to the "Update" action instead of calling base.Update, because the body is a
            // change request rather than a Subscription.
            var (response, entity) = await base.Send<Subscription>(HttpMethod.Post, nameof(Update), model, jwtToken);

            // GetStatistics is read from the response, so the statistics travel with the returned
            // subscription in one container.
            return new StatisticsContainer<Subscription>(response.GetStatistics(), entity);
        }

        public async Task<StatisticsContainer<SubscriptionChangeResponseModel>> CalculateChanges(SubscriptionChangeRequestModel model, string jwtToken)
        {
            // Follows the same pattern as Update, posted to "CalculateChanges", but deserialized
            // as a SubscriptionChangeResponseModel.
            var (response, entity) = await base.Send<SubscriptionChangeResponseModel>(HttpMethod.Post, nameof(CalculateChanges), model, jwtToken);

            return new StatisticsContainer<SubscriptionChangeResponseModel>(response.GetStatistics(), entity);
        }

        public Task<Subscription> Delete(string jwtToken, string id)
        {
            return base.Delete(jwtToken, QueryStringValue.Create("id", id));
        }
    }
}
