/*
 * Gathers the typed API controllers behind one object, so callers reach each one through a public
 * readonly field. The constructor receives the controllers as parameters and copies the
 * non-billing ones into top-level fields. It wraps the eleven billing controllers in the nested
 * StripeApis struct and stores that in Stripe. No state is kept beyond these references, and no
 * field is reassigned after construction.
 */
using Bravarel.Client.Web.Controllers;

namespace Bravarel.Client.Web;

/// <summary>
/// Facade grouping every typed controller, resolved once as a singleton from the container.
/// </summary>
public class ApiClient
{
    public readonly AnalysisController Analysis;
    /// <summary>
    /// Holds the web ApplicationController, whose calls read the JWT from the current request's
    /// Authorization header. Using it when no HTTP request is in progress fails, because that
    /// controller dereferences HttpContext without a null check.
    /// </summary>
    public readonly ApplicationController Application;
    public readonly ApiKeyController ApiKey;
    public readonly CustomerController Customer;
    public readonly CustomerContactController CustomerContact;
    public readonly ErrorController Error;
    public readonly PublicCustomerContactController PublicCustomerContact;
    public readonly PublicEnterpriseContactController PublicEnterpriseContact;
    public readonly EnvironmentController Environment;
    public readonly GetStartedController GetStarted;
    public readonly LoginController Login;
    public readonly MachineController Machine;
    public readonly MetaController Meta;
    public readonly ProfilerController Profiler;
    public readonly ProblemDescriptionController ProblemDescription;
    public readonly PullRequestsController PullRequests;
    public readonly TracesController Traces;
    public readonly UserController User;
    public readonly RoleController Role;
    /// <summary>
    /// A struct rather than a class, so Stripe itself is never null. A default StripeApis would
    /// still have null controller fields, which the constructor avoids by always building it from
    /// the injected arguments.
    /// </summary>
    public readonly StripeApis Stripe;

    /// <summary>
    /// Parameter order does not match field order; the container binds by type, so reordering is
    /// harmless, but each controller type must be registered or resolution fails.
    /// </summary>
    public ApiClient(
        AnalysisController analysis,
        ApplicationController application,
        ApiKeyController apiKey,
        BillingPortalController billingPortal,
        CustomerController customer,
        CustomerContactController customerContact,
        ErrorController error,
        PublicCustomerContactController publicCustomerContact,
        PublicEnterpriseContactController publicEnterpriseContact,
        EnvironmentController environment,
        GetStartedController getStarted,
        LoginController login,
        MachineController machine,
        MetaController meta,
        ProfilerController profiler,
        ProblemDescriptionController problemDescription,
        UserController user,
        RoleController role,
        CardController card,
        CalculationController calculation,
        CouponController coupon,
        InvoiceController invoice,
        PaymentIntentController payment,
        PaymentMethodController paymentMethod,
        PlanController plan,
        PriceController prices,
        ProductController product,
        PullRequestsController pullRequests,
        SubscriptionController subscription,
        TracesController traces)
    {
        // Each argument is stored without a null check, so a null from the caller would only
        // surface when that field is first used.
        Analysis = analysis;
        Application = application;
        ApiKey = apiKey;
        Customer = customer;
        CustomerContact = customerContact;
        Error = error;
        PublicCustomerContact = publicCustomerContact;
        PublicEnterpriseContact = publicEnterpriseContact;
        Environment = environment;
        GetStarted = getStarted;
        Login = login;
        Machine = machine;
        Meta = meta;
        Profiler = profiler;
        ProblemDescription = problemDescription;
        PullRequests = pullRequests;
        User = user;
        Role = role;
        // Traces is assigned after User although it is declared before it. The assignments are
        // independent, so their order has no effect.
        Traces = traces;
        // The billing controllers are exposed only through Stripe; BillingPortal has no top-level
        // field.
        Stripe = new StripeApis(billingPortal, card, calculation, coupon, invoice, payment, paymentMethod, plan, prices, product, subscription);
    }

    /// <summary>
    /// A struct of readonly references, so copying it through the Stripe field shares the same
    /// controllers.
    /// </summary>
    public struct StripeApis
    {
        /// <summary>
        /// Every field is readonly, so once constructed, a StripeApis value cannot be pointed at
        /// different controllers.
        /// </summary>
        public readonly BillingPortalController BillingPortal;
        public readonly CardController Card;
        public readonly CalculationController Calculation;
        public readonly CouponController Coupon;
        public readonly InvoiceController Invoice;
        /// <summary>
        /// Payment holds the payment-intent controller, which is separate from PaymentMethod below.
        /// The field name differs from its type, so search by type when tracing calls.
        /// </summary>
        public readonly PaymentIntentController Payment;
        public readonly PaymentMethodController PaymentMethod;
        public readonly PlanController Plan;
        public readonly PriceController Prices;
        public readonly ProductController Product;
        public readonly SubscriptionController Subscription;

        /// <summary>
        /// Every billing controller must be passed in; none is created here.
        /// </summary>
        public StripeApis(
            BillingPortalController billingPortal,
            CardController card,
            CalculationController calculation,
            CouponController coupon,
            InvoiceController invoice,
            PaymentIntentController payment,
            PaymentMethodController paymentMethod,
            PlanController plan,
            PriceController prices,
            ProductController product,
            SubscriptionController subscription)
        {
            // Assignment order here does not matter, since each field takes exactly the argument
            // of its own type and none is checked for null.
            BillingPortal = billingPortal;
            Card = card;
            Calculation = calculation;
            Coupon = coupon;
            Invoice = invoice;
            Payment = payment;
            PaymentMethod = paymentMethod;
            Plan = plan;
            Prices = prices;
            Product = product;
            Subscription = subscription;
        }
    }
}
