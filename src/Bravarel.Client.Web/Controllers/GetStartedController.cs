using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Bravarel.Client.Factories;
using Bravarel.Client.Model;
using Bravarel.Client.Model.Customers;
using Bravarel.Client.Registration;
using Bravarel.Data.Web.GetStarted;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using static Bravarel.Client.Controllers.ApiController;

namespace Bravarel.Client.Web.Controllers
{
    /// <summary>
    /// Onboarding calls, with the bearer token taken from the current request.
    /// </summary>
    public class GetStartedController : Client.Controllers.GetStartedController
    {
        private readonly IHttpContextAccessor _httpContextAccessor;

        private const string bearerPrefix = "Bearer ";
        /// <summary>
        /// Reads the Authorization header on each access, so each call uses the token of the
        /// request in progress. It removes every "Bearer " occurrence, and it is empty when the
        /// header is absent. It throws when there is no current HttpContext.
        /// </summary>
        protected string httpJwtToken => _httpContextAccessor.HttpContext.Request.Headers["Authorization"].ToString().Replace(bearerPrefix, string.Empty);

        /// <summary>
        /// The constructor.
        /// </summary>
        /// <param name="serviceProvider">[Injected] This is the services provider, please don't touch!</param>
        /// <param name="httpClientFactory">[Injected] This is the http client provider, please don't touch!</param>
        /// <param name="urlFactory"> [Injected] This is the environment url provider, please don't touch!</param>
        /// <param name="serializerSnapshot">[Injected] This is the function returning the json serializer settings, please don't touch!</param>
        public GetStartedController(IServiceProvider serviceProvider, PerformanceClientOptions performanceClientOptions, IHttpClientFactory httpClientFactory, UrlFactory urlFactory, Func<string, JsonSerializerSettings> serializerSnapshot, IHttpContextAccessor httpContextAccessor)
            : base(serviceProvider, performanceClientOptions, httpClientFactory, urlFactory, serializerSnapshot) => _httpContextAccessor = httpContextAccessor;

        /// <summary>
        /// Lists customers through the onboarding controller's own route, not the customer
        /// controller's.
        /// </summary>
        public async Task<PagedResult<Customer>> List(int startPage, int pageSize)
        {
            // Paging values are sent as query-string text, and startPage counts from 0.
            return await List<Customer>(httpJwtToken, QueryStringValue.Create("startPage", startPage.ToString()), QueryStringValue.Create("pageSize", pageSize.ToString()));
        }

        public async Task<StatisticsContainer<CreateCustomerResponseModel>> CreateCustomer(CreateCustomerRequestModel createCustomer)
        {
            // The action name becomes the route segment, so renaming this method changes the
            // endpoint it posts to.
            return await SendS<CreateCustomerResponseModel>(HttpMethod.Post, nameof(CreateCustomer), createCustomer, httpJwtToken);
        }

        /// <summary>
        /// Updates the customer billing address.
        /// </summary>
        /// <param name="billingInfoRequest">The billing information.</param>
        /// <returns>Returns a StatisticsContainer. Use the Entity property to return the result.</returns>
        public Task<StatisticsContainer<int>> UpdateBillingAddress(BillingInfoRequestModel billingInfoRequest) => UpdateBillingAddress(billingInfoRequest, httpJwtToken);

        /// <summary>
        /// Updates the customer billing anchor date.
        /// </summary>
        /// <param name="updateBillingAnchorDateRequest">The billing anchor date request.</param>
        /// <returns>Returns a StatisticsContainer. Use the Entity property to return the result.</returns>
        public Task<StatisticsContainer<UpdateBillingAnchorDateResponseModel>> UpdateBillingAnchorDate(UpdateBillingAnchorDateRequestModel updateBillingAnchorDateRequest) => UpdateBillingAnchorDate(updateBillingAnchorDateRequest, httpJwtToken);

        /// <summary>
        /// Confirms a payment.
        /// </summary>
        /// <param name="confirmPaymentRequestModel">The payment confirmation request.</param>
        /// <returns>Returns a StatisticsContainer. Use the Entity property to return the result.</returns>
        public Task<StatisticsContainer<string>> ConfirmPayment(ConfirmPaymentRequestModel confirmPaymentRequestModel) => ConfirmPayment(confirmPaymentRequestModel, httpJwtToken);

        /// <summary>
        /// Updates the analysis notification settings.
        /// </summary>
        /// <param name="analysisNotificationModel">The notification settings.</param>
        /// <returns>Returns a StatisticsContainer. Use the Entity property to return the result.</returns>
        public Task<StatisticsContainer<bool>> UpdateNotifications(AnalysisNotificationModel analysisNotificationModel) => UpdateNotifications(analysisNotificationModel, httpJwtToken);
    }
}
