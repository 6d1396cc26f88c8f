// Example ASP.NET Core host for the Web client library: it registers the client with
// AddPerformanceClient and forwards each caller's bearer token to the API through ApiClient.
using Bravarel.Client.Exceptions;
using Bravarel.Client.Model.Environments;
using Bravarel.Client.Web;
using Bravarel.Client.Web.Extensions;
using Bravarel.Data.Web.Profiler;
using Bravarel.Data.Web.User;

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddHttpContextAccessor();
builder.Services.AddPerformanceClient(builder.Configuration);

var app = builder.Build();

// Answers what the client reported: 401 when the API refused the caller's token, 404 when it
// knows no such record.
app.Use(async (context, next) =>
{
    try
    {
        await next(context);
    }
    catch (Exception e) when (e is UnauthorizedUrlAccessException or NotFoundException)
    {
        context.Response.StatusCode = e is NotFoundException ? StatusCodes.Status404NotFound : StatusCodes.Status401Unauthorized;
        await context.Response.WriteAsync(e.Message);
    }
});

// Signs in with a user name and password and answers the API's login result with its token.
app.MapPost("/login", async (LoginRequestModel login, ApiClient api) => Results.Ok(await api.Login.Login(login)));

// The rest use the Authorization header of the incoming request.
app.MapGet("/me", async (ApiClient api) => Results.Ok((await api.User.GetMyUser()).Entity));
app.MapGet("/customers", async (ApiClient api, int? startPage, int? pageSize) => Results.Ok(await api.Customer.List(startPage ?? 0, pageSize ?? 10)));
app.MapGet("/traces", async (ApiClient api) => Results.Ok(await api.Traces.List(0, 20)));

// Registers an application, an environment and a profiler for them, and answers the profiler's
// bootstrap configuration (the Performance:Profiler values of a host's Profiler.json).
app.MapPost("/profilers", async (CreateProfilerModel profiler, ApiClient api) =>
{
    await api.Application.Create(new Application { Name = profiler.ApplicationName });
    await api.Environment.Create(new Bravarel.Client.Model.Environments.Environment { Name = profiler.EnvironmentName });
    await api.Profiler.Create(profiler);
    return Results.Ok((await api.Profiler.GetConfiguration(profiler.ApplicationName, profiler.EnvironmentName)).Entity);
});

app.Run();
