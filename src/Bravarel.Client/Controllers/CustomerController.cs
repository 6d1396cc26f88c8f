/*
 * Client-side wrapper for the Customer endpoints. Every method passes the JWT and its inputs to a
 * helper inherited from ApiController<Customer> and returns that helper's awaited result. Reads
 * come back as either a PagedResult or a StatisticsContainer. GetByID and Balance are the only
 * calls here that name their action explicitly, through SendS with an action string.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using System.Collections.Generic;
using System.Net.Mime;
using Microsoft.AspNetCore.Http;

using Bravarel.Client.Model;
using Bravarel.Client.Exceptions;
using Bravarel.Client.Factories;
using Bravarel.Client.Model.Customers;
using Microsoft.AspNetCore.Http.Features;
using Bravarel.Client.Registration;
using Newtonsoft.Json;
using Stripe;
using Customer = Bravarel.Client.Model.Customers.Customer;

namespace Bravarel.Client.Controllers
{
    public class CustomerController : ApiController<Customer>
    {
        public CustomerController(IServiceProvider serviceProvider, PerformanceClientOptions performanceClientOptions, IHttpClientFactory httpClientFactory, UrlFactory urlFactory, Func<string, JsonSerializerSettings> serializerSnapshot)
         : base(serviceProvider, performanceClientOptions, httpClientFactory, urlFactory, serializerSnapshot)
        {
        }

        /// <summary>
        /// Unlike the other list calls in these controllers, this one passes the page numbers as
        /// plain ints with a trailing true, instead of building QueryStringValue pairs.
        /// </summary>
        public async Task<PagedResult<Customer>> List(string jwtToken, int startPage, int pageSize) => 
            await List<Customer>(jwtToken, startPage, pageSize, true);

        /// <summary>
        /// The page values are turned into strings before being wrapped, so startPage 1 and
        /// pageSize 20 become the query values "1" and "20" alongside searchTerm.
        /// </summary>
        public async Task<PagedResult<Customer>> Search(string jwtToken, string searchTerm, int startPage, int pageSize) =>
            await Search<Customer>(jwtToken,
                QueryStringValue.Create("searchTerm", searchTerm), 
                QueryStringValue.Create("startPage", startPage.ToString()),
                QueryStringValue.Create("pageSize", pageSize.ToString()));

        /// <summary>
        /// No identifier is sent beyond the token itself.
        /// </summary>
        public async Task<StatisticsContainer<Customer>> Get(string jwtToken) =>
            await GetS(jwtToken);

        /// <summary>
        /// The two null arguments sit before the token in SendS's parameter list, and the ID
        /// travels only as the id query value on a GET to the GetByID action.
        /// </summary>
        public async Task<StatisticsContainer<Customer>> GetByID(string jwtToken, string id) =>
            await SendS<Customer>(HttpMethod.Get, "GetByID", null, null, jwtToken, QueryStringValue.Create("id", id));

        /// <summary>
        /// The result is typed as decimal, and this overload has a single null before the token, so
        /// no query values are added.
        /// </summary>
        public async Task<StatisticsContainer<decimal>> Balance(string jwtToken) =>
            await SendS<decimal>(HttpMethod.Get,  "Balance", null, jwtToken);

        public async Task<StatisticsContainer<Customer>> Create(Customer customer, string jwtToken) =>
            await CreateS(customer, jwtToken);

        public async Task<StatisticsContainer<Customer>> Update(Customer customer, string jwtToken) =>
            await UpdateS(customer, jwtToken);

    }
}
