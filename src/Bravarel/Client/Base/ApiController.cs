/*
 * Gives derived client controllers typed calls such as Get, List, Search, Create, Update and
 * Delete, plus "S" variants that also return response statistics, and funnels every one of them
 * into SendRequest. SendRequest builds the URL with BuildUrl and fetches the JSON settings from
 * the snapshot. It then serializes any body, attaches the bearer token and sends through the named
 * HTTP client. It throws for the mapped failure statuses and otherwise hands the body to
 * ReadEntity. The S variants await that same call and pair its entity with the statistics read
 * from the response headers by GetStatistics. The token travels with each call and all fields are
 * set once in the constructor, so one instance can serve callers with different tokens.
 */
using System.Globalization;
using System.Net;
using System.Net.Http.Headers;
using System.Text;
using Newtonsoft.Json;
using Bravarel.Client.Exceptions;
using Bravarel.Client.Extensions;
using Bravarel.Client.Factories;
using Bravarel.Client.Model;
using Bravarel.Client.Registration;

namespace Bravarel.Client.Controllers
{
    /// <summary>
    /// Base of every client controller: builds "{API address}/{controller}/{action}?{query}",
    /// sends the body as JSON with the caller's bearer token, reads the answer back into the
    /// requested type and turns the API's failure statuses into the client exceptions.
    /// </summary>
    public class ApiController
    {
        /// <summary>
        /// Key of the JSON settings in the serializer snapshot.
        /// </summary>
        public const string SerializerSettingsKey = "BravarelSerializerSettings";

        /// <summary>
        /// Name of the HTTP client registered by AddPerformanceClient.
        /// </summary>
        public const string HttpClientName = "SPEClient";

        /// <summary>
        /// Stripped from the controller name in BuildUrl, but only when it matches case-sensitively
        /// and something precedes it.
        /// </summary>
        private const string ControllerSuffix = "Controller";

        /// <summary>
        /// Default controller segment of the URL, used whenever a call passes a null controller.
        /// </summary>
        protected readonly string _controller;
        protected readonly IServiceProvider _serviceProvider;
        protected readonly PerformanceClientOptions _performanceClientOptions;
        private readonly IHttpClientFactory _httpClientFactory;
        private readonly UrlFactory _urlFactory;
        /// <summary>
        /// Called with SerializerSettingsKey on every request, so each request serializes and
        /// deserializes with the settings returned at that moment rather than ones captured at
        /// construction.
        /// </summary>
        private readonly Func<string, JsonSerializerSettings> _serializerSnapshot;

        public ApiController(IServiceProvider serviceProvider, PerformanceClientOptions performanceClientOptions,
                             IHttpClientFactory httpClientFactory, UrlFactory urlFactory,
                             Func<string, JsonSerializerSettings> serializerSnapshot, string controller)
        {
            _serviceProvider = serviceProvider;
            _performanceClientOptions = performanceClientOptions;
            _httpClientFactory = httpClientFactory;
            _urlFactory = urlFactory;
            _serializerSnapshot = serializerSnapshot;
            _controller = controller;
        }

        /// <summary>
        /// One name/value pair of a request's query string.
        /// </summary>
        public class QueryStringValue
        {
            /// <summary>
            /// Escaped with Uri.EscapeDataString in BuildUrl; a pair with a value but a null name
            /// makes that call throw.
            /// </summary>
            public string Name { get; set; }
            /// <summary>
            /// Null means the pair is skipped entirely, so optional parameters can be passed as
            /// null without producing an empty "name=" entry.
            /// </summary>
            public string Value { get; set; }

            /// <summary>
            /// Formats the value with the invariant culture (booleans as "true"/"false"); a null
            /// value stays null and is left out of the query string.
            /// </summary>
            public static QueryStringValue Create(string name, object value) => new QueryStringValue
            {
                Name = name,
                Value = value switch
                {
                    null => null,
                    bool flag => flag ? "true" : "false",
                    _ => Convert.ToString(value, CultureInfo.InvariantCulture),
                },
            };
        }

