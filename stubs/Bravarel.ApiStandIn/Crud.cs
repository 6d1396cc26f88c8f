using Newtonsoft.Json.Linq;

namespace Bravarel.ApiStandIn;

/// <summary>
/// The plain entity actions that many controllers share, over one record store: Get, List,
/// Search, Create, Update and Delete.
/// </summary>
public static class Crud
{
    /// <summary>
    /// Serves the named actions of a controller over the store of the same name (or storeName).
    /// </summary>
    public static void Map(Routes routes, string controller, string actions = "Get,List,Search,Create,Update,Delete", string storeName = null)
    {
        string name = storeName ?? controller;
        foreach (string action in actions.Split(','))
        {
            switch (action)
            {
                case "Get": routes.Add(controller, "Get", "GET", call => Get(call, name)); break;
                case "List": routes.Add(controller, "List", "GET", call => call.Page(Visible(call, name))); break;
                case "Search": routes.Add(controller, "Search", "GET", call => Search(call, name)); break;
                case "Create": routes.Add(controller, "Create", "POST", call => Create(call, name, call.BodyObject)); break;
                case "Update": routes.Add(controller, "Update", "PUT", call => Update(call, name, call.BodyObject)); break;
                case "Delete": routes.Add(controller, "Delete", "DELETE", call => Delete(call, name)); break;
            }
        }
    }

    /// <summary>
    /// The record of the "id" query value; with no id, the newest record the caller created.
    /// </summary>
    public static JObject Get(Call call, string storeName)
    {
        var store = call.State.Store(storeName);
        string id = call.Query("id");
        if (id != null)
        {
            return store.Get(id, storeName);
        }
        return store.Where(r => State.SameId(Json.Text(r, "createdByID"), call.Session.UserID)).LastOrDefault()
            ?? throw ApiException.NotFound($"{storeName} of the caller");
    }

    /// <summary>
    /// The records a list shows: without the deleted ones unless displayDeleted=true, and only
    /// the caller's customer's when filteredByCustomerID=true.
    /// </summary>
    public static List<JObject> Visible(Call call, string storeName)
    {
        bool displayDeleted = call.QueryBool("displayDeleted", false);
        bool byCustomer = call.QueryBool("filteredByCustomerID", false);
        return call.State.Store(storeName).Where(r =>
            (displayDeleted || Json.IsNull(r, "deletedDate")) &&
            (!byCustomer || State.SameId(Json.Text(r, "customerID"), call.CustomerID)));
    }

    /// <summary>
    /// One page of the records with a text field that contains the searchTerm query value.
    /// </summary>
    public static JObject Search(Call call, string storeName)
    {
        string term = call.Query("searchTerm") ?? string.Empty;
        return call.Page(Visible(call, storeName).Where(r => r.Properties().Any(p =>
            p.Value.Type == JTokenType.String && p.Value.ToString().Contains(term, StringComparison.OrdinalIgnoreCase))));
    }

    /// <summary>
    /// Stores the body under a new id, stamped with the caller's customer (when it names none),
    /// the creating user and the time.
    /// </summary>
    public static JObject Create(Call call, string storeName, JObject body)
    {
        var record = (JObject)body.DeepClone();
        Json.Set(record, "id", State.NewId());
        if (Json.IsNull(record, "customerID") && call.CustomerID != null)
        {
            Json.Set(record, "customerID", call.CustomerID);
        }
        Json.Set(record, "createdByID", call.Session.UserID);
        Json.Set(record, "createdDate", DateTime.UtcNow);
        return (JObject)call.State.Store(storeName).Add(record).DeepClone();
    }

    /// <summary>
    /// Copies the body's non-null fields onto the record its id names.
    /// </summary>
    public static JObject Update(Call call, string storeName, JObject body)
    {
        string id = Json.Text(body, "id") ?? throw ApiException.BadRequest("The body carries no id.");
        var record = call.State.Store(storeName).Get(id, storeName);
        Json.Merge(record, body);
        Json.Set(record, "updatedDate", DateTime.UtcNow);
        return (JObject)record.DeepClone();
    }

    /// <summary>
    /// Removes the record that every query value names (by its field of that name; an "id" value
    /// may also be the record's name) and answers it.
    /// </summary>
    public static JObject Delete(Call call, string storeName)
    {
        var query = call.Context.Request.Query.Where(q => !string.IsNullOrEmpty(q.Value)).ToList();
        if (query.Count == 0)
        {
            throw ApiException.BadRequest("Delete needs a query value naming the record.");
        }
        var store = call.State.Store(storeName);
        var record = store.Where(r => query.All(q =>
                State.SameId(Json.Text(r, q.Key), q.Value) ||
                (string.Equals(q.Key, "id", StringComparison.OrdinalIgnoreCase) && string.Equals(Json.Text(r, "name"), q.Value, StringComparison.OrdinalIgnoreCase))))
            .FirstOrDefault() ?? throw ApiException.NotFound($"{storeName} '{string.Join("', '", query.Select(q => q.Value.ToString()))}'");
        store.Remove(record);
        return record;
    }
}
