namespace Bravarel.Data.Web.User
{
    /// <summary>
    /// Reply to a contact settings update; a changed text number stays unvalidated until verified
    /// with its code.
    /// </summary>
    public class UpdateContactSettingsResponseModel
    {
        public bool TextVerificationRequired { get; set; }
    }
}
