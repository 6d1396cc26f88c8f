/*
 * Manages Profiler records: fetch by Guid, list, create, update, delete and key reset. Each goes
 * through a helper inherited from ApiController with the JWT and, where given, a named action.
 * Create takes a CreateProfilerModel but returns a Profiler, and removal is addressed by
 * application and environment names rather than by an ID.
 */
using System;

using Bravarel.Client.Model;
using Bravarel.Client.Exceptions;
using Bravarel.Client.Extensions;
using Bravarel.Client.Factories;
using System.Net.Http;
using Bravarel.Client.Registration;
using Microsoft.AspNetCore.Http.Features;
using Bravarel.Client.Model.Profiler;
using Bravarel.Data.Web.Profiler;
using Bravarel.Data.Web.User;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Bravarel.Client.Controllers
{
    public class ProfilerController : ApiController
    {
        public ProfilerController(IServiceProvider serviceProvider, PerformanceClientOptions performanceClientOptions, IHttpClientFactory httpClientFactory, UrlFactory urlFactory, Func<string, JsonSerializerSettings> serializerSnapshot)
         : base(serviceProvider, performanceClientOptions, httpClientFactory, urlFactory, serializerSnapshot, "ProfilerController")
        {
        }


        /// <summary>
        /// The Guid goes to GetS with the entity type given explicitly, because this controller is
        /// not bound to a single entity type.
        /// </summary>
        public async Task<StatisticsContainer<Profiler>> GetProfiler(Guid profilerID, string jwtToken) =>
            await GetS<Profiler>(jwtToken, profilerID);

        public async Task<StatisticsContainer<Profiler>> Update(string jwtToken, Profiler profiler) =>
            await SendS<Profiler>(HttpMethod.Put, "Update", profiler, jwtToken);

        /// <summary>
        /// profilerID is already a string, so ToString changes nothing, but a null ID throws a
        /// NullReferenceException here before any request is sent.
        /// </summary>
        public async Task<StatisticsContainer<Profiler>> ResetApiKey(string jwtToken, string profilerID) =>
            await SendS<Profiler>(HttpMethod.Put, "ResetApiKey", null, null, jwtToken, QueryStringValue.Create("profilerID", profilerID.ToString()));

        /// <summary>
        /// "List" is passed as the action name, and the page values are sent as strings, for
        /// example "0" and "10".
        /// </summary>
        public async Task<PagedResult<Profiler>> List(string jwtToken, int startPage, int pageSize) =>
            await List<Profiler>(jwtToken, "List", QueryStringValue.Create("startPage", startPage.ToString()), QueryStringValue.Create("pageSize", pageSize.ToString()));

        public async Task<StatisticsContainer<Profiler>> Create(CreateProfilerModel profiler, string jwtToken) =>
            await SendS<Profiler>(HttpMethod.Post, "Create", profiler, jwtToken);

        /// <summary>
        /// Both names travel as query values on a DELETE with no body, and the bool reply is
        /// returned as given.
        /// </summary>
        public async Task<StatisticsContainer<bool>> Delete(string jwtToken, string applicationName, string environmentName) =>
            await SendS<bool>(HttpMethod.Delete, "Delete", null, null, jwtToken, QueryStringValue.Create("applicationName", applicationName), QueryStringValue.Create("environmentName", environmentName));
    }
}
