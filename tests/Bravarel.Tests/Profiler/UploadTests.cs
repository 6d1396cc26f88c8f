using System.Diagnostics.Tracing;
using System.Reflection;
using Azure.Storage.Blobs;
using Bravarel.Client.Registration;
using Bravarel.Data.Configuration;
using Bravarel.Data.Trace;
using Bravarel.Profiler.Extensions;
using Bravarel.Tests.Api;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using ProfilerAgent = Bravarel.Profiler.Profiler;
using TraceFile = Bravarel.Client.Model.Trace.TraceFile;

namespace Bravarel.Tests.Profiler;

/// <summary>
/// The profiler agent end to end, as a host app runs it (AddProfiler, Start): a counter rule that
/// holds leads to a dump or a trace of this process uploaded to Azurite with its tags, and to
/// EndUpload recorded at the API stand-in. Needs Azurite's blob service on 127.0.0.1:10000.
/// </summary>
[Collection(StandInCollection.Name)]
public class UploadTests
{
    /// <summary>
    /// The fixture is shared by the whole collection, so records from other tests are present;
    /// Traces filters them out by profiler ID.
    /// </summary>
    private readonly StandInFixture _standIn;

    public UploadTests(StandInFixture standIn) => _standIn = standIn;

    [Fact]
    public async Task A_dump_rule_that_holds_uploads_a_tagged_dump_once_within_the_dump_wait_and_deletes_it()
    {
        var (token, application, boot) = await NewProfiler();
        using var provider = Agent(boot, "Dump");
        await provider.GetRequiredService<ProfilerAgent>().Start();

        // A dump must be listed as Uploaded within three minutes, or DriveUntilUploaded throws.
        var dump = await DriveUntilUploaded(token, boot, dump: true, TimeSpan.FromMinutes(3));
        await AssertTags(dump.BlobContainer.ContainerName, dump.FileName, application);

        // The rule keeps holding, but the configured dump wait has not passed: nothing more.
        for (int i = 0; i < 10; i++)
        {
            // Ten rounds of 500 ms keep the value at 100, far over the threshold of 10, for about
            // five seconds.
            UploadLoad.Log.Report(100);
            await Task.Delay(500);
        }
        provider.GetRequiredService<ProfilerAgent>().Dispose();
        // Exactly one record for this profiler shows that the holding rule caused no second
        // upload.
        Assert.Single(await Traces(token, boot));
        // FileName is checked as a path relative to the working directory, so the local dump file
        // must be gone.
        Assert.False(File.Exists(dump.FileName));
    }

    [Fact]
    public async Task A_trace_rule_uploads_a_tagged_trace_once_within_the_trace_wait()
    {
        var (token, application, boot) = await NewProfiler();
        using var provider = Agent(boot, "Trace");
        await provider.GetRequiredService<ProfilerAgent>().Start();

        var trace = await DriveUntilUploaded(token, boot, dump: false, TimeSpan.FromMinutes(5));
        // The .netperf.zip suffix and the netperf type both follow from the TraceFileType the
        // Agent configuration sets.
        Assert.EndsWith(".netperf.zip", trace.FileName);
        Assert.Equal(TraceFileType.netperf, trace.TraceFileType);
        Assert.False(File.Exists(trace.FileName));
        await AssertTags(trace.BlobContainer.ContainerName, trace.FileName, application);

        // The rule keeps holding, but the configured trace wait has not passed: nothing more.
        for (int i = 0; i < 10; i++)
        {
            UploadLoad.Log.Report(100);
            await Task.Delay(500);
        }
        Assert.Single(await Traces(token, boot));
    }

