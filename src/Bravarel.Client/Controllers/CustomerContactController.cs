/*
 * Wraps the CustomerContact endpoints of a remote API as thin async calls. Each public method
 * forwards its arguments, including the caller's JWT, to a helper inherited from
 * ApiController<CustomerContact> and awaits the result. The class keeps no state of its own, and
 * every dependency is handed straight to the base constructor.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using System.Collections.Generic;
using System.Net.Mime;
using Bravarel.Client.Model;
using Bravarel.Client.Exceptions;
using Bravarel.Client.Factories;
using Microsoft.AspNetCore.Http;
using Bravarel.Client.Model.Environments;
using Bravarel.Client.Model.Customers;
using Newtonsoft.Json;
using Bravarel.Client.Registration;
using Stripe;

namespace Bravarel.Client.Controllers
{
    public class CustomerContactController : ApiController<CustomerContact>
    {
        /// <summary>
        /// All five dependencies pass unchanged to the base class, so their lifetime is decided by
        /// whoever builds this controller.
        /// </summary>
        public CustomerContactController(IServiceProvider serviceProvider, PerformanceClientOptions performanceClientOptions, IHttpClientFactory httpClientFactory, UrlFactory urlFactory, Func<string, JsonSerializerSettings> serializerSnapshot)
         : base(serviceProvider, performanceClientOptions, httpClientFactory, urlFactory, serializerSnapshot)
        {
        }

        
            /// <summary>
            /// The token comes first and the ID second, matching GetS;
            /// ProblemDescriptionController.Get takes them the other way round.
            /// </summary>
            public async Task<StatisticsContainer<CustomerContact>> Get(string jwtToken, string encryptedID) =>
            await GetS(jwtToken, encryptedID);

        /// <summary>
        /// Paging values are sent as named query-string pairs built straight from the ints, for
        /// example startPage=2 and pageSize=25.
        /// </summary>
        public async Task<PagedResult<CustomerContact>> List(string jwtToken, int startPage, int pageSize) =>
            await List<CustomerContact>(jwtToken, QueryStringValue.Create("startPage", startPage), QueryStringValue.Create("pageSize", pageSize));

        public async Task<StatisticsContainer<CustomerContact>> Create(CustomerContact customerContact, string jwtToken) =>
            await CreateS(customerContact, jwtToken);

        public async Task<StatisticsContainer<CustomerContact>> Update(CustomerContact customerContact, string jwtToken) =>
            await UpdateS(customerContact, jwtToken);
    }
}
