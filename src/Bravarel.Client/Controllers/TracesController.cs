using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Bravarel.Client.Extensions;
using Bravarel.Client.Factories;
using Bravarel.Client.Model;
using Bravarel.Client.Model.Trace;
using Bravarel.Client.Model.User;
using Bravarel.Client.Registration;
using Bravarel.Data.Trace;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using TraceFile = Bravarel.Client.Model.Trace.TraceFile;
using TraceEscalation = Bravarel.Client.Model.Trace.TraceEscalation;

namespace Bravarel.Client.Controllers
{
    /// <summary>
    /// Model the trace controllers.
    /// </summary>
    public class TracesController : ApiController
    {
        /// <summary>
        /// Every request from this class is routed under the name "TracesController".
        /// </summary>
        public TracesController(IServiceProvider serviceProvider,
                                       PerformanceClientOptions performanceClientOptions,
                                       IHttpClientFactory httpClientFactory,
                                       UrlFactory urlFactory,
                                       Func<string, JsonSerializerSettings> serializerSnapshot)
            : base(serviceProvider,
                   performanceClientOptions,
                   httpClientFactory,
                   urlFactory,
                   serializerSnapshot,
                   nameof(TracesController))
        { }

        /// <summary>
        /// Request the collection of trace files from the API endpoint
        /// using the jwt-token as authentication and authorization.
        /// </summary>
        /// <param name="jwtToken"></param>
        /// <returns></returns>
        public async Task<PagedResult<TraceFile>> List(
            string jwtToken,
            int skip,
            int take,
            string ownerID = null,
            IEnumerable<TraceFileStatus> fileStatus = null,
            IEnumerable<TraceFileType> fileType = null)
        {
            // Skip and take are always sent. The optional filters below are added only when they
            // are present.
            List<QueryStringValue> queryStrings = new()
            {
                QueryStringValue.Create("skip", skip.ToString()),
                QueryStringValue.Create("take", take.ToString())
            };

            // A null or empty owner is left out of the query rather than sent as an empty value.
            if (!string.IsNullOrEmpty(ownerID))
                queryStrings.Add(QueryStringValue.Create("ownerID", ownerID));

            // Each status is sent as its own repeated "fileStatus" value using the enum member
            // name, for example fileStatus=A&fileStatus=B. This differs from OwnersList, which
            // joins its statuses with commas.
            if (fileStatus?.Any() == true)
                foreach (TraceFileStatus status in fileStatus)
                    queryStrings.Add(QueryStringValue.Create("fileStatus", Enum.GetName(status)));

            // Types follow the same repeated-key form as the statuses above, for example
            // fileType=X&fileType=Y.
            if (fileType?.Any() == true)
                foreach (TraceFileType type in fileType)
                    queryStrings.Add(QueryStringValue.Create("fileType", Enum.GetName(type)));

            // Passes no action name, so the list goes to the controller's default list route.
            return await List<TraceFile>(jwtToken, queryStrings.ToArray());
        }

        /// <summary>
        /// Open and close traces requested from
        /// the client or another third party system.
        /// </summary>
        /// <param name="jwtToken"></param>
        /// <param name="traceID"></param>
        /// <param name="traceFileStatus"></param>
        /// <returns></returns>
        public async Task<StatisticsContainer<TraceFile>>
            UpdateTraceStatus(
                string jwtToken,
                string traceID,
                TraceFileStatus traceFileStatus)
        {
            // Both the ID and the status travel in the query string. traceID.ToString() throws on a
            // null traceID.
            return await base.GetResponseS<TraceFile>(
                nameof(UpdateTraceStatus),
                jwtToken,
                QueryStringValue.Create("traceID", traceID.ToString()),
                new QueryStringValue() { Name = "traceFileStatus", Value = traceFileStatus.ToString() });
        }

        /// <summary>
        /// Request the download queue from the traces controller
        /// endpoint which returns all required file information
        /// and the import file if necessary.
        /// </summary>
        /// <returns></returns>
        public async Task<PagedResult<TraceFile>>
            DownloadQueue(
                string jwtToken,
                int skip,
                int take)
        {
            (var response, PagedResult<TraceFile> pagedResult) = await
                GetResponse<PagedResult<TraceFile>>(
                    "DownloadQueue", jwtToken,
                    QueryStringValue.Create("skip", skip.ToString()),
                    QueryStringValue.Create("take", take.ToString()));

            // Statistics come from the response headers and are copied onto the paged result. This
            // throws if the body deserialized to null.
            pagedResult.Statistics = response.GetStatistics();
            return pagedResult;
        }

