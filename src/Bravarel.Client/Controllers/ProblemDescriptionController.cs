/*
 * Wraps get, create and delete for ProblemDescription records, each forwarding to the matching
 * helper inherited from ApiController<ProblemDescription>.
 */
using Bravarel.Client.Factories;
using Bravarel.Client.Registration;
using System;
using System.Net.Http;
using Bravarel.Client.Exceptions;
using Bravarel.Client.Model;
using Bravarel.Client.Model.Incidents;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Newtonsoft.Json;

namespace Bravarel.Client.Controllers
{
    public class ProblemDescriptionController : ApiController<ProblemDescription>
    {
        public ProblemDescriptionController(IServiceProvider serviceProvider, PerformanceClientOptions performanceClientOptions, IHttpClientFactory httpClientFactory, UrlFactory urlFactory, Func<string, JsonSerializerSettings> serializerSnapshot)
         : base(serviceProvider, performanceClientOptions, httpClientFactory, urlFactory, serializerSnapshot)
        {
        }


        /// <summary>
        /// The public order is ID then token, but the base call takes the token first, so the two
        /// are swapped before forwarding; keep that swap if the signature changes.
        /// </summary>
        public async Task<StatisticsContainer<ProblemDescription>> Get(string encryptedID, string jwtToken) =>
            await GetS(jwtToken, encryptedID);

        public async Task<StatisticsContainer<ProblemDescription>> Create(ProblemDescription problemDescription, string jwtToken) =>
            await CreateS(problemDescription, jwtToken);

        /// <summary>
        /// This is the same swap as in Get: encryptedID comes first in the signature and second in
        /// the DeleteS call.
        /// </summary>
        public async Task<StatisticsContainer<ProblemDescription>> Delete(string encryptedID, string jwtToken) =>
            await DeleteS(jwtToken, encryptedID);
    }
}
