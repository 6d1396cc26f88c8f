namespace Bravarel.Data.Web.User
{
    /// <summary>
    /// Reply to a request for an email verification code: the address it went to and whether it
    /// was sent.
    /// </summary>
    public class EmailValidationCodeResponseModel
    {
        public string Email { get; set; }

        public bool CodeSent { get; set; }
    }
}
