namespace Bravarel.Data.Web.GetStarted
{
    /// <summary>
    /// Confirms the first payment: the payment method to charge and the price chosen.
    /// </summary>
    public class ConfirmPaymentRequestModel
    {
        public string PaymentMethodID { get; set; }

        public string PriceID { get; set; }
    }
}
