using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace Bravarel.ApiStandIn;

/// <summary>
/// An error answer: the status code and the message sent as the body.
/// </summary>
public class ApiException : Exception
{
    public int StatusCode { get; }

    public ApiException(int statusCode, string message) : base(message)
    {
        StatusCode = statusCode;
    }

    public static ApiException NotFound(string what) => new ApiException(404, $"{what} not found.");

    public static ApiException BadRequest(string message) => new ApiException(400, message);
}

/// <summary>
/// One served action: its HTTP methods, whether it needs a signed-in caller, and its handler.
/// </summary>
public class Route
{
    public string Controller { get; init; }
    public string Action { get; init; }
    public string[] Methods { get; init; }
    public bool Anonymous { get; init; }
    public Func<Call, Task<object>> Handler { get; init; }
}

/// <summary>
/// The table of served controller/action pairs, matched case-insensitively, and the dispatch of
/// one request to its handler.
/// </summary>
public class Routes
{
    /// <summary>
    /// The settings every answer is written with: camelCase names, the way the client sends them.
    /// </summary>
    public static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
    {
        ContractResolver = new CamelCasePropertyNamesContractResolver(),
        ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
    };

    private readonly Dictionary<string, Route> _routes = new(StringComparer.OrdinalIgnoreCase);

    public IEnumerable<Route> All => _routes.Values;

    /// <summary>
    /// Serves controller/action with the given methods through a handler that answers at once.
    /// </summary>
    public void Add(string controller, string action, string methods, Func<Call, object> handler, bool anonymous = false) =>
        AddAsync(controller, action, methods, call => Task.FromResult(handler(call)), anonymous);

    /// <summary>
    /// Serves controller/action with the given methods ("GET", "PUT,POST", ...) through an
    /// asynchronous handler.
    /// </summary>
    public void AddAsync(string controller, string action, string methods, Func<Call, Task<object>> handler, bool anonymous = false)
    {
        _routes[$"{controller}/{action}"] = new Route
        {
            Controller = controller,
            Action = action,
            Methods = methods.Split(','),
            Anonymous = anonymous,
            Handler = handler,
        };
    }

    /// <summary>
    /// Finds the route of the request's last two path segments (controller, action; an empty
    /// action where the path ends in the controller and a slash), checks the method and the
    /// bearer token, runs the handler and writes its answer as JSON. A null answer is 204.
    /// </summary>
    public async Task Dispatch(HttpContext context)
    {
        string path = context.Request.Path.Value ?? string.Empty;
        string[] segments = path.Split('/', StringSplitOptions.RemoveEmptyEntries);
        string controller, action;
        if (path.EndsWith('/') && segments.Length >= 1)
        {
            (controller, action) = (segments[^1], string.Empty);
        }
        else if (segments.Length >= 2)
        {
            (controller, action) = (segments[^2], segments[^1]);
        }
        else
        {
            await WriteError(context, 404, $"No controller/action in '{path}'.");
            return;
        }

        if (!_routes.TryGetValue($"{controller}/{action}", out var route))
        {
            await WriteError(context, 404, $"Unknown action {controller}/{action}.");
            return;
        }

        if (!route.Methods.Contains(context.Request.Method, StringComparer.OrdinalIgnoreCase))
        {
            context.Response.Headers.Allow = string.Join(", ", route.Methods);
            await WriteError(context, 405, $"{controller}/{action} does not take {context.Request.Method}.");
            return;
        }

        var state = context.RequestServices.GetRequiredService<State>();
        string authorization = context.Request.Headers.Authorization.ToString();
        string token = authorization.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? authorization.Substring(7).Trim() : null;
        Session session = state.FindSession(token);
        if (session == null && !route.Anonymous)
        {
            await WriteError(context, 401, "A valid bearer token is required.");
            return;
        }

        try
        {
            string bodyText = await new StreamReader(context.Request.Body).ReadToEndAsync();
            JToken body = string.IsNullOrWhiteSpace(bodyText) ? null : JToken.Parse(bodyText);
            var call = new Call(context, state, session, body);
            object answer = await route.Handler(call);
            if (answer == null)
            {
                context.Response.StatusCode = 204;
                return;
            }
            context.Response.StatusCode = 200;
            context.Response.ContentType = "application/json; charset=utf-8";
            await context.Response.WriteAsync(JsonConvert.SerializeObject(answer, JsonSettings));
        }
        catch (ApiException e)
        {
            await WriteError(context, e.StatusCode, e.Message);
        }
        catch (JsonException e)
        {
            await WriteError(context, 400, e.Message);
        }
        catch (Exception e)
        {
            await WriteError(context, 500, e.ToString());
        }
    }

