namespace Bravarel.Data.Web.GetStarted
{
    /// <summary>
    /// First onboarding step: the name of the customer to create for the signed-in user.
    /// </summary>
    public class CreateCustomerRequestModel
    {
        public string Name { get; set; }
    }
}
