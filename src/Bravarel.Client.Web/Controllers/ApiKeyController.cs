/*
 * Wraps the API key client calls so callers need not supply a token. Each method takes the bearer
 * token from the current request's Authorization header and passes it to the corresponding base
 * overload, where it is the first argument for List and the last for Get, Create and Delete.
 */
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Bravarel.Client.Factories;
using Bravarel.Client.Model;
using Bravarel.Client.Model.Api;
using Bravarel.Client.Registration;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Bravarel.Client.Web.Controllers;

public class ApiKeyController : Client.Controllers.ApiKeyController
{
    private readonly IHttpContextAccessor _httpContextAccessor;
    private const string bearerPrefix = "Bearer ";

    /// <summary>
    /// "Bearer " is removed wherever it appears, leaving just the token. A missing header yields an
    /// empty string, and an active HttpContext is required.
    /// </summary>
    protected string httpJwtToken => _httpContextAccessor.HttpContext!.Request.Headers["Authorization"].ToString().Replace(bearerPrefix, string.Empty);

    public ApiKeyController(
        IServiceProvider serviceProvider,
        PerformanceClientOptions performanceClientOptions,
        IHttpClientFactory httpClientFactory,
        UrlFactory urlFactory,
        Func<string, JsonSerializerSettings> serializerSnapshot,
        IHttpContextAccessor httpContextAccessor)
        : base(serviceProvider, performanceClientOptions, httpClientFactory, urlFactory, serializerSnapshot)
    {
        this._httpContextAccessor = httpContextAccessor;
    }

    /// <summary>
    /// Paging values and the deleted flag pass through unchanged. Leaving out applicationID or
    /// environmentID passes null to the base List.
    /// </summary>
    public async Task<PagedResult<ApiKeyUI>> List(int startPage, int pageSize, bool displayDeleted, string? applicationID = null, string? environmentID = null)
    {
        return await List(httpJwtToken, startPage, pageSize, displayDeleted, applicationID, environmentID);
    }

    public Task<StatisticsContainer<ApiKey>> Get(string applicationName, string environmentName)
        => Get(applicationName, environmentName, httpJwtToken);

    public Task<StatisticsContainer<ApiKey>> Create(CreateAPIKey createAPIKey)
        => Create(createAPIKey, httpJwtToken);

    public Task<StatisticsContainer<ApiKey>> Delete(string applicationName, string environmentName)
        => Delete(applicationName, environmentName, httpJwtToken);
}
