/*
 * Adapts the base user client controller for use inside a web request. Each public member reads
 * the bearer token from the current request's Authorization header and hands it to a token-taking
 * base overload or to the SendS and List helpers. Members marked new hide base members of the same
 * name. Their calls pass an extra token argument, so they bind to base overloads rather than back
 * to themselves. Every call that reads httpJwtToken must run while an HttpContext is available,
 * because it is dereferenced directly.
 */
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Bravarel.Client.Factories;
using Bravarel.Client.Model;
using Bravarel.Client.Model.User;
using Bravarel.Client.Registration;
using Bravarel.Data.User;
using Bravarel.Data.Web.GetStarted;
using Bravarel.Data.Web.User;
using System;
using System.Net.Http;
using System.Security.Claims;
using Microsoft.AspNetCore.Http;

using CreateAnalystModel = Bravarel.Client.Model.User.CreateAnalystModel;
using CreateSalesModel = Bravarel.Client.Model.User.CreateSalesModel;
using UpdateContactSettingsRequestModel = Bravarel.Client.Model.User.UpdateContactSettingsRequestModel;

namespace Bravarel.Client.Web.Controllers
{
    public class UserController : Bravarel.Client.Controllers.UserController
    {
        /// <summary>
        /// The accessor is kept so that the token is read fresh from each request, not fixed at
        /// construction.
        /// </summary>
        private readonly IHttpContextAccessor _httpContextAccessor;

        private const string bearerPrefix = "Bearer ";
        /// <summary>
        /// For the header "Bearer abc.def" this yields "abc.def". A missing header gives an empty
        /// string. Replace is case-sensitive, so a lowercase "bearer " prefix stays in the value.
        /// </summary>
        protected string httpJwtToken => _httpContextAccessor.HttpContext.Request.Headers["Authorization"].ToString().Replace(bearerPrefix, string.Empty);

        /// <summary>
        /// The accessor is not passed to the base constructor; only this subclass keeps it.
        /// </summary>
        public UserController(
            IServiceProvider serviceProvider,
            PerformanceClientOptions performanceClientOptions,
            IHttpClientFactory httpClientFactory,
            UrlFactory urlFactory,
            Func<string, JsonSerializerSettings> serializerSnapshot,
            IHttpContextAccessor httpContextAccessor) : base(serviceProvider, performanceClientOptions, httpClientFactory, urlFactory, serializerSnapshot)
        {
            _httpContextAccessor = httpContextAccessor;
        }

        /// <summary>
        /// Get(httpJwtToken, userID) has two arguments, so it cannot bind to this one-parameter
        /// method and reaches the base overload instead of recursing.
        /// </summary>
        public new async Task<StatisticsContainer<dynamic>> Get(string userID = null)
            => await Get(httpJwtToken, userID);

        public new async Task<StatisticsContainer<string>> GetUserID()
            => await GetUserID(httpJwtToken);

        public new async Task<StatisticsContainer<dynamic>> GetMyUser()
            => await GetMyUser(httpJwtToken);

        public new async Task<StatisticsContainer<string>> GetMySubscriptionStatus()
            => await GetMySubscriptionStatus(httpJwtToken);

        /// <summary>
        /// The token goes last for the validation-code, contact-settings and account-detail calls,
        /// but first for Get, Update and Delete. Keep this argument order when editing.
        /// </summary>
        public new Task<StatisticsContainer<PhoneValidationCodeResponseModel>> SetPhoneValidationCode(string phoneNumber)
            => SetPhoneValidationCode(phoneNumber, httpJwtToken);

        public new Task<StatisticsContainer<TextValidationCodeResponseModel>> SetTextValidationCode(string textNumber)
            => SetTextValidationCode(textNumber, httpJwtToken);

        public new Task<StatisticsContainer<EmailValidationCodeResponseModel>> SetEmailValidationCode(string email)
            => SetEmailValidationCode(email, httpJwtToken);
        
        public new Task<StatisticsContainer<GetContactVerificationResponseModel>> GetContactSettings(GetContactVerificationRequestModel getContactVerificationRequest)
            => GetContactSettings(getContactVerificationRequest, httpJwtToken);


        public new Task<StatisticsContainer<dynamic>> Update(dynamic identity, IdentityTypes identityType = IdentityTypes.ID)
            => Update(httpJwtToken, identity, identityType);

        /// <summary>
        /// hardDelete defaults to false, and the value is forwarded unchanged to the base Delete.
        /// </summary>
        public new Task<StatisticsContainer<int>> Delete(dynamic identity, IdentityTypes identityType = IdentityTypes.ID, bool hardDelete = false)
            => Delete(httpJwtToken, identity, identityType, hardDelete);

        public new Task<StatisticsContainer<UpdateContactSettingsResponseModel>> UpdateContactSettings(UpdateContactSettingsRequestModel updateContactSettingsModel)
            => UpdateContactSettings(updateContactSettingsModel, httpJwtToken);

        public new Task<StatisticsContainer<UpdateAccountDetailsResponseModel>> UpdateAccountDetails(UpdateAccountDetailsRequestModel updateAccountDetails)
            => UpdateAccountDetails(updateAccountDetails, httpJwtToken);

        public new Task<StatisticsContainer<bool>> VerifyAccountDetails(VerifyAccountDetailsModel verifyAccountDetailsModel)
            => VerifyAccountDetails(verifyAccountDetailsModel, httpJwtToken);

