/*
 * Data record for one analysis of a trace file. It links the trace file, phase and analyst both by
 * Guid id and by navigation object, records start time, optional end time and minutes, and keeps
 * the result as markdown. Every id property carries JsonEncrypt, and the client TraceAnalysis
 * hides them with strings.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using Bravarel.Data.Base;
using Bravarel.Data.Base.Attributes;

namespace Bravarel.Data.Analysis
{
    public class TraceAnalysis : IEntityID, IStartTraceAnalysis, ICreated, ICreatedBy, ICreatedDate, IDeleted, IDeletedBy, IDeletedDate
    {
        public Bravarel.Client.Model.Trace.TraceFile TraceFile { get; set; }

        public AnalysisPhase AnalysisPhase { get; set; }

        public Bravarel.Client.Model.User.AnalystIdentity Analyst { get; set; }

        /// <summary>
        /// Database-generated, so it is null before insert.
        /// </summary>
        [JsonEncrypt]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public Guid? ID { get; set; }

        /// <summary>
        /// Non-nullable, so an unset value is Guid.Empty rather than null; the same holds for
        /// AnalysisPhaseID and AnalystID.
        /// </summary>
        [JsonEncrypt]
        public Guid TraceFileID { get; set; }

        [JsonEncrypt]
        public Guid AnalysisPhaseID { get; set; }

        [JsonEncrypt]
        public Guid AnalystID { get; set; }

        public DateTime StartTime { get; set; }

        /// <summary>
        /// Nullable, unlike StartTime.
        /// </summary>
        public DateTime? EndTime { get; set; }

        public int AnalysisMins { get; set; }

        public string ResultMarkdown { get; set; }

        [JsonEncrypt]
        public Guid? CreatedByID { get; set; }

        public DateTime? CreatedDate { get; set; }

        [JsonEncrypt]
        public Guid? DeletedByID { get; set; }

        public DateTime? DeletedDate { get; set; }
    }
}
