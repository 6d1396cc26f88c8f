/*
 * Client ownership chain in which ID, TraceFileID and AnalystID are strings that hide the data
 * class's Guid properties of the same names.
 */
using Bravarel.Data.Analysis;
using Bravarel.Data.Base;
using Bravarel.Data.Base.Client;

namespace Bravarel.Client.Model.Analysis
{
    public class TraceOwnershipChain : Bravarel.Data.Analysis.TraceOwnershipChain, IEncryptedEntityID
    {
        public string ID { get; set; }
        public string TraceFileID { get; set; }
        public string AnalystID { get; set; }
    }
}