    /// <summary>
    /// Writes an error status with its message as plain text.
    /// </summary>
    private static async Task WriteError(HttpContext context, int statusCode, string message)
    {
        context.Response.StatusCode = statusCode;
        context.Response.ContentType = "text/plain; charset=utf-8";
        await context.Response.WriteAsync(message);
    }
}

/// <summary>
/// One request as a handler sees it: the query values, the JSON body, the caller's session and
/// the stand-in's state.
/// </summary>
public class Call
{
    public HttpContext Context { get; }
    public State State { get; }
    public Session Session { get; }
    public JToken Body { get; }

    public Call(HttpContext context, State state, Session session, JToken body)
    {
        Context = context;
        State = state;
        Session = session;
        Body = body;
    }

    /// <summary>
    /// The body as a JSON object; a missing or non-object body is a bad request.
    /// </summary>
    public JObject BodyObject => Body as JObject ?? throw ApiException.BadRequest("A JSON object body is required.");

    /// <summary>
    /// The first value of a query name (matched case-insensitively), or null when absent or empty.
    /// </summary>
    public string Query(string name)
    {
        string value = Context.Request.Query.FirstOrDefault(q => string.Equals(q.Key, name, StringComparison.OrdinalIgnoreCase)).Value.FirstOrDefault();
        return string.IsNullOrEmpty(value) ? null : value;
    }

    /// <summary>
    /// Every value sent under a query name, each also split at commas.
    /// </summary>
    public string[] QueryAll(string name) =>
        Context.Request.Query.Where(q => string.Equals(q.Key, name, StringComparison.OrdinalIgnoreCase))
            .SelectMany(q => q.Value)
            .SelectMany(v => (v ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            .ToArray();

    /// <summary>
    /// A required query value; its absence is a bad request.
    /// </summary>
    public string RequiredQuery(string name) => Query(name) ?? throw ApiException.BadRequest($"The query value '{name}' is required.");

    public int QueryInt(string name, int fallback) => int.TryParse(Query(name), out int value) ? value : fallback;

    public bool QueryBool(string name, bool fallback) => bool.TryParse(Query(name), out bool value) ? value : fallback;

    /// <summary>
    /// The signed-in user's record; a profiler session has none.
    /// </summary>
    public JObject User => State.Users.Find(Session?.UserID) ?? throw new ApiException(403, "This action needs a signed-in user.");

    /// <summary>
    /// The customer id of the caller: the signed-in user's current customer, or the customer of
    /// a profiler's API key; null when the caller has none.
    /// </summary>
    public string CustomerID => Session?.UserID != null ? Json.Text(State.Users.Find(Session.UserID), "customerID") : Session?.CustomerID;

    /// <summary>
    /// One page of rows as a PagedResult: startPage (counted from 0) and pageSize, or skip and
    /// take; with neither, the whole list in one page.
    /// </summary>
    public JObject Page(IEnumerable<JToken> rows)
    {
        var list = rows.ToList();
        int skip, take, currentPage;
        if (Query("take") != null || Query("skip") != null)
        {
            skip = Math.Max(0, QueryInt("skip", 0));
            take = QueryInt("take", list.Count);
            currentPage = take > 0 ? skip / take : 0;
        }
        else
        {
            take = QueryInt("pageSize", list.Count);
            currentPage = Math.Max(0, QueryInt("startPage", 0));
            skip = currentPage * Math.Max(take, 0);
        }
        var page = list.Skip(skip).Take(Math.Max(take, 0)).ToList();
        return new JObject
        {
            ["currentPage"] = currentPage,
            ["pageSize"] = take,
            ["firstRowIndex"] = skip,
            ["lastRowIndex"] = skip + page.Count - 1,
            ["results"] = new JArray(page.Select(row => row.DeepClone())),
        };
    }
}
