/*
 * Binds the HTTP helpers of the non-generic ApiController base to one entity type, so every call
 * targets the controller name fixed at construction and deserializes into TEntity. Each operation
 * comes in two forms. The plain form forwards to the base's generic helper and returns only the
 * entity. The S form calls GetResponse or Send directly, keeps the raw response, and packs its
 * statistics from GetStatistics together with the entity into a StatisticsContainer. The derived
 * controllers below expose these protected members as public methods.
 */
using System.Text.Json;
using Newtonsoft.Json;
using Bravarel.Client.Exceptions;
using Bravarel.Client.Extensions;
using Bravarel.Client.Factories;
using Bravarel.Client.Model;
using Bravarel.Client.Registration;

namespace Bravarel.Client.Controllers;
public class ApiController<TEntity> : ApiController
    where TEntity : class
{
    /// <summary>
    /// The controller name is the override when one is given, otherwise the entity's type name; for
    /// example, a TEntity class named Order with no override passes "Order" to the base.
    /// </summary>
    public ApiController(
        IServiceProvider serviceProvider,
        PerformanceClientOptions performanceClientOptions,
        IHttpClientFactory httpClientFactory,
        UrlFactory urlFactory,
        Func<string, JsonSerializerSettings> serializerSnapshot,
        string? controllerOverride = null)
        : base(serviceProvider, performanceClientOptions, httpClientFactory, urlFactory, serializerSnapshot, controllerOverride ?? typeof(TEntity).Name)
    {
    }

    protected virtual async Task<TEntity> Get(string jwtToken, string encryptedID) =>
        await Get<TEntity>(jwtToken, QueryStringValue.Create("id", encryptedID.ToString()));
    /// <summary>
    /// Unlike Get, the id is optional here.
    /// </summary>
    protected virtual async Task<StatisticsContainer<TEntity>> GetS(string jwtToken, string? encryptedID = null)
    {
        var queryStrings = new List<QueryStringValue>();
        // A null id leaves the list empty, so the "Get" request carries no id query value.
        if (encryptedID is not null)
        {
            queryStrings.Add(QueryStringValue.Create("id", encryptedID));
        }
        (var response, var entity) = await GetResponse<TEntity>("Get", jwtToken, queryStrings.ToArray());
        return new(response.GetStatistics(), entity);
    }

    protected virtual Task<PagedResult<TEntity>> Search(string jwtToken, params QueryStringValue[] queryStringValues) =>
        Search<TEntity>(jwtToken, queryStringValues);

    protected virtual async Task<List<TEntity>> ListStripe(string jwtToken) =>
        await ListStripe<TEntity>(jwtToken);

    protected virtual async Task<TEntity> Create(TEntity model, string jwtToken) =>
        await Create<TEntity>(model, jwtToken);
    /// <summary>
    /// Posts the model as the body to the "Create" action.
    /// </summary>
    protected virtual async Task<StatisticsContainer<TEntity>> CreateS(TEntity model, string jwtToken)
    {
        (var response, var entity) = await Send<TEntity>(HttpMethod.Post, "Create", model, jwtToken);
        return new(response.GetStatistics(), entity);
    }
    protected virtual async Task<TEntity> Create(TEntity model, string jwtToken, params QueryStringValue[] queryStringValues) =>
        await Create<TEntity>(model, jwtToken, queryStringValues);
    /// <summary>
    /// Unlike the two-argument CreateS, this uses the Send overload that also takes _controller
    /// explicitly, along with the caller's query values.
    /// </summary>
    protected virtual async Task<StatisticsContainer<TEntity>> CreateS(TEntity model, string jwtToken, params QueryStringValue[] queryStringValues)
    {
        (var response, var entity) = await Send<TEntity>(HttpMethod.Post, "Create", model, _controller, jwtToken, queryStringValues);
        return new(response.GetStatistics(), entity);
    }

    protected virtual async Task<TEntity> Update(TEntity model, string jwtToken, params QueryStringValue[] queryStringValues) =>
        await Update<TEntity>(model, jwtToken, queryStringValues);
    protected virtual async Task<StatisticsContainer<TEntity>> UpdateS(TEntity model, string jwtToken, params QueryStringValue[] queryStringValues)
    {
        (var response, var entity) = await Send<TEntity>(HttpMethod.Put, "Update", model, jwtToken, queryStringValues);
        return new(response.GetStatistics(), entity);
    }
    /// <summary>
    /// The request body type can differ from the response type, and callers must name both type
    /// arguments because TResponseEntity cannot be inferred from the parameters.
    /// </summary>
    protected virtual async Task<StatisticsContainer<TResponseEntity>> UpdateS<TRequestEntity, TResponseEntity>(TRequestEntity model, string jwtToken, params QueryStringValue[] queryStringValues)
    {
        (var response, var entity) = await Send<TResponseEntity>(HttpMethod.Put, "Update", model, jwtToken, queryStringValues);
        return new(response.GetStatistics(), entity);
    }

    protected virtual async Task<TEntity> Delete(string jwtToken, string encryptedID) =>
        await Delete<TEntity>(jwtToken, QueryStringValue.Create("id", encryptedID.ToString()));
    /// <summary>
    /// Deletes send a null body, so the record is chosen only by the "id" query value.
    /// </summary>
    protected virtual async Task<StatisticsContainer<TEntity>> DeleteS(string jwtToken, string encryptedID)
    {
        (var response, var entity) = await Send<TEntity>(HttpMethod.Delete, "Delete", null, jwtToken, QueryStringValue.Create("id", encryptedID.ToString()));
        return new(response.GetStatistics(), entity);
    }

    /// <summary>
    /// Selects the record by the "name" query key instead of "id".
    /// </summary>
    protected virtual async Task<TEntity> DeleteByName(string jwtToken, string entityName) =>
        await Delete<TEntity>(jwtToken, QueryStringValue.Create("name", entityName));
    protected virtual async Task<StatisticsContainer<TEntity>> DeleteByNameS(string jwtToken, string entityName)
    {
        (var response, var entity) = await Send<TEntity>(HttpMethod.Delete, "Delete", null, jwtToken, QueryStringValue.Create("name", entityName.ToString()));
        return new(response.GetStatistics(), entity);
    }

    /// <summary>
    /// This params overload forwards whatever query values the caller supplies, including none.
    /// </summary>
    protected virtual async Task<TEntity> Delete(string jwtToken, params QueryStringValue[] queryStringValues) =>
        await Delete<TEntity>(jwtToken, queryStringValues);
    protected virtual async Task<StatisticsContainer<TEntity>> DeleteS(string jwtToken, params QueryStringValue[] queryStringValues)
    {
        (var response, var entity) = await Send<TEntity>(HttpMethod.Delete, "Delete", null, jwtToken, queryStringValues);
        return new(response.GetStatistics(), entity);
    }
}
