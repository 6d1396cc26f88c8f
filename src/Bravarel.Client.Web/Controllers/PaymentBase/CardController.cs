/*
 * Wraps card operations that are scoped to a customer. Each method packs its arguments into
 * QueryStringValue pairs and hands them to the inherited ApiController<Card> helpers, returning
 * whatever those helpers produce. Every operation carries customerId, so a card is always
 * addressed through its owning customer. Query keys come from nameof on the parameters, so
 * renaming a parameter also renames the key that is sent.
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
    public class CardController : ApiController<Card>
    {
        /// <summary>
        /// Keeps no state of its own; all six dependencies go unchanged to the base constructor.
        /// </summary>
        public CardController(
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
        public async Task<Card> Get(string jwtToken, string customerId, string id)
        {
            // Uses the generic Get with explicit query pairs because the lookup needs both
            // customerId and id, not the id alone.
            return await Get<Card>(jwtToken,
                QueryStringValue.Create(nameof(customerId), customerId), 
                QueryStringValue.Create(nameof(id),id));
        }

        public async Task<List<Card>> List(string jwtToken, string customerId, long limit, string startingAfter, string endingBefore)
        {
            // All four paging values are always passed, even when startingAfter or endingBefore is
            // null. The limit is turned into text by interpolation, so 10 becomes "10".
            return await this.ListStripe<Card>(jwtToken,
                QueryStringValue.Create(nameof(customerId), customerId),
                QueryStringValue.Create(nameof(limit), $"{limit}"),
                QueryStringValue.Create(nameof(startingAfter), startingAfter),
                QueryStringValue.Create(nameof(endingBefore), endingBefore));
        }



        public async Task<Card> Create(string jwtToken, string customerId, Card card)
        {
            // The card travels as the model argument, while customerId goes as a query pair.
            return await base.Create(card, jwtToken,
                QueryStringValue.Create(nameof(customerId), customerId));
        }

        public async Task<Card> Update(string jwtToken, string customerId, Card card)
        {
            return await base.Update(card, jwtToken,
                QueryStringValue.Create(nameof(customerId), customerId));
        }

        public async Task<Card> Delete(string jwtToken, string customerId, string id)
        {
            // Deleting needs both the owning customerId and the card id, in that order of pairs.
            return await base.Delete(jwtToken,
                QueryStringValue.Create(nameof(customerId), customerId),
                QueryStringValue.Create(nameof(id), id));
        }

    }
}
