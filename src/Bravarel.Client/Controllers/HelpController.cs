/*
 * Extends AuthCRUDLApiController<CustomerContact> with one extra read that returns help entries of
 * a different type, ContactHelp, through the inherited GetAllS.
 */
using Bravarel.Client.Factories;
using Bravarel.Client.Model;
using Bravarel.Client.Registration;
using Bravarel.Data.Web.User;
using System;
using System.Net.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Bravarel.Client.Model.Meta;
using System.Threading.Tasks;
using Bravarel.Client.Model.Customers;
using Newtonsoft.Json;

namespace Bravarel.Client.Controllers
{
    public class HelpController : AuthCRUDLApiController<CustomerContact>
    {
        public HelpController(IServiceProvider serviceProvider, PerformanceClientOptions performanceClientOptions, IHttpClientFactory httpClientFactory, UrlFactory urlFactory, Func<string, JsonSerializerSettings> serializerSnapshot)
         : base(serviceProvider, performanceClientOptions, httpClientFactory, urlFactory, serializerSnapshot)
        {
        }

        /// <summary>
        /// An empty QueryStringValue array is passed explicitly, so the request carries no query
        /// values; GetAllS is typed to ContactHelp even though the controller's own entity is
        /// CustomerContact.
        /// </summary>
        public async Task<StatisticsContainer<ContactHelp>> GetAllHelp(string jwtToken) =>
            await GetAllS<ContactHelp>(jwtToken, new QueryStringValue[0]);
    }
}
