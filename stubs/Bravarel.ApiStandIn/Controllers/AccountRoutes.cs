using Newtonsoft.Json.Linq;

namespace Bravarel.ApiStandIn;

/// <summary>
/// Sign-in (Login) and the user accounts (User): identities, validation codes, contact settings,
/// password reset, impersonation and the roles list.
/// </summary>
public static class AccountRoutes
{
    /// <summary>
    /// LoginStatus values as the client's enum numbers them.
    /// </summary>
    private const int LoginSuccess = 1, LoginFailed = 2;

    public static void Map(Routes routes)
    {
        routes.Add("Login", "Login", "POST", Login, anonymous: true);
        routes.Add("Login", "LoginSync", "POST", Login, anonymous: true);
        routes.Add("Login", "LoginProfiler", "POST", LoginProfiler, anonymous: true);

        routes.Add("User", "Get", "GET", call => Answer(call, call.Query("userID") == null ? call.User : call.State.Users.Get(call.Query("userID"), "User")));
        routes.Add("User", "GetUserID", "GET", call => Json.Text(call.User, "id"));
        routes.Add("User", "GetMyUser", "GET", call => Answer(call, call.User));
        routes.Add("User", "GetMySubscriptionStatus", "GET", SubscriptionStatus);
        routes.Add("User", "SetEmailValidationCode", "PUT", call => new JObject { ["email"] = SetCode(call.User, "Email", call.RequiredQuery("email")), ["codeSent"] = true });
        routes.Add("User", "SetPhoneValidationCode", "PUT", call => new JObject { ["phoneNumber"] = SetCode(call.User, "PhoneNumber", call.RequiredQuery("phoneNumber")), ["codeSent"] = true });
        routes.Add("User", "SetTextValidationCode", "PUT", call => new JObject { ["textNumber"] = SetCode(call.User, "TextNumber", call.RequiredQuery("textNumber")), ["codeSent"] = true });
        routes.Add("User", "GetContactSettings", "GET", GetContactSettings);
        routes.Add("User", "UpdateContactSettings", "PUT", UpdateContactSettings);
        routes.Add("User", "UpdateAccountDetails", "PUT", UpdateAccountDetails);
        routes.Add("User", "VerifyAccountDetails", "PUT", VerifyAccountDetails);
        routes.Add("User", "ForgotPassword", "PUT", ForgotPassword, anonymous: true);
        routes.Add("User", "VerifyForgotPassword", "PUT", VerifyForgotPassword, anonymous: true);
        routes.Add("User", "Update", "PUT", Update);
        routes.Add("User", "Delete", "PUT", Delete);
        routes.Add("User", "List", "GET", call => call.Page(ActiveUsers(call, null).Select(u => Answer(call, u))));
        routes.Add("User", "ListAnalysts", "GET", call => call.Page(ActiveUsers(call, "Analyst").Select(u => Answer(call, u))));
        routes.Add("User", "ListSales", "GET", call => call.Page(ActiveUsers(call, "Sales").Select(u => Answer(call, u))));
        routes.Add("User", "ListSalesManager", "GET", ListSalesManager);
        routes.Add("User", "Impersonate", "PUT", Impersonate);
        routes.Add("User", "Unimpersonate", "PUT", Unimpersonate);
        routes.Add("User", "IsImpersonating", "GET", call => call.Session.ImpersonatorUserID != null);
        routes.Add("User", "CompanyCreateUser", "POST", call => CreateUser(call, "User", call.CustomerID));
        routes.Add("User", "CreateUser", "POST", call => CreateUser(call, "User", Json.Text(call.BodyObject, "customerID") ?? call.CustomerID));
        routes.Add("User", "CreateDeveloper", "POST", call => CreateUser(call, "Developer", call.CustomerID));
        routes.Add("User", "CreateAnalyst", "POST", call => CreateUser(call, "Analyst", call.CustomerID));
        routes.Add("User", "CreateSales", "POST", call => CreateUser(call, "Sales", call.CustomerID));
        routes.Add("User", "CreateAnonymous", "POST", call => CreateUser(call, "User", call.CustomerID));
        // The roles list is asked for with an empty action and no token.
        routes.Add("User", "", "GET", call => call.Page(call.State.Reference["roles"]), anonymous: true);
    }

