/*
 * Wraps the profiler's remote API calls. Each method forwards to the inherited SendS with an HTTP
 * verb, its own method name as the action string, an optional body or query values, and the
 * caller's JWT. It returns the typed StatisticsContainer that SendS yields, which may be null.
 * StartUpload sends a StartTraceRequest, EndUpload sends an EndTraceRequest, and both return a
 * TraceFile container.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Primitives;
using Newtonsoft.Json;
using Bravarel.Client.Controllers;
using Bravarel.Client.Factories;
using Bravarel.Client.Model;
using Bravarel.Client.Model.Trace;
using Bravarel.Client.Profiler.Model.Profiler;
using Bravarel.Client.Registration;
using Bravarel.Data.Configuration;
using Bravarel.Data.Profiler;
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace Bravarel.Client.Profiler.Controllers
{
    public class ProfilerController : ApiController
    {
        public ProfilerController(IServiceProvider serviceProvider, PerformanceClientOptions performanceClientOptions, IHttpClientFactory httpClientFactory, UrlFactory urlFactory, Func<string, JsonSerializerSettings> serializerSnapshot)
            : base(serviceProvider, performanceClientOptions, httpClientFactory, urlFactory, serializerSnapshot, nameof(ProfilerController))
        {

        }

        /// <summary>
        /// The action string comes from nameof, so renaming this method or any sibling changes the
        /// name passed to SendS.
        /// </summary>
        public async Task<StatisticsContainer<ProfilerConfiguration>?> GetProfilerConfiguration(string jwtToken, string apiKey, string clientSecret)
        {
            // The key and secret travel in the JSON body of a POST request, under the names
            // "apiKey" and "clientSecret", so the secret never appears in the URL.
            return await SendS<ProfilerConfiguration>(HttpMethod.Post, nameof(GetProfilerConfiguration),
                                                        postBody: new { apiKey, clientSecret },
                                                        jwtToken: jwtToken);
        }

        public async Task<StatisticsContainer<BootstrapConfiguration>?> GetConfiguration(string jwtToken, string applicationName, string environmentName)
        {
            // This is sent as a GET with no body, and applicationName and environmentName go in
            // the query string under exactly those names.
            return await SendS<BootstrapConfiguration>(HttpMethod.Get, nameof(GetConfiguration),
                                                        jwtToken: jwtToken,
                                                        queryStringValues: new QueryStringValue[] {                                                            
                                                            QueryStringValue.Create("applicationName", applicationName),
                                                            QueryStringValue.Create("environmentName", environmentName) });
        }

        public async Task<StatisticsContainer<Client.Model.Trace.TraceFile>?> StartUpload(StartTraceRequest startTraceRequest, string jwtToken)
        {
            // Posts the StartTraceRequest and passes the token positionally, while EndUpload
            // passes the token by name.
            return await SendS<Client.Model.Trace.TraceFile>(HttpMethod.Post, nameof(StartUpload), startTraceRequest, jwtToken);
        }

        public async Task<StatisticsContainer<Client.Model.Trace.TraceFile>?> EndUpload(Client.Profiler.Model.Profiler.EndTraceRequest endTraceRequest, string jwtToken)
        {
            // Uses PUT and the client-model EndTraceRequest, whose TraceID is a string rather than
            // the base class's Guid.
            return await SendS<Client.Model.Trace.TraceFile>(HttpMethod.Put, nameof(EndUpload), endTraceRequest, jwtToken: jwtToken);
        }
    }
}
