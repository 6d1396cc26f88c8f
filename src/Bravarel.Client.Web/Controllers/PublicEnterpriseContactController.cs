/*
 * Exposes get, create and update of enterprise contacts, with no list or delete, by forwarding to
 * the inherited Client.Controllers.PublicEnterpriseContactController with the bearer token read
 * from the current request.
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
    public class PublicEnterpriseContactController : Client.Controllers.PublicEnterpriseContactController
    {
        private readonly IHttpContextAccessor _httpContextAccessor;
        private const string bearerPrefix = "Bearer ";
        /// <summary>
        /// Strips every "Bearer " substring from the Authorization header. With no header the token
        /// is empty, and with no current request this throws.
        /// </summary>
        protected string httpJwtToken => _httpContextAccessor.HttpContext.Request.Headers["Authorization"].ToString().Replace(bearerPrefix, string.Empty);
        public PublicEnterpriseContactController(IServiceProvider serviceProvider, PerformanceClientOptions performanceClientOptions, IHttpClientFactory httpClientFactory, UrlFactory urlFactory, 
            Func<string, JsonSerializerSettings> serializerSnapshot, 
                IHttpContextAccessor httpContextAccessor)
            : base(serviceProvider, performanceClientOptions, httpClientFactory, urlFactory, serializerSnapshot) 
        {
            this._httpContextAccessor = httpContextAccessor;
        }

        /// <summary>
        /// Get takes the token first and the encrypted identifier second, while Create and Update
        /// below take the model first.
        /// </summary>
        public Task<StatisticsContainer<EnterpriseContact>> Get(string encryptedID) => base.Get(httpJwtToken, encryptedID);

        public Task<StatisticsContainer<EnterpriseContact>> Create(EnterpriseContact enterpriseContact) => base.Create(enterpriseContact, httpJwtToken);

        public Task<StatisticsContainer<EnterpriseContact>> Update(EnterpriseContact enterpriseContact) => base.Update(enterpriseContact, httpJwtToken);
    }
}
