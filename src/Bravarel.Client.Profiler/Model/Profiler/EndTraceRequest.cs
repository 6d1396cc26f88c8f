/*
 * Adds a string TraceID that hides the base class's Guid TraceID.
 */
using Bravarel.Data.Configuration;
using Bravarel.Data.Profiler;

namespace Bravarel.Client.Profiler.Model.Profiler
{
    public class EndTraceRequest : Data.Profiler.EndTraceRequest
    {
        public string? TraceID { get; set; }
    }
}
