/*
 * Walks trace files through their lifecycle and through an analyst's work on them. Each test
 * creates a trace through the fixture under the first user's token. The first test follows status
 * changes as that user sees them through the list filters and queues. The second switches to an
 * analyst's token to own and analyse the trace and to attach a cause and pull requests. Every step
 * acts on the trace ID created at the start, and the asserts after each step depend on the step
 * before it having succeeded.
 */
using Bravarel.Client.Model.Analysis;
using Bravarel.Client.Model.Issues;
using Bravarel.Client.Model.User;
using Bravarel.Data.Trace;

namespace Bravarel.Tests.Api;

/// <summary>
/// The trace files profilers upload, their analysis and pull requests.
/// </summary>
[Collection(StandInCollection.Name)]
public class TraceTests(StandInFixture f)
{
    [Fact]
    public async Task A_trace_is_listed_downloaded_owned_escalated_archived_and_closed()
    {
        var traces = f.Api.Traces;
        string token = await f.Login(StandInFixture.Uma, StandInFixture.UmaPassword);
        var trace = await f.NewTrace(token);
        f.Use(token);
        string uma = (await f.Api.User.GetUserID()).Entity;
        // Reads up to 1000 Dump traces in one status, optionally for one owner, and reports
        // whether this run's trace is among them. Checking both a status that holds and one that
        // doesn't shows the trace moved rather than being listed twice.
        async Task<bool> Listed(TraceFileStatus status, string ownerID = null) =>
            (await traces.List(0, 1000, ownerID, new[] { status }, new[] { TraceFileType.Dump })).Results.Any(t => t.ID == trace.ID);

        // Listed finds the new trace under Uploaded with the Dump filter, so NewTrace gives a dump
        // that starts in Uploaded.
        Assert.True(await Listed(TraceFileStatus.Uploaded));
        Assert.False(await Listed(TraceFileStatus.Downloaded));
        Assert.Contains((await traces.DownloadQueue(0, 1000)).Results, t => t.ID == trace.ID);
        // Marking it downloaded moves it from Uploaded to Downloaded, which the next Listed call
        // confirms.
        Assert.True((await traces.SetDownloadedStatus(new[] { trace.ID })).Entity);
        Assert.True(await Listed(TraceFileStatus.Downloaded));

        Assert.Equal(TraceFileStatus.Open, (await traces.UpdateTraceStatus(trace.ID, TraceFileStatus.Open)).Entity.Status);
        Assert.Equal(uma, (await traces.TakeOwnership(trace.ID)).Entity.OwnerID);
        Assert.True(await Listed(TraceFileStatus.Open, uma));
        // The owners list is searched by a name fragment and filtered to Open traces, so it
        // includes the user only after TakeOwnership above.
        Assert.Contains((await traces.OwnersList(0, 100, "Uma", new[] { TraceFileStatus.Open })).Results, o => o.Id == uma);
        // EscalateTrace takes a Guid, so the string ID is parsed; the escalation echoes the
        // urgency back as the string "2".
        var escalation = (await traces.EscalateTrace(Guid.Parse(trace.ID), 2)).Entity;
        Assert.Equal((trace.ID, "2"), (escalation.TraceID, escalation.UrgencyID));

        Assert.Equal(TraceFileStatus.Archived, (await traces.ArchiveTrace(Guid.Parse(trace.ID))).Entity.Status);
        // Archiving puts the trace in the delete queue, and SetClosedStatus then moves it to
        // Closed.
        Assert.Contains((await traces.DeleteQueue(0, 1000)).Results, t => t.ID == trace.ID);
        Assert.True((await traces.SetClosedStatus(new[] { trace.ID })).Entity);
        Assert.True(await Listed(TraceFileStatus.Closed));
    }

    [Fact]
    public async Task An_analyst_owns_and_analyses_a_trace_and_raises_a_cause_and_pull_requests()
    {
        var analysis = f.Api.Analysis;
        var trace = await f.NewTrace(await f.Login(StandInFixture.Uma, StandInFixture.UmaPassword));
        f.Use(await f.Login("ana@bravarel.test", "Ana-Pass-1"));
        // GetMyUser returns the profile type for the signed-in identity, so the cast to
        // AnalystIdentity holds only because this is an analyst's login.
        string ana = ((AnalystIdentity)(await f.Api.User.GetMyUser()).Entity).Id;

        var owned = (await analysis.OwnTrace(trace.ID)).Entity;
        // Sequence 1 marks this analyst's ownership as the first one on a new trace.
        Assert.Equal((trace.ID, ana, 1), (owned.TraceFileID, owned.AnalystID, owned.Sequence));
        // Expiring the ownership sets OwnershipExpiration no later than the current UTC time.
        Assert.True((await analysis.ExpireTraceOwnership(owned.ID)).Entity.OwnershipExpiration <= DateTime.UtcNow);

        const string triage = "8d0b8f2e-1c1a-4c55-9a53-0d6a7f0c0001";
        var started = (await analysis.StartAnalysis(new TraceAnalysis { TraceFileID = trace.ID, AnalysisPhaseID = triage })).Entity;
        Assert.Equal((ana, "Triage", null), (started.AnalystID, started.AnalysisPhase.Name, started.EndTime));
        // The returned analysis is edited and sent back whole, so CompleteAnalysis keeps its ID
        // and the result text and fills EndTime.
        started.ResultMarkdown = "Thread pool starvation in checkout.";
        var completed = (await analysis.CompleteAnalysis(started)).Entity;
        Assert.Equal((started.ID, started.ResultMarkdown), (completed.ID, completed.ResultMarkdown));
        Assert.NotNull(completed.EndTime);

        var cause = (await analysis.CreateCause(new Issue { Title = "Sync over async", Url = "https://issues.test/1" })).Entity;
        Assert.Equal("Sync over async", cause.Title);

        var pullRequest = (await analysis.CreatePullRequest(new PullRequest { TraceFileID = trace.ID, Title = "Await the call", Url = "https://git.test/pr/1" })).Entity;
        // Both the analysis route and the PullRequests controller attach to the same trace, and
        // the listed order checked below is their creation order.
        var second = (await f.Api.PullRequests.Create(new PullRequest { TraceFileID = trace.ID, Title = "Cache the lookup", Url = "https://git.test/pr/2" })).Entity;
        pullRequest.Title = "Await the checkout call";
        // Update sends the edited title, which Get then reads back.
        await f.Api.PullRequests.Update(pullRequest);
        Assert.Equal(pullRequest.Title, (await f.Api.PullRequests.Get(pullRequest.ID)).Entity.Title);
        var listed = (await f.Api.PullRequests.List(0, 1000)).Results.Where(p => p.TraceFileID == trace.ID).ToList();
        Assert.Equal(new[] { pullRequest.ID, second.ID }, listed.Select(p => p.ID));
    }
}
