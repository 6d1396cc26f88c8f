namespace Bravarel.Data.Web.GetStarted
{
    /// <summary>
    /// The customer the onboarding step created.
    /// </summary>
    public class CreateCustomerResponseModel
    {
        public Bravarel.Client.Model.Customers.Customer Customer { get; set; }
    }
}
