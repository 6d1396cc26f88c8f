// Example host app for the profiler agent. It reads Profiler.json (plus environment variables
// such as Performance__Profiler__KeyID), verifies the dump and trace tools, starts the profiler,
// then drives one of its counter rules over the threshold ("dump", the default, or "trace") until
// the profiler has collected, and stops it.
using System.Diagnostics.Tracing;
using Bravarel.Profiler;
using Bravarel.Profiler.Extensions;
using Bravarel.Profiler.Service;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

var configuration = new ConfigurationBuilder()
    .SetBasePath(AppContext.BaseDirectory)
    .AddProfilerJson()
    .AddEnvironmentVariables()
    .Build();

var services = new ServiceCollection();
services.AddLogging(logging => logging.AddSimpleConsole(console => console.SingleLine = true).SetMinimumLevel(LogLevel.Information));
services.AddProfiler(configuration);
using var provider = services.BuildServiceProvider();

var failures = await provider.GetRequiredService<VerificationService>().Verify();
foreach (var failure in failures)
{
    Console.Error.WriteLine(failure);
}
if (failures.Count > 0)
{
    return 1;
}

var profiler = provider.GetRequiredService<Profiler>();
await profiler.Start();

// The load: the rule's counter goes over its threshold every half second until the profiler
// has left Waiting to collect and come back to it.
string counter = args.FirstOrDefault() == "trace" ? "request-time" : "queue-length";
using var load = new ExampleLoadEventSource();
bool collecting = false;
var deadline = DateTime.UtcNow.AddMinutes(5);
while (DateTime.UtcNow < deadline && !(collecting && profiler.State == ProfilerState.Waiting))
{
    load.Report(counter, counter == "request-time" ? 1000 : 100);
    collecting |= profiler.State != ProfilerState.Waiting;
    await Task.Delay(500);
}

profiler.Stop();
Console.WriteLine(collecting ? "Collected; each upload's status is in the stand-in's trace list (GET /traces of the Web example)." : "No collection happened.");
return collecting ? 0 : 2;

/// <summary>
/// The example's own counters, which the rules in Profiler.json watch.
/// </summary>
[EventSource(Name = "Bravarel-Example-Load")]
internal sealed class ExampleLoadEventSource : EventSource
{
    private readonly EventCounter _queueLength;
    private readonly EventCounter _requestTime;

    public ExampleLoadEventSource()
    {
        _queueLength = new EventCounter("queue-length", this);
        _requestTime = new EventCounter("request-time", this);
    }

    public void Report(string counter, float value) => (counter == "queue-length" ? _queueLength : _requestTime).WriteMetric(value);
}
