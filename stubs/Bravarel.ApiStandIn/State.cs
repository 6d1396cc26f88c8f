using System.Collections.Concurrent;
using System.Security.Cryptography;
using Newtonsoft.Json.Linq;

namespace Bravarel.ApiStandIn;

/// <summary>
/// A signed-in caller: a user (possibly acting as another through impersonation) or a profiler
/// signed in with an API key.
/// </summary>
public class Session
{
    public string Token { get; init; }
    public string UserID { get; init; }
    public string CustomerID { get; init; }
    public string ApiKeyID { get; init; }
    public string SessionID { get; init; }
    /// <summary>
    /// The user who impersonates, when this session acts as another user.
    /// </summary>
    public string ImpersonatorUserID { get; init; }
}

/// <summary>
/// An in-memory list of JSON records of one kind, each with a string "id".
/// </summary>
public class Store
{
    private readonly List<JObject> _items = new();

    /// <summary>
    /// Stores the record under a new id when it carries none, and returns it.
    /// </summary>
    public JObject Add(JObject item)
    {
        if (string.IsNullOrEmpty(Json.Text(item, "id")))
        {
            Json.Set(item, "id", State.NewId());
        }
        lock (_items)
        {
            _items.Add(item);
        }
        return item;
    }

    /// <summary>
    /// The record with this id, or null.
    /// </summary>
    public JObject Find(string id) => id == null ? null : Where(item => State.SameId(Json.Text(item, "id"), id)).FirstOrDefault();

    /// <summary>
    /// The record with this id; an unknown id is a 404 naming what was looked for.
    /// </summary>
    public JObject Get(string id, string what) => Find(id) ?? throw ApiException.NotFound($"{what} '{id}'");

    /// <summary>
    /// A snapshot of the records that match, in the order they were stored.
    /// </summary>
    public List<JObject> Where(Func<JObject, bool> predicate = null)
    {
        lock (_items)
        {
            return _items.Where(predicate ?? (_ => true)).ToList();
        }
    }

    public bool Remove(JObject item)
    {
        lock (_items)
        {
            return _items.Remove(item);
        }
    }
}

/// <summary>
/// Everything the stand-in keeps: its record stores, the users' passwords, the signed-in
/// sessions and the reference rows of the Meta lists.
/// </summary>
public class State
{
    private readonly ConcurrentDictionary<string, Store> _stores = new(StringComparer.OrdinalIgnoreCase);
    private readonly ConcurrentDictionary<string, string> _passwords = new();
    private readonly ConcurrentDictionary<string, Session> _sessions = new();

    /// <summary>
    /// Password reset codes by user id, handed out by ForgotPassword.
    /// </summary>
    public ConcurrentDictionary<string, string> ResetCodes { get; } = new();

    /// <summary>
    /// The reference rows shipped in ReferenceData.json: the Meta lists, roles, analysis phases
    /// and the billing rows the stores start with.
    /// </summary>
    public JObject Reference { get; }

    public Store Users => Store("User");
    public Store Customers => Store("Customer");

    /// <summary>
    /// Reads the reference rows, seeds the billing stores with the rows of its "billing" part,
    /// and seeds the customers and user accounts of the settings'
    /// StandIn:Accounts section (with an analyst's level and a sales person's manager).
    /// </summary>
    public State(IConfiguration configuration, string referenceDataPath)
    {
        Reference = JObject.Parse(File.ReadAllText(referenceDataPath));
        foreach (var list in ((JObject)Reference["billing"]).Properties())
        {
            foreach (var row in list.Value.Children<JObject>())
            {
                Store(list.Name).Add((JObject)row.DeepClone());
            }
        }
        foreach (var account in configuration.GetSection("StandIn:Accounts").GetChildren())
        {
            JObject customer = FindOrAddCustomer(account["Customer"]);
            var user = new JObject
            {
                ["userName"] = account["UserName"],
                ["email"] = account["Email"] ?? account["UserName"],
                ["name"] = account["Name"],
                ["emailConfirmed"] = true,
                ["phoneNumber"] = account["PhoneNumber"],
            };
            if (account["AnalystLevelID"] is string levelID)
            {
                Json.Set(user, "analystLevelID", levelID);
                Json.Set(user, "analystLevel", Reference["meta"]["AnalystLevel"].FirstOrDefault(l => State.SameId(Json.Text((JObject)l, "id"), levelID)));
            }
            AddUser(user, account["IdentityType"], customer, account["Password"]);
        }
        foreach (var account in configuration.GetSection("StandIn:Accounts").GetChildren().Where(a => a["Manager"] != null))
        {
            var manager = Users.Where(u => Json.Text(u, "userName") == account["Manager"]).First();
            Json.Set(Users.Where(u => Json.Text(u, "userName") == account["UserName"]).First(), "managerID", Json.Text(manager, "id"));
        }
    }

