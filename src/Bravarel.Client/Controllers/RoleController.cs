/*
 * Declares a role client that holds no methods of its own, so all of its calls come from the
 * generic ApiController base for ApplicationRole.
 */
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Bravarel.Client.Factories;
using Bravarel.Client.Model;
using Bravarel.Client.Model.User.Role;
using Bravarel.Client.Registration;
using System;
using System.Net.Http;

namespace Bravarel.Client.Controllers
{
    public class RoleController : ApiController<ApplicationRole>
    {
        /// <summary>
        /// The base receives the name "UserController" rather than this class's own name.
        /// </summary>
        public RoleController(IServiceProvider serviceProvider,
                              PerformanceClientOptions performanceClientOptions,
                              IHttpClientFactory httpClientFactory,
                              UrlFactory urlFactory,
                              Func<string, JsonSerializerSettings> serializerSnapshot)
            : base(serviceProvider,
                   performanceClientOptions,
                   httpClientFactory,
                   urlFactory,
                   serializerSnapshot,
                   nameof(UserController))
        { }
    }
}
