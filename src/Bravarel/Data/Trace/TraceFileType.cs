namespace Bravarel.Data.Trace
{
    /// <summary>
    /// Kind of file a collection produces: a process dump, or a trace in one of the dotnet-trace
    /// output formats. Member names travel as query values, so renaming one changes the API
    /// contract.
    /// </summary>
    public enum TraceFileType
    {
        Dump = 0,
        /// <summary>
        /// The native EventPipe trace format.
        /// </summary>
        netperf = 1,
        /// <summary>
        /// Chromium trace-event JSON, viewable in a browser's performance tools.
        /// </summary>
        Chromium = 2
    }
}
