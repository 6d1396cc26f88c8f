using Newtonsoft.Json.Linq;

namespace Bravarel.ApiStandIn;

/// <summary>
/// The trace files that profilers upload (Traces), their analysis (Analysis) and the pull
/// requests raised from them (PullRequests).
/// </summary>
public static class TraceRoutes
{
    /// <summary>
    /// The members of the client's TraceFileStatus and TraceFileType enums, in numeric order.
    /// </summary>
    private static readonly string[] Statuses = { "Uploading", "Uploaded", "Failed", "Downloaded", "Open", "Closed", "Archived" };
    private static readonly string[] FileTypes = { "Dump", "netperf", "Chromium" };
    private const int Downloaded = 3, Closed = 5, Archived = 6;

    public static void Map(Routes routes)
    {
        routes.Add("Traces", "List", "GET", List);
        routes.Add("Traces", "UpdateTraceStatus", "GET,PUT", call => SetStatus(Trace(call, call.RequiredQuery("traceID")), Number(Statuses, call.RequiredQuery("traceFileStatus"))));
        // Files ready to download, and (after ArchiveTrace) files the client should delete.
        routes.Add("Traces", "DownloadQueue", "GET", call => call.Page(Traces(call).Where(t => Status(t) == ProfilerRoutes.Uploaded)));
        routes.Add("Traces", "DeleteQueue", "GET", call => call.Page(Traces(call).Where(t => Status(t) == Archived)));
        routes.Add("Traces", "SetDownloadedStatus", "PUT", call => SetStatuses(call, Downloaded));
        routes.Add("Traces", "SetClosedStatus", "PUT", call => SetStatuses(call, Closed));
        routes.Add("Traces", "TakeOwnership", "PUT", call => SetOwner(Trace(call, call.RequiredQuery("traceID")), call.Session.UserID));
        routes.Add("Traces", "OwnersList", "GET", OwnersList);
        routes.Add("Traces", "ArchiveTrace", "DELETE", call => SetStatus(Trace(call, call.RequiredQuery("traceID")), Archived));
        routes.Add("Traces", "EscalateTrace", "PUT", EscalateTrace);

        routes.Add("Analysis", "OwnTrace", "POST", OwnTrace);
        routes.Add("Analysis", "ExpireTraceOwnership", "PUT", ExpireTraceOwnership);
        routes.Add("Analysis", "StartAnalysis", "POST", StartAnalysis);
        routes.Add("Analysis", "CompleteAnalysis", "PUT", CompleteAnalysis);
        routes.Add("Analysis", "CreateCause", "POST", call => Crud.Create(call, "Issue", call.BodyObject));
        routes.Add("Analysis", "CreatePullRequest", "POST", call => CreatePullRequest(call, call.BodyObject));

        Crud.Map(routes, "PullRequests", "Get,List,Update");
        routes.Add("PullRequests", "Create", "POST", call => CreatePullRequest(call, call.BodyObject));
    }

    private static List<JObject> Traces(Call call) => call.State.Store("TraceFile").Where();

    private static JObject Trace(Call call, string id) => call.State.Store("TraceFile").Get(id, "TraceFile");

    private static int Status(JObject trace) => Json.Get(trace, "status")?.ToObject<int>() ?? 0;

    /// <summary>
    /// The number of an enum member sent by name (or already as a number).
    /// </summary>
    private static int Number(string[] members, string value)
    {
        if (int.TryParse(value, out int number))
        {
            return number;
        }
        int index = Array.FindIndex(members, m => string.Equals(m, value, StringComparison.OrdinalIgnoreCase));
        return index >= 0 ? index : throw ApiException.BadRequest($"Unknown value '{value}'.");
    }

    private static JObject SetStatus(JObject trace, int status)
    {
        Json.Set(trace, "status", status);
        Json.Set(trace, "statusDate", DateTime.UtcNow);
        return (JObject)trace.DeepClone();
    }

