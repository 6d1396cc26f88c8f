namespace Bravarel.Data.Web.Payment
{
    /// <summary>
    /// Preview of a subscription change: the amount due for it, in the currency's smallest unit.
    /// </summary>
    public class SubscriptionChangeResponseModel
    {
        public long AmountDue { get; set; }

        public string Currency { get; set; }
    }
}
