using System.Security.Cryptography;
using Newtonsoft.Json.Linq;

namespace Bravarel.ApiStandIn;

/// <summary>
/// Applications, environments and machines, and the API keys issued for an application in an
/// environment.
/// </summary>
public static class EnvironmentRoutes
{
    public static void Map(Routes routes)
    {
        Crud.Map(routes, "Application");
        Crud.Map(routes, "Environment");
        Crud.Map(routes, "Machine");

        routes.Add("ApiKey", "List", "GET", ListKeys);
        routes.Add("ApiKey", "Get", "GET", call => Answer(FindKey(call, call.Query("applicationName"), call.Query("environmentName"))));
        routes.Add("ApiKey", "Create", "POST", call =>
        {
            var body = call.BodyObject;
            return Answer(CreateKey(call, Named(call, "Application", body), Named(call, "Environment", body)));
        });
        routes.Add("ApiKey", "Delete", "DELETE", call =>
        {
            var key = FindKey(call, call.Query("applicationName"), call.Query("environmentName"));
            Json.Set(key, "deletedDate", DateTime.UtcNow);
            Json.Set(key, "deletedByID", call.Session.UserID);
            return Answer(key);
        });
    }

    /// <summary>
    /// The caller's customer's application or environment (kind) that the body names by
    /// "{kind}ID", "{kind}Name" or a nested "{kind}" object; an unknown one is a 404.
    /// </summary>
    public static JObject Named(Call call, string kind, JObject body)
    {
        var nested = Json.Get(body, kind) as JObject;
        string id = Json.Text(body, kind + "ID") ?? Json.Text(nested, "id");
        string name = Json.Text(body, kind + "Name") ?? Json.Text(nested, "name");
        return call.State.Store(kind).Where(r => Json.IsNull(r, "deletedDate") && State.SameId(Json.Text(r, "customerID"), call.CustomerID) &&
                (id != null ? State.SameId(Json.Text(r, "id"), id) : string.Equals(Json.Text(r, "name"), name, StringComparison.OrdinalIgnoreCase)))
            .FirstOrDefault() ?? throw ApiException.NotFound($"{kind} '{id ?? name}'");
    }

    /// <summary>
    /// Issues a key with a new random secret for the application in the environment.
    /// </summary>
    public static JObject CreateKey(Call call, JObject application, JObject environment) =>
        call.State.Store("ApiKey").Add(new JObject
        {
            ["applicationID"] = Json.Text(application, "id"),
            ["application"] = application.DeepClone(),
            ["environmentID"] = Json.Text(environment, "id"),
            ["environment"] = environment.DeepClone(),
            ["secret"] = NewSecret(),
            ["customerID"] = call.CustomerID,
            ["createdByID"] = call.Session.UserID,
            ["createdDate"] = DateTime.UtcNow,
        });

    public static string NewSecret() => Convert.ToBase64String(RandomNumberGenerator.GetBytes(32));

    /// <summary>
    /// The caller's customer's live key for the application and environment names.
    /// </summary>
    public static JObject FindKey(Call call, string applicationName, string environmentName) =>
        Keys(call, false).FirstOrDefault(k => IsFor(k, applicationName, environmentName))
            ?? throw ApiException.NotFound($"ApiKey of '{applicationName}' in '{environmentName}'");

    /// <summary>
    /// The caller's customer's keys, with the deleted ones or without.
    /// </summary>
    private static List<JObject> Keys(Call call, bool displayDeleted) =>
        call.State.Store("ApiKey").Where(k => (displayDeleted || Json.IsNull(k, "deletedDate")) && State.SameId(Json.Text(k, "customerID"), call.CustomerID));

    /// <summary>
    /// True when the key is for the named application and environment (a null name matches any).
    /// </summary>
    private static bool IsFor(JObject key, string applicationName, string environmentName) =>
        (applicationName == null || string.Equals(Json.Text((JObject)Json.Get(key, "application"), "name"), applicationName, StringComparison.OrdinalIgnoreCase)) &&
        (environmentName == null || string.Equals(Json.Text((JObject)Json.Get(key, "environment"), "name"), environmentName, StringComparison.OrdinalIgnoreCase));

    /// <summary>
    /// One page of the caller's customer's keys, filtered by application and environment names.
    /// </summary>
    private static object ListKeys(Call call) =>
        call.Page(Keys(call, call.QueryBool("displayDeleted", false))
            .Where(k => IsFor(k, call.Query("applicationName"), call.Query("environmentName")))
            .Select(Answer));

    private static JObject Answer(JObject key) => (JObject)key.DeepClone();
}