    [Fact]
    public async Task A_refresh_that_fails_leaves_the_agent_refreshing()
    {
        // These steps repeat NewProfiler but keep the profiler model, because ResetApiKey needs
        // its ID.
        string token = await _standIn.Login(StandInFixture.Uma, StandInFixture.UmaPassword);
        var profiler = await _standIn.NewProfiler(token);
        _standIn.Use(token);
        var boot = (await _standIn.Api.Profiler.GetConfiguration(profiler.Application.Name, profiler.Environment.Name)).Entity;
        using var provider = Agent(boot, "Dump");
        var agent = provider.GetRequiredService<ProfilerAgent>();
        await agent.Start();

        // The key's new secret makes every refresh fail; the timer's ticks keep coming.
        await _standIn.Api.Profiler.ResetApiKey(profiler.ID);
        // Interlocked and Volatile are used because the timer raises ResetEvent on thread-pool
        // threads.
        int resets = 0;
        agent.ResetEvent += (_, _) => Interlocked.Increment(ref resets);
        // The private timer is read by reflection; if the field is renamed, GetValue is called on
        // null and the test fails with a NullReferenceException.
        var timer = (System.Timers.Timer)typeof(ProfilerAgent).GetField("_configurationRefreshTimer", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(agent)!;
        // At 100 ms per tick, the loop's 100 waits of 100 ms give about ten seconds to see five
        // resets.
        timer.Interval = 100;
        for (int i = 0; i < 100 && Volatile.Read(ref resets) < 5; i++)
        {
            await Task.Delay(100);
        }
        Assert.True(Volatile.Read(ref resets) >= 5);
    }

    /// <summary>
    /// Use(token) must run before GetConfiguration, because the Web client takes its bearer token
    /// from the current HttpContext.
    /// </summary>
    private async Task<(string Token, string Application, BootstrapConfiguration Boot)> NewProfiler()
    {
        string token = await _standIn.Login(StandInFixture.Uma, StandInFixture.UmaPassword);
        var profiler = await _standIn.NewProfiler(token);
        _standIn.Use(token);
        var boot = (await _standIn.Api.Profiler.GetConfiguration(profiler.Application.Name, profiler.Environment.Name)).Entity;
        return (token, profiler.Application.Name, boot);
    }

    /// <summary>
    /// The agent's services from the sections a host's Profiler.json holds, with one rule on the
    /// tests' own counter that asks for a dump or a trace.
    /// </summary>
    private ServiceProvider Agent(BootstrapConfiguration boot, string collect)
    {
        var configuration = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>
        {
            ["Performance:Client:Environment"] = "Test",
            ["Performance:Client:ApiUrl"] = _standIn.Get<PerformanceClientOptions>().ApiUrl,
            ["Performance:Profiler:KeyID"] = boot.KeyID,
            ["Performance:Profiler:Secret"] = boot.Secret,
            ["Performance:Profiler:Environment"] = boot.Environment,
            ["Performance:Profiler:ProfilerID"] = boot.ProfilerID.ToString(),
            ["Performance:EventSourceActions:0:EventSource"] = UploadLoad.SourceName,
            ["Performance:EventSourceActions:0:DisplayName"] = "pressure",
            ["Performance:EventSourceActions:0:Operator"] = ">",
            ["Performance:EventSourceActions:0:Threshold"] = "10",
            ["Performance:EventSourceActions:0:QueueDepth"] = "1",
            ["Performance:EventSourceActions:0:CollectionInterval"] = "1",
            ["Performance:EventSourceActions:0:TraceFileType"] = "netperf",
            [$"Performance:EventSourceActions:0:{collect}"] = "true",
            ["Performance:CommonTraceProviders:Providers:0"] = "Microsoft-DotNETCore-SampleProfiler",
        }).Build();
        // Each call builds a new provider, which the caller disposes through its using
        // declaration.
        return new ServiceCollection().AddLogging().AddProfiler(configuration).BuildServiceProvider();
    }

    /// <summary>
    /// Keeps the rule's counter over its threshold until the stand-in lists an uploaded dump (or
    /// trace) of the profiler.
    /// </summary>
    private async Task<TraceFile> DriveUntilUploaded(string token, BootstrapConfiguration boot, bool dump, TimeSpan timeout)
    {
        var deadline = DateTime.UtcNow + timeout;
        while (DateTime.UtcNow < deadline)
        {
            UploadLoad.Log.Report(100);
            // With dump set, only Dump records match; without it, any other type matches. Only
            // Uploaded records count, so a started upload that has not ended is skipped.
            var uploaded = (await Traces(token, boot)).FirstOrDefault(t => (t.TraceFileType == TraceFileType.Dump) == dump && t.Status == TraceFileStatus.Uploaded);
            if (uploaded != null)
            {
                return uploaded;
            }
            await Task.Delay(500);
        }
        // The message names the profiler, so a timeout shows which test's upload never arrived.
        throw new TimeoutException($"No {(dump ? "dump" : "trace")} was uploaded by profiler {boot.ProfilerID}.");
    }

    /// <summary>
    /// Only the first 1000 of the caller's traces are read, then narrowed to file names that
    /// contain this profiler's ID.
    /// </summary>
    private async Task<List<TraceFile>> Traces(string token, BootstrapConfiguration boot) =>
        (await _standIn.Api.Traces.List(token, 0, 1000)).Results.Where(t => t.FileName.Contains(boot.ProfilerID.ToString())).ToList();

    private static async Task AssertTags(string container, string blob, string application)
    {
        // "UseDevelopmentStorage=true" is the storage emulator's connection string, which points
        // at Azurite's default blob endpoint.
        var blobClient = new BlobServiceClient("UseDevelopmentStorage=true").GetBlobContainerClient(container).GetBlobClient(blob);
        var tags = (await blobClient.GetTagsAsync()).Value.Tags;
        Assert.Equal(application, tags["Application"]);
        // Contoso is the customer of Uma, who created the profiler.
        Assert.Equal("Contoso", tags["Customer"]);
        Assert.Equal(ProfilerAgent.MachineName, tags["MachineName"]);
        Assert.True((await blobClient.GetPropertiesAsync()).Value.ContentLength > 0);
    }
}

/// <summary>The counter the upload tests' rule watches.</summary>
[EventSource(Name = SourceName)]
internal sealed class UploadLoad : EventSource
{
    public const string SourceName = "Bravarel.Tests.Upload";
    /// <summary>
    /// One instance per process, because a second EventSource with the same name would not be
    /// enabled alongside the first.
    /// </summary>
    public static readonly UploadLoad Log = new();
    private readonly EventCounter _pressure;

    /// <summary>
    /// The counter's name "pressure" matches the rule's DisplayName in Agent.
    /// </summary>
    private UploadLoad() => _pressure = new EventCounter("pressure", this);

    public void Report(float value) => _pressure.WriteMetric(value);
}
