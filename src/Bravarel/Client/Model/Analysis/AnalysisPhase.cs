/*
 * Client form of an analysis phase that keeps the data class's fields. Its string ID, CreatedByID
 * and DeletedByID hide the base's Guid? properties of the same names.
 */
using Bravarel.Data.Analysis;
using Bravarel.Data.Base;
using Bravarel.Data.Base.Client;

namespace Bravarel.Client.Model.Analysis
{
    public class AnalysisPhase : Bravarel.Data.Analysis.AnalysisPhase, IEncryptedEntityID, IEncryptedCreated, IEncryptedCreatedBy, IEncryptedDeleted, IEncryptedDeletedBy
    {
        public string ID { get; set; }
        public string CreatedByID { get; set; }
        public string DeletedByID { get; set; }
    }
}
