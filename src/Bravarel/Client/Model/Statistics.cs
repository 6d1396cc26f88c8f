namespace Bravarel.Client.Model
{
    /// <summary>
    /// Figures the API reports about one call in its response headers.
    /// </summary>
    public class Statistics
    {
        /// <summary>
        /// Header with the time the API spent handling the call, in milliseconds.
        /// </summary>
        public const string DurationHeader = "X-Duration-Ms";

        /// <summary>
        /// Header with the API's clock (UTC, round-trip format) when it answered.
        /// </summary>
        public const string ServerTimeHeader = "X-Server-Time";

        public double? DurationMs { get; set; }

        public DateTime? ServerTime { get; set; }
    }
}
