using Bravarel.Profiler.Extensions;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Bravarel.Tests.Profiler;

/// <summary>
/// AddProfiler refuses a configuration that lacks one of its required sections.
/// </summary>
public class AddProfilerTests
{
    [Theory]
    [InlineData("CommonTraceProviders", "CommonTraceProviders")]
    [InlineData("EventSourceActions", "EventSourceActions")]
    [InlineData("Profiler", "BootstrapConfiguration")]
    public void AddProfiler_throws_for_a_missing_section(string section, string named)
    {
        var settings = new Dictionary<string, string?>
        {
            ["Performance:Client:Environment"] = "Test",
            ["Performance:Client:ApiUrl"] = "http://127.0.0.1:1/api/",
            ["Performance:Profiler:KeyID"] = "key",
            ["Performance:EventSourceActions:0:EventSource"] = "System.Runtime",
            ["Performance:EventSourceActions:0:DisplayName"] = "cpu-usage",
            ["Performance:CommonTraceProviders:Providers:0"] = "Microsoft-Windows-DotNETRuntime",
        };
        foreach (var key in settings.Keys.Where(k => k.StartsWith($"Performance:{section}:")).ToList())
        {
            settings.Remove(key);
        }
        var configuration = new ConfigurationBuilder().AddInMemoryCollection(settings).Build();

        var error = Assert.Throws<InvalidOperationException>(() => new ServiceCollection().AddProfiler(configuration));

        Assert.Contains(named, error.Message);
    }
}