        /// <summary>
        /// Mark the traces provided with the service response as
        /// having been downloaded by the client
        /// </summary>
        /// <param name="traceIDs"></param>
        /// <returns></returns>
        public async Task<StatisticsContainer<bool>>
            SetDownloadedStatus(string jwtToken, IEnumerable<string> traceIDs)
        {
            // The trace IDs are sent as the PUT body, and the boolean reply is wrapped with
            // statistics.
            return await
                SendS<bool>(HttpMethod.Put, "SetDownloadedStatus", traceIDs, jwtToken);
        }

        /// <summary>
        /// Request the delete trace queue from the traces controller
        /// endpoint which returns all required file information
        /// and the import file if necessary.
        /// </summary>
        /// <returns></returns>
        public async Task<PagedResult<TraceFile>>
            DeleteQueue(
                string jwtToken,
                int skip,
                int take)
        {
            (var response, PagedResult<TraceFile> pagedResult) = await
                GetResponse<PagedResult<TraceFile>>(
                    "DeleteQueue", jwtToken,
                    QueryStringValue.Create("skip", skip.ToString()),
                    QueryStringValue.Create("take", take.ToString()));

            // Same as DownloadQueue: a null body makes this assignment throw.
            pagedResult.Statistics = response.GetStatistics();
            return pagedResult;
        }

        /// <summary>
        /// Update the collection of trace IDs as having been resolved
        /// in the local client. Note, status updates are necessary for
        /// all status state changes. The set closed status call from a
        /// client simply notifies the service layer that the process is
        /// now concluded, but without communicating resolutions to users
        /// directly.
        /// </summary>
        /// <param name="jwtToken"></param>
        /// <param name="traceIDs"></param>
        /// <returns></returns>
        public async Task<StatisticsContainer<bool>>
            SetClosedStatus(string jwtToken, IEnumerable<string> traceIDs)
        {
            // A PUT with the IDs in the body, following the same shape as SetDownloadedStatus.
            return await
                SendS<bool>(HttpMethod.Put, "SetClosedStatus", traceIDs, jwtToken);
        }

        /// <summary>
        /// Claims a trace for the signed-in user. Nothing is sent in the body, and the ID goes in
        /// the query string.
        /// </summary>
        public async Task<StatisticsContainer<TraceFile>> TakeOwnership(
            string jwtToken,
            string traceID)
        {
            // Rejects a null or blank ID before any request is made, so the service never receives
            // an empty traceID.
            if (string.IsNullOrWhiteSpace(traceID))
                throw new ArgumentException($"'{nameof(traceID)}' cannot be null or whitespace.", nameof(traceID));

            return await
                SendS<TraceFile>(
                    HttpMethod.Put,
                    "TakeOwnership",
                    jwtToken: jwtToken,
                    queryStringValues: QueryStringValue.Create("traceID", traceID));
        }

        /// <summary>
        /// Lists owners of traces as anonymous identities, optionally narrowed by name prefix and
        /// status.
        /// </summary>
        public async Task<PagedResult<AnonymousIdentity>> OwnersList(
            string jwtToken,
            int skip,
            int take,
            string ownerPrefix = null,
            TraceFileStatus[] traceFileStatus = null)
        {
            List<QueryStringValue> queryStrings = new()
            {
                QueryStringValue.Create("skip", skip.ToString()),
                QueryStringValue.Create("take", take.ToString())
            };

            if (!string.IsNullOrEmpty(ownerPrefix))
                queryStrings.Add(QueryStringValue.Create("ownerPrefix", ownerPrefix));

            // Unlike List, the statuses are joined into one comma-separated value, for example
            // traceFileStatus=A,B.
            if (traceFileStatus != null && traceFileStatus.Length != 0)
                queryStrings.Add(QueryStringValue.Create("traceFileStatus",
                                                         string.Join(',', traceFileStatus)));

            // Uses the "OwnersList" action rather than the default list route.
            return await List<AnonymousIdentity>(jwtToken, "OwnersList", queryStrings.ToArray());
        }

        /// <summary>
        /// Sends a DELETE to "ArchiveTrace" with no body. The two nulls fill the body and its
        /// related parameter before the token.
        /// </summary>
        public async Task<StatisticsContainer<TraceFile>> ArchiveTrace(
            Guid traceID,
            string jwtToken)
            => await SendS<TraceFile>(
                HttpMethod.Delete,
                "ArchiveTrace",
                null,
                null,
                jwtToken,
                QueryStringValue.Create("traceID", traceID.ToString()));

        /// <summary>
        /// Sends a PUT with no body. The urgency goes as its numeric value, for example
        /// urgencyID=2.
        /// </summary>
        public async Task<StatisticsContainer<TraceEscalation>> EscalateTrace(
            Guid traceID,
            short urgencyID,
            string jwtToken)
            => await SendS<TraceEscalation>(
                HttpMethod.Put,
                "EscalateTrace",
                null,
                null,
                jwtToken,
                QueryStringValue.Create("traceID", traceID.ToString()),
                QueryStringValue.Create("urgencyID", urgencyID.ToString()));
    }
}
