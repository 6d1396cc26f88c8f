/*
 * Describes a trace about to start: the profiler and session, environment, machine and executable,
 * what triggered it and the file type. It implements ITraceRequestConfiguration.
 */
using Bravarel.Data.Base.Attributes;
using Bravarel.Data.Configuration;
using Bravarel.Data.Trace;

namespace Bravarel.Data.Profiler
{
    public class StartTraceRequest : ITraceRequestConfiguration
    {
        public Guid ProfilerID { get; set; }

        public Guid SessionID { get; set; }

        public string Environment { get; set; }

        public string Machine { get; set; }

        public string Executable { get; set; }

        /// <summary>
        /// Both trigger fields are nullable, so a request can leave the trigger unspecified.
        /// </summary>
        public TraceTriggerType? TriggerType { get; set; }
        public decimal? TriggerAverageValue { get; set; }

        public TraceFileType TraceFileType { get; set; }
        public string? FileName { get; set; }
    }
}
