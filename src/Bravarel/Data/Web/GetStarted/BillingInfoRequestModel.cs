namespace Bravarel.Data.Web.GetStarted
{
    /// <summary>
    /// The customer's billing address; State takes a value from the Meta state list.
    /// </summary>
    public class BillingInfoRequestModel
    {
        public string Line1 { get; set; }

        public string Line2 { get; set; }

        public string City { get; set; }

        public string State { get; set; }

        public string PostalCode { get; set; }

        public string Country { get; set; }
    }
}
