// A stand-in for the product's REST API: a small in-memory ASP.NET Core server that serves the
// controller/action pairs the client libraries call, for their tests and examples. It is not the
// product's server: it keeps everything in memory, checks sign-ins against the accounts in its
// settings and keeps billing entities as plain Stripe-shaped JSON without ever charging anything.
using System.Diagnostics;
using System.Globalization;

namespace Bravarel.ApiStandIn;

/// <summary>
/// Builds the stand-in so that a program or an in-process test can start it on the address its
/// settings give.
/// </summary>
public static class StandIn
{
    /// <summary>
    /// Builds the application with its settings and reference data read from the folder of this
    /// assembly, so it starts the same from its own project and from a test's bin folder.
    /// </summary>
    public static WebApplication Build(string[] args)
    {
        string baseDirectory = Path.GetDirectoryName(typeof(StandIn).Assembly.Location) ?? AppContext.BaseDirectory;
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions
        {
            Args = args,
            ContentRootPath = baseDirectory,
            ApplicationName = typeof(StandIn).Assembly.GetName().Name,
        });

        var state = new State(builder.Configuration, Path.Combine(baseDirectory, "ReferenceData.json"));
        builder.Services.AddSingleton(state);
        builder.Services.AddSingleton<BlobStorage>();

        var routes = new Routes();
        AccountRoutes.Map(routes);
        CustomerRoutes.Map(routes);
        EnvironmentRoutes.Map(routes);
        ProfilerRoutes.Map(routes);
        TraceRoutes.Map(routes);
        MetaRoutes.Map(routes);
        BillingRoutes.Map(routes);
        builder.Services.AddSingleton(routes);

        var app = builder.Build();

        // Every response carries the handling time and the server clock, which the client reads
        // into its Statistics.
        app.Use(async (context, next) =>
        {
            var stopwatch = Stopwatch.StartNew();
            context.Response.OnStarting(() =>
            {
                context.Response.Headers["X-Duration-Ms"] = stopwatch.Elapsed.TotalMilliseconds.ToString(CultureInfo.InvariantCulture);
                context.Response.Headers["X-Server-Time"] = DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture);
                return Task.CompletedTask;
            });
            await next();
        });

        app.Map("/{**path}", (HttpContext context) => routes.Dispatch(context));
        return app;
    }
}

/// <summary>
/// Runs the stand-in until it is stopped.
/// </summary>
public static class Program
{
    public static void Main(string[] args) => StandIn.Build(args).Run();
}