    private static JObject SetOwner(JObject trace, string ownerID)
    {
        Json.Set(trace, "ownerID", ownerID);
        return (JObject)trace.DeepClone();
    }

    /// <summary>
    /// One page of the trace files, filtered by owner, by statuses and by file types.
    /// </summary>
    private static object List(Call call)
    {
        string ownerID = call.Query("ownerID");
        var statuses = call.QueryAll("fileStatus").Select(s => Number(Statuses, s)).ToList();
        var types = call.QueryAll("fileType").Select(t => Number(FileTypes, t)).ToList();
        return call.Page(Traces(call).Where(t =>
            (ownerID == null || State.SameId(Json.Text(t, "ownerID"), ownerID)) &&
            (statuses.Count == 0 || statuses.Contains(Status(t))) &&
            (types.Count == 0 || types.Contains(Json.Get(t, "traceFileType")?.ToObject<int>() ?? 0))));
    }

    /// <summary>
    /// Sets the status of every trace file the body's id list names; an unknown id changes
    /// none of them.
    /// </summary>
    private static object SetStatuses(Call call, int status)
    {
        var ids = (call.Body as JArray ?? throw ApiException.BadRequest("A JSON array of trace ids is required.")).Select(t => t.ToString()).ToList();
        var traces = ids.Select(id => Trace(call, id)).ToList();
        traces.ForEach(t => SetStatus(t, status));
        return true;
    }

    /// <summary>
    /// One page of the users who own trace files (of the statuses named, when named) and whose
    /// name or user name starts with ownerPrefix.
    /// </summary>
    private static object OwnersList(Call call)
    {
        var statuses = call.QueryAll("traceFileStatus").Select(s => Number(Statuses, s)).ToList();
        string prefix = call.Query("ownerPrefix") ?? string.Empty;
        var ownerIDs = Traces(call).Where(t => statuses.Count == 0 || statuses.Contains(Status(t)))
            .Select(t => Json.Text(t, "ownerID")).Where(id => id != null).ToList();
        return call.Page(call.State.Users.Where(u => ownerIDs.Any(id => State.SameId(id, Json.Text(u, "id"))) &&
                ((Json.Text(u, "name") ?? string.Empty).StartsWith(prefix, StringComparison.OrdinalIgnoreCase) ||
                 (Json.Text(u, "userName") ?? string.Empty).StartsWith(prefix, StringComparison.OrdinalIgnoreCase)))
            .Select(u => AccountRoutes.Answer(call, u)));
    }

    /// <summary>
    /// Records an escalation of a trace file at an urgency, by the caller.
    /// </summary>
    private static object EscalateTrace(Call call)
    {
        var trace = Trace(call, call.RequiredQuery("traceID"));
        return call.State.Store("TraceEscalation").Add(new JObject
        {
            ["traceID"] = Json.Text(trace, "id"),
            ["urgencyID"] = call.RequiredQuery("urgencyID"),
            ["userEscalating"] = Json.Text(call.User, "name") ?? Json.Text(call.User, "userName"),
            ["createdByID"] = call.Session.UserID,
            ["createdDate"] = DateTime.UtcNow,
        }).DeepClone();
    }

    /// <summary>
    /// Makes the caller the owner of the trace file the body's id names, as the next link of
    /// its ownership chain, for the hours the settings give.
    /// </summary>
    private static object OwnTrace(Call call)
    {
        var trace = Trace(call, call.Body?.ToString());
        string traceID = Json.Text(trace, "id");
        var chains = call.State.Store("TraceOwnershipChain");
        int sequence = chains.Where(c => State.SameId(Json.Text(c, "traceFileID"), traceID)).Count() + 1;
        int hours = call.Context.RequestServices.GetRequiredService<IConfiguration>().GetValue("StandIn:OwnershipHours", 24);
        SetOwner(trace, call.Session.UserID);
        return chains.Add(new JObject
        {
            ["traceFileID"] = traceID,
            ["traceFile"] = trace.DeepClone(),
            ["analystID"] = call.Session.UserID,
            ["sequence"] = sequence,
            ["ownershipExpiration"] = DateTime.UtcNow.AddHours(hours),
        }).DeepClone();
    }

