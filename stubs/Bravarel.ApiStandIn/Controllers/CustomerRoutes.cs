using Newtonsoft.Json.Linq;

namespace Bravarel.ApiStandIn;

/// <summary>
/// Customers, their contacts and help requests, problem descriptions, knowledge milestones and
/// the onboarding steps (GetStarted).
/// </summary>
public static class CustomerRoutes
{
    public static void Map(Routes routes)
    {
        routes.Add("Customer", "List", "GET", call => call.Page(Customers(call)));
        Crud.Map(routes, "Customer", "Search,Update");
        routes.Add("Customer", "Create", "POST", call => AddCustomer(call, call.BodyObject));
        routes.Add("Customer", "Get", "GET", call => call.State.Customers.Get(call.Query("id") ?? call.CustomerID, "Customer"));
        routes.Add("Customer", "GetByID", "GET", call => call.State.Customers.Get(call.RequiredQuery("id"), "Customer"));
        routes.Add("Customer", "Balance", "GET", call => Json.Get(call.State.Customers.Get(call.CustomerID, "Customer"), "balance")?.ToObject<decimal?>() ?? 0m);

        Crud.Map(routes, "CustomerContact", "Get,List,Create,Update");
        // HelpController sends its GetAllHelp under the CustomerContact controller and reads one
        // ContactHelp: the help that the newest contact of the caller's customer asks for.
        routes.Add("CustomerContact", "GetAll", "GET", ContactHelp);
        Crud.Map(routes, "PublicCustomerContact", "Get,List,Create,Update");
        Crud.Map(routes, "EnterpriseContact", "Get,Create,Update");
        Crud.Map(routes, "ProblemDescription", "Get,Create,Delete");

        routes.Add("UserKnowledgeMilestone", "Create", "POST", call =>
        {
            var body = call.BodyObject;
            if (Json.IsNull(body, "userID"))
            {
                Json.Set(body, "userID", call.Session.UserID);
            }
            return Crud.Create(call, "UserKnowledgeMilestone", body);
        });
        routes.Add("UserKnowledgeMilestone", "Update", "PUT", UpdateMilestone);

        routes.Add("GetStarted", "CreateCustomer", "POST", CreateCustomer);
        routes.Add("GetStarted", "UpdateBillingAddress", "POST", UpdateBillingAddress);
        routes.Add("GetStarted", "UpdateBillingAnchorDate", "POST", UpdateBillingAnchorDate);
        routes.Add("GetStarted", "ConfirmPayment", "POST", ConfirmPayment);
        routes.Add("GetStarted", "UpdateNotifications", "PUT", UpdateNotifications);
        routes.Add("GetStarted", "List", "GET", call => call.Page(Customers(call)));
    }

    /// <summary>
    /// All customers, or only the caller's with filteredByCustomerID=true.
    /// </summary>
    private static List<JObject> Customers(Call call) =>
        call.State.Customers.Where(c => !call.QueryBool("filteredByCustomerID", false) || State.SameId(Json.Text(c, "id"), call.CustomerID));

    /// <summary>
    /// The ContactHelp reference row that the newest contact of the caller's customer names by
    /// its helpID; 404 when the customer has no contact.
    /// </summary>
    private static object ContactHelp(Call call)
    {
        var contact = call.State.Store("CustomerContact").Where(c => State.SameId(Json.Text(c, "customerID"), call.CustomerID)).LastOrDefault()
            ?? throw ApiException.NotFound("CustomerContact of the caller's customer");
        string helpID = Json.Text(contact, "helpID");
        return call.State.Reference["meta"]["ContactHelp"].FirstOrDefault(h => State.SameId(Json.Text((JObject)h, "id"), helpID))
            ?? throw ApiException.NotFound($"ContactHelp '{helpID}'");
    }

    /// <summary>
    /// Stores a new customer from the body, with a zero balance unless the body gives one.
    /// </summary>
    private static JObject AddCustomer(Call call, JObject body)
    {
        var customer = (JObject)body.DeepClone();
        Json.Set(customer, "id", State.NewId());
        if (Json.IsNull(customer, "balance"))
        {
            Json.Set(customer, "balance", 0m);
        }
        Json.Set(customer, "createdDate", DateTime.UtcNow);
        return (JObject)call.State.Customers.Add(customer).DeepClone();
    }

