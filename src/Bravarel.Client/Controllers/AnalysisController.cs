/*
 * Client-side wrapper that turns trace-analysis operations into HTTP calls through the inherited
 * SendS helper. Each method picks an HTTP verb and an action name, passes the caller's JWT along,
 * and awaits a result wrapped in a StatisticsContainer. The request data is a model object, a bare
 * id string, or a query-string value.
 */
using Bravarel.Client.Factories;
using Bravarel.Client.Model;
using Bravarel.Client.Model.Analysis;
using Bravarel.Client.Model.Issues;
using Bravarel.Client.Registration;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Bravarel.Client.Controllers
{
    public class AnalysisController : ApiController
    {
        /// <summary>
        /// Forwards every injected dependency unchanged and adds the fixed name
        /// "AnalysisController" as the last base-constructor argument.
        /// </summary>
        public AnalysisController(IServiceProvider serviceProvider, PerformanceClientOptions performanceClientOptions, IHttpClientFactory httpClientFactory, UrlFactory urlFactory, Func<string, Newtonsoft.Json.JsonSerializerSettings> serializerSnapshot)
            : base(serviceProvider, performanceClientOptions, httpClientFactory, urlFactory, serializerSnapshot, "AnalysisController")
        { }

        /// <summary>
        /// Posts the trace file id itself as the body. traceFileID is already a string, so ToString
        /// returns it unchanged, but a null id throws NullReferenceException before any request is
        /// built.
        /// </summary>
        public async Task<StatisticsContainer<Model.Analysis.TraceOwnershipChain>> OwnTrace(string jwtToken, string traceFileID)
        {
            return await base.SendS<Model.Analysis.TraceOwnershipChain>(HttpMethod.Post, "OwnTrace", traceFileID.ToString(), jwtToken);
        }

        public async Task<StatisticsContainer<TraceOwnershipChain>> ExpireTraceOwnership(string jwtToken, string traceOwnershipID)
        {
            // Passes null where the other calls pass a body, and sends the ownership id as the
            // traceOwnershipID query value on a PUT. A null id throws NullReferenceException at
            // ToString.
            return await base.SendS<TraceOwnershipChain>(HttpMethod.Put, "ExpireTraceOwnership", null, null, jwtToken, QueryStringValue.Create("traceOwnershipID", traceOwnershipID.ToString()));
        }

        public async Task<StatisticsContainer<TraceAnalysis>> StartAnalysis(IStartTraceAnalysis startTrace, string jwtToken)
        {
            // Any IStartTraceAnalysis is accepted; the client TraceAnalysis model implements it.
            return await base.SendS<Model.Analysis.TraceAnalysis>(HttpMethod.Post, "StartAnalysis", startTrace, jwtToken);
        }

        public async Task<StatisticsContainer<Model.Analysis.TraceAnalysis>> CompleteAnalysis(IEncryptedCompleteTraceAnalysis completeTraceAnalysis, string jwtToken)
        {
            // The client TraceAnalysis returned by StartAnalysis also implements
            // IEncryptedCompleteTraceAnalysis, so the same object can be sent back here on a PUT.
            return await base.SendS<Model.Analysis.TraceAnalysis>(HttpMethod.Put, "CompleteAnalysis", completeTraceAnalysis, jwtToken);
        }

        public async Task<StatisticsContainer<Model.Issues.Issue>> CreateCause(Model.Issues.Issue cause, string jwtToken)
        {
            // Posts the issue and reads the reply back as an Issue.
            return await base.SendS<Model.Issues.Issue>(HttpMethod.Post, "CreateCause", cause, jwtToken);
        }

        public async Task<StatisticsContainer<Model.Issues.PullRequest>> CreatePullRequest(Model.Issues.PullRequest pullRequest, string jwtToken)
        {
            return await base.SendS<Model.Issues.PullRequest>(HttpMethod.Post, "CreatePullRequest", pullRequest, jwtToken);
        }
    }
}
