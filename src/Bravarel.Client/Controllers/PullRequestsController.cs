using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Bravarel.Client.Factories;
using Bravarel.Client.Model;
using Bravarel.Client.Model.Issues;
using Bravarel.Client.Registration;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace Bravarel.Client.Controllers
{
    /// <summary>
    /// Model the pull request controllers exposed in the
    /// API layer for the client.
    /// </summary>
    public class PullRequestsController : AuthCRUApiController<PullRequest>
    {
        /// <summary>
        /// Routes under the name "PullRequestsController" through the create, read and update base
        /// class.
        /// </summary>
        public PullRequestsController(IServiceProvider serviceProvider,
                                      PerformanceClientOptions performanceClientOptions,
                                      IHttpClientFactory httpClientFactory,
                                      UrlFactory urlFactory,
                                      Func<string, JsonSerializerSettings> serializerSnapshot)
            : base(serviceProvider,
                   performanceClientOptions,
                   httpClientFactory,
                   urlFactory,
                   serializerSnapshot,
                   nameof(PullRequestsController))
        { }

        /// <summary>
        /// Request the collection of pull requests from the PR endpoint
        /// using the jwt-token as authentication and authorization.
        /// </summary>
        /// <param name="jwtToken"></param>
        /// <returns></returns>
        public async Task<PagedResult<PullRequestResponse>> List(
            string jwtToken,
            int startPage,
            int pageSize)
            => await List<PullRequestResponse>(
                jwtToken,
                QueryStringValue.Create("startPage", startPage.ToString()),
                QueryStringValue.Create("pageSize", pageSize.ToString()));
    }
}