    /// <summary>
    /// The store of one record kind, created empty on first use.
    /// </summary>
    public Store Store(string name) => _stores.GetOrAdd(name, _ => new Store());

    /// <summary>
    /// The customer of that name, added when there is none yet.
    /// </summary>
    public JObject FindOrAddCustomer(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            return null;
        }
        return Customers.Where(c => string.Equals(Json.Text(c, "name"), name, StringComparison.OrdinalIgnoreCase)).FirstOrDefault()
            ?? Customers.Add(new JObject { ["name"] = name, ["balance"] = 0m, ["createdDate"] = DateTime.UtcNow });
    }

    /// <summary>
    /// Stores a user identity with its identity type name, its customer and its password.
    /// </summary>
    public JObject AddUser(JObject user, string identityType, JObject customer, string password)
    {
        Json.Set(user, "identityTypeEnum", identityType);
        if (customer != null)
        {
            Json.Set(user, "customerID", Json.Text(customer, "id"));
            Json.Set(user, "customer", customer.DeepClone());
        }
        string email = Json.Text(user, "email");
        if (string.IsNullOrEmpty(Json.Text(user, "userName")))
        {
            Json.Set(user, "userName", email);
        }
        Json.Set(user, "normalizedUserName", Json.Text(user, "userName")?.ToUpperInvariant());
        Json.Set(user, "normalizedEmail", email?.ToUpperInvariant());
        Json.Set(user, "createdDate", DateTime.UtcNow);
        Users.Add(user);
        SetPassword(Json.Text(user, "id"), password);
        return user;
    }

    public void SetPassword(string userID, string password)
    {
        if (password != null)
        {
            _passwords[userID] = password;
        }
    }

    public bool CheckPassword(string userID, string password) =>
        password != null && _passwords.TryGetValue(userID, out string stored) && stored == password;

    /// <summary>
    /// Issues a new random token for a session and keeps it.
    /// </summary>
    public Session StartSession(string userID, string customerID, string apiKeyID = null, string impersonatorUserID = null)
    {
        var session = new Session
        {
            Token = Convert.ToHexString(RandomNumberGenerator.GetBytes(32)).ToLowerInvariant(),
            UserID = userID,
            CustomerID = customerID,
            ApiKeyID = apiKeyID,
            SessionID = NewId(),
            ImpersonatorUserID = impersonatorUserID,
        };
        _sessions[session.Token] = session;
        return session;
    }

    public Session FindSession(string token) =>
        token != null && _sessions.TryGetValue(token, out var session) ? session : null;

    public void EndSession(Session session) => _sessions.TryRemove(session.Token, out _);

    /// <summary>
    /// A new record id: a GUID, since several callers send ids back as Guid values.
    /// </summary>
    public static string NewId() => Guid.NewGuid().ToString();

    /// <summary>
    /// Compares two ids as GUIDs when both are GUIDs (whatever their format), otherwise as text.
    /// </summary>
    public static bool SameId(string a, string b)
    {
        if (a == null || b == null)
        {
            return false;
        }
        return Guid.TryParse(a, out var ga) && Guid.TryParse(b, out var gb) ? ga == gb : string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// A random string of digits, used for verification and reset codes.
    /// </summary>
    public static string NewCode() => RandomNumberGenerator.GetInt32(0, 1_000_000).ToString("D6");
}

/// <summary>
/// Case-insensitive reads and writes of JSON record fields.
/// </summary>
public static class Json
{
    public static JToken Get(JObject item, string name) => item?.GetValue(name, StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// A field as text, or null when it is missing or null.
    /// </summary>
    public static string Text(JObject item, string name)
    {
        var token = Get(item, name);
        return token == null || token.Type == JTokenType.Null ? null : token.Type == JTokenType.Date ? token.ToObject<DateTime>().ToString("o") : token.ToString();
    }

    /// <summary>
    /// Sets a field, keeping the spelling of a field that already exists.
    /// </summary>
    public static void Set(JObject item, string name, object value)
    {
        var property = item.Properties().FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
        JToken token = value as JToken ?? (value == null ? JValue.CreateNull() : JToken.FromObject(value));
        if (token.Parent != null)
        {
            token = token.DeepClone();
        }
        if (property != null)
        {
            property.Value = token;
        }
        else
        {
            item[name] = token;
        }
    }

    /// <summary>
    /// Copies every non-null field of source onto target, except the id.
    /// </summary>
    public static JObject Merge(JObject target, JObject source)
    {
        foreach (var property in source.Properties())
        {
            if (property.Value.Type != JTokenType.Null && !string.Equals(property.Name, "id", StringComparison.OrdinalIgnoreCase))
            {
                Set(target, property.Name, property.Value.DeepClone());
            }
        }
        return target;
    }

    /// <summary>
    /// True when a field is missing or null.
    /// </summary>
    public static bool IsNull(JObject item, string name)
    {
        var token = Get(item, name);
        return token == null || token.Type == JTokenType.Null;
    }
}