        /// <summary>
        /// A string third argument binds to the next overload as the token, not as a body, because
        /// string is a better match than object; a string body needs the controller overload.
        /// </summary>
        protected Task<(HttpResponseMessage response, T entity)> Send<T>(HttpMethod method, string action, object postBody = null, string jwtToken = null, params QueryStringValue[] queryStringValues) =>
            SendRequest<T>(method, null, action, postBody, jwtToken, queryStringValues);

        protected Task<(HttpResponseMessage response, T entity)> Send<T>(HttpMethod method, string action, string jwtToken, params QueryStringValue[] queryStringValues) =>
            SendRequest<T>(method, null, action, null, jwtToken, queryStringValues);

        /// <summary>
        /// Sends to another controller than this one's; a null controller means this one.
        /// </summary>
        protected Task<(HttpResponseMessage response, T entity)> Send<T>(HttpMethod method, string action, object postBody, string controller, string jwtToken, params QueryStringValue[] queryStringValues) =>
            SendRequest<T>(method, controller, action, postBody, jwtToken, queryStringValues);

        /// <summary>
        /// As with Send, a string third argument picks the overload below that takes it as the
        /// token.
        /// </summary>
        protected Task<StatisticsContainer<T>> SendS<T>(HttpMethod method, string action, object content = null, string jwtToken = null, params QueryStringValue[] queryStrings) =>
            WithStatistics(SendRequest<T>(method, null, action, content, jwtToken, queryStrings));

        /// <summary>
        /// Passes no query values; BuildUrl treats the null array as empty.
        /// </summary>
        protected Task<StatisticsContainer<T>> SendS<T>(HttpMethod method, string action, object postBody, string jwtToken) =>
            WithStatistics(SendRequest<T>(method, null, action, postBody, jwtToken, null));

        protected Task<StatisticsContainer<T>> SendS<T>(HttpMethod method, string action, string jwtToken = null, params QueryStringValue[] queryStringValues) =>
            WithStatistics(SendRequest<T>(method, null, action, null, jwtToken, queryStringValues));

        protected Task<StatisticsContainer<T>> SendS<T>(HttpMethod method, string action, object postBody, string controller, string jwtToken, params QueryStringValue[] queryStringValues) =>
            WithStatistics(SendRequest<T>(method, controller, action, postBody, jwtToken, queryStringValues));

        protected Task<(HttpResponseMessage response, T entity)> GetResponse<T>(string action, string jwtToken = null, params QueryStringValue[] queryStringValues) =>
            SendRequest<T>(HttpMethod.Get, null, action, null, jwtToken, queryStringValues);

        protected Task<StatisticsContainer<T>> GetResponseS<T>(string action, string jwtToken = null, params QueryStringValue[] queryStringValues) =>
            WithStatistics(GetResponse<T>(action, jwtToken, queryStringValues));

        protected async Task<T> Get<T>(string jwtToken, params QueryStringValue[] queryStringValues) =>
            (await GetResponse<T>("Get", jwtToken, queryStringValues)).entity;

        /// <summary>
        /// A null id is dropped from the query by BuildUrl, so the request goes to the Get action
        /// with no id at all.
        /// </summary>
        protected Task<T> Get<T>(string jwtToken, string id) =>
            Get<T>(jwtToken, QueryStringValue.Create("id", id));

        /// <summary>
        /// The Guid is formatted by Convert.ToString, which gives its default hyphenated form.
        /// </summary>
        protected Task<StatisticsContainer<T>> GetS<T>(string jwtToken, Guid id) =>
            GetResponseS<T>("Get", jwtToken, QueryStringValue.Create("id", id));

        protected Task<StatisticsContainer<T>> GetAllS<T>(string jwtToken, params QueryStringValue[] queryStringValues) =>
            GetResponseS<T>("GetAll", jwtToken, queryStringValues);

