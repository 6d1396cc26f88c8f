using Bravarel.Client.Model.Api;
using Bravarel.Client.Model.Customers;
using Bravarel.Client.Model.Environments;

namespace Bravarel.Client.Model.Trace
{
    /// <summary>
    /// Client form of TraceFile with an encrypted string ID, plus where its blob goes and the key,
    /// machine and customer it was collected for, which also tag the blob.
    /// </summary>
    public class TraceFile : Bravarel.Data.Trace.TraceFile
    {
        public new string ID { get; set; }

        /// <summary>
        /// The analyst who owns the trace; null while nobody does.
        /// </summary>
        public string OwnerID { get; set; }

        public BlobContainer BlobContainer { get; set; }

        public ApiKey ApiKey { get; set; }

        public Machine Machine { get; set; }

        public Customer Customer { get; set; }
    }
}
