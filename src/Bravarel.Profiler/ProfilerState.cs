namespace Bravarel.Profiler
{
    /// <summary>
    /// Provides profiler states.
    /// </summary>
    public enum ProfilerState
    {
        /// <summary>
        /// The profiler has started.
        /// </summary>
        Started,

        /// <summary>
        /// The profiler is checking dependencies.
        /// </summary>
        Checking,

        /// <summary>
        /// The profiler is collecting traces and/or dumps.
        /// </summary>
        Collecting,

        /// <summary>
        /// The profiler is waiting on evaluating performance.
        /// </summary>
        Waiting,

        /// <summary>
        /// The profiler is writing agent data.
        /// </summary>
        Writing,

        /// <summary>
        /// The profiler is stopped.
        /// </summary>
        Stopped
    }
}
