namespace Bravarel.Data.Web.GetStarted
{
    /// <summary>
    /// Whether the user is told of finished analyses by email and by text message.
    /// </summary>
    public class AnalysisNotificationModel
    {
        public bool EmailAnalysisResults { get; set; }

        public bool TextAnalysisResults { get; set; }
    }
}
