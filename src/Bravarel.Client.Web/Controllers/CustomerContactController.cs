/*
 * Binds the client customer contact controller to the current HTTP request. Get, the paged List,
 * Create and Update each take the bearer token from the Authorization header and forward to the
 * base overload that expects it. Unlike the payment controllers, the base constructor here does
 * not receive the accessor, so this class holds the only reference used for the token.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Bravarel.Client.Model;
using Bravarel.Client.Model.Customers;
using Bravarel.Client.Registration;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace Bravarel.Client.Web.Controllers
{
    public class CustomerContactController : Bravarel.Client.Controllers.CustomerContactController
    {
        private readonly IHttpContextAccessor _httpContextAccessor;
        private const string bearerPrefix = "Bearer ";
        protected string httpJwtToken => _httpContextAccessor.HttpContext.Request.Headers["Authorization"].ToString().Replace(bearerPrefix, string.Empty);

        public CustomerContactController(IServiceProvider serviceProvider, PerformanceClientOptions performanceClientOptions, IHttpClientFactory httpClientFactory, Factories.UrlFactory urlFactory, Func<string, JsonSerializerSettings> serializerSnapshot, IHttpContextAccessor httpContextAccessor) : base(serviceProvider, performanceClientOptions, httpClientFactory, urlFactory, serializerSnapshot)
        {
            _httpContextAccessor = httpContextAccessor;
        }

        /// <summary>
        /// encryptedID is forwarded unchanged after the token, whereas Create and Update put the
        /// contact first and the token second.
        /// </summary>
        public Task<StatisticsContainer<CustomerContact>> Get(string encryptedID) => Get(httpJwtToken, encryptedID);

        /// <summary>
        /// startPage and pageSize pass through as integers, with no range check here.
        /// </summary>
        public Task<PagedResult<CustomerContact>> List(int startPage, int pageSize) => List(httpJwtToken, startPage, pageSize);

        public Task<StatisticsContainer<CustomerContact>> Create(CustomerContact customerContact) => Create(customerContact, httpJwtToken);

        public Task<StatisticsContainer<CustomerContact>> Update(CustomerContact customerContact) => Update(customerContact, httpJwtToken);
    }
}
