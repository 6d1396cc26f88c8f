using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Bravarel.Client.Factories;
using Bravarel.Client.Registration;
using Bravarel.Client.Web.Controllers.PaymentBase;
using Stripe;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace Bravarel.Client.Web.Controllers
{
    /// <summary>
    /// Invoice calls, with the token from the current request; the base class also receives the
    /// accessor.
    /// </summary>
    public class InvoiceController : Bravarel.Client.Web.Controllers.PaymentBase.InvoiceController
    {
        private readonly IHttpContextAccessor _httpContextAccessor;

        private const string bearerPrefix = "Bearer ";
        /// <summary>
        /// This class keeps its own token reader, evaluated per call, rather than using anything in
        /// the base.
        /// </summary>
        protected string httpJwtToken => _httpContextAccessor.HttpContext.Request.Headers["Authorization"].ToString().Replace(bearerPrefix, string.Empty);

        public InvoiceController(IServiceProvider serviceProvider, PerformanceClientOptions performanceClientOptions, IHttpClientFactory httpClientFactory, UrlFactory urlFactory, Func<string, JsonSerializerSettings> serializerSnapshot, IHttpContextAccessor httpContextAccessor)
            : base(serviceProvider, performanceClientOptions, httpClientFactory, urlFactory, serializerSnapshot, httpContextAccessor) => _httpContextAccessor = httpContextAccessor;

        /// <summary>
        /// Gets an invoice by id.
        /// </summary>
        /// <param name="id">The invoice id.</param>
        /// <returns>The invoice.</returns>
        public Task<Invoice> Get(string id) => Get(httpJwtToken, id);

        /// <summary>
        /// Gets a list of invoices.
        /// </summary>
        /// <returns>The invoices.</returns>
        public async Task<List<Invoice>> List()
        {
            // ListStripe takes no paging or filters, so every invoice the backend returns comes
            // back in one list.
            return await ListStripe(httpJwtToken);
        }

        /// <summary>
        /// Creates an invoice.
        /// </summary>
        /// <param name="model">The new invoice.</param>
        /// <returns>The created invoice.</returns>
        public async Task<Invoice> Create(Invoice model)
        {
            return await Create(model, httpJwtToken);
        }

        /// <summary>
        /// Updates an invoice.
        /// </summary>
        /// <param name="model">The existing invoice.</param>
        /// <returns>The updated invoice.</returns>
        public async Task<Invoice> Update(Invoice model)
        {
            return await Update(model, httpJwtToken);
        }

        /// <summary>
        /// Deletes an invoice.
        /// </summary>
        /// <param name="id">The invoice id.</param>
        /// <param name="reason">The reason for the deletion.</param>
        /// <returns>The deleted invoice.</returns>
        public async Task<Invoice> Delete(string id, string reason)
        {
            // The id travels in the query string and the reason as the request body. The name of
            // this method is the route segment.
            var (response, entity) = await Send<Invoice>(HttpMethod.Delete, nameof(Delete), reason, httpJwtToken, QueryStringValue.Create("id", id));

            // Only the entity is returned and the response is dropped, so status details of the
            // call are not visible to the caller.
            return entity;
        }
    }
}
