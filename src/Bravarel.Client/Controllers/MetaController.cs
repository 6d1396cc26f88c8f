/*
 * Each method issues a GET to one lookup action through ApiController's SendS and returns the
 * reply, deserialized to the requested type and wrapped in a StatisticsContainer. The methods hold
 * no state of their own, so they can be called in any order and at the same time. When the
 * controller is built through AddPerformanceClient, the serializer settings it receives include a
 * GroupingConverter.
 */
using Bravarel.Client.Model.Meta;
using Bravarel.Client.Extensions;
using Bravarel.Client.Model;
using Bravarel.Client.Exceptions;
using Bravarel.Client.Factories;
using Bravarel.Client.Registration;
using Bravarel.Data.Web.Meta;
using Bravarel.Data.Web.User;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using EnumModel = Bravarel.Data.Web.Meta.EnumModel;

namespace Bravarel.Client.Controllers
{
    /// <summary>
    /// Lookup lists are fetched with no token and no body, so they need no sign-in on the client
    /// side.
    /// </summary>
    public class MetaController : ApiController
    {
        /// <summary>
        /// All dependencies go unchanged to ApiController, along with this controller's name
        /// string.
        /// </summary>
        public MetaController(IServiceProvider serviceProvider, PerformanceClientOptions performanceClientOptions, IHttpClientFactory httpClientFactory, UrlFactory urlFactory, Func<string, JsonSerializerSettings> serializerSnapshot)
         : base(serviceProvider, performanceClientOptions, httpClientFactory, urlFactory, serializerSnapshot, "MetaController")
        {
        }

        /// <summary>
        /// Endpoints come back grouped by HTTP method metadata, so the service's reply must
        /// deserialize into an IGrouping.
        /// </summary>
        public async Task<StatisticsContainer<IGrouping<HttpMethodMetadata, EndpointModel>>> ListEndpoints() =>
            await SendS<IGrouping<HttpMethodMetadata, EndpointModel>>(HttpMethod.Get, "ListEndpoints", null);
        /// <summary>
        /// Passes only the method, the action and a null body, so every other SendS argument keeps
        /// its default.
        /// </summary>
        public async Task<StatisticsContainer<List<ContactHelp>>> ListContactHelp() =>
            await SendS<List<ContactHelp>>(HttpMethod.Get, "ListContactHelp", null);
        /// <summary>
        /// Analyst levels have their own model type, unlike the EnumModel lookups below.
        /// </summary>
        public async Task<StatisticsContainer<List<AnalystLevel>>> ListAnalystLevel() =>
            await SendS<List<AnalystLevel>>(HttpMethod.Get, "ListAnalystLevel", null);
        public async Task<StatisticsContainer<List<ContactStatus>>> ListContactStatus() =>
            await SendS<List<ContactStatus>>(HttpMethod.Get, "ListContactStatus", null);
        /// <summary>
        /// The action is named in the plural, while the other actions here use the singular.
        /// </summary>
        public async Task<StatisticsContainer<List<Timezone>>> ListTimezones() =>
            await SendS<List<Timezone>>(HttpMethod.Get, "ListTimezones", null);
        public async Task<StatisticsContainer<List<DeveloperCount>>> ListDeveloperCount() =>
            await SendS<List<DeveloperCount>>(HttpMethod.Get, "ListDeveloperCount", null);
        /// <summary>
        /// The reply is read into the State type from the imported model namespaces.
        /// </summary>
        public async Task<StatisticsContainer<List<State>>> ListState() =>
            await SendS<List<State>>(HttpMethod.Get, "ListState", null);
        /// <summary>
        /// Frequency, contact method and periodicity all come back as the shared EnumModel list
        /// rather than their own types.
        /// </summary>
        public async Task<StatisticsContainer<List<EnumModel>>> ListFrequency() =>
            await SendS<List<EnumModel>>(HttpMethod.Get, "ListFrequency", null);
        /// <summary>
        /// Contact methods use the same EnumModel shape as frequencies, so only the action name
        /// tells the two lists apart.
        /// </summary>
        public async Task<StatisticsContainer<List<EnumModel>>> ListContactMethod() =>
            await SendS<List<EnumModel>>(HttpMethod.Get, "ListContactMethod", null);
        /// <summary>
        /// Milestones have their own type, even though this method sits among the EnumModel
        /// lookups.
        /// </summary>
        public async Task<StatisticsContainer<List<KnowledgeMilestone>>> ListKnowledgeMilestone() =>
            await SendS<List<KnowledgeMilestone>>(HttpMethod.Get, "ListKnowledgeMilestone", null);
        public async Task<StatisticsContainer<List<EnumModel>>> ListPeriodicity() =>
            await SendS<List<EnumModel>>(HttpMethod.Get, "ListPeriodicity", null);
        /// <summary>
        /// Follows the same no-token GET pattern as every other lookup in this class.
        /// </summary>
        public async Task<StatisticsContainer<List<Reproducibility>>> ListReproducibility() =>
            await SendS<List<Reproducibility>>(HttpMethod.Get, "ListReproducibility", null);
    }
}
