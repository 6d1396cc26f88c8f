namespace Bravarel.Data.Configuration
{
    /// <summary>
    /// Settings the API gives a logged-in profiler; the profiler fetches them again every
    /// ConfigurationRefreshMins minutes.
    /// </summary>
    public class ProfilerConfiguration
    {
        /// <summary>
        /// When false the profiler keeps listening but no rule starts a collection.
        /// </summary>
        public bool IsEnabled { get; set; }

        public int ConfigurationRefreshMins { get; set; }

        /// <summary>
        /// Least time between two dumps.
        /// </summary>
        public int DumpWaitMins { get; set; }

        /// <summary>
        /// Least time between two traces of the same trigger.
        /// </summary>
        public int TraceWaitMins { get; set; }
    }
}
