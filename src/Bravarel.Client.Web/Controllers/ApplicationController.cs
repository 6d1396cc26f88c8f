/*
 * Binds the base application client to the current HTTP request. It reads the bearer token from
 * the Authorization header on every call and hands it to the base create, read, update, list and
 * delete-by-name methods.
 */
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Bravarel.Client.Controllers;
using Bravarel.Client.Factories;
using Bravarel.Client.Model;
using Bravarel.Client.Model.Environments;
using Bravarel.Client.Registration;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Bravarel.Client.Web.Controllers;

public class ApplicationController : Client.Controllers.ApplicationController
{
    private readonly IHttpContextAccessor _httpContextAccessor;
    private const string bearerPrefix = "Bearer ";

    /// <summary>
    /// Removes each "Bearer " occurrence from the header value, and an empty header yields an empty
    /// token. This property can only be read while an HttpContext is available.
    /// </summary>
    protected string httpJwtToken => _httpContextAccessor.HttpContext!.Request.Headers["Authorization"].ToString().Replace(bearerPrefix, string.Empty);

    public ApplicationController(
        IServiceProvider serviceProvider,
        PerformanceClientOptions performanceClientOptions,
        IHttpClientFactory httpClientFactory,
        UrlFactory urlFactory,
        Func<string, JsonSerializerSettings> serializerSnapshot,
        IHttpContextAccessor httpContextAccessor)
        : base(serviceProvider, performanceClientOptions, httpClientFactory, urlFactory, serializerSnapshot)
    {
        _httpContextAccessor = httpContextAccessor;
    }

    public async Task<StatisticsContainer<Application>> Get(string id)
    {
        return await GetS(httpJwtToken, id);
    }

    public Task<StatisticsContainer<Application>> Create(Application createEntity)
        => CreateS(createEntity, httpJwtToken);

    public async Task<StatisticsContainer<Application>> Update(Application updateEntity)
        => await UpdateS(updateEntity, httpJwtToken);

    /// <summary>
    /// The query keys come from nameof, so renaming startPage or pageSize also renames the keys
    /// sent to the server. For example, startPage 2 and pageSize 20 are sent as "startPage"="2" and
    /// "pageSize"="20".
    /// </summary>
    public async Task<PagedResult<Application>> List(int startPage, int pageSize)
        => await List<Application>(httpJwtToken,
            ApiController.QueryStringValue.Create(nameof(startPage), startPage.ToString()),
            ApiController.QueryStringValue.Create(nameof(pageSize), pageSize.ToString()));
    
    /// <summary>
    /// Deletes by the application's name, whereas Get looks one up by id.
    /// </summary>
    public async Task<StatisticsContainer<Application>> Delete(string name)
        => await DeleteByNameS(httpJwtToken, name);
}
