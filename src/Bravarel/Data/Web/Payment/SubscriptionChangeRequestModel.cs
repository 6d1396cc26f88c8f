namespace Bravarel.Data.Web.Payment
{
    /// <summary>
    /// Moves a subscription to another price; sent both to preview the change and to make it.
    /// </summary>
    public class SubscriptionChangeRequestModel
    {
        public string SubscriptionID { get; set; }

        public string PriceID { get; set; }
    }
}
