/*
 * Drives an onboarding sequence against the GetStartedController API. Each method sends one
 * request model with the caller's JWT through the inherited SendS and returns the typed reply
 * inside a StatisticsContainer. The methods share no state, so nothing here enforces the order in
 * which they are called. All calls use POST except UpdateNotifications, which uses PUT.
 */
using Bravarel.Client.Exceptions;
using Bravarel.Client.Extensions;
using Bravarel.Client.Factories;
using Bravarel.Client.Registration;
using Bravarel.Data.Web.User;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Bravarel.Client.Model;
using Bravarel.Data.Web.GetStarted;
using Newtonsoft.Json;

namespace Bravarel.Client.Controllers
{
    public class GetStartedController : ApiController
    {
        /// <summary>
        /// The literal passed to the base matches the class name, as in the other ApiController
        /// subclasses here that use this six-argument base call.
        /// </summary>
        public GetStartedController(IServiceProvider serviceProvider, PerformanceClientOptions performanceClientOptions, IHttpClientFactory httpClientFactory, UrlFactory urlFactory, Func<string, JsonSerializerSettings> serializerSnapshot)
         : base(serviceProvider, performanceClientOptions, httpClientFactory, urlFactory, serializerSnapshot, "GetStartedController")
        {
        }

        public async Task<StatisticsContainer<CreateCustomerResponseModel>> CreateCustomer(CreateCustomerRequestModel createCustomer, string jwtToken) =>
            await SendS<CreateCustomerResponseModel>(HttpMethod.Post, "CreateCustomer", createCustomer, jwtToken);

        /// <summary>
        /// The reply is a bare int rather than a response model.
        /// </summary>
        public async Task<StatisticsContainer<int>> UpdateBillingAddress(BillingInfoRequestModel billingInfoRequest, string jwtToken) =>
            await SendS<int>(HttpMethod.Post, "UpdateBillingAddress", billingInfoRequest, jwtToken);

        public async Task<StatisticsContainer<UpdateBillingAnchorDateResponseModel>> UpdateBillingAnchorDate(UpdateBillingAnchorDateRequestModel updateBillingAnchorDateRequest, string jwtToken) =>
            await SendS<UpdateBillingAnchorDateResponseModel>(HttpMethod.Post, "UpdateBillingAnchorDate", updateBillingAnchorDateRequest, jwtToken);

        /// <summary>
        /// The reply is a plain string rather than a response model.
        /// </summary>
        public async Task<StatisticsContainer<string>> ConfirmPayment(ConfirmPaymentRequestModel confirmPaymentRequestModel, string jwtToken) =>
            await SendS<string>(HttpMethod.Post, "ConfirmPayment", confirmPaymentRequestModel, jwtToken);

        /// <summary>
        /// This is the only PUT in the class, and its reply is a bool.
        /// </summary>
        public async Task<StatisticsContainer<bool>> UpdateNotifications(AnalysisNotificationModel analysisNotificationModel, string jwtToken) =>
            await SendS<bool>(HttpMethod.Put, "UpdateNotifications", analysisNotificationModel, jwtToken);
    }
}
