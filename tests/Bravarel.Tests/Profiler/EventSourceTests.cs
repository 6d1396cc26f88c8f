using System.Collections.Concurrent;
using System.Diagnostics.Tracing;
using System.Net;
using System.Net.Sockets;
using Bravarel.Profiler.EventSources;
using Bravarel.Profiler.Model;
using Bravarel.Profiler.Model.Configuration;
using Microsoft.Extensions.Logging.Abstractions;
using ProfilerAgent = Bravarel.Profiler.Profiler;

namespace Bravarel.Tests.Profiler;

/// <summary>
/// Event sources and listeners share process-wide state (EventSource commands), so these tests
/// run alone, one at a time.
/// </summary>
[CollectionDefinition(Name, DisableParallelization = true)]
public class EventSourceCollection
{
    public const string Name = "Profiler event sources";
}

/// <summary>
/// PerformanceEventListener enables the configured source and raises ThresholdExceeded for the
/// EventCounter (Mean) or IncrementingEventCounter (Increment) whose rule holds, and only for it.
/// </summary>
[Collection(EventSourceCollection.Name)]
public class PerformanceEventListenerTests
{
    [Theory]
    [InlineData("mean-load")]
    [InlineData("increments")]
    public async Task Raises_ThresholdExceeded_for_the_counter_whose_rule_holds(string holding)
    {
        var source = LoadEventSource.Log;
        EventAction Rule(string name) => new()
        {
            EventSource = LoadEventSource.SourceName, DisplayName = name, Operator = ">",
            Threshold = name == holding ? 3 : 1e9f, QueueDepth = 1, CollectionInterval = 1,
        };
        using var listener = new PerformanceEventListener(NullLogger<PerformanceEventListener>.Instance,
            new EventActionMapping { Rule("mean-load"), Rule("increments") });
        var raised = new ConcurrentQueue<string>();
        listener.ThresholdExceeded += (_, e) => raised.Enqueue(e.Action.DisplayName);

        // Two raises of the holding rule span a whole interval, so every counter was evaluated.
        using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(20));
        while (raised.Count(n => n == holding) < 2 && !timeout.IsCancellationRequested)
        {
            source.MeanLoad.WriteMetric(5);
            source.Increments.Increment(5);
            await Task.Delay(100);
        }

        Assert.True(raised.Count(n => n == holding) >= 2, $"ThresholdExceeded not raised for {holding}");
        Assert.All(raised, name => Assert.Equal(holding, name));
    }
}

/// <summary>
/// The profiler's own event source: Bravarel.Profiler publishes ProfilerCounters as counters.
/// </summary>
[Collection(EventSourceCollection.Name)]
public class ProfilerEventSourceTests
{
    [Fact]
    public async Task Profiler_source_publishes_the_profiler_counters()
    {
        _ = BravarelProfilerEventSource.Log;
        var values = new ConcurrentDictionary<string, double>();
        using var listener = new TestListener();
        listener.Written += e =>
        {
            if (e.EventName == "EventCounters" && e.Payload![0] is IDictionary<string, object?> counter && counter.TryGetValue("Mean", out var mean))
            {
                values[(string)counter["Name"]!] = (double)mean!;
            }
        };
        listener.Enable(BravarelProfilerEventSource.EventSourceName, EventLevel.Verbose, new() { ["EventCounterIntervalSec"] = "1" });

        // Set again each round, since other tests may record collections meanwhile.
        using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(15));
        while (!(values.GetValueOrDefault("collection-time") == 4242.5 && values.GetValueOrDefault("dump-size") == 3) && !timeout.IsCancellationRequested)
        {
            ProfilerAgent.Counters.SetCollectionTimeMs(4242.5);
            ProfilerAgent.Counters.SetDumpBytes(3 * 1024 * 1024);
            await Task.Delay(100);
        }

        Assert.Equal(4242.5, values.GetValueOrDefault("collection-time"));
        Assert.Equal(3, values.GetValueOrDefault("dump-size"));
    }

    [Fact]
    public async Task Tcp_source_writes_the_established_connection_count()
    {
        _ = BravarelTcpEventSource.Log;
        var server = new TcpListener(IPAddress.Loopback, 0);
        server.Start();
        try
        {
            var port = ((IPEndPoint)server.LocalEndpoint).Port;
            var established = new TaskCompletionSource<int>(TaskCreationOptions.RunContinuationsAsynchronously);
            using var listener = new TestListener();
            listener.Written += e =>
            {
                // Event 5 is TCP Established: (host:port, count).
                if (e.EventId == 5 && e.Payload![0] is string host && host.EndsWith($":{port}"))
                {
                    established.TrySetResult((int)e.Payload[1]!);
                }
            };
            listener.Enable(BravarelTcpEventSource.EventSourceName, EventLevel.Informational);
            // A second session that enables and disables the source leaves the first one's events.
            using (var other = new TestListener())
            {
                other.Enable(BravarelTcpEventSource.EventSourceName, EventLevel.Informational);
                other.DisableEvents(BravarelTcpEventSource.Log);
            }
            using var client = new TcpClient();
            await client.ConnectAsync(IPAddress.Loopback, port);
            using var accepted = await server.AcceptTcpClientAsync();

            Assert.Equal(1, await established.Task.WaitAsync(TimeSpan.FromSeconds(15)));
        }
        finally
        {
            server.Stop();
        }
    }
}

/// <summary>A counter source of the tests' own: one EventCounter and one IncrementingEventCounter.</summary>
[EventSource(Name = SourceName)]
internal sealed class LoadEventSource : EventSource
{
    public const string SourceName = "Bravarel.Tests.Load";
    public static readonly LoadEventSource Log = new();
    public readonly EventCounter MeanLoad;
    public readonly IncrementingEventCounter Increments;

    private LoadEventSource()
    {
        MeanLoad = new EventCounter("mean-load", this);
        Increments = new IncrementingEventCounter("increments", this);
    }
}

/// <summary>An EventListener that enables one source by name and forwards what it writes.</summary>
internal sealed class TestListener : EventListener
{
    public event Action<EventWrittenEventArgs>? Written;

    public void Enable(string sourceName, EventLevel level, Dictionary<string, string?>? arguments = null)
        => EnableEvents(EventSource.GetSources().Single(s => s.Name == sourceName), level, EventKeywords.All, arguments);

    protected override void OnEventWritten(EventWrittenEventArgs eventData) => Written?.Invoke(eventData);
}