    /// <summary>
    /// Checks the user name (or e-mail) and password: a match starts a session and answers its
    /// token; anything else answers the Failed status.
    /// </summary>
    private static object Login(Call call)
    {
        var body = call.BodyObject;
        string userName = Json.Text(body, "userName");
        var user = call.State.Users.Where(u => Json.IsNull(u, "deletedDate") &&
                (string.Equals(Json.Text(u, "userName"), userName, StringComparison.OrdinalIgnoreCase) ||
                 string.Equals(Json.Text(u, "email"), userName, StringComparison.OrdinalIgnoreCase)))
            .FirstOrDefault(u => call.State.CheckPassword(Json.Text(u, "id"), Json.Text(body, "password")));
        if (user == null)
        {
            return new JObject { ["status"] = LoginFailed };
        }
        return LoginAnswer(call, call.State.StartSession(Json.Text(user, "id"), Json.Text(user, "customerID")));
    }

    /// <summary>
    /// Checks an API key's id and secret: a live key starts a profiler session for its customer
    /// and answers the token, the customer's name and the session id.
    /// </summary>
    private static object LoginProfiler(Call call)
    {
        var body = call.BodyObject;
        var key = call.State.Store("ApiKey").Find(Json.Text(body, "keyID"));
        if (key == null || !Json.IsNull(key, "deletedDate") || Json.Text(key, "secret") != Json.Text(body, "secret"))
        {
            return new JObject { ["status"] = LoginFailed };
        }
        var session = call.State.StartSession(null, Json.Text(key, "customerID"), Json.Text(key, "id"));
        return new JObject
        {
            ["status"] = LoginSuccess,
            ["accessToken"] = session.Token,
            ["customerName"] = Json.Text(call.State.Customers.Find(session.CustomerID), "name"),
            ["sessionID"] = session.SessionID,
        };
    }

    /// <summary>
    /// The LoginResponseModel of a new session.
    /// </summary>
    private static JObject LoginAnswer(Call call, Session session) => new JObject
    {
        ["status"] = LoginSuccess,
        ["accessToken"] = session.Token,
        ["customerName"] = Json.Text(call.State.Customers.Find(session.CustomerID), "name"),
    };

    /// <summary>
    /// A user's JSON as answered: a copy carrying its customer's current record.
    /// </summary>
    public static JObject Answer(Call call, JObject user)
    {
        var answer = (JObject)user.DeepClone();
        var customer = call.State.Customers.Find(Json.Text(user, "customerID"));
        if (customer != null)
        {
            Json.Set(answer, "customer", customer.DeepClone());
        }
        return answer;
    }

    /// <summary>
    /// The users not deleted, of one identity type or of all.
    /// </summary>
    private static List<JObject> ActiveUsers(Call call, string identityType) =>
        call.State.Users.Where(u => Json.IsNull(u, "deletedDate") &&
            (identityType == null || string.Equals(Json.Text(u, "identityTypeEnum"), identityType, StringComparison.OrdinalIgnoreCase)));

    /// <summary>
    /// Sales people whom another sales person names as manager.
    /// </summary>
    private static object ListSalesManager(Call call)
    {
        var sales = ActiveUsers(call, "Sales");
        var managerIDs = sales.Select(s => Json.Text(s, "managerID")).Where(id => id != null).ToList();
        return call.Page(sales.Where(s => managerIDs.Any(id => State.SameId(id, Json.Text(s, "id")))).Select(u => Answer(call, u)));
    }

    /// <summary>
    /// The status of the newest subscription of the caller's customer (by customer id or Stripe
    /// customer id); "unpaid" when there is none.
    /// </summary>
    private static object SubscriptionStatus(Call call)
    {
        var user = call.User;
        string[] customerIDs = { Json.Text(user, "customerID"), Json.Text(user, "stripeCustomerId") };
        var subscription = call.State.Store("Subscription")
            .Where(s => customerIDs.Any(id => id != null && State.SameId(Json.Text(s, "customer"), id)))
            .LastOrDefault();
        return subscription == null ? "unpaid" : Json.Text(subscription, "status");
    }

    /// <summary>
    /// Holds a new contact value (field "Email", "PhoneNumber" or "TextNumber") as unvalidated
    /// with a new verification code, and answers the value.
    /// </summary>
    private static string SetCode(JObject user, string field, string value)
    {
        string codeField = field switch { "Email" => "emailVerificationCode", "PhoneNumber" => "phoneVerificationCode", _ => "textVerificationCode" };
        Json.Set(user, "unvalidated" + field, value);
        Json.Set(user, codeField, State.NewCode());
        return value;
    }

