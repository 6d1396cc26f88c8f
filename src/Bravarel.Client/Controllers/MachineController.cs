/*
 * Exposes machine records through the authenticated create, read, update and list calls it
 * inherits, and adds no members beyond a constructor that hands every dependency straight to the
 * base.
 */
using Bravarel.Client.Exceptions;
using Bravarel.Client.Extensions;
using Bravarel.Client.Factories;
using Bravarel.Client.Registration;
using Bravarel.Data.Web.User;
using System;
using System.Net.Http;
using Microsoft.Extensions.Configuration;
using Bravarel.Client.Model;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.AspNetCore.Http;
using Bravarel.Client.Model.Environments;
using Microsoft.AspNetCore.Http.Features;
using Newtonsoft.Json;

namespace Bravarel.Client.Controllers
{
    /// <summary>
    /// All machine operations come from the base CRUDL controller under the machine route.
    /// </summary>
    public class MachineController : AuthCRUDLApiController<Machine>
    {
        /// <summary>
        /// No route name is passed to the base here, unlike the non-generic controllers such as
        /// LoginController, which name their route explicitly.
        /// </summary>
        public MachineController(IServiceProvider serviceProvider, PerformanceClientOptions performanceClientOptions, IHttpClientFactory httpClientFactory, UrlFactory urlFactory, Func<string, JsonSerializerSettings> serializerSnapshot)
         : base(serviceProvider, performanceClientOptions, httpClientFactory, urlFactory, serializerSnapshot)
        {
        }
    }
}
