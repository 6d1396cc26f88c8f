using Newtonsoft.Json.Linq;

namespace Bravarel.ApiStandIn;

/// <summary>
/// Profilers: their management, their configurations and the start and end of their uploads.
/// </summary>
public static class ProfilerRoutes
{
    /// <summary>
    /// TraceFileStatus values as the client's enum numbers them.
    /// </summary>
    public const int Uploading = 0, Uploaded = 1, Failed = 2;

    public static void Map(Routes routes)
    {
        routes.Add("Profiler", "Create", "POST", Create);
        routes.Add("Profiler", "Get", "GET", call => Answer(call, Profilers(call).Get(call.RequiredQuery("id"), "Profiler")));
        routes.Add("Profiler", "Update", "PUT", Update);
        routes.Add("Profiler", "ResetApiKey", "PUT", ResetApiKey);
        routes.Add("Profiler", "List", "GET", call => call.Page(Crud.Visible(call, "Profiler")
            .Where(p => State.SameId(Json.Text(p, "customerID"), call.CustomerID)).Select(p => Answer(call, p))));
        routes.Add("Profiler", "Delete", "DELETE", Delete);
        routes.Add("Profiler", "GetConfiguration", "GET", GetConfiguration);
        routes.Add("Profiler", "GetProfilerConfiguration", "POST", GetProfilerConfiguration);
        routes.AddAsync("Profiler", "StartUpload", "POST", StartUpload);
        routes.Add("Profiler", "EndUpload", "PUT", EndUpload);
    }

    private static Store Profilers(Call call) => call.State.Store("Profiler");

    /// <summary>
    /// A profiler as answered: a copy carrying its API key's current record.
    /// </summary>
    private static JObject Answer(Call call, JObject profiler)
    {
        var answer = (JObject)profiler.DeepClone();
        Json.Set(answer, "apiKey", call.State.Store("ApiKey").Find(Json.Text(profiler, "apiKeyID"))?.DeepClone());
        return answer;
    }

    /// <summary>
    /// The caller's customer's live profiler of the application and environment names.
    /// </summary>
    private static JObject Find(Call call, string applicationName, string environmentName) =>
        Profilers(call).Where(p => Json.IsNull(p, "deletedDate") && State.SameId(Json.Text(p, "customerID"), call.CustomerID) &&
                string.Equals(Json.Text(p, "applicationName"), applicationName, StringComparison.OrdinalIgnoreCase) &&
                string.Equals(Json.Text(p, "environmentName"), environmentName, StringComparison.OrdinalIgnoreCase))
            .FirstOrDefault() ?? throw ApiException.NotFound($"Profiler of '{applicationName}' in '{environmentName}'");

    /// <summary>
    /// Creates the profiler of an application in an environment (one each), with the
    /// configuration the body gives (missing values from the settings' defaults), and the API key it signs
    /// in with: the live key of that pair, or a new one.
    /// </summary>
    private static object Create(Call call)
    {
        var body = (JObject)call.BodyObject.DeepClone();
        var application = EnvironmentRoutes.Named(call, "Application", body);
        var environment = EnvironmentRoutes.Named(call, "Environment", body);
        string applicationName = Json.Text(application, "name"), environmentName = Json.Text(environment, "name");
        if (Profilers(call).Where(p => Json.IsNull(p, "deletedDate") && State.SameId(Json.Text(p, "customerID"), call.CustomerID) &&
                Json.Text(p, "applicationName") == applicationName && Json.Text(p, "environmentName") == environmentName).Any())
        {
            throw ApiException.BadRequest($"A profiler of '{applicationName}' in '{environmentName}' exists.");
        }
        var key = call.State.Store("ApiKey").Where(k => Json.IsNull(k, "deletedDate") &&
                State.SameId(Json.Text(k, "applicationID"), Json.Text(application, "id")) && State.SameId(Json.Text(k, "environmentID"), Json.Text(environment, "id")))
            .FirstOrDefault() ?? EnvironmentRoutes.CreateKey(call, application, environment);

        var configuration = Json.Get(body, "configuration") as JObject ?? new JObject();
        var defaults = call.Context.RequestServices.GetRequiredService<IConfiguration>().GetSection("StandIn:ProfilerDefaults");
        foreach (var setting in defaults.GetChildren())
        {
            string field = char.ToLowerInvariant(setting.Key[0]) + setting.Key.Substring(1);
            if (Json.IsNull(configuration, field))
            {
                Json.Set(configuration, field, bool.TryParse(setting.Value, out bool flag) ? flag : int.Parse(setting.Value));
            }
        }
        Json.Set(body, "configuration", configuration);
        Json.Set(body, "applicationID", Json.Text(application, "id"));
        Json.Set(body, "applicationName", applicationName);
        Json.Set(body, "application", application);
        Json.Set(body, "environmentID", Json.Text(environment, "id"));
        Json.Set(body, "environmentName", environmentName);
        Json.Set(body, "environment", environment);
        Json.Set(body, "apiKeyID", Json.Text(key, "id"));
        return Answer(call, Crud.Create(call, "Profiler", body));
    }

    /// <summary>
    /// Copies the body's fields onto the profiler its id names; its key stays as it is.
    /// </summary>
    private static object Update(Call call)
    {
        var body = (JObject)call.BodyObject.DeepClone();
        foreach (string fixedField in new[] { "apiKey", "apiKeyID", "customerID", "application", "applicationID", "applicationName", "environment", "environmentID", "environmentName" })
        {
            body.Remove(fixedField);
        }
        return Answer(call, Crud.Update(call, "Profiler", body));
    }

