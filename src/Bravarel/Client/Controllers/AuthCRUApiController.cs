/*
 * Publishes the protected statistics-returning Get, Create, Update and Delete of ApiController as
 * public methods for one model type. The constructor forwards controllerOverride unchanged, so a
 * null still falls back to the model's type name.
 */
using System.Text.Json;
using Newtonsoft.Json;
using Bravarel.Client.Exceptions;
using Bravarel.Client.Extensions;
using Bravarel.Client.Factories;
using Bravarel.Client.Model;
using Bravarel.Client.Registration;

namespace Bravarel.Client.Controllers;
public class AuthCRUApiController<TModel> : ApiController<TModel>
    where TModel : class
{
    public AuthCRUApiController(
        IServiceProvider serviceProvider,
        PerformanceClientOptions performanceClientOptions,
        IHttpClientFactory httpClientFactory,
        UrlFactory urlFactory,
        Func<string, JsonSerializerSettings> serializerSnapshot,
        string? controllerOverride = null)
        : base(serviceProvider, performanceClientOptions, httpClientFactory, urlFactory, serializerSnapshot, controllerOverride)
    {
    }

    public async Task<StatisticsContainer<TModel>> Get(string jwtToken, string? id) =>
        await GetS(jwtToken, id);

    public async Task<StatisticsContainer<TModel>> Create(TModel createEntity, string jwtToken) =>
        await CreateS(createEntity, jwtToken);

    /// <summary>
    /// Passes no query values. Overload resolution picks the single-type UpdateS because the
    /// two-type generic form cannot infer its response type from these arguments.
    /// </summary>
    public async Task<StatisticsContainer<TModel>> Update(TModel updateEntity, string jwtToken) =>
        await UpdateS(updateEntity, jwtToken);

    public async Task<StatisticsContainer<TModel>> Delete(string jwtToken, string encryptedID) =>
        await DeleteS(jwtToken, encryptedID);
}
