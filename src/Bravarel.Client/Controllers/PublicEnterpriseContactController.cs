using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Bravarel.Client.Factories;
using Bravarel.Client.Model;
using Bravarel.Client.Model.Customers;
using Bravarel.Client.Registration;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Bravarel.Client.Controllers
{
    /// <summary>
    /// The client type is named for public enterprise contacts, but it routes to the enterprise
    /// contact controller given as the base name.
    /// </summary>
    public class PublicEnterpriseContactController : ApiController<EnterpriseContact>
    {
        /// <summary>
        /// Passing "EnterpriseContactController" makes every call target that controller's
        /// route rather than one derived from this class name.
        /// </summary>
        public PublicEnterpriseContactController(
            IServiceProvider serviceProvider,
            PerformanceClientOptions performanceClientOptions,
            IHttpClientFactory httpClientFactory,
            UrlFactory urlFactory,
            Func<string, JsonSerializerSettings> serializerSnapshot)
            : base(serviceProvider,
                   performanceClientOptions,
                   httpClientFactory,
                   urlFactory,
                   serializerSnapshot,
                   "EnterpriseContactController")
        { }

        /// <summary>
        /// Get the enterprise contact by piping through to the
        /// enterprise contact controller in the API.
        /// </summary>
        /// <param name="jwtToken"></param>
        /// <param name="encryptedID"></param>
        /// <returns></returns>
        public async Task<StatisticsContainer<EnterpriseContact>> Get(string jwtToken, string encryptedID)
            => await GetS(jwtToken, encryptedID);

        /// <summary>
        /// Create the enterprise contact by piping through to the enterprise
        /// contact controller in the API, then relay the results back to the caller.
        /// </summary>
        /// <param name="enterpriseContact"></param>
        /// <param name="jwtToken"></param>
        /// <returns></returns>
        public async Task<StatisticsContainer<EnterpriseContact>> Create(EnterpriseContact enterpriseContact, string jwtToken)
            => await CreateS(enterpriseContact, jwtToken);

        /// <summary>
        /// Update the enterprise contact by piping through to the enterprise
        /// contact controller in the API, then relay the results back to the caller.
        /// </summary>
        /// <param name="enterpriseContact"></param>
        /// <param name="jwtToken"></param>
        /// <returns></returns>
        public async Task<StatisticsContainer<EnterpriseContact>> Update(EnterpriseContact enterpriseContact, string jwtToken)
            => await UpdateS(enterpriseContact, jwtToken);
    }
}
