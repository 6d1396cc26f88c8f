/*
 * Checks reads that need no token and a new user's onboarding against the shared fixture. The
 * first test clears the token and reads each Meta reference list, relying on the seeded order of
 * each list, then reads the endpoint catalogue grouped by HTTP method. The second test signs in as
 * a fresh user and runs the GetStarted steps in order. It creates the customer, sets the billing
 * address and anchor date, confirms a payment with a card made through the Stripe client and sets
 * notifications. It then reads the results back through other controllers.
 */
using Bravarel.Client.Model.Customers;
using Bravarel.Data.Web.GetStarted;

namespace Bravarel.Tests.Api;

/// <summary>
/// The Meta reference lists and the endpoints grouped by HTTP method, and onboarding through GetStarted.
/// </summary>
[Collection(StandInCollection.Name)]
public class ReferenceAndOnboardingTests(StandInFixture f)
{
    [Fact]
    public async Task The_meta_lists_are_read_without_a_token()
    {
        var meta = f.Api.Meta;
        f.Use(null);

        // The indexes are fixed positions in the seeded lists, so a reordered seed breaks these
        // checks even if the values still exist; [^1] reads the last entry.
        var help = (await meta.ListContactHelp()).Entity[0];
        var level = (await meta.ListAnalystLevel()).Entity[1];
        var frequency = (await meta.ListFrequency()).Entity[2];
        var method = (await meta.ListContactMethod()).Entity[2];
        var periodicity = (await meta.ListPeriodicity()).Entity[^1];

        Assert.Equal(("1", "Getting started"), (help.ID, help.Name));
        Assert.Equal(("2", "Senior", 2), (level.ID, level.Level, level.Sequence));
        Assert.Equal(("Sporadically", 4), (frequency.Name, frequency.Value));
        Assert.Equal(("Text", 2), (method.Name, method.Value));
        Assert.Equal(("NotSure", 64), (periodicity.Name, periodicity.Value));
        Assert.Equal("Resolved", (await meta.ListContactStatus()).Entity[2].Name);
        Assert.Equal("UTC", (await meta.ListTimezones()).Entity[0].Name);
        Assert.Equal("6-20", (await meta.ListDeveloperCount()).Entity[1].Name);
        Assert.Equal("CA", (await meta.ListState()).Entity[0].Abbreviation);
        Assert.Equal("Collected a first trace", (await meta.ListKnowledgeMilestone()).Entity[1].Name);
        Assert.Equal("Rarely", (await meta.ListReproducibility()).Entity[2].Name);
        // The result is one group keyed by method: its Key lists only GET, and both the listing
        // endpoint itself and Customer/Get are among its routes.
        var endpoints = (await meta.ListEndpoints()).Entity;
        Assert.Equal(new[] { "GET" }, endpoints.Key.HttpMethods);
        Assert.Contains(endpoints, e => e.DisplayName == "Meta.ListEndpoints" && e.Route == "/Meta/ListEndpoints");
        Assert.Contains(endpoints, e => e.Route == "/Customer/Get");
    }

    [Fact]
    public async Task A_new_user_onboards_a_company_and_confirms_a_payment_that_is_not_yet_paid()
    {
        var getStarted = f.Api.GetStarted;
        f.Use((await f.NewUser()).Token);
        // The name comes from StandInFixture.Unique, so the List check below can pick out this
        // run's customer by both name and ID.
        string company = StandInFixture.Unique("Tailspin");
        var anchor = new DateTime(2027, 1, 15, 0, 0, 0, DateTimeKind.Utc);

        Customer customer = (await getStarted.CreateCustomer(new CreateCustomerRequestModel { Name = company })).Entity.Customer;
        Assert.Equal(1, (await getStarted.UpdateBillingAddress(new BillingInfoRequestModel { Line1 = "1 Main St", City = "Seattle", State = "WA", PostalCode = "98101", Country = "US" })).Entity);
        Assert.Equal(anchor, (await getStarted.UpdateBillingAnchorDate(new UpdateBillingAnchorDateRequestModel { BillingAnchorDate = anchor })).Entity.BillingAnchorDate);
        var card = await f.Api.Stripe.PaymentMethod.Create(new Stripe.PaymentMethod { Type = "card" });
        // The status string is the confirm step's own answer, and the same value is expected from
        // GetMySubscriptionStatus below, whereas UserTests expects "unpaid" from a user who never
        // confirmed a payment.
        string status = (await getStarted.ConfirmPayment(new ConfirmPaymentRequestModel { PaymentMethodID = card.Id, PriceID = "price_standin000000000000001" })).Entity;
        Assert.True((await getStarted.UpdateNotifications(new AnalysisNotificationModel { EmailAnalysisResults = true })).Entity);

        Assert.Equal(company, (await f.Api.Customer.Get()).Entity.Name);
        // A page size of 1000 from page 0 keeps the new customer on the single page that is read.
        Assert.Contains((await getStarted.List(0, 1000)).Results, c => c.ID == customer.ID && c.Name == company);
        Assert.Equal("incomplete", status);
        Assert.Equal("incomplete", (await f.Api.User.GetMySubscriptionStatus()).Entity);
    }
}
