/*
 * Client trace escalation carrying string ids for itself, the trace and the urgency. It also holds
 * the escalating user as a string and implements the encrypted entity-id interface.
 */
using Bravarel.Data.Trace;
using Bravarel.Data.Base;
using Bravarel.Data.Base.Client;

namespace Bravarel.Client.Model.Trace
{
    public class TraceEscalation : Bravarel.Data.Trace.TraceEscalation, IEncryptedEntityID   
    {
        public string ID { get; set; }
        public string TraceID { get; set; }
        public string UrgencyID { get; set; }
        public string UserEscalating { get; set; }
    }
}
