/*
 * Exposes product get, list, create, update and delete over the inherited
 * PaymentBase.ProductController, supplying the bearer token from the current request's
 * Authorization header to each base call.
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
    public class ProductController : PaymentBase.ProductController
    {
        private readonly IHttpContextAccessor _httpContextAccessor;
        private const string bearerPrefix = "Bearer ";
        /// <summary>
        /// Reads the header each time it is accessed. Every "Bearer " occurrence is removed, and a
        /// missing header leaves an empty string.
        /// </summary>
        protected string httpJwtToken => _httpContextAccessor.HttpContext.Request.Headers["Authorization"].ToString().Replace(bearerPrefix, string.Empty);
        public ProductController(IServiceProvider serviceProvider, PerformanceClientOptions performanceClientOptions, IHttpClientFactory httpClientFactory, UrlFactory urlFactory,
            Func<string, JsonSerializerSettings> serializerSnapshot,
                IHttpContextAccessor httpContextAccessor)
            : base(serviceProvider, performanceClientOptions, httpClientFactory, urlFactory, serializerSnapshot, httpContextAccessor) 
        {
            this._httpContextAccessor = httpContextAccessor;
        }

        /// <summary>
        /// Names the type argument explicitly for the generic base Get and awaits it, producing the
        /// same Task&lt;Product&gt; shape that the expression-bodied wrappers return.
        /// </summary>
        public async Task<Product> Get(string id)
        {
            return await base.Get<Product>(this.httpJwtToken, id);
        }

        /// <summary>
        /// The defaults list active products with no id, shippable, type or url filter. All values
        /// go to the base List in this order, with the token first.
        /// </summary>
        public Task<List<Product>> List(bool active = true, List<string> ids = null, bool? shippable = null, string type = null, string url = null)
            => base.List(this.httpJwtToken, active, ids, shippable, type, url);

        public Task<Product> Create(Product model) => base.Create(model, this.httpJwtToken);

        public Task<Product> Update(Product model) => base.Update(model, this.httpJwtToken);

        public Task<Product> Delete(string id) => base.Delete(this.httpJwtToken, id);
    }
}
