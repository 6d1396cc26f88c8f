/*
 * Exercises the profiler-side client end to end against the shared collection fixture, and once
 * against a recording handler. The first test follows the order an agent needs. A key login yields
 * the access token and session ID, and the token then reads the key's profiler settings and the
 * bootstrap configuration for the application and environment. The bootstrap's ProfilerID and the
 * session ID then open an upload, which EndUpload closes by its trace ID. The second test builds
 * its own container so the outgoing request can be inspected without a server.
 */
using Bravarel.Client.Profiler;
using Bravarel.Data.Api;
using Bravarel.Data.Profiler;
using Bravarel.Data.Trace;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using EndTraceRequest = Bravarel.Client.Profiler.Model.Profiler.EndTraceRequest;

namespace Bravarel.Tests.Api;

/// <summary>
/// The profiler's own client (ProfilerClient, through Bravarel.Client.Profiler's AddPerformanceClient).
/// </summary>
[Collection(StandInCollection.Name)]
public class ProfilerClientTests(StandInFixture f)
{
    [Fact]
    public async Task The_profiler_signs_in_with_its_key_reads_its_configurations_and_reports_an_upload()
    {
        var profiler = await f.NewProfiler(await f.Login(StandInFixture.Uma, StandInFixture.UmaPassword));
        var key = profiler.ApiKey;
        var client = f.ProfilerClient;

        var login = await client.Login.Login(new ApiLoginRequest { KeyID = key.ID, Secret = key.Secret, Machine = "web-01" });
        string token = login.AccessToken;
        // The key ID and secret are sent again alongside the token; the second test shows that the
        // secret travels in the request body.
        var configuration = (await client.Profiler.GetProfilerConfiguration(token, key.ID, key.Secret)).Entity;
        var bootstrap = (await client.Profiler.GetConfiguration(token, profiler.Application.Name, profiler.Environment.Name)).Entity;
        // login.SessionID.Value throws InvalidOperationException if the key login returned no
        // session, so this step also requires that the login opened one.
        var started = (await client.Profiler.StartUpload(new StartTraceRequest
        {
            ProfilerID = bootstrap.ProfilerID,
            SessionID = login.SessionID.Value,
            Environment = bootstrap.Environment,
            Machine = "web-01",
            Executable = "shop.dll",
            TraceFileType = TraceFileType.netperf,
            FileName = "shop.nettrace",
        }, token)).Entity;
        var ended = (await client.Profiler.EndUpload(new EndTraceRequest { TraceID = started.ID }, token)).Entity;

        Assert.Equal("Contoso", login.CustomerName);
        Assert.Equal((true, 15, 720, 60), (configuration.IsEnabled, configuration.ConfigurationRefreshMins, configuration.DumpWaitMins, configuration.TraceWaitMins));
        // ProfilerID is compared through ToString because profiler.ID is a string while the
        // bootstrap carries a typed ID.
        Assert.Equal((key.ID, key.Secret, profiler.ID), (bootstrap.KeyID, bootstrap.Secret, bootstrap.ProfilerID.ToString()));
        Assert.Equal((TraceFileStatus.Uploading, "web-01", "Contoso"), (started.Status, started.Machine.Name, started.Customer.Name));
        Assert.NotNull(started.BlobContainer.BlobConnectionString);
        // The same trace ID reads Uploading after StartUpload and Uploaded after EndUpload, the
        // two states this upload passes through.
        Assert.Equal((started.ID, TraceFileStatus.Uploaded, "shop.nettrace"), (ended.ID, ended.Status, ended.FileName));
    }

    [Fact]
    public async Task The_configuration_request_carries_the_secret_in_its_body_not_its_url()
    {
        var handler = new RecordingHandler { ResponseBody = "{\"isEnabled\":true}" };
        var configuration = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>
        {
            ["Performance:Client:Environment"] = "Test",
            ["Performance:Client:ApiUrl"] = "http://api.test",
        }).Build();
        // Called through its full name because the Web client has its own AddPerformanceClient
        // extension, used in ApiControllerTests.
        var services = Client.Profiler.Extensions.DependencyInjectionExtensions.AddPerformanceClient(new ServiceCollection(), configuration);
        // Registering the named client after AddPerformanceClient replaces its primary handler, so
        // the request is recorded instead of being sent to the configured URL.
        services.AddHttpClient("SPEClient").ConfigurePrimaryHttpMessageHandler(() => handler);
        using var provider = services.BuildServiceProvider();

        // The secret holds +, / and =, which URL encoding would rewrite. Checking the URL for only
        // its letters catches the secret in either form, while the body check shows it is sent
        // verbatim in the JSON.
        await provider.GetRequiredService<ProfilerClient>().Profiler.GetProfilerConfiguration("tok", "key-1", "s3cret+/=");

        var (request, body) = Assert.Single(handler.Requests);
        Assert.DoesNotContain("s3cret", request.RequestUri!.ToString());
        Assert.Contains("\"clientSecret\":\"s3cret+/=\"", body);
    }
}
