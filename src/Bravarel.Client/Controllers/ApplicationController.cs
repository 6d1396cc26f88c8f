/*
 * Exposes Application entities through the generic authenticated create, read, update, delete and
 * list base, and adds only a delete that is addressed by name.
 */
using System;
using Bravarel.Client.Factories;
using Bravarel.Client.Registration;
using System.Net.Http;
using System.Threading.Tasks;
using Bravarel.Client.Model.Environments;

namespace Bravarel.Client.Controllers
{
    /// <summary>
    /// Class ApplicationController.
    /// Implements <see cref="AuthCRUDLApiController{T}" />
    /// </summary>
    /// <seealso cref="AuthCRUDLApiController{T}" />
    public class ApplicationController : AuthCRUDLApiController<Application>
    {
        public ApplicationController(IServiceProvider serviceProvider, PerformanceClientOptions performanceClientOptions, IHttpClientFactory httpClientFactory, UrlFactory urlFactory, Func<string, Newtonsoft.Json.JsonSerializerSettings> serializerSnapshot)
            : base(serviceProvider, performanceClientOptions, httpClientFactory, urlFactory, serializerSnapshot)
        { }

        public async Task<Model.StatisticsContainer<Application>> Delete(string jwtToken, string name)
        {
            // Forwards to the base's name-based delete. The token comes first here, so callers
            // pass the token before the name.
            return await DeleteByNameS(jwtToken, name);
        }
    }
}
