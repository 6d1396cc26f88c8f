/*
 * Forwards several trace operations to the inherited Client.Controllers.TracesController: file
 * listing, status updates, the download and delete queues, ownership, owner listing, archiving and
 * escalation. Each call carries the bearer token read from the current request's Authorization
 * header. The using aliases bind TraceFile and TraceEscalation to the Bravarel.Client.Model.Trace
 * types, so those names refer to them whatever the other imported namespaces define.
 */
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Bravarel.Client.Factories;
using Bravarel.Client.Model;
using Bravarel.Client.Model.Trace;
using Bravarel.Client.Model.User;
using Bravarel.Client.Registration;
using Bravarel.Data.Trace;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using TraceFile = Bravarel.Client.Model.Trace.TraceFile;
using TraceEscalation = Bravarel.Client.Model.Trace.TraceEscalation;

namespace Bravarel.Client.Web.Controllers
{
    public class TracesController : Client.Controllers.TracesController
    {
        private readonly IHttpContextAccessor _httpContextAccessor;
        private const string bearerPrefix = "Bearer ";
        /// <summary>
        /// Read on each access. Every "Bearer " substring is removed, and a missing header leaves
        /// an empty token.
        /// </summary>
        protected string httpJwtToken => _httpContextAccessor.HttpContext.Request.Headers["Authorization"].ToString().Replace(bearerPrefix, string.Empty);
        public TracesController(IServiceProvider serviceProvider, PerformanceClientOptions performanceClientOptions, IHttpClientFactory httpClientFactory, UrlFactory urlFactory, Func<string, JsonSerializerSettings> serializerSnapshot, 
            IHttpContextAccessor httpContextAccessor)
            : base(serviceProvider, performanceClientOptions, httpClientFactory, urlFactory, serializerSnapshot) 
        {
            this._httpContextAccessor = httpContextAccessor;
        }

        /// <summary>
        /// ownerID, fileStatus and fileType default to null and go to the base unchanged after skip
        /// and take, with the token first.
        /// </summary>
        public async Task<PagedResult<TraceFile>> List(int skip, int take, string ownerID = null, IEnumerable<TraceFileStatus> fileStatus = null, IEnumerable<TraceFileType> fileType = null)
        {
            return await base.List(httpJwtToken, skip, take, ownerID, fileStatus, fileType);
        }

        public async Task<StatisticsContainer<TraceFile>> UpdateTraceStatus(string traceID, TraceFileStatus traceFileStatus)
        {
            return await base.UpdateTraceStatus(httpJwtToken, traceID, traceFileStatus);
        }

        public async Task<PagedResult<TraceFile>> DownloadQueue(int skip, int take)
        {
            return await base.DownloadQueue(httpJwtToken, skip, take);
        }

        /// <summary>
        /// Sends the whole set of trace identifiers in one call and returns a single
        /// StatisticsContainer&lt;bool&gt; rather than one result per trace.
        /// </summary>
        public async Task<StatisticsContainer<bool>> SetDownloadedStatus(IEnumerable<string> traceIDs)
        {
            return await base.SetDownloadedStatus(httpJwtToken, traceIDs);
        }

        public async Task<PagedResult<TraceFile>> DeleteQueue(int skip, int take)
        {
            return await base.DeleteQueue(httpJwtToken, skip, take);
        }

        public async Task<StatisticsContainer<bool>> SetClosedStatus(IEnumerable<string> traceIDs)
        {
            return await base.SetClosedStatus(httpJwtToken, traceIDs);
        }

        public async Task<StatisticsContainer<TraceFile>> TakeOwnership(string traceID)
        {
            return await base.TakeOwnership(httpJwtToken, traceID);
        }

        /// <summary>
        /// ownerPrefix and traceFileStatus are optional and pass through as null when omitted. The
        /// result lists AnonymousIdentity values.
        /// </summary>
        public async Task<PagedResult<AnonymousIdentity>> OwnersList(int skip, int take, string ownerPrefix = null, TraceFileStatus[] traceFileStatus = null)
        {
            return await base.OwnersList(httpJwtToken, skip, take, ownerPrefix, traceFileStatus);
        }

        /// <summary>
        /// ArchiveTrace and EscalateTrace take a Guid and pass the token last, unlike the
        /// string-identifier methods above, which pass it first.
        /// </summary>
        public Task<StatisticsContainer<TraceFile>> ArchiveTrace(Guid traceID) => base.ArchiveTrace(traceID, this.httpJwtToken);

        public Task<StatisticsContainer<TraceEscalation>> EscalateTrace(Guid traceID, short urgencyID) => base.EscalateTrace(traceID, urgencyID, this.httpJwtToken);
    }
}
