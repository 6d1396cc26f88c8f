/*
 * Holds only the analyst identity linked to an ownership chain, as a settable reference.
 */
using Bravarel.Client.Model.User;

namespace Bravarel.Client.Data.Analysis
{
    public class TraceOwnershipChain
    {
        public AnalystIdentity Analyst { get; set; }
    }
}
