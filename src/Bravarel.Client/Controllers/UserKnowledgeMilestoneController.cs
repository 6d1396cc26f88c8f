/*
 * Client for user knowledge milestones whose callers pass the JWT explicitly on each call. Both
 * methods forward to the generic base create and update helpers.
 */
using Newtonsoft.Json;
using Bravarel.Client.Factories;
using Bravarel.Client.Model;
using Bravarel.Client.Model.Customers;
using Bravarel.Client.Registration;
using Bravarel.Data.Web.Customers;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Bravarel.Client.Controllers;

public class UserKnowledgeMilestoneController : ApiController<UserKnowledgeMilestone>
{
    public UserKnowledgeMilestoneController(
        IServiceProvider serviceProvider,
        PerformanceClientOptions performanceClientOptions,
        IHttpClientFactory httpClientFactory,
        UrlFactory urlFactory,
        Func<string, JsonSerializerSettings> serializerSnapshot)
        : base(serviceProvider, performanceClientOptions, httpClientFactory, urlFactory, serializerSnapshot, null)
    {
    }

    public async Task<StatisticsContainer<UserKnowledgeMilestone>> Create(UserKnowledgeMilestone userKnowledgeMilestone, string jwtToken)
        => await CreateS(userKnowledgeMilestone, jwtToken);

    /// <summary>
    /// Sends a UserKnowledgeMilestoneUpdate payload but reads back a full UserKnowledgeMilestone,
    /// as the two generic arguments declare.
    /// </summary>
    public async Task<StatisticsContainer<UserKnowledgeMilestone>> Update(UserKnowledgeMilestoneUpdate userKnowledgeMilestoneUpdate, string jwtToken)
        => await UpdateS<UserKnowledgeMilestoneUpdate, UserKnowledgeMilestone>(userKnowledgeMilestoneUpdate, jwtToken);
}
