namespace Bravarel.Data.Web.User
{
    /// <summary>
    /// How the user wants to be reached: the text-message number and whether analysis results go
    /// out by email and by text. The client subclass adds the time zone.
    /// </summary>
    public class UpdateContactSettingsRequestModel
    {
        public string TextNumber { get; set; }

        public bool? EmailAnalysisResults { get; set; }

        public bool? TextAnalysisResults { get; set; }
    }
}
