/*
 * Client pull request response: ID hides the base's ID with a string, and the trace file, trace
 * owner, profiler and audit references travel as string ids.
 */
using Bravarel.Data.Base;
using Bravarel.Data.Base.Attributes;

namespace Bravarel.Client.Model.Issues
{
    public class PullRequestResponse : Bravarel.Data.Issues.PullRequestResponse
    {
        public new string ID { get; set; }
        public string TraceFileID { get; set; }
        public string TraceOwnerID { get; set; }
        public string ProfilerID { get; set; }
        public string CreatedByID { get; set; }
        public string DeletedByID { get; set; }
    }
}
