using Newtonsoft.Json.Linq;

namespace Bravarel.ApiStandIn;

/// <summary>
/// The reference lists (Meta), read from the "meta" rows of ReferenceData.json, and the
/// endpoints this server serves, grouped by their HTTP methods.
/// </summary>
public static class MetaRoutes
{
    private static readonly string[] Lists =
    {
        "ContactHelp", "AnalystLevel", "ContactStatus", "Timezones", "DeveloperCount", "State",
        "Frequency", "ContactMethod", "KnowledgeMilestone", "Periodicity", "Reproducibility",
    };

    /// <summary>
    /// Serves List{name} for each reference list; the client asks for them without a token.
    /// ListEndpoints answers one group: its key the methods (GET) and its elements the endpoints
    /// that answer GET alone.
    /// </summary>
    public static void Map(Routes routes)
    {
        foreach (string list in Lists)
        {
            routes.Add("Meta", "List" + list, "GET", call => call.State.Reference["meta"][list] ?? throw ApiException.NotFound($"Reference list '{list}'"), anonymous: true);
        }
        string[] groupMethods = { "GET" };
        routes.Add("Meta", "ListEndpoints", "GET", call => new JObject
        {
            ["key"] = new JObject { ["httpMethods"] = new JArray(groupMethods), ["acceptCorsPreflight"] = false },
            ["elements"] = new JArray(routes.All.Where(r => r.Methods.SequenceEqual(groupMethods)).OrderBy(r => r.Controller).ThenBy(r => r.Action).Select(r => new JObject
            {
                ["displayName"] = $"{r.Controller}.{r.Action}",
                ["route"] = $"/{r.Controller}/{r.Action}",
            })),
        }, anonymous: true);
    }
}
