/*
 * Gives one model type public list, get, create, update and delete methods built directly on
 * ApiController, repeating the authenticated controllers' members instead of inheriting them. Get,
 * Create, Update and Delete return the entity with response statistics, while List returns a
 * PagedResult.
 */
using Newtonsoft.Json;
using Bravarel.Client.Exceptions;
using Bravarel.Client.Factories;
using Bravarel.Client.Model;
using Bravarel.Client.Registration;

namespace Bravarel.Client.Controllers;
public class CRUDLApiController<TModel> : ApiController<TModel>
    where TModel : class
{
    public CRUDLApiController(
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
    /// Page numbers are converted to the startPage and pageSize query values before the generic
    /// List call.
    /// </summary>
    public async Task<PagedResult<TModel>> List(string jwtToken, int startPage, int pageSize) =>
        await List<TModel>(jwtToken, QueryStringValue.Create("startPage", startPage.ToString()), QueryStringValue.Create("pageSize", pageSize.ToString()));
    /// <summary>
    /// A null id is passed through, and GetS then sends the request without an id.
    /// </summary>
    public async Task<StatisticsContainer<TModel>> Get(string jwtToken, string? id) =>
        await GetS(jwtToken, id);

    public async Task<StatisticsContainer<TModel>> Create(TModel createEntity, string jwtToken) =>
        await CreateS(createEntity, jwtToken);

    public async Task<StatisticsContainer<TModel>> Update(TModel updateEntity, string jwtToken) =>
        await UpdateS(updateEntity, jwtToken);

    /// <summary>
    /// Takes the id before the token, the reverse of DeleteS and AuthCRUDApiController.Delete, and
    /// swaps them back when forwarding.
    /// </summary>
    public async Task<StatisticsContainer<TModel>> Delete(string encryptedID, string jwtToken) =>
        await DeleteS(jwtToken, encryptedID);
}
