using System;
using System.Collections.Generic;
using Bravarel.Data.Base.Attributes;
using Bravarel.Data.Trace;

namespace Bravarel.Data.Analysis
{
    /// <summary>
    /// Wraps analyses returned for a trace; the fields are readonly and the constructor sets
    /// neither, so they keep their defaults.
    /// </summary>
    public class AnalysisReport
    {
        public readonly bool IsPartialReport;
        public readonly List<Analysis> Analysis;

        public AnalysisReport() { }
    }

    public class Analysis
    {
        [JsonEncrypt]
        public Guid AnalystID { get; set; }
        public string Analyst { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime? EndTime { get; set; }
        /// <summary>
        /// Derived only from EndTime; there is no separate completion flag to keep in step.
        /// </summary>
        public bool IsComplete => this.EndTime.HasValue;
        public string AnalysisPhase { get; set; }
        public string ResultHtml { get; set; }
    }
}
