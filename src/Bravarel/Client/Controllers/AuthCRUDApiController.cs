/*
 * Adds a public Delete that sends the encrypted id through DeleteS and returns the deleted entity
 * with response statistics. The constructor passes every argument straight to
 * AuthCRUApiController.
 */
using System.Text.Json;
using Newtonsoft.Json;
using Bravarel.Client.Exceptions;
using Bravarel.Client.Extensions;
using Bravarel.Client.Factories;
using Bravarel.Client.Model;
using Bravarel.Client.Registration;

namespace Bravarel.Client.Controllers;
public class AuthCRUDApiController<TModel> : AuthCRUApiController<TModel>
    where TModel : class
{
    public AuthCRUDApiController(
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
    /// The arguments go in the order DeleteS expects: the token first, then the id.
    /// </summary>
    public async Task<StatisticsContainer<TModel>> Delete(string jwtToken, string encryptedID) =>
        await DeleteS(jwtToken, encryptedID);
}