        protected Task<PagedResult<T>> List<T>(string jwtToken, params QueryStringValue[] queryStringValues) =>
            List<T>(jwtToken, "List", queryStringValues);

        protected async Task<PagedResult<T>> List<T>(string jwtToken, string action, params QueryStringValue[] queryStringValues) =>
            (await GetResponse<PagedResult<T>>(action, jwtToken, queryStringValues)).entity;

        /// <summary>
        /// Query names come from nameof, so they match the parameter names exactly;
        /// List&lt;T&gt;(token, 0, 10, false) requests
        /// ".../List?startPage=0&amp;pageSize=10&amp;filteredByCustomerID=false".
        /// </summary>
        protected Task<PagedResult<T>> List<T>(string jwtToken, int startPage, int pageSize, bool filteredByCustomerID) =>
            List<T>(jwtToken, "List",
                QueryStringValue.Create(nameof(startPage), startPage),
                QueryStringValue.Create(nameof(pageSize), pageSize),
                QueryStringValue.Create(nameof(filteredByCustomerID), filteredByCustomerID));

        /// <summary>
        /// Same List action as above, but the answer is read as a plain List&lt;T&gt; instead of a
        /// PagedResult&lt;T&gt;.
        /// </summary>
        protected async Task<List<T>> ListStripe<T>(string jwtToken, params QueryStringValue[] queryStringValues) =>
            (await GetResponse<List<T>>("List", jwtToken, queryStringValues)).entity;

        protected async Task<PagedResult<T>> Search<T>(string jwtToken, params QueryStringValue[] queryStringValues) =>
            (await GetResponse<PagedResult<T>>("Search", jwtToken, queryStringValues)).entity;

        /// <summary>
        /// Returns the entity the server answers with, not the model passed in, so fields set by
        /// the server exist only on the result.
        /// </summary>
        protected async Task<T> Create<T>(T model, string jwtToken, params QueryStringValue[] queryStringValues) =>
            (await Send<T>(HttpMethod.Post, "Create", model, jwtToken, queryStringValues)).entity;

        protected async Task<T> Update<T>(T model, string jwtToken, params QueryStringValue[] queryStringValues) =>
            (await Send<T>(HttpMethod.Put, "Update", model, jwtToken, queryStringValues)).entity;

        /// <summary>
        /// DELETE carries no body; the id or other selectors must come in the query values.
        /// </summary>
        protected async Task<T> Delete<T>(string jwtToken, params QueryStringValue[] queryStringValues) =>
            (await Send<T>(HttpMethod.Delete, "Delete", null, jwtToken, queryStringValues)).entity;

        /// <summary>
        /// Exceptions thrown by SendRequest for failure statuses propagate from the await, so
        /// statistics are only built for responses that got past the status switch.
        /// </summary>
        private static async Task<StatisticsContainer<T>> WithStatistics<T>(Task<(HttpResponseMessage response, T entity)> sending)
        {
            var (response, entity) = await sending;
            return new StatisticsContainer<T>(response.GetStatistics(), entity);
        }

        /// <summary>
        /// "{API address}/{controller without its Controller suffix}/{action}" and the URL-encoded
        /// query values that are not null.
        /// </summary>
        private string BuildUrl(string controller, string action, QueryStringValue[] queryStringValues)
        {
            controller ??= _controller;
            // Ordinal comparison: "CustomerController" becomes "Customer", while a lowercase
            // "customercontroller" and the bare name "Controller" are kept as they are.
            if (controller.EndsWith(ControllerSuffix, StringComparison.Ordinal) && controller.Length > ControllerSuffix.Length)
            {
                controller = controller.Substring(0, controller.Length - ControllerSuffix.Length);
            }

            var url = new StringBuilder($"{_urlFactory.GetUrl()}/{controller}/{action}");
            // The first pair actually appended gets '?' and every later one '&'; because separator
            // changes only after an append, skipped leading pairs don't use up the '?'. Example:
            // [a=null, b="1", c="x y"] gives "?b=1&c=x%20y".
            var separator = '?';
            // A null array is treated as no query values.
            foreach (var queryStringValue in queryStringValues ?? Array.Empty<QueryStringValue>())
            {
                // Both a null element and a pair with a null value are skipped.
                if (queryStringValue?.Value == null)
                {
                    continue;
                }

                url.Append(separator).Append(Uri.EscapeDataString(queryStringValue.Name)).Append('=').Append(Uri.EscapeDataString(queryStringValue.Value));
                separator = '&';
            }

            return url.ToString();
        }

