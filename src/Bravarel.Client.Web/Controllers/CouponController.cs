/*
 * Binds the payment-base coupon controller to the current HTTP request and declares
 * IControllerGetStripe<Coupon>. Get looks up a Stripe coupon by id and supplies the bearer token,
 * taken from the request's Authorization header, to the base overload.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Bravarel.Client.Extensions;
using Bravarel.Client.Factories;
using Bravarel.Client.Registration;
using Stripe;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Bravarel.Client.Web.Controllers
{
    public class CouponController : Bravarel.Client.Web.Controllers.PaymentBase.CouponController, Client.Controllers.IControllerGetStripe<Coupon>
    {
        private readonly IHttpContextAccessor _httpContextAccessor;
        private const string bearerPrefix = "Bearer ";
        /// <summary>
        /// A missing Authorization header leaves an empty token, which is still forwarded to the
        /// base call.
        /// </summary>
        protected string httpJwtToken => _httpContextAccessor.HttpContext.Request.Headers["Authorization"].ToString().Replace(bearerPrefix, string.Empty);

        public CouponController(IServiceProvider serviceProvider, PerformanceClientOptions performanceClientOptions, IHttpClientFactory httpClientFactory, UrlFactory urlFactory, Func<string, JsonSerializerSettings> serializerSnapshot, IHttpContextAccessor httpContextAccessor) : base(serviceProvider, performanceClientOptions, httpClientFactory, urlFactory, serializerSnapshot, httpContextAccessor)
        {
            _httpContextAccessor = httpContextAccessor;
        }

        public Task<Coupon> Get(string id) => Get(httpJwtToken, id);
    }
}
