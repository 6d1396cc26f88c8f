/*
 * Trace analysis request contracts that use Guid IDs and extend ITraceFile. The IDs carry
 * JsonEncrypt, while StartTime and OverrideNoCauses do not.
 */
using Bravarel.Data.Base;
using Bravarel.Data.Base.Attributes;
using System;
using System.ComponentModel.DataAnnotations;

namespace Bravarel.Data.Analysis
{
    public interface IStartTraceAnalysis : ITraceFile
    {
        [JsonEncrypt]
        Guid AnalysisPhaseID { get; set; }
        [JsonEncrypt]
        Guid AnalystID { get; set; }
        DateTime StartTime { get; set; }
    }

    public interface ICompleteTraceAnalysis : ITraceFile
    {
        [JsonEncrypt]
        Guid AnalysisPhaseID { get; set; }
        bool OverrideNoCauses { get; set; }

        /// <summary>
        /// RequiredAttribute treats a null, empty or whitespace-only string as missing.
        /// </summary>
        [Required(ErrorMessage = "Result Markdown not provided, it is required.")]
        string ResultMarkdown { get; set; }
    }
}
