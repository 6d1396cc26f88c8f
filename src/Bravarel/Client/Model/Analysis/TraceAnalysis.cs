/*
 * Client trace analysis whose string id properties hide the data class's Guid ones. It implements
 * both the start and the complete interfaces, so one object can serve both controller calls.
 * OverrideNoCauses is added only here.
 */
using Bravarel.Data.Analysis;
using Bravarel.Data.Base;
using Bravarel.Data.Base.Client;

namespace Bravarel.Client.Model.Analysis
{
    public class TraceAnalysis : Bravarel.Data.Analysis.TraceAnalysis, IEncryptedEntityID, IStartTraceAnalysis, IEncryptedTraceFile, IEncryptedCompleteTraceAnalysis, IEncryptedCreated, IEncryptedCreatedBy, IEncryptedDeleted, IEncryptedDeletedBy
    {
        public string ID { get; set; }
        public string TraceFileID { get; set; }
        public string AnalysisPhaseID { get; set; }
        public bool OverrideNoCauses { get; set; }
        public string AnalystID { get; set; }
        public string CreatedByID { get; set; }
        public string DeletedByID { get; set; }
    }
}
