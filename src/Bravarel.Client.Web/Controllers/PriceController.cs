/*
 * Wraps the inherited PaymentBase.PriceController so that each price operation runs with the
 * bearer token from the current request's Authorization header, which is read again on every call.
 */
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Bravarel.Client.Factories;
using Bravarel.Client.Registration;
using Stripe;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace Bravarel.Client.Web.Controllers
{
    public class PriceController : PaymentBase.PriceController
    {
        private readonly IHttpContextAccessor _httpContextAccessor;
        private const string bearerPrefix = "Bearer ";
        /// <summary>
        /// Every "Bearer " substring is removed, and a missing header yields an empty token.
        /// </summary>
        protected string httpJwtToken => _httpContextAccessor.HttpContext.Request.Headers["Authorization"].ToString().Replace(bearerPrefix, string.Empty);

        public PriceController(IServiceProvider serviceProvider, PerformanceClientOptions performanceClientOptions, IHttpClientFactory httpClientFactory, UrlFactory urlFactory,
            Func<string, JsonSerializerSettings> serializerSnapshot, 
                IHttpContextAccessor httpContextAccessor)
            : base(serviceProvider, performanceClientOptions, httpClientFactory, urlFactory, serializerSnapshot, httpContextAccessor) 
        {
            this._httpContextAccessor = httpContextAccessor;
        }

        public Task<Price> Get(string id) => base.Get(this.httpJwtToken, id);

        /// <summary>
        /// The parameterless List goes to ListStripe, a different base method from the filtered
        /// List below. List() with no arguments binds here, not to the overload with defaults.
        /// </summary>
        public Task<List<Price>> List() => base.ListStripe(this.httpJwtToken);

        public Task<List<Price>> List(bool active = true, string product = null) => base.List(this.httpJwtToken, active, product);

        public Task<Price> Create(Price model) => base.Create(model, this.httpJwtToken);

        public Task<Price> Update(Price model) => base.Update(model, this.httpJwtToken);

        /// <summary>
        /// limit and page pass through unchanged, so any null value is left for the base Search to
        /// handle.
        /// </summary>
        public Task<Price> Search(string query, long? limit, string page) => base.Search(this.httpJwtToken, query, limit, page);
    }
}