    /// <summary>
    /// Whether each contact value (the one sent, or the user's own when none is sent) is the
    /// user's confirmed one.
    /// </summary>
    private static object GetContactSettings(Call call)
    {
        var user = call.User;
        var body = call.Body as JObject ?? new JObject();
        bool Confirmed(string field, string flag) =>
            Json.Get(user, flag)?.Type == JTokenType.Boolean && (bool)Json.Get(user, flag) &&
            (Json.Text(body, field) == null || string.Equals(Json.Text(body, field), Json.Text(user, field), StringComparison.OrdinalIgnoreCase));
        return new JObject
        {
            ["emailConfirmed"] = Confirmed("email", "emailConfirmed"),
            ["phoneNumberConfirmed"] = Confirmed("phoneNumber", "phoneNumberConfirmed"),
            ["textConfirmed"] = Confirmed("textNumber", "textConfirmed"),
        };
    }

    /// <summary>
    /// Sets the analysis-result notification choices; a new text number waits for its code.
    /// </summary>
    private static object UpdateContactSettings(Call call)
    {
        var user = call.User;
        var body = call.BodyObject;
        foreach (string flag in new[] { "emailAnalysisResults", "textAnalysisResults" })
        {
            if (!Json.IsNull(body, flag))
            {
                Json.Set(user, flag, Json.Get(body, flag));
            }
        }
        string textNumber = Json.Text(body, "textNumber");
        bool verify = textNumber != null && textNumber != Json.Text(user, "textNumber");
        if (verify)
        {
            SetCode(user, "TextNumber", textNumber);
        }
        return new JObject { ["textVerificationRequired"] = verify };
    }

    /// <summary>
    /// Sets the name; a new e-mail or phone number waits for its verification code.
    /// </summary>
    private static object UpdateAccountDetails(Call call)
    {
        var user = call.User;
        var body = call.BodyObject;
        if (Json.Text(body, "name") != null)
        {
            Json.Set(user, "name", Json.Text(body, "name"));
        }
        string email = Json.Text(body, "email"), phone = Json.Text(body, "phoneNumber");
        bool verifyEmail = email != null && !string.Equals(email, Json.Text(user, "email"), StringComparison.OrdinalIgnoreCase);
        bool verifyPhone = phone != null && phone != Json.Text(user, "phoneNumber");
        if (verifyEmail)
        {
            SetCode(user, "Email", email);
        }
        if (verifyPhone)
        {
            SetCode(user, "PhoneNumber", phone);
        }
        return new JObject { ["emailVerificationRequired"] = verifyEmail, ["phoneVerificationRequired"] = verifyPhone };
    }

    /// <summary>
    /// Checks each code sent against the one issued; when every code sent matches, the held
    /// values become the confirmed ones. Answers whether they all matched.
    /// </summary>
    private static object VerifyAccountDetails(Call call)
    {
        var user = call.User;
        var body = call.BodyObject;
        var checks = new[]
        {
            (code: "emailVerificationCode", field: "email", flag: "emailConfirmed"),
            (code: "phoneVerificationCode", field: "phoneNumber", flag: "phoneNumberConfirmed"),
            (code: "textVerificationCode", field: "textNumber", flag: "textConfirmed"),
        }.Where(c => Json.Text(body, c.code) != null).ToList();
        if (checks.Count == 0 || checks.Any(c => Json.Text(body, c.code) != Json.Text(user, c.code)))
        {
            return false;
        }
        foreach (var check in checks)
        {
            string unvalidated = "unvalidated" + char.ToUpperInvariant(check.field[0]) + check.field.Substring(1);
            Json.Set(user, check.field, Json.Text(user, unvalidated));
            Json.Set(user, unvalidated, null);
            Json.Set(user, check.code, null);
            Json.Set(user, check.flag, true);
        }
        Json.Set(user, "normalizedEmail", Json.Text(user, "email")?.ToUpperInvariant());
        return true;
    }

    /// <summary>
    /// Issues a password reset code for the account of that e-mail address. The stand-in has no
    /// mail service, so the code is the answer.
    /// </summary>
    private static object ForgotPassword(Call call)
    {
        string email = call.RequiredQuery("emailAddress");
        var user = call.State.Users.Where(u => string.Equals(Json.Text(u, "email"), email, StringComparison.OrdinalIgnoreCase)).FirstOrDefault()
            ?? throw ApiException.NotFound($"User with e-mail '{email}'");
        string code = State.NewCode();
        call.State.ResetCodes[Json.Text(user, "id")] = code;
        return code;
    }

