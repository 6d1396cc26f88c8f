namespace Bravarel.Data.Trace
{
    /// <summary>
    /// Where a trace file is in its life: uploaded by a profiler, downloaded for analysis, closed
    /// once resolved, and finally archived. Member names travel as query values.
    /// </summary>
    public enum TraceFileStatus
    {
        /// <summary>
        /// StartUpload registered the file and the profiler is writing the blob.
        /// </summary>
        Uploading = 0,
        /// <summary>
        /// EndUpload reported the blob written without errors.
        /// </summary>
        Uploaded = 1,
        /// <summary>
        /// EndUpload reported a collection or blob error.
        /// </summary>
        Failed = 2,
        /// <summary>
        /// A client took the file from the download queue.
        /// </summary>
        Downloaded = 3,
        Open = 4,
        Closed = 5,
        Archived = 6
    }
}
