/*
 * Checks AddProfiler's startup checks. The theory starts from settings that hold every required
 * section, strips one section's keys, and expects the InvalidOperationException to name that
 * section, with the Profiler section reported as BootstrapConfiguration. The second test registers
 * the profiler with all sections and a RecordingHandler on the named HTTP client. It expects
 * getConfiguration to return false when the answer carries no configuration.
 */
using Bravarel.Profiler.Extensions;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using ProfilerAgent = Bravarel.Profiler.Profiler;

namespace Bravarel.Tests.Profiler;

/// <summary>
/// AddProfiler refuses a configuration that lacks one of its required sections, and the profiler
/// it adds reads an answer without a configuration as none.
/// </summary>
public class AddProfilerTests
{
    [Theory]
    [InlineData("CommonTraceProviders", "CommonTraceProviders")]
    [InlineData("EventSourceActions", "EventSourceActions")]
    [InlineData("Profiler", "BootstrapConfiguration")]
    public void AddProfiler_throws_for_a_missing_section(string section, string named)
    {
        var settings = Settings();
        // ToList copies the matching keys first, because removing from a Dictionary while
        // enumerating its Keys throws.
        foreach (var key in settings.Keys.Where(k => k.StartsWith($"Performance:{section}:")).ToList())
        {
            settings.Remove(key);
        }
        var configuration = new ConfigurationBuilder().AddInMemoryCollection(settings).Build();

        var error = Assert.Throws<InvalidOperationException>(() => new ServiceCollection().AddProfiler(configuration));

        Assert.Contains(named, error.Message);
    }

    [Fact]
    public async Task An_answer_without_a_configuration_reads_as_no_configuration()
    {
        var services = new ServiceCollection().AddLogging().AddProfiler(new ConfigurationBuilder().AddInMemoryCollection(Settings()).Build());
        // This is registered after AddProfiler, so the named client's requests go to the handler
        // rather than to the configured URL.
        services.AddHttpClient("SPEClient").ConfigurePrimaryHttpMessageHandler(() => new RecordingHandler());
        using var provider = services.BuildServiceProvider();

        Assert.False(await provider.GetRequiredService<ProfilerAgent>().getConfiguration());
    }

    /// <summary>
    /// Holds entries for the client, the Profiler key ID, one EventSourceActions rule and one
    /// CommonTraceProviders provider, and each theory row removes exactly one of the three checked
    /// sections.
    /// </summary>
    private static Dictionary<string, string?> Settings() => new()
    {
        ["Performance:Client:Environment"] = "Test",
        ["Performance:Client:ApiUrl"] = "http://127.0.0.1:1/api/",
        ["Performance:Profiler:KeyID"] = "key",
        ["Performance:EventSourceActions:0:EventSource"] = "System.Runtime",
        ["Performance:EventSourceActions:0:DisplayName"] = "cpu-usage",
        ["Performance:EventSourceActions:0:Operator"] = ">",
        ["Performance:CommonTraceProviders:Providers:0"] = "Microsoft-Windows-DotNETRuntime",
    };
}
