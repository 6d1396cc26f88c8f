/*
 * Tests the request and response handling shared by the Web client's controllers without a server.
 * The constructor builds a container with the Web AddPerformanceClient and an HttpClient over a
 * RecordingHandler, then resolves ApiClient and IHttpContextAccessor. xUnit makes a new instance
 * per test, so each test starts with an empty request log and its own handler status and body.
 * Each test sets the handler's answer, calls one client method, and inspects the recorded request
 * or the returned container. SignIn places a bearer header on the current HttpContext, and the
 * client takes its token from there when none is passed.
 */
using System.Net;
using Bravarel.Client.Exceptions;
using Bravarel.Client.Registration;
using Bravarel.Client.Web;
using Bravarel.Client.Web.Extensions;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Customer = Bravarel.Client.Model.Customers.Customer;

namespace Bravarel.Tests;

/// <summary>
/// The rules of the ApiController base, through real controllers resolved from the Web
/// AddPerformanceClient with a recording HttpMessageHandler in place of the network.
/// </summary>
public class ApiControllerTests
{
    private readonly RecordingHandler _handler = new();
    private readonly ApiClient _api;
    private readonly IHttpContextAccessor _accessor;

    public ApiControllerTests()
    {
        var configuration = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>
        {
            ["Performance:Client:Environment"] = "Test",
            ["Performance:Client:ApiUrl"] = "http://api.test/api/",
        }).Build();
        var services = new ServiceCollection().AddHttpContextAccessor();
        // The HttpClient passed here is built over _handler, so every request lands in
        // _handler.Requests instead of on the network.
        services.AddPerformanceClient(configuration, PerformanceClientOptions.CreateDefault(configuration), new HttpClient(_handler));
        var provider = services.BuildServiceProvider();
        _api = provider.GetRequiredService<ApiClient>();
        _accessor = provider.GetRequiredService<IHttpContextAccessor>();
    }

    private void SignIn(string token)
    {
        // A DefaultHttpContext with only an Authorization header acts as the incoming request, and
        // setting it on the accessor makes it current for later calls.
        var context = new DefaultHttpContext();
        context.Request.Headers.Authorization = "Bearer " + token;
        _accessor.HttpContext = context;
    }

    [Fact]
    public async Task RequestCarriesControllerActionEncodedQueryAndTheRequestsBearerToken()
    {
        SignIn("tok-1");
        _handler.ResponseBody = "{\"currentPage\":2,\"results\":[{\"name\":\"Acme & Co\"}]}";

        var page = await _api.Customer.Search("acme & co", 2, 10);

        var (request, body) = Assert.Single(_handler.Requests);
        Assert.Equal(HttpMethod.Get, request.Method);
        // The base URL ends in a slash, so Customer/Search is appended after api/. The search term
        // is escaped with a space as %20 and & as %26, so the & cannot split the query.
        Assert.Equal("http://api.test/api/Customer/Search?searchTerm=acme%20%26%20co&startPage=2&pageSize=10", request.RequestUri.AbsoluteUri);
        Assert.Equal("Bearer tok-1", request.Headers.Authorization.ToString());
        // A GET carries no content, so the handler records a null body.
        Assert.Null(body);
        Assert.Equal(2, page.CurrentPage);
        Assert.Equal("Acme & Co", Assert.Single(page.Results).Name);
    }

    [Fact]
    public async Task BodyIsCamelCaseJsonAndNullQueryValuesAndEmptyTokensAreLeftOut()
    {
        _handler.ResponseBody = "{\"currentPage\":0,\"results\":[]}";

        // The empty first argument and the absence of a signed-in HttpContext leave this request
        // with no Authorization header.
        await _api.ApiKey.List("", 0, 5, false);
        await _api.Customer.Create(new Customer { Name = "Acme" }, "tok-2");

        var list = _handler.Requests[0].Request;
        // Only the paging values and the flag appear in the query.
        Assert.Equal("http://api.test/api/ApiKey/List?startPage=0&pageSize=5&displayDeleted=false", list.RequestUri.AbsoluteUri);
        Assert.Null(list.Headers.Authorization);
        var (create, body) = _handler.Requests[1];
        Assert.Equal(HttpMethod.Post, create.Method);
        Assert.EndsWith("/Customer/Create", create.RequestUri.AbsolutePath);
        // The Name property goes out as "name", which shows camel-case serialization.
        Assert.Contains("\"name\":\"Acme\"", body);
        Assert.Equal("application/json", create.Content.Headers.ContentType.MediaType);
    }

    [Fact]
    public async Task StatisticsAreReadFromTheResponseHeaders()
    {
        _handler.ResponseBody = "{\"name\":\"Acme\"}";
        _handler.ResponseHeaders["X-Duration-Ms"] = "12.5";
        // X-Server-Time ends in Z, so it parses as a UTC DateTime, and X-Duration-Ms parses as a
        // double.
        _handler.ResponseHeaders["X-Server-Time"] = "2026-01-02T03:04:05.0000000Z";

        var container = await _api.Customer.GetByID("tok", "c1");

        Assert.Equal("Acme", container.Entity.Name);
        Assert.Equal(12.5, container.Statistics.DurationMs);
        Assert.Equal(new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc), container.Statistics.ServerTime);
    }

    /// <summary>
    /// Both 401 and 403 map to UnauthorizedUrlAccessException.
    /// </summary>
    [Theory]
    [InlineData(HttpStatusCode.Unauthorized, typeof(UnauthorizedUrlAccessException))]
    [InlineData(HttpStatusCode.Forbidden, typeof(UnauthorizedUrlAccessException))]
    [InlineData(HttpStatusCode.NotFound, typeof(NotFoundException))]
    [InlineData(HttpStatusCode.MethodNotAllowed, typeof(ApiMethodNotAllowedException))]
    [InlineData(HttpStatusCode.InternalServerError, typeof(InvalidServerErrorException))]
    [InlineData(HttpStatusCode.NoContent, typeof(NoContentException))]
    public async Task FailureStatusesRaiseTheClientExceptions(HttpStatusCode status, Type exceptionType)
    {
        _handler.Status = status;
        // NoContent gets an empty body because a 204 carries none; the other rows answer "boom",
        // which only the 500 case puts into its message.
        _handler.ResponseBody = status == HttpStatusCode.NoContent ? "" : "boom";

        // ThrowsAnyAsync accepts any exception type, so the exact type can be checked afterwards
        // with IsType.
        var exception = await Assert.ThrowsAnyAsync<Exception>(() => _api.Customer.GetByID("tok", "c1"));

        Assert.IsType(exceptionType, exception);
        if (status == HttpStatusCode.InternalServerError)
        {
            Assert.Contains("boom", exception.Message);
        }
    }

    [Fact]
    public async Task OtherFailuresComeBackWithTheParsedBodyOrDefault()
    {
        // 400 is not among the mapped statuses, so no exception is raised and the body is still
        // parsed.
        _handler.Status = HttpStatusCode.BadRequest;
        _handler.ResponseBody = "{\"name\":\"partial\"}";
        Assert.Equal("partial", (await _api.Customer.GetByID("tok", "c1")).Entity.Name);

        // With the status still 400, a body that isn't JSON yields a null Entity instead of an
        // exception.
        _handler.ResponseBody = "not json";
        Assert.Null((await _api.Customer.GetByID("tok", "c1")).Entity);
    }
}
