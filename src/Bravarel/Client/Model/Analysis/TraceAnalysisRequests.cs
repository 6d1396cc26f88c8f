/*
 * Trace analysis request contracts that carry IDs as plain strings and inherit TraceFileID from
 * IEncryptedTraceFile. One is for starting an analysis and one for completing it.
 */
using Bravarel.Data.Base.Attributes;
using Bravarel.Data.Base;
using System;
using System.ComponentModel.DataAnnotations;

namespace Bravarel.Client.Model.Analysis
{
    public interface IStartTraceAnalysis : IEncryptedTraceFile
    {
        public string AnalysisPhaseID { get; set; }
        public string AnalystID { get; set; }
        public DateTime StartTime { get; set; }
    }

    public interface IEncryptedCompleteTraceAnalysis : IEncryptedTraceFile
    {
        public string AnalysisPhaseID { get; set; }
        public bool OverrideNoCauses { get; set; }

        /// <summary>
        /// RequiredAttribute treats a null, empty or whitespace-only string as missing.
        /// </summary>
        [Required(ErrorMessage = "Result Markdown not provided, it is required.")]
        public string ResultMarkdown { get; set; }
    }
}