    /// <summary>
    /// Sets the new password when the reset code matches the one issued for that e-mail address.
    /// </summary>
    private static object VerifyForgotPassword(Call call)
    {
        var body = call.BodyObject;
        var user = call.State.Users.Where(u => string.Equals(Json.Text(u, "email"), Json.Text(body, "emailAddress"), StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
        string userID = Json.Text(user, "id");
        if (user == null || Json.Text(body, "newPassword") == null || !call.State.ResetCodes.TryGetValue(userID, out string code) || code != Json.Text(body, "verificationCode"))
        {
            return false;
        }
        call.State.ResetCodes.TryRemove(userID, out _);
        call.State.SetPassword(userID, Json.Text(body, "newPassword"));
        return true;
    }

    /// <summary>
    /// Copies the identity's fields onto the user its id names (the caller where it has none).
    /// </summary>
    private static object Update(Call call)
    {
        var body = call.BodyObject;
        var user = Json.Text(body, "id") == null ? call.User : call.State.Users.Get(Json.Text(body, "id"), "User");
        body.Remove("identityTypeEnum");
        Json.Merge(user, body);
        return Answer(call, user);
    }

    /// <summary>
    /// Deletes the user the identity's id names: marks it deleted, or removes it with
    /// hardDelete=true. Answers the number of users deleted.
    /// </summary>
    private static object Delete(Call call)
    {
        var user = call.State.Users.Get(Json.Text(call.BodyObject, "id"), "User");
        if (call.QueryBool("hardDelete", false))
        {
            call.State.Users.Remove(user);
        }
        else
        {
            Json.Set(user, "deletedDate", DateTime.UtcNow);
            Json.Set(user, "deletedByID", call.Session.UserID);
        }
        return 1;
    }

    /// <summary>
    /// Starts a session acting as a user of the named customer, remembering who impersonates.
    /// </summary>
    private static object Impersonate(Call call)
    {
        string customerName = call.RequiredQuery("customerName");
        var customer = call.State.Customers.Where(c => string.Equals(Json.Text(c, "name"), customerName, StringComparison.OrdinalIgnoreCase)).FirstOrDefault()
            ?? throw ApiException.NotFound($"Customer '{customerName}'");
        string customerID = Json.Text(customer, "id");
        var target = ActiveUsers(call, null).FirstOrDefault(u => State.SameId(Json.Text(u, "customerID"), customerID))
            ?? throw ApiException.NotFound($"User of customer '{customerName}'");
        string impersonator = call.Session.ImpersonatorUserID ?? call.Session.UserID;
        return LoginAnswer(call, call.State.StartSession(Json.Text(target, "id"), customerID, impersonatorUserID: impersonator));
    }

    /// <summary>
    /// Ends an impersonating session and starts one for the user who impersonated.
    /// </summary>
    private static object Unimpersonate(Call call)
    {
        string original = call.Session.ImpersonatorUserID ?? throw ApiException.BadRequest("This session is not impersonating.");
        call.State.EndSession(call.Session);
        var user = call.State.Users.Get(original, "User");
        return LoginAnswer(call, call.State.StartSession(original, Json.Text(user, "customerID")));
    }

    /// <summary>
    /// Adds a user of an identity type to a customer from a create model (name, user name,
    /// e-mail, password and the type's own fields).
    /// </summary>
    private static object CreateUser(Call call, string identityType, string customerID)
    {
        var body = (JObject)call.BodyObject.DeepClone();
        string email = Json.Text(body, "email"), userName = Json.Text(body, "userName") ?? email;
        if (userName == null)
        {
            throw ApiException.BadRequest("A user name or e-mail is required.");
        }
        if (call.State.Users.Where(u => string.Equals(Json.Text(u, "userName"), userName, StringComparison.OrdinalIgnoreCase)).Any())
        {
            throw ApiException.BadRequest($"The user name '{userName}' is taken.");
        }
        var customer = customerID == null ? null : call.State.Customers.Get(customerID, "Customer");
        string password = Json.Text(body, "password");
        body.Remove("password");
        body.Remove("customerID");
        Json.Set(body, "createdByID", call.Session.UserID);
        if (Json.Text(body, "analystLevelID") is string levelID)
        {
            Json.Set(body, "analystLevel", call.State.Reference["meta"]["AnalystLevel"].FirstOrDefault(l => State.SameId(Json.Text((JObject)l, "id"), levelID)));
        }
        return Answer(call, call.State.AddUser(body, identityType, customer, password));
    }
}
