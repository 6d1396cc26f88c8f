using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Bravarel.Client.Factories;
using Bravarel.Client.Model;
using Bravarel.Client.Model.Customers;
using Bravarel.Client.Registration;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace Bravarel.Client.Web.Controllers
{
    /// <summary>
    /// Web-side wrapper that supplies the bearer token from the current request to each base
    /// customer call, so callers never pass a token themselves.
    /// </summary>
    public class CustomerController : Client.Controllers.CustomerController
    {
        private readonly IHttpContextAccessor _httpContextAccessor;

        private const string bearerPrefix = "Bearer ";
        /// <summary>
        /// Read on every access, never cached, so each call uses the header of the request in
        /// progress. Replace removes every case-sensitive "Bearer " in the value, not just a
        /// leading one, so "bearer abc" passes through unchanged. A missing header yields an empty
        /// string, and using this outside a request throws because HttpContext is null.
        /// </summary>
        protected string httpJwtToken => _httpContextAccessor.HttpContext.Request.Headers["Authorization"].ToString().Replace(bearerPrefix, string.Empty);

        /// <summary>
        /// The accessor is kept only to read the Authorization header; the other arguments go
        /// straight to the base controller.
        /// </summary>
        public CustomerController(IServiceProvider serviceProvider, PerformanceClientOptions performanceClientOptions, IHttpClientFactory httpClientFactory, UrlFactory urlFactory, Func<string, JsonSerializerSettings> serializerSnapshot, IHttpContextAccessor httpContextAccessor)
            : base(serviceProvider, performanceClientOptions, httpClientFactory, urlFactory, serializerSnapshot) => _httpContextAccessor = httpContextAccessor;

        /// <summary>
        /// Lists all customer models that are accessible to the user.
        /// </summary>
        /// <param name="startPage">The index of the first 'page' of records to return.
        /// Records counting starts at 0.</param>
        /// <param name="pageSize">The number of records per page.</param>
        /// <returns>Returns a PagedResult of type Customer.</returns>
        public async Task<PagedResult<Customer>> List(int startPage, int pageSize) => await List(httpJwtToken, startPage, pageSize);

        /// <summary>
        /// Lists all searched models that are accessible to the user.
        /// </summary>
        /// <param name="searchTerm">the term to search the database</param>
        /// <param name="startPage">The index of the first 'page' of records to return.
        /// Records counting starts at 0.</param>
        /// <param name="pageSize">The number of records per page.</param>
        /// <returns>Returns a PagedResult of type Customer.</returns>
        public async Task<PagedResult<Customer>> Search(string searchTerm, int startPage, int pageSize) => await Search(httpJwtToken, searchTerm, startPage, pageSize);

        /// <summary>
        /// Gets the current Customers account information
        /// </summary>
        /// <returns>Returns a StatisticsContainer. Use the Entity property to return the result.</returns>
        public Task<StatisticsContainer<Customer>> Get() => Get(httpJwtToken);

        /// <summary>
        /// Gets the an Customers account information with matching ID
        /// </summary>
        /// <returns>Returns a StatisticsContainer. Use the Entity property to return the result.</returns>
        public Task<StatisticsContainer<Customer>> GetByID(string id) => GetByID(httpJwtToken, id);

        /// <summary>
        /// Gets the customer account balance based upon the 
        /// current Customers Stripe Token.
        /// </summary>
        /// <returns>Returns a StatisticsContainer. Use the Entity property to return the result.</returns>
        public Task<StatisticsContainer<decimal>> Balance() => Balance(httpJwtToken);

        /// <summary>
        /// Creates a customer.
        /// </summary> 
        /// <param name="customer">A new customer</param>
        /// <returns>Returns a StatisticsContainer. Use the Entity property to return the modified entity.</returns>
        public Task<StatisticsContainer<Customer>> Create(Customer customer) => Create(customer, httpJwtToken);

        /// <summary>
        /// Updates a customer.
        /// </summary> 
        /// <param name="customer">The customer.</param>
        /// <returns>Returns a StatisticsContainer. Use the Entity property to return the modified entity.</returns>
        public Task<StatisticsContainer<Customer>> Update(Customer customer) => Update(customer, httpJwtToken);
    }
}
