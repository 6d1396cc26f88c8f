/*
 * Client pull request whose ID is redeclared with new as a string. It adds string trace-file and
 * audit ids plus a TraceFile navigation.
 */
using Bravarel.Client.Model.Trace;
using Bravarel.Data.Base;

namespace Bravarel.Client.Model.Issues
{
    public class PullRequest : Bravarel.Data.Issues.PullRequest
    {
        public new string ID { get; set; }
        public string TraceFileID { get; set; }
        public TraceFile TraceFile { get; set; }
        public string CreatedByID { get; set; }
        public string DeletedByID { get; set; }
    }
}
