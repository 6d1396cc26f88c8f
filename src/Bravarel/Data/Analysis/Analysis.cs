using System;
using System.Collections.Generic;
using Bravarel.Data.Base.Attributes;
using Bravarel.Data.Trace;

namespace Bravarel.Data.Analysis
{
    /// <summary>
    /// Wraps analyses returned for a trace; both are settable, so a reply's values are read in.
    /// </summary>
    public class AnalysisReport
    {
        public bool IsPartialReport { get; set; }
        public List<Analysis> Analysis { get; set; }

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
