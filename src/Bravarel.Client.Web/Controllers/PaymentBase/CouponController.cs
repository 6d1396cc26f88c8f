/*
 * Exposes a single read of a coupon by id through the inherited generic Get. The constructor
 * passes every dependency through to ApiController<Coupon> unchanged.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Bravarel.Client.Controllers;
using Bravarel.Client.Factories;
using Bravarel.Client.Registration;
using Stripe;

namespace Bravarel.Client.Web.Controllers.PaymentBase
{
    public class CouponController : ApiController<Coupon>
    {

        public CouponController(
           IServiceProvider serviceProvider,
            PerformanceClientOptions performanceClientOptions,
            IHttpClientFactory httpClientFactory,
            UrlFactory urlFactory,
            Func<string, JsonSerializerSettings> serializerSnapshot,
            IHttpContextAccessor httpContextAccessor)
            : base(
                  serviceProvider,
                  performanceClientOptions,
                  httpClientFactory,
                  urlFactory,
                  serializerSnapshot,
                  httpContextAccessor)
        { }

        /// <summary>
        /// Being expression-bodied, it returns the base task directly without an extra await. The
        /// id travels as the query pair named "id".
        /// </summary>
        public Task<Coupon> Get(string jwtToken, string id)
            => Get<Coupon>(jwtToken,
                QueryStringValue.Create(nameof(id), id));


    }
}
