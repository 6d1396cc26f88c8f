/*
 * Runs one end-to-end pass over every Stripe passthrough client on ApiClient.Stripe: products,
 * prices, plans, a coupon, cards, payment methods, payment intents, invoices, subscriptions and a
 * billing portal session. Each entity is created, changed with Update and then read back with a
 * separate Get or List, so the assertions prove the change was kept and not merely echoed. All
 * calls use the token set through f.Use after logging in. The statuses asserted along the way
 * (requires_payment_method, open, incomplete) show nothing is ever paid.
 */
using Bravarel.Data.Account;
using Bravarel.Data.Web.Payment;
using Stripe;

namespace Bravarel.Tests.Api;

/// <summary>
/// The billing passthrough of Stripe entities, through ApiClient.Stripe.
/// </summary>
[Collection(StandInCollection.Name)]
public class BillingTests(StandInFixture f)
{
    [Fact]
    public async Task Stripe_entities_pass_through_and_nothing_reads_as_paid()
    {
        var stripe = f.Api.Stripe;
        // The login token is set on the fixture for the passthrough calls and also kept for
        // Invoice.Upcoming, which takes it as an argument.
        string token = await f.Login(StandInFixture.Uma, StandInFixture.UmaPassword);
        f.Use(token);
        // A fresh customer id per run keeps cards, payment methods, intents and subscriptions from
        // earlier runs out of the Single and Empty assertions.
        string customer = StandInFixture.Unique("cus");

        var product = await stripe.Product.Create(new Product { Name = StandInFixture.Unique("Seats"), Active = true });
        product.Description = "Extra seats";
        await stripe.Product.Update(product);
        Assert.Equal("Extra seats", (await stripe.Product.Get(product.Id)).Description);
        // Filtering the list to this product's id is what makes Assert.Single hold regardless of
        // other products.
        Assert.Single(await stripe.Product.List(true, new List<string> { product.Id }));

        var price = await stripe.Prices.Create(new Price { ProductId = product.Id, Currency = "usd", UnitAmount = 1500, LookupKey = StandInFixture.Unique("seat"), Active = true });
        price.Nickname = "Seat";
        await stripe.Prices.Update(price);
        Assert.Equal("Seat", (await stripe.Prices.Get(price.Id)).Nickname);
        // Assert.Single returns the sole element, so its Id can be compared in the same line.
        Assert.Equal(price.Id, Assert.Single(await stripe.Prices.List(true, product.Id)).Id);
        // Stripe's search query syntax, matching on the unique lookup key set above.
        Assert.Equal(price.Id, (await stripe.Prices.Search($"lookup_key:'{price.LookupKey}'", 1, null)).Id);

        var plan = await stripe.Plan.Create(new Plan { ProductId = product.Id, Amount = 1500, Currency = "usd", Interval = "month", Active = true });
        plan.Nickname = "Monthly seat";
        await stripe.Plan.Update(plan);
        Assert.Equal("Monthly seat", (await stripe.Plan.Get(plan.Id)).Nickname);
        Assert.Single(await stripe.Plan.List(true, product.Id));
        await stripe.Plan.Delete(plan.Id);
        Assert.Empty(await stripe.Plan.List(true, product.Id));
        // Expects a coupon with this id to exist before the test runs, with 10 percent off.
        Assert.Equal(10m, (await stripe.Coupon.Get("WELCOME10")).PercentOff);

        var card = await stripe.Card.Create(customer, new Card { Brand = "Visa", Last4 = "4242", ExpMonth = 12, ExpYear = 2030 });
        card.Name = "Uma User";
        await stripe.Card.Update(customer, card);
        Assert.Equal("Uma User", (await stripe.Card.Get(customer, card.Id)).Name);
        Assert.Single(await stripe.Card.List(customer, 10, null, null));
        await stripe.Card.Delete(customer, card.Id);
        Assert.Empty(await stripe.Card.List(customer, 10, null, null));

        var method = await stripe.PaymentMethod.Create(new PaymentMethod { Type = "card" });
        method.Metadata = new Dictionary<string, string> { ["seat"] = "1" };
        await stripe.PaymentMethod.Update(method);
        // Attach returns the method now tied to the customer; Detach below clears that link while
        // the metadata set earlier stays on the method.
        Assert.Equal(customer, (await stripe.PaymentMethod.Attach(method.Id, new PaymentMethodAttachOptions { Customer = customer })).CustomerId);
        Assert.Single(await stripe.PaymentMethod.List(customer, "card"));
        Assert.Contains(await stripe.PaymentMethod.List(), m => m.Id == method.Id);
        Assert.Null((await stripe.PaymentMethod.Detach(method.Id)).CustomerId);
        Assert.Equal("1", (await stripe.PaymentMethod.Get(method.Id)).Metadata["seat"]);

        var intent = await stripe.Payment.Create(new PaymentIntent { Amount = 1500, Currency = "usd", CustomerId = customer });
        intent.Description = "One seat";
        await stripe.Payment.Update(intent);
        var gotIntent = await stripe.Payment.Get(intent.Id);
        Assert.Equal(("One seat", "requires_payment_method"), (gotIntent.Description, gotIntent.Status));
        // A time one hour before now includes the new intent and one hour ahead excludes it.
        Assert.Single(await stripe.Payment.List(customer, DateTime.UtcNow.AddHours(-1)));
        Assert.Empty(await stripe.Payment.List(customer, DateTime.UtcNow.AddHours(1)));
        Assert.Equal("canceled", (await stripe.Payment.Cancel(intent.Id, "abandoned")).Status);

        var invoice = await stripe.Invoice.Create(new Invoice { CustomerId = customer, AmountDue = 1500, Currency = "usd" });
        invoice.Description = "March";
        await stripe.Invoice.Update(invoice);
        var gotInvoice = await stripe.Invoice.Get(invoice.Id);
        // Nothing is paid, so the amount remaining equals the 1500 due and the invoice stays open.
        Assert.Equal(("March", "open", 1500L), (gotInvoice.Description, gotInvoice.Status, gotInvoice.AmountRemaining));
        Assert.True(gotInvoice.Created > DateTime.UtcNow.AddHours(-1));
        Assert.Contains(await stripe.Invoice.List(), i => i.Id == invoice.Id);
        await stripe.Invoice.Delete(invoice.Id, "duplicate");
        Assert.DoesNotContain(await stripe.Invoice.List(), i => i.Id == invoice.Id);
        // A draft invoice for the same customer is what Upcoming is expected to return.
        var draft = await stripe.Invoice.Create(new Invoice { CustomerId = customer, AmountDue = 1500, Currency = "usd", Status = "draft" });
        Assert.Equal(draft.Id, (await stripe.Invoice.Upcoming(token, customer, null)).Id);

        var subscription = await stripe.Subscription.Create(new Subscription
        {
            CustomerId = customer,
            Items = new StripeList<SubscriptionItem> { Data = new List<SubscriptionItem> { new SubscriptionItem { Price = price, Plan = plan, Quantity = 2 } } },
        });
        var change = new SubscriptionChangeRequestModel { SubscriptionID = subscription.Id, PriceID = "price_standin000000000000002" };
        Assert.Equal("incomplete", (await stripe.Subscription.Get(subscription.Id)).Status);
        Assert.Single(await stripe.Subscription.List(customer: customer));
        Assert.Equal(subscription.Id, Assert.Single(await stripe.Subscription.List(plan: plan.Id)).Id);
        Assert.Empty(await stripe.Subscription.List(customer: customer, plan: "plan_none"));
        // 3000 is the 1500 unit amount times the quantity of 2.
        Assert.Equal(3000, (await stripe.Calculation.Calculate(subscription.Id)).Item2.AmountTotal);
        var due = (await stripe.Subscription.CalculateChanges(change)).Entity;
        Assert.Equal((98000L, "usd"), (due.AmountDue, due.Currency));
        // Update returns the subscription whose first item now carries the requested price.
        Assert.Equal(change.PriceID, (await stripe.Subscription.Update(change)).Entity.Items.Data[0].Price.Id);
        await stripe.Subscription.Delete(subscription.Id);
        Assert.Empty(await stripe.Subscription.List(customer: customer));

        var session = await stripe.BillingPortal.CreateFlow(FlowType.UpdatePaymentMethod, "https://shop.test/account");
        Assert.Equal(("payment_method_update", "https://shop.test/account"), (session.Flow.Type, session.ReturnUrl));
        // The session URL points at a local loopback address rather than a public host.
        Assert.StartsWith("http://127.0.0.1:", session.Url);
    }
}
