#pragma warning disable 1591

namespace Bravarel.Client.Controllers
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Newtonsoft.Json;
    using System.Net.Http;
    using Bravarel.Client;
    using Newtonsoft.Json.Linq;
    using static Bravarel.Client.Controllers.ApiController;
    using Bravarel.Data.User;
    using Bravarel.Client.Model;
    using Bravarel.Client.Model.User;
    using Bravarel.Data.Web.GetStarted;
    using Bravarel.Data.Web.User;
    using Bravarel.Client.Factories;
    using Microsoft.Extensions.DependencyInjection;
    using Bravarel.Client.Registration;
    using CreateAnalystModel = Bravarel.Client.Model.User.CreateAnalystModel;
    using CreateSalesModel = Bravarel.Client.Model.User.CreateSalesModel;
    using UpdateContactSettingsRequestModel = Bravarel.Client.Model.User.UpdateContactSettingsRequestModel;

    /// <summary>
    /// The generic argument AnonymousIdentity is the only place an identity type is fixed for the
    /// controller as a whole; each method picks its own result type.
    /// </summary>
    public class UserController : ApiController<AnonymousIdentity>
    {
		/// <summary>
		/// Forwards every injected dependency unchanged, plus the fixed name "UserController", to
		/// the base controller.
		/// </summary>
		public UserController(IServiceProvider serviceProvider, PerformanceClientOptions performanceClientOptions, IHttpClientFactory httpClientFactory, UrlFactory urlFactory, Func<string, JsonSerializerSettings> serializerSnapshot)
			: base(serviceProvider, performanceClientOptions, httpClientFactory, urlFactory, serializerSnapshot, "UserController")
		{
		}

        /// <summary>
        /// Returns object because the concrete identity class is known only after the response is
        /// read; callers must type-test the Entity. userID defaults to null and is still passed as
        /// a query value.
        /// </summary>
        public async Task<StatisticsContainer<object>> Get(string jwtToken, string userID=null)
        {
            // The entity is requested as dynamic so the raw payload can be inspected before
            // choosing a type. It must be a JSON string at runtime, because the next line binds
            // JObject.Parse(string) dynamically.
            var response = await GetResponseS<dynamic>(nameof(Get), jwtToken, QueryStringValue.Create(nameof(userID), userID));

            var jObjectUser = JObject.Parse(response.Entity);
            // Enum.Parse is case-sensitive, so "Analyst" gives IdentityTypes.Analyst but "analyst"
            // throws ArgumentException. A missing field casts to null and throws
            // ArgumentNullException. A numeric string such as "7" parses even if no member has
            // that value, and then falls to the default case.
            var identityType = Enum.Parse<IdentityTypes>((string) jObjectUser["identityTypeEnum"]);
            switch (identityType)
            {
                // The same JSON text is parsed a second time here, this time into the concrete
                // class, so the statistics from the call carry over unchanged.
                case IdentityTypes.Developer: return new StatisticsContainer<object>(response.Statistics, JsonConvert.DeserializeObject<DeveloperIdentity>(response.Entity));
                case IdentityTypes.User: return new StatisticsContainer<object>(response.Statistics, JsonConvert.DeserializeObject<UserIdentity>(response.Entity));
                case IdentityTypes.Analyst: return new StatisticsContainer<object>(response.Statistics, JsonConvert.DeserializeObject<AnalystIdentity>(response.Entity));
                case IdentityTypes.Sales: return new StatisticsContainer<object>(response.Statistics, JsonConvert.DeserializeObject<SalesIdentity>(response.Entity));
                // Reached for any parsed value other than the four handled members, including
                // undefined numeric values.
                default: throw new ArgumentException($"Unknown identity type: {identityType}");
            }
        }

		public async Task<StatisticsContainer<string>> GetUserID(string jwtToken)
		{
			return await GetResponseS<string>(nameof(GetUserID), jwtToken);
		}

        /// <summary>
        /// Same dispatch as Get, but there is no user query value; the endpoint decides which user
        /// from the token alone. Keep both switches in step when identity types are added.
        /// </summary>
        public async Task<StatisticsContainer<object>> GetMyUser(string jwtToken)
        {
            var response = await GetResponseS<dynamic>(nameof(GetMyUser), jwtToken);

            var jObjectUser = JObject.Parse(response.Entity);
            var identityType = Enum.Parse<IdentityTypes>((string) jObjectUser["identityTypeEnum"]);
            switch (identityType)
            {
                case IdentityTypes.Developer: return new StatisticsContainer<object>(response.Statistics, JsonConvert.DeserializeObject<DeveloperIdentity>(response.Entity));
                case IdentityTypes.User: return new StatisticsContainer<object>(response.Statistics, JsonConvert.DeserializeObject<UserIdentity>(response.Entity));
                case IdentityTypes.Analyst: return new StatisticsContainer<object>(response.Statistics, JsonConvert.DeserializeObject<AnalystIdentity>(response.Entity));
                case IdentityTypes.Sales: return new StatisticsContainer<object>(response.Statistics, JsonConvert.DeserializeObject<SalesIdentity>(response.Entity));
                default: throw new ArgumentException($"Unknown identity type: {identityType}");
            }
        }

        public async Task<StatisticsContainer<string>> GetMySubscriptionStatus(string jwtToken)
        {
            return await GetResponseS<string>(nameof(GetMySubscriptionStatus), jwtToken);
        }

        /// <summary>
        /// The phone number travels only as a query value, and the request has no body.
        /// </summary>
        public async Task<StatisticsContainer<PhoneValidationCodeResponseModel>> SetPhoneValidationCode(string phoneNumber, string jwtToken)
        {
            return await SendS<PhoneValidationCodeResponseModel>(HttpMethod.Put, nameof(SetPhoneValidationCode), jwtToken: jwtToken, queryStrings: QueryStringValue.Create(nameof(phoneNumber), phoneNumber));
        }

        /// <summary>
        /// Same PUT-with-query pattern as the phone variant, using textNumber as the query key.
        /// </summary>
        public async Task<StatisticsContainer<TextValidationCodeResponseModel>> SetTextValidationCode(string textNumber, string jwtToken)
        {
            return await SendS<TextValidationCodeResponseModel>(HttpMethod.Put, nameof(SetTextValidationCode), jwtToken: jwtToken, queryStrings: QueryStringValue.Create(nameof(textNumber), textNumber));
        }

        /// <summary>
        /// Same pattern again, keyed by email.
        /// </summary>
        public async Task<StatisticsContainer<EmailValidationCodeResponseModel>> SetEmailValidationCode(string email, string jwtToken)
        {
            return await SendS<EmailValidationCodeResponseModel>(HttpMethod.Put, nameof(SetEmailValidationCode), jwtToken: jwtToken, queryStrings: QueryStringValue.Create(nameof(email), email));
        }

        public async Task<StatisticsContainer<GetContactVerificationResponseModel>> GetContactSettings(GetContactVerificationRequestModel getContactVerificationRequest, string jwtToken)
        {
            // Sends the request model as content on a GET, unlike the other reads, which use query
            // values.
            return await SendS<GetContactVerificationResponseModel>(HttpMethod.Get, nameof(GetContactSettings), content: getContactVerificationRequest, jwtToken: jwtToken);
        }

        public async Task<StatisticsContainer<object>> Update(string jwtToken, object identity, IdentityTypes identityType = IdentityTypes.User)
        {
            // identityType is sent as its enum name. For example, IdentityTypes.Sales becomes the
            // string "Sales", so the server receives the name rather than the number.
            return await SendS<object>(HttpMethod.Put, nameof(Update), content: identity, jwtToken: jwtToken, queryStrings: QueryStringValue.Create(nameof(identityType), Enum.GetName(typeof(IdentityTypes), identityType)));
        }

        public async Task<StatisticsContainer<int>> Delete(string jwtToken, object identity, IdentityTypes identityType = IdentityTypes.User, bool hardDelete = false)
        {
            // Uses PUT with the identity in the body and two query values: the enum name and
            // hardDelete, which is false unless the caller says otherwise. The int result is
            // passed through as the server returns it.
            return await SendS<int>(HttpMethod.Put, nameof(Delete), content: identity, jwtToken: jwtToken, queryStrings: new [] { QueryStringValue.Create(nameof(identityType), Enum.GetName(typeof(IdentityTypes), identityType)), QueryStringValue.Create(nameof(hardDelete), hardDelete) });
        }

        public async Task<StatisticsContainer<UpdateContactSettingsResponseModel>> UpdateContactSettings(UpdateContactSettingsRequestModel updateContactSettingsModel, string jwtToken)
        {
            return await SendS<UpdateContactSettingsResponseModel>(HttpMethod.Put, nameof(UpdateContactSettings), content: updateContactSettingsModel, jwtToken: jwtToken);
        }

        public async Task<StatisticsContainer<UpdateAccountDetailsResponseModel>> UpdateAccountDetails(UpdateAccountDetailsRequestModel updateAccountDetails, string jwtToken)
        {
            return await SendS<UpdateAccountDetailsResponseModel>(HttpMethod.Put, nameof(UpdateAccountDetails), content: updateAccountDetails, jwtToken: jwtToken);
        }

        public async Task<StatisticsContainer<bool>> VerifyAccountDetails(VerifyAccountDetailsModel verifyAccountDetailsModel, string jwtToken)
        {
            // The bool entity is the server's verdict on the submitted details.
            return await SendS<bool>(HttpMethod.Put, nameof(VerifyAccountDetails), content: verifyAccountDetailsModel, jwtToken: jwtToken);
        }

        public async Task<StatisticsContainer<bool>> VerifyForgotPassword(VerifyForgotPasswordModel verifyForgotPasswordModel)
        {
            // Passes a null token, so this call is made without a caller JWT.
            return await SendS<bool>(HttpMethod.Put, nameof(VerifyForgotPassword), content: verifyForgotPasswordModel, jwtToken: null);
        }

        public async Task<PagedResult<JToken>> List(string jwtToken, int startPage, int pageSize)
        {
            // Uses the List overload with no action name, unlike the three listings below. Paging
            // values go as strings; for example, startPage 2 and pageSize 25 become "2" and "25".
            return await List<JToken>(jwtToken, QueryStringValue.Create(nameof(startPage), startPage.ToString()), QueryStringValue.Create(nameof(pageSize), pageSize.ToString()));
        }

        public async Task<PagedResult<AnalystIdentity>> ListAnalysts(string jwtToken, int startPage, int pageSize)
        {
            // Passes its own action name so the base List targets the analyst listing and
            // deserializes each item as AnalystIdentity.
            return await List<AnalystIdentity>(jwtToken, nameof(ListAnalysts), QueryStringValue.Create(nameof(startPage), startPage.ToString()), QueryStringValue.Create(nameof(pageSize), pageSize.ToString()));
        }

		public async Task<PagedResult<SalesIdentity>> ListSales(string jwtToken, int startPage, int pageSize)
		{
			// Same paging pattern, with items read as SalesIdentity.
			return await List<SalesIdentity>(jwtToken, nameof(ListSales), QueryStringValue.Create(nameof(startPage), startPage.ToString()), QueryStringValue.Create(nameof(pageSize), pageSize.ToString()));
		}

		public async Task<PagedResult<SalesIdentity>> ListSalesManager(string jwtToken, int startPage, int pageSize)
		{
			// Differs from ListSales only in the action name; both deserialize to SalesIdentity.
			return await List<SalesIdentity>(jwtToken, nameof(ListSalesManager), QueryStringValue.Create(nameof(startPage), startPage.ToString()), QueryStringValue.Create(nameof(pageSize), pageSize.ToString()));
		}

        public async Task<StatisticsContainer<LoginResponseModel>> Impersonate(string customerName, string jwtToken)
        {
            // Returns a LoginResponseModel, so the caller gets new login data for the named
            // customer rather than a flag.
            return await SendS<LoginResponseModel>(HttpMethod.Put, nameof(Impersonate), jwtToken: jwtToken, queryStrings: QueryStringValue.Create(nameof(customerName), customerName));
        }

        public async Task<StatisticsContainer<LoginResponseModel>> Unimpersonate(string jwtToken)
        {
            // Sends no body; the current token alone identifies what to reverse.
            return await SendS<LoginResponseModel>(HttpMethod.Put, nameof(Unimpersonate), content: null, jwtToken: jwtToken);
        }

        public async Task<bool> IsImpersonating(string jwtToken)
        {
            // Only the bool is returned; the call statistics are dropped here, unlike the other
            // methods.
            var response = await SendS<bool>(HttpMethod.Get, nameof(IsImpersonating), content: null, jwtToken: jwtToken);
            return response.Entity;
        }

        /// <summary>
        /// This function is used for creating users for companies.
        /// </summary>
        public async Task<StatisticsContainer<UserIdentity>> CompanyCreateUser(CreateUserModel createUser, string jwtToken)
        {
            // Body and token are passed by position; this relies on SendS taking method, action,
            // content and token in that order, as the named calls elsewhere show.
            return await SendS<UserIdentity>(HttpMethod.Post, nameof(CompanyCreateUser), createUser, jwtToken);
        }

        public async Task<StatisticsContainer<UserIdentity>> CreateUser(CreateUserAdminModel createUser, string jwtToken)
        {
            // Posts the admin creation model and reads the result as UserIdentity.
            return await SendS<UserIdentity>(HttpMethod.Post, nameof(CreateUser), createUser, jwtToken);
        }

		public async Task<StatisticsContainer<DeveloperIdentity>> CreateDeveloper(CreateDeveloperModel createDeveloper, string jwtToken)
		{
			// Same positional POST, with the developer model and result type.
			return await SendS<DeveloperIdentity>(HttpMethod.Post, nameof(CreateDeveloper), createDeveloper, jwtToken);
		}

        public async Task<StatisticsContainer<AnalystIdentity>> CreateAnalyst(CreateAnalystModel createAnalyst, string jwtToken)
        {
            // Analyst variant; the using alias pins CreateAnalystModel to the client model
            // namespace.
            return await SendS<AnalystIdentity>(HttpMethod.Post, nameof(CreateAnalyst), createAnalyst, jwtToken);
        }

        public async Task<StatisticsContainer<SalesIdentity>> CreateSales(CreateSalesModel createSales, string jwtToken)
        {
            // Sales variant, also pinned by a using alias to the client model type.
            return await SendS<SalesIdentity>(HttpMethod.Post, nameof(CreateSales), createSales, jwtToken);
        }
    }
}
#pragma warning restore 1591