    /// <summary>
    /// Updates the milestone the body's id names, or else the caller's milestone of the body's
    /// knowledgeMilestoneID.
    /// </summary>
    private static object UpdateMilestone(Call call)
    {
        var body = call.BodyObject;
        var store = call.State.Store("UserKnowledgeMilestone");
        var milestone = Json.Text(body, "id") is string id
            ? store.Get(id, "UserKnowledgeMilestone")
            : store.Where(m => State.SameId(Json.Text(m, "userID"), call.Session.UserID) && Json.Text(m, "knowledgeMilestoneID") == Json.Text(body, "knowledgeMilestoneID")).FirstOrDefault()
              ?? throw ApiException.NotFound($"UserKnowledgeMilestone '{Json.Text(body, "knowledgeMilestoneID")}' of the caller");
        Json.Merge(milestone, body);
        return milestone.DeepClone();
    }

    /// <summary>
    /// Creates the caller's company as a new customer and moves the caller into it.
    /// </summary>
    private static object CreateCustomer(Call call)
    {
        string name = Json.Text(call.BodyObject, "name") ?? throw ApiException.BadRequest("The customer needs a name.");
        if (call.State.Customers.Where(c => string.Equals(Json.Text(c, "name"), name, StringComparison.OrdinalIgnoreCase)).Any())
        {
            throw ApiException.BadRequest($"A customer named '{name}' exists.");
        }
        var customer = AddCustomer(call, new JObject { ["name"] = name });
        Json.Set(call.User, "customerID", Json.Text(customer, "id"));
        return new JObject { ["customer"] = customer };
    }

    /// <summary>
    /// Keeps the billing address on the caller's customer; answers the number of customers
    /// updated.
    /// </summary>
    private static object UpdateBillingAddress(Call call)
    {
        var customer = call.State.Customers.Get(call.CustomerID, "Customer");
        Json.Set(customer, "billingAddress", call.BodyObject.DeepClone());
        return 1;
    }

    /// <summary>
    /// Keeps the day billing periods start from on the caller's customer.
    /// </summary>
    private static object UpdateBillingAnchorDate(Call call)
    {
        var customer = call.State.Customers.Get(call.CustomerID, "Customer");
        Json.Set(customer, "billingAnchorDate", Json.Get(call.BodyObject, "billingAnchorDate"));
        return new JObject { ["billingAnchorDate"] = Json.Get(customer, "billingAnchorDate") };
    }

    /// <summary>
    /// Subscribes the caller's customer to a stored price with a stored payment method. No
    /// payment is taken, so the subscription starts incomplete; answers its status.
    /// </summary>
    private static object ConfirmPayment(Call call)
    {
        var body = call.BodyObject;
        var method = call.State.Store("PaymentMethod").Get(Json.Text(body, "paymentMethodID"), "PaymentMethod");
        var price = call.State.Store("Price").Get(Json.Text(body, "priceID"), "Price");
        var subscription = BillingRoutes.Create(call, "Subscription", "sub", "subscription", new JObject
        {
            ["customer"] = call.CustomerID,
            ["default_payment_method"] = Json.Text(method, "id"),
            ["currency"] = Json.Text(price, "currency"),
            ["items"] = new JObject { ["object"] = "list", ["data"] = new JArray(new JObject { ["price"] = price.DeepClone(), ["quantity"] = 1 }) },
        });
        return Json.Text(subscription, "status");
    }

    /// <summary>
    /// Sets the caller's choices of analysis-result notifications.
    /// </summary>
    private static object UpdateNotifications(Call call)
    {
        var user = call.User;
        Json.Set(user, "emailAnalysisResults", Json.Get(call.BodyObject, "emailAnalysisResults"));
        Json.Set(user, "textAnalysisResults", Json.Get(call.BodyObject, "textAnalysisResults"));
        return true;
    }
}
