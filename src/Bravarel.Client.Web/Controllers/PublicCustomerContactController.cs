/*
 * Forwards public customer contact get, paged list, create and update to the inherited
 * Client.Controllers.PublicCustomerContactController, supplying the bearer token read from the
 * current request's Authorization header.
 */
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Bravarel.Client.Factories;
using Bravarel.Client.Model;
using Bravarel.Client.Model.Customers;
using Bravarel.Client.Registration;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Bravarel.Client.Web.Controllers
{
    public class PublicCustomerContactController : Client.Controllers.PublicCustomerContactController
    {
        private readonly IHttpContextAccessor _httpContextAccessor;
        private const string bearerPrefix = "Bearer ";
        /// <summary>
        /// Evaluated on each access, so every call uses whichever request is current. Every "Bearer
        /// " occurrence is stripped, and a missing header gives an empty string.
        /// </summary>
        protected string httpJwtToken => _httpContextAccessor.HttpContext.Request.Headers["Authorization"].ToString().Replace(bearerPrefix, string.Empty);
        /// <summary>
        /// The base constructor receives no IHttpContextAccessor, so the accessor is kept here only
        /// to derive the token.
        /// </summary>
        public PublicCustomerContactController(IServiceProvider serviceProvider, PerformanceClientOptions performanceClientOptions, IHttpClientFactory httpClientFactory, UrlFactory urlFactory, Func<string, Newtonsoft.Json.JsonSerializerSettings> serializerSnapshot,
            IHttpContextAccessor httpContextAccessor)
            : base(serviceProvider, performanceClientOptions, httpClientFactory, urlFactory, serializerSnapshot) 
        {
            this._httpContextAccessor = httpContextAccessor;
        }

        public Task<StatisticsContainer<PublicCustomerContact>> Get(string encryptedID) => base.Get(httpJwtToken, encryptedID);

        /// <summary>
        /// startPage and pageSize go to the base as integers. The token comes first here, whereas
        /// Create and Update take it last.
        /// </summary>
        public Task<PagedResult<PublicCustomerContact>> List(int startPage, int pageSize) => base.List(httpJwtToken, startPage, pageSize);

        public Task<StatisticsContainer<PublicCustomerContact>> Create(PublicCustomerContact customerContact) => base.Create(customerContact, httpJwtToken);

        public Task<StatisticsContainer<PublicCustomerContact>> Update(PublicCustomerContact customerContact) => base.Update(customerContact, httpJwtToken);
    }
}
