/*
 * Exposes the base client's analysis operations without a token parameter. Each method reads the
 * caller's JWT from the current HTTP request's Authorization header and forwards it, with its own
 * arguments, to the matching base overload. The token is read on every call and never stored, so
 * one registered instance serves whichever request is current.
 */
using System;
using System.Net.Http;
using Bravarel.Client.Factories;
using Bravarel.Client.Registration;
using Bravarel.Client.Model;
using Bravarel.Client.Model.Analysis;
using System.Threading.Tasks;
using Bravarel.Client.Model.Issues;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;

namespace Bravarel.Client.Web.Controllers;

public class AnalysisController : Client.Controllers.AnalysisController
{
    private readonly IHttpContextAccessor _httpContextAccessor;
    private const string bearerPrefix = "Bearer ";

    /// <summary>
    /// Removes every occurrence of "Bearer " (case-sensitive), so "Bearer abc" gives "abc" and a
    /// bare "abc" passes through unchanged. A missing header yields an empty string. HttpContext
    /// must be non-null when this property is read.
    /// </summary>
    protected string httpJwtToken => _httpContextAccessor.HttpContext!.Request.Headers["Authorization"].ToString().Replace(bearerPrefix, string.Empty);

    public AnalysisController(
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
    /// Token position differs between base overloads: OwnTrace and ExpireTraceOwnership take it
    /// first, while StartAnalysis, CompleteAnalysis, CreateCause and CreatePullRequest take it
    /// last.
    /// </summary>
    public Task<StatisticsContainer<TraceOwnershipChain>> OwnTrace(string traceFileID)
        => OwnTrace(httpJwtToken, traceFileID);

    public Task<StatisticsContainer<TraceOwnershipChain>> ExpireTraceOwnership(string traceOwnershipID)
        => ExpireTraceOwnership(httpJwtToken, traceOwnershipID);

    public Task<StatisticsContainer<TraceAnalysis>> StartAnalysis(IStartTraceAnalysis startTrace)
        => StartAnalysis(startTrace, httpJwtToken);

    public Task<StatisticsContainer<TraceAnalysis>> CompleteAnalysis(IEncryptedCompleteTraceAnalysis completeTraceAnalysis)
        => CompleteAnalysis(completeTraceAnalysis, httpJwtToken);
    
    public Task<StatisticsContainer<Issue>> CreateCause(Issue cause)
        => CreateCause(cause, httpJwtToken);
    
    public Task<StatisticsContainer<PullRequest>> CreatePullRequest(PullRequest pullRequest)
        => CreatePullRequest(pullRequest, httpJwtToken);
}
