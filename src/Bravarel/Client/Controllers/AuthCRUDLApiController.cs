/*
 * Adds paged listing to the authenticated CRUD controller. List returns a PagedResult from the
 * base's generic List helper rather than a statistics container.
 */
using Newtonsoft.Json;
using Bravarel.Client.Exceptions;
using Bravarel.Client.Factories;
using Bravarel.Client.Model;
using Bravarel.Client.Registration;

namespace Bravarel.Client.Controllers;
public class AuthCRUDLApiController<TModel> : AuthCRUDApiController<TModel>
    where TModel : class
{
    public AuthCRUDLApiController(
        IServiceProvider serviceProvider,
        PerformanceClientOptions performanceClientOptions,
        IHttpClientFactory httpClientFactory,
        UrlFactory urlFactory,
        Func<string, JsonSerializerSettings> serializerSnapshot,
        string? controllerOverride = null)
        : base(serviceProvider, performanceClientOptions, httpClientFactory, urlFactory, serializerSnapshot, controllerOverride)
    {
    }
    /// <summary>
    /// The integers become string query values; for example, startPage 3 and pageSize 50 are sent
    /// as startPage=3 and pageSize=50.
    /// </summary>
    public async Task<PagedResult<TModel>> List(string jwtToken, int startPage, int pageSize) =>
        await List<TModel>(jwtToken, QueryStringValue.Create("startPage", startPage.ToString()), QueryStringValue.Create("pageSize", pageSize.ToString()));
}
