namespace Bravarel.Data.Web.User
{
    /// <summary>
    /// Reply to an account details update; a changed email or phone number stays unvalidated until
    /// verified with its code.
    /// </summary>
    public class UpdateAccountDetailsResponseModel
    {
        public bool EmailVerificationRequired { get; set; }

        public bool PhoneVerificationRequired { get; set; }
    }
}
