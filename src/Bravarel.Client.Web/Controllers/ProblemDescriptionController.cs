/*
 * Forwards problem description get, create and delete to the inherited
 * Client.Controllers.ProblemDescriptionController, adding the bearer token read from the current
 * request on each call. Results come wrapped in StatisticsContainer.
 */
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Bravarel.Client.Factories;
using Bravarel.Client.Model;
using Bravarel.Client.Model.Incidents;
using Bravarel.Client.Registration;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Bravarel.Client.Web.Controllers
{
    public class ProblemDescriptionController : Client.Controllers.ProblemDescriptionController
    {
        private readonly IHttpContextAccessor _httpContextAccessor;
        private const string bearerPrefix = "Bearer ";
        protected string httpJwtToken => _httpContextAccessor.HttpContext.Request.Headers["Authorization"].ToString().Replace(bearerPrefix, string.Empty);
        /// <summary>
        /// Unlike the payment controllers, the base constructor here receives no
        /// IHttpContextAccessor, so this class keeps its own reference only to derive httpJwtToken.
        /// </summary>
        public ProblemDescriptionController(IServiceProvider serviceProvider, PerformanceClientOptions performanceClientOptions, IHttpClientFactory httpClientFactory, UrlFactory urlFactory, Func<string, JsonSerializerSettings> serializerSnapshot, 
            IHttpContextAccessor httpContextAccessor)
            : base(serviceProvider, performanceClientOptions, httpClientFactory, urlFactory, serializerSnapshot) 
        {
            this._httpContextAccessor = httpContextAccessor;
        }

        /// <summary>
        /// The base takes the identifier first and the token second. Swapping them would still
        /// compile, since both are strings.
        /// </summary>
        public Task<StatisticsContainer<ProblemDescription>> Get(string encryptedID) => base.Get(encryptedID, this.httpJwtToken);

        public Task<StatisticsContainer<ProblemDescription>> Create(ProblemDescription problemDescription) => base.Create(problemDescription, this.httpJwtToken);

        public Task<StatisticsContainer<ProblemDescription>> Delete(string encryptedID) => base.Delete(encryptedID, this.httpJwtToken);
    }
}
