/*
 * Wraps the generic ApiController for PublicCustomerContact models. Each public method passes the
 * caller's JWT and its arguments straight to a base helper (GetS, List, CreateS or UpdateS) and
 * awaits the result, adding no logic of its own. No state is kept beyond what the constructor
 * forwards to the base.
 */
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Bravarel.Client.Factories;
using Bravarel.Client.Model;
using Bravarel.Client.Model.Customers;
using Bravarel.Client.Registration;
using Bravarel.Data.Customers;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using PublicCustomerContact = Bravarel.Client.Model.Customers.PublicCustomerContact;

namespace Bravarel.Client.Controllers
{
    public class PublicCustomerContactController : ApiController<PublicCustomerContact>
    {
        /// <summary>
        /// Unlike the sibling controllers, this one passes no route name and uses the base's
        /// five-argument overload, so the base's default naming applies.
        /// </summary>
        public PublicCustomerContactController(IServiceProvider serviceProvider,
                                               PerformanceClientOptions performanceClientOptions,
                                               IHttpClientFactory httpClientFactory,
                                               UrlFactory urlFactory,
                                               Func<string, JsonSerializerSettings> serializerSnapshot)
            : base(serviceProvider,
                   performanceClientOptions,
                   httpClientFactory,
                   urlFactory,
                   serializerSnapshot)
        { }

        /// <summary>
        /// Get the public customer contact information
        /// by its encrypted identifier.
        /// </summary>
        /// <param name="jwtToken"></param>
        /// <param name="encryptedID"></param>
        /// <returns></returns>
        public async Task<StatisticsContainer<PublicCustomerContact>> Get(string jwtToken, string encryptedID)
            => await GetS(jwtToken, encryptedID);

        /// <summary>
        /// Paging goes out as the startPage and pageSize query-string values, with the ints handed
        /// to QueryStringValue.Create as they are.
        /// </summary>
        public async Task<PagedResult<PublicCustomerContact>> List(string jwtToken, int startPage, int pageSize)
            => await List<PublicCustomerContact>(
                jwtToken,
                QueryStringValue.Create("startPage", startPage),
                QueryStringValue.Create("pageSize", pageSize));

        /// <summary>
        /// Create and Update take the model first and the token second, the reverse of Get and
        /// List.
        /// </summary>
        public async Task<StatisticsContainer<PublicCustomerContact>> Create(PublicCustomerContact customerContact, string jwtToken)
            => await CreateS(customerContact, jwtToken);

        /// <summary>
        /// The model goes to UpdateS unchanged, and the base's statistics wrapper is returned to
        /// the caller.
        /// </summary>
        public async Task<StatisticsContainer<PublicCustomerContact>> Update(PublicCustomerContact customerContact, string jwtToken)
            => await UpdateS(customerContact, jwtToken);
    }
}
