namespace Bravarel.Data.Web.User
{
    /// <summary>
    /// Completes a password reset: the address the reset was sent to, the code from that message
    /// and the new password.
    /// </summary>
    public class VerifyForgotPasswordModel
    {
        public string EmailAddress { get; set; }

        public string VerificationCode { get; set; }

        public string NewPassword { get; set; }
    }
}
