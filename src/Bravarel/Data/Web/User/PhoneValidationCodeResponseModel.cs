namespace Bravarel.Data.Web.User
{
    /// <summary>
    /// Reply to a request for a phone verification code: the number it went to and whether it was
    /// sent.
    /// </summary>
    public class PhoneValidationCodeResponseModel
    {
        public string PhoneNumber { get; set; }

        public bool CodeSent { get; set; }
    }
}
