/*
 * Forwards plan get, list, create, update and delete calls to the inherited
 * PaymentBase.PlanController methods. Each call adds the caller's bearer token, read from the
 * current request's Authorization header.
 */
using Microsoft.AspNetCore.Http;
using Bravarel.Client.Factories;
using Bravarel.Client.Registration;
using Stripe;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace Bravarel.Client.Web.Controllers
{
    public class PlanController : PaymentBase.PlanController
    {
        private readonly IHttpContextAccessor _httpContextAccessor;
        private const string bearerPrefix = "Bearer ";
        /// <summary>
        /// Replace removes every "Bearer " occurrence, not just a leading one. With no
        /// Authorization header the token is an empty string, and outside a request HttpContext is
        /// null and this throws.
        /// </summary>
        protected string httpJwtToken => _httpContextAccessor.HttpContext.Request.Headers["Authorization"].ToString().Replace(bearerPrefix, string.Empty);
        public PlanController(IServiceProvider serviceProvider, PerformanceClientOptions performanceClientOptions, IHttpClientFactory httpClientFactory, UrlFactory urlFactory, Func<string, Newtonsoft.Json.JsonSerializerSettings> serializerSnapshot, 
            IHttpContextAccessor httpContextAccessor)
            : base(serviceProvider, performanceClientOptions, httpClientFactory, urlFactory, serializerSnapshot, httpContextAccessor) 
        {
            this._httpContextAccessor = httpContextAccessor;
        }

        public Task<Plan> Get(string id) => base.Get(this.httpJwtToken, id);

        /// <summary>
        /// A call written as List() binds here rather than to the overload below, because C#
        /// prefers the candidate that needs no default values filled in.
        /// </summary>
        public Task<List<Plan>> List() => base.List(this.httpJwtToken);

        public Task<List<Plan>> List(bool Active = true, string Product = null) => base.List(this.httpJwtToken, Active, Product);

        public Task<Plan> Create(Plan plan) => base.Create(plan, this.httpJwtToken);

        public Task<Plan> Update(Plan plan) => base.Update(plan, this.httpJwtToken);

        public Task<Plan> Delete(string id) => base.Delete(this.httpJwtToken, id);
    }
}
