/*
 * Client invoice that adds string ids for the invoice, its billing address, and its creator and
 * deleter on top of the payment data class.
 */
using Bravarel.Data.Base;
using Bravarel.Data.Payment;
using System.ComponentModel.DataAnnotations.Schema;

namespace Bravarel.Client.Model.Payment
{
    public class Invoice : Bravarel.Data.Payment.Invoice
    {
        public string ID { get; set; }
        public string BillingAddressID { get; set; }
        public string CreatedByID { get; set; }
        public string DeletedByID { get; set; }
    }
}
