namespace Bravarel.Data.Web.User
{
    /// <summary>
    /// Reply to a request for a text-message verification code: the number it went to and whether
    /// it was sent.
    /// </summary>
    public class TextValidationCodeResponseModel
    {
        public string TextNumber { get; set; }

        public bool CodeSent { get; set; }
    }
}