        private async Task<(HttpResponseMessage response, T entity)> SendRequest<T>(HttpMethod method, string controller, string action, object postBody, string jwtToken, QueryStringValue[] queryStringValues)
        {
            var url = BuildUrl(controller, action, queryStringValues);
            // Fetched once so the body is written and the answer read with the same settings.
            var settings = _serializerSnapshot(SerializerSettingsKey);

            // The request is disposed when this method returns; the response is not and is handed
            // back to the caller.
            using var request = new HttpRequestMessage(method, url);
            // Without a body no content is set, so GET and DELETE calls carry no Content-Type
            // header.
            if (postBody != null)
            {
                request.Content = new StringContent(JsonConvert.SerializeObject(postBody, settings), Encoding.UTF8, "application/json");
            }

            // A null or empty token means the request goes out with no Authorization header.
            if (!string.IsNullOrEmpty(jwtToken))
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", jwtToken);
            }

            // The named client is created from the factory on every call and is not kept in a
            // field.
            var response = await _httpClientFactory.CreateClient(HttpClientName).SendAsync(request);
            // The body is read before the status check so a server error's text can travel in
            // InvalidServerErrorException.
            var body = await response.Content.ReadAsStringAsync();

            // 401 and 403 both become UnauthorizedUrlAccessException. 204 is thrown as
            // NoContentException even though it is a success status, so callers never receive an
            // empty 204 result. Any other status, such as 400 or 502, falls through without
            // throwing, and its body is read with success set to false.
            switch (response.StatusCode)
            {
                case HttpStatusCode.Unauthorized:
                case HttpStatusCode.Forbidden:
                    throw new UnauthorizedUrlAccessException(url);
                case HttpStatusCode.NotFound:
                    throw new NotFoundException(url);
                case HttpStatusCode.MethodNotAllowed:
                    throw new ApiMethodNotAllowedException(method);
                case HttpStatusCode.InternalServerError:
                    throw new InvalidServerErrorException(url, body);
                case HttpStatusCode.NoContent:
                    throw new NoContentException(url);
            }

            // IsSuccessStatusCode decides whether unreadable JSON throws or yields default in
            // ReadEntity.
            return (response, ReadEntity<T>(body, settings, response.IsSuccessStatusCode));
        }

        /// <summary>
        /// An empty body gives default; where T is object the entity is the body text itself;
        /// a string answer that is not JSON is taken as it is. A failed call whose body is not
        /// readable as T gives default.
        /// </summary>
        private static T ReadEntity<T>(string body, JsonSerializerSettings settings, bool success)
        {
            // An empty or whitespace body gives null for reference types and zero or false for
            // value types.
            if (string.IsNullOrWhiteSpace(body))
            {
                return default;
            }

            // For object the raw text is returned. For string, a body such as abc is returned as
            // it is, while "abc" with quotes is parsed as JSON to abc.
            if (typeof(T) == typeof(object) || (typeof(T) == typeof(string) && !body.TrimStart().StartsWith('"')))
            {
                return (T)(object)body;
            }

            // JsonReaderException and JsonSerializationException both derive from JsonException.
            // So malformed JSON from a failed call, such as an HTML error page, gives default,
            // while the same from a successful call throws to the caller.
            try
            {
                return JsonConvert.DeserializeObject<T>(body, settings);
            }
            catch (JsonException) when (!success)
            {
                return default;
            }
        }
    }
}
