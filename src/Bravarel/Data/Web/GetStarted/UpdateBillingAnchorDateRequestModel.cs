using System;

namespace Bravarel.Data.Web.GetStarted
{
    /// <summary>
    /// The day the customer's billing cycles should start from.
    /// </summary>
    public class UpdateBillingAnchorDateRequestModel
    {
        public DateTime BillingAnchorDate { get; set; }
    }
}
