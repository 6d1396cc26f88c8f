/*
 * Builds on AuthCRUDLApiController for Environment records and adds one call, Delete, which
 * forwards a token and an environment name to the inherited DeleteS.
 */
using System;
using System.Net.Http;
using Bravarel.Client.Exceptions;
using Bravarel.Client.Factories;
using Bravarel.Client.Model;
using Bravarel.Client.Model.Environments;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Bravarel.Client.Registration;
using Newtonsoft.Json;

namespace Bravarel.Client.Controllers
{
    public class EnvironmentController : AuthCRUDLApiController<Model.Environments.Environment>
    {
        public EnvironmentController(IServiceProvider serviceProvider, PerformanceClientOptions performanceClientOptions, IHttpClientFactory httpClientFactory, UrlFactory urlFactory, Func<string, JsonSerializerSettings> serializerSnapshot)
         : base(serviceProvider, performanceClientOptions, httpClientFactory, urlFactory, serializerSnapshot)
        {
        }


        /// <summary>
        /// Removal is keyed by name here, not by an encrypted ID as in
        /// ProblemDescriptionController, and the name goes to DeleteS in the position after the
        /// token.
        /// </summary>
        public async Task<StatisticsContainer<Model.Environments.Environment>> Delete(string jwtToken, string name) =>
            await DeleteS(jwtToken, name);
    }
}
