namespace Bravarel.Data.Web.User
{
    /// <summary>
    /// Codes the user received for unvalidated contact values; each one given confirms its value.
    /// </summary>
    public class VerifyAccountDetailsModel
    {
        public string EmailVerificationCode { get; set; }

        public string PhoneVerificationCode { get; set; }

        public string TextVerificationCode { get; set; }
    }
}