        /// <summary>
        /// Trigger email to be sent to specified email address.
        /// Email contains link for password reset.
        /// </summary>
        /// <param name="emailAddress"></param>
        /// <returns></returns>
        public async Task<StatisticsContainer<string>> ForgotPassword(string emailAddress)
        {
            // No JWT is passed here, unlike the other calls. The email address goes as a query
            // value on a PUT, and the action is a string literal rather than nameof.
            return await SendS<string>(
                HttpMethod.Put,
                action: "ForgotPassword",
                queryStringValues:
                    QueryStringValue.Create("emailAddress", emailAddress)
                );
        }

        /// <summary>
        /// Returns a paginated list of Identities according to the request parameters.
        /// </summary>
        /// <param name="startPage"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>

        public async Task<PagedResult<JToken>> List(int startPage, int pageSize)
        {
            // No action is given, unlike ListAnalysts and the other list calls. The request
            // therefore uses whatever action the base List applies by default. startPage and
            // pageSize travel as query strings, so 2 and 25 become "2" and "25".
            return await List<JToken>(
                jwtToken: httpJwtToken,
                queryStringValues: new QueryStringValue[]
                { 
                    QueryStringValue.Create("startPage", startPage.ToString()),
                    QueryStringValue.Create("pageSize", pageSize.ToString()),
                }
            );
        }

        public async Task<PagedResult<AnalystIdentity>> ListAnalysts(int startPage, int pageSize)
        {
            return await List<AnalystIdentity>(
                jwtToken: httpJwtToken,
                action: nameof(ListAnalysts),
                queryStringValues: new QueryStringValue[]
                {
                    QueryStringValue.Create("startPage", startPage.ToString()),
                    QueryStringValue.Create("pageSize", pageSize.ToString()),
                }
            );
        }

        public async Task<PagedResult<SalesIdentity>> ListSales(int startPage, int pageSize)
        {
            // Same paging query values as ListAnalysts, but the results deserialize as
            // SalesIdentity.
            return await List<SalesIdentity>(
                jwtToken: httpJwtToken,

                action: nameof(ListSales),

                queryStringValues: new QueryStringValue[]

            {
                    QueryStringValue.Create("startPage", startPage.ToString()),
                    QueryStringValue.Create("pageSize", pageSize.ToString()),
            }
            );
        }

        public async Task<PagedResult<SalesIdentity>> ListSalesManager(int startPage, int pageSize)
        {
            // Also deserializes to SalesIdentity, but targets the ListSalesManager action.
            return await List<SalesIdentity>(
                jwtToken: httpJwtToken,
                action: nameof(ListSalesManager),
                queryStringValues: new QueryStringValue[]
                {
                    QueryStringValue.Create("startPage", startPage.ToString()),
                    QueryStringValue.Create("pageSize", pageSize.ToString()),
                }
            );
        }

        public async Task<StatisticsContainer<LoginResponseModel>> Impersonate(string customerName)
        {
            // The customer name comes first and the token last in the base call.
            return await Impersonate(customerName, httpJwtToken);
        }

        public async Task<StatisticsContainer<LoginResponseModel>> Unimpersonate()
        {
            return await Unimpersonate(httpJwtToken);
        }

        /// <summary>
        /// Returns the base task directly without awaiting it here.
        /// </summary>
        public Task<bool> IsImpersonating() => IsImpersonating(httpJwtToken);

        public async Task<StatisticsContainer<AnonymousIdentity>> CreateAnonymous(
            CreateAnonymousModel createAnonymous)
        {
            // The model is sent as the POST body, with the token from the current request.
            return await SendS<AnonymousIdentity>(
                HttpMethod.Post,
                action: nameof(CreateAnonymous),
                postBody: createAnonymous,
                jwtToken: httpJwtToken
                );
        }

        public async Task<StatisticsContainer<UserIdentity>> CompanyCreateUser(
            CreateUserModel createUser)
        {
            // Takes a CreateUserModel, while CreateUser below takes a CreateUserAdminModel and
            // posts to the CreateUser action.
            return await SendS<UserIdentity>(
                HttpMethod.Post,
                action: nameof(CompanyCreateUser),
                postBody: createUser,
                jwtToken: httpJwtToken
                );
        }

        public new async Task<StatisticsContainer<UserIdentity>> CreateUser(
            CreateUserAdminModel createUser)
        {
            // Hides the base CreateUser and posts directly through SendS rather than delegating to
            // a base overload.
            return await SendS<UserIdentity>(
                HttpMethod.Post,
                action: nameof(CreateUser),
                postBody: createUser,
                jwtToken: httpJwtToken
                );
        }

        public async Task<StatisticsContainer<DeveloperIdentity>> CreateDeveloper(
            CreateDeveloperModel createDeveloper)
        {
            // Same POST pattern as the other create calls; only the action name, body model and
            // result type differ.
            return await SendS<DeveloperIdentity>(
                HttpMethod.Post,
                action: nameof(CreateDeveloper),
                postBody: createDeveloper,
                jwtToken: httpJwtToken
                );
        }

        public async Task<StatisticsContainer<AnalystIdentity>> CreateAnalyst(
            CreateAnalystModel createAnalyst)
        {
            return await SendS<AnalystIdentity>(
                HttpMethod.Post,
                action: nameof(CreateAnalyst),
                postBody: createAnalyst,
                jwtToken: httpJwtToken
                );
        }

        public async Task<StatisticsContainer<SalesIdentity>> CreateSales(
            CreateSalesModel createSales)
        {
            return await SendS<SalesIdentity>(
                HttpMethod.Post,
                action: nameof(CreateSales),
                postBody: createSales,
                jwtToken: httpJwtToken
                );
        }

    }
}
