using System;

namespace Bravarel.Data.Web.GetStarted
{
    /// <summary>
    /// The billing anchor date now in effect; null when the API did not set one.
    /// </summary>
    public class UpdateBillingAnchorDateResponseModel
    {
        public DateTime? BillingAnchorDate { get; set; }
    }
}