    /// <summary>
    /// Gives the profiler's API key a new secret, so the old one no longer signs in.
    /// </summary>
    private static object ResetApiKey(Call call)
    {
        var profiler = Profilers(call).Get(call.RequiredQuery("profilerID"), "Profiler");
        var key = call.State.Store("ApiKey").Get(Json.Text(profiler, "apiKeyID"), "ApiKey");
        Json.Set(key, "secret", EnvironmentRoutes.NewSecret());
        return Answer(call, profiler);
    }

    /// <summary>
    /// Marks the profiler of the application and environment names deleted.
    /// </summary>
    private static object Delete(Call call)
    {
        var profiler = Find(call, call.RequiredQuery("applicationName"), call.RequiredQuery("environmentName"));
        Json.Set(profiler, "deletedDate", DateTime.UtcNow);
        Json.Set(profiler, "deletedByID", call.Session.UserID);
        return true;
    }

    /// <summary>
    /// What a profiler needs to start: its id, its environment and its API key id and secret.
    /// </summary>
    private static object GetConfiguration(Call call)
    {
        var profiler = Find(call, call.RequiredQuery("applicationName"), call.RequiredQuery("environmentName"));
        var key = call.State.Store("ApiKey").Get(Json.Text(profiler, "apiKeyID"), "ApiKey");
        return new JObject
        {
            ["keyID"] = Json.Text(key, "id"),
            ["secret"] = Json.Text(key, "secret"),
            ["environment"] = Json.Text(profiler, "environmentName"),
            ["profilerID"] = Json.Text(profiler, "id"),
        };
    }

    /// <summary>
    /// The configuration of the live profiler that the API key id and secret of the body belong
    /// to; a wrong secret is unauthorized.
    /// </summary>
    private static object GetProfilerConfiguration(Call call)
    {
        var body = call.BodyObject;
        var key = call.State.Store("ApiKey").Find(Json.Text(body, "apiKey") ?? throw ApiException.BadRequest("The body names no API key."));
        if (key == null || !Json.IsNull(key, "deletedDate") || Json.Text(key, "secret") != Json.Text(body, "clientSecret"))
        {
            throw new ApiException(401, "Unknown API key or wrong secret.");
        }
        var profiler = Profilers(call).Where(p => Json.IsNull(p, "deletedDate") && State.SameId(Json.Text(p, "apiKeyID"), Json.Text(key, "id"))).FirstOrDefault()
            ?? throw ApiException.NotFound($"Profiler of API key '{Json.Text(key, "id")}'");
        return Json.Get(profiler, "configuration").DeepClone();
    }

    /// <summary>
    /// Registers a trace file (status Uploading) for the signed-in profiler's key: records the
    /// machine it comes from and answers the record with a blob container of its own to upload
    /// into, and the key's application and environment, the machine and the customer that the
    /// profiler tags the blob with.
    /// </summary>
    private static async Task<object> StartUpload(Call call)
    {
        var body = call.BodyObject;
        string keyID = call.Session.ApiKeyID ?? Json.Text(Profilers(call).Get(Json.Text(body, "profilerID"), "Profiler"), "apiKeyID");
        var key = call.State.Store("ApiKey").Get(keyID, "ApiKey");
        var customer = call.State.Customers.Get(Json.Text(key, "customerID"), "Customer");
        string machineName = Json.Text(body, "machine") ?? throw ApiException.BadRequest("The request names no machine.");
        var machines = call.State.Store("Machine");
        var machine = machines.Where(m => State.SameId(Json.Text(m, "customerID"), Json.Text(customer, "id")) && string.Equals(Json.Text(m, "name"), machineName, StringComparison.OrdinalIgnoreCase)).FirstOrDefault()
            ?? machines.Add(new JObject { ["name"] = machineName, ["customerID"] = Json.Text(customer, "id"), ["createdDate"] = DateTime.UtcNow });

        var publicKey = (JObject)key.DeepClone();
        publicKey.Remove("secret");
        string id = State.NewId();
        string containerName = "trace-" + Guid.Parse(id).ToString("N");
        var blobStorage = call.Context.RequestServices.GetRequiredService<BlobStorage>();
        var trace = (JObject)body.DeepClone();
        Json.Set(trace, "id", id);
        Json.Set(trace, "status", Uploading);
        Json.Set(trace, "apiKeyID", keyID);
        Json.Set(trace, "apiKey", publicKey);
        Json.Set(trace, "machine", machine.DeepClone());
        Json.Set(trace, "customerID", Json.Text(customer, "id"));
        Json.Set(trace, "customer", new JObject { ["id"] = Json.Text(customer, "id"), ["name"] = Json.Text(customer, "name") });
        Json.Set(trace, "blobContainer", new JObject
        {
            ["blobConnectionString"] = await blobStorage.ContainerSasUri(containerName),
            ["containerName"] = containerName,
        });
        Json.Set(trace, "createdDate", DateTime.UtcNow);
        return call.State.Store("TraceFile").Add(trace).DeepClone();
    }

    /// <summary>
    /// Records the outcome of an upload on its trace record: Failed with the errors sent, or
    /// Uploaded.
    /// </summary>
    private static object EndUpload(Call call)
    {
        var body = call.BodyObject;
        var trace = call.State.Store("TraceFile").Get(Json.Text(body, "traceID"), "TraceFile");
        string[] errorFields = { "traceExceptionType", "traceException", "blobExceptionType", "blobException" };
        foreach (string field in errorFields)
        {
            Json.Set(trace, field, Json.Text(body, field));
        }
        Json.Set(trace, "status", errorFields.Any(f => Json.Text(body, f) != null) ? Failed : Uploaded);
        Json.Set(trace, "endDate", DateTime.UtcNow);
        return trace.DeepClone();
    }
}
