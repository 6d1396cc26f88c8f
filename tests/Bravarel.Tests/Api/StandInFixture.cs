using System.Net;
using System.Net.Sockets;
using Bravarel.ApiStandIn;
using Bravarel.Client.Model.Environments;
using Bravarel.Client.Profiler;
using Bravarel.Client.Web;
using Bravarel.Client.Web.Extensions;
using Bravarel.Data.Api;
using Bravarel.Data.Profiler;
using Bravarel.Data.Trace;
using Bravarel.Data.Web.Profiler;
using Bravarel.Data.Web.User;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using EndTraceRequest = Bravarel.Client.Profiler.Model.Profiler.EndTraceRequest;
using ProfilerModel = Bravarel.Client.Model.Profiler.Profiler;
using TraceFile = Bravarel.Client.Model.Trace.TraceFile;
using Environment = Bravarel.Client.Model.Environments.Environment;

namespace Bravarel.Tests.Api;

/// <summary>
/// Starts the API stand-in in process, once for the whole run, on a free port of 127.0.0.1, and
/// builds the Web client (and the profiler's own client) against it the way a host does.
/// </summary>
public sealed class StandInFixture : IAsyncLifetime
{
    public const string Uma = "uma@contoso.test", UmaPassword = "Uma-Pass-1";

    private WebApplication _standIn;
    private ServiceProvider _web, _profiler;

    public ApiClient Api => _web.GetRequiredService<ApiClient>();

    public ProfilerClient ProfilerClient => _profiler.GetRequiredService<ProfilerClient>();

    public T Get<T>() => _web.GetRequiredService<T>();

    public async Task InitializeAsync()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        string url = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}";
        listener.Stop();
        _standIn = StandIn.Build(new[] { "--urls", url, "--Logging:LogLevel:Default=Warning" });
        await _standIn.StartAsync();

        var configuration = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>
        {
            ["Performance:Client:Environment"] = "Test",
            ["Performance:Client:ApiUrl"] = url,
        }).Build();
        _web = new ServiceCollection().AddHttpContextAccessor().AddPerformanceClient(configuration).BuildServiceProvider();
        _profiler = Client.Profiler.Extensions.DependencyInjectionExtensions.AddPerformanceClient(new ServiceCollection(), configuration).BuildServiceProvider();
    }

    public async Task DisposeAsync()
    {
        await _web.DisposeAsync();
        await _profiler.DisposeAsync();
        await _standIn.StopAsync();
        await _standIn.DisposeAsync();
    }

    /// <summary>
    /// Signs in through Login and answers the token.
    /// </summary>
    public async Task<string> Login(string userName, string password) =>
        ((LoginResponseModel)await Api.Login.Login(new LoginRequestModel { UserName = userName, Password = password })).AccessToken;

    /// <summary>
    /// Makes the current request carry this bearer token (none when null), as a site's request does.
    /// </summary>
    public void Use(string token)
    {
        var context = new DefaultHttpContext();
        if (token != null)
        {
            context.Request.Headers.Authorization = "Bearer " + token;
        }
        Get<IHttpContextAccessor>().HttpContext = context;
    }

    /// <summary>
    /// A unique name for records of this run.
    /// </summary>
    public static string Unique(string prefix) => $"{prefix}-{Guid.NewGuid():N}";

    /// <summary>
    /// A new user of Contoso, made by Uma: its e-mail and its token.
    /// </summary>
    public async Task<(string Email, string Token)> NewUser()
    {
        string email = Unique("user") + "@contoso.test";
        await Api.User.CompanyCreateUser(new CreateUserModel { UserName = email, Email = email, Name = "New User", Password = "New-Pass-1" }, await Login(Uma, UmaPassword));
        return (email, await Login(email, "New-Pass-1"));
    }

    /// <summary>
    /// A new application and environment of the caller's customer and their profiler.
    /// </summary>
    public async Task<ProfilerModel> NewProfiler(string token)
    {
        string application = Unique("app"), environment = Unique("env");
        await Api.Application.Create(new Application { Name = application }, token);
        await Api.Environment.Create(new Environment { Name = environment }, token);
        return (await Api.Profiler.Create(new CreateProfilerModel { ApplicationName = application, EnvironmentName = environment }, token)).Entity;
    }

    /// <summary>
    /// A dump uploaded by a new profiler of the caller's customer, through the profiler's own
    /// client: sign-in with its key, StartUpload and EndUpload.
    /// </summary>
    public async Task<TraceFile> NewTrace(string token)
    {
        var profiler = await NewProfiler(token);
        var client = ProfilerClient;
        var login = await client.Login.Login(new ApiLoginRequest { KeyID = profiler.ApiKey.ID, Secret = profiler.ApiKey.Secret, Machine = "web-01" });
        var trace = (await client.Profiler.StartUpload(new StartTraceRequest
        {
            ProfilerID = Guid.Parse(profiler.ID),
            SessionID = login.SessionID.Value,
            Environment = profiler.Environment.Name,
            Machine = "web-01",
            Executable = "shop.dll",
            TraceFileType = TraceFileType.Dump,
            FileName = "shop.dmp",
        }, login.AccessToken)).Entity;
        return (await client.Profiler.EndUpload(new EndTraceRequest { TraceID = trace.ID }, login.AccessToken)).Entity;
    }
}

/// <summary>
/// The tests that share the one stand-in of the run.
/// </summary>
[CollectionDefinition(Name)]
public class StandInCollection : ICollectionFixture<StandInFixture>
{
    public const string Name = "API stand-in";
}