    /// <summary>
    /// Ends an ownership now; the trace file loses that owner.
    /// </summary>
    private static object ExpireTraceOwnership(Call call)
    {
        var chain = call.State.Store("TraceOwnershipChain").Get(call.RequiredQuery("traceOwnershipID"), "TraceOwnershipChain");
        Json.Set(chain, "ownershipExpiration", DateTime.UtcNow);
        var trace = call.State.Store("TraceFile").Find(Json.Text(chain, "traceFileID"));
        if (trace != null && State.SameId(Json.Text(trace, "ownerID"), Json.Text(chain, "analystID")))
        {
            SetOwner(trace, null);
        }
        return chain.DeepClone();
    }

    /// <summary>
    /// Starts an analysis phase of a trace file by an analyst (the caller where none is named).
    /// </summary>
    private static object StartAnalysis(Call call)
    {
        var body = (JObject)call.BodyObject.DeepClone();
        var trace = Trace(call, Json.Text(body, "traceFileID"));
        if (Json.IsNull(body, "analystID"))
        {
            Json.Set(body, "analystID", call.Session.UserID);
        }
        if (Json.IsNull(body, "startTime") || Json.Get(body, "startTime").ToObject<DateTime>() == default)
        {
            Json.Set(body, "startTime", DateTime.UtcNow);
        }
        Json.Set(body, "endTime", null);
        Json.Set(body, "traceFile", trace.DeepClone());
        Json.Set(body, "analysisPhase", call.State.Reference["analysisPhase"].FirstOrDefault(p => State.SameId(Json.Text((JObject)p, "id"), Json.Text(body, "analysisPhaseID"))));
        return Crud.Create(call, "TraceAnalysis", body);
    }

    /// <summary>
    /// Completes the analysis the body's id names (or the open one of its trace file and phase):
    /// records the result, the end time and the minutes it took.
    /// </summary>
    private static object CompleteAnalysis(Call call)
    {
        var body = call.BodyObject;
        var store = call.State.Store("TraceAnalysis");
        var analysis = Json.Text(body, "id") is string id
            ? store.Get(id, "TraceAnalysis")
            : store.Where(a => Json.IsNull(a, "endTime") && State.SameId(Json.Text(a, "traceFileID"), Json.Text(body, "traceFileID")) &&
                    State.SameId(Json.Text(a, "analysisPhaseID"), Json.Text(body, "analysisPhaseID"))).LastOrDefault()
              ?? throw ApiException.NotFound($"Open analysis of trace file '{Json.Text(body, "traceFileID")}'");
        if (Json.Text(body, "resultMarkdown") == null)
        {
            throw ApiException.BadRequest("Result Markdown not provided, it is required.");
        }
        DateTime end = DateTime.UtcNow;
        Json.Set(analysis, "resultMarkdown", Json.Text(body, "resultMarkdown"));
        Json.Set(analysis, "overrideNoCauses", Json.Get(body, "overrideNoCauses") ?? false);
        Json.Set(analysis, "endTime", end);
        Json.Set(analysis, "analysisMins", (int)(end - Json.Get(analysis, "startTime").ToObject<DateTime>()).TotalMinutes);
        return analysis.DeepClone();
    }

    /// <summary>
    /// Stores a pull request for a trace file, with the file's owner and profiler.
    /// </summary>
    private static object CreatePullRequest(Call call, JObject body)
    {
        var trace = Trace(call, Json.Text(body, "traceFileID"));
        body = (JObject)body.DeepClone();
        Json.Set(body, "traceFile", trace.DeepClone());
        Json.Set(body, "traceOwnerID", Json.Text(trace, "ownerID"));
        Json.Set(body, "profilerID", Json.Text(trace, "profilerID"));
        return Crud.Create(call, "PullRequests", body);
    }
}
