/*
 * Carries a finished trace's identifier plus optional exception type and text, reported separately
 * for the trace and for the blob.
 */
using Bravarel.Data.Base.Attributes;
using Bravarel.Data.Configuration;
using Bravarel.Data.Trace;

namespace Bravarel.Data.Profiler
{
    public class EndTraceRequest
    {
        [JsonEncrypt]
        public Guid TraceID { get; set; }

        public string? TraceExceptionType { get; set; }
        public string? TraceException { get; set; }

        public string? BlobExceptionType { get; set; }
        public string? BlobException { get; set; }
    }
}
