using System;
using Bravarel.Data.Base.Attributes;

namespace Bravarel.Data.Issues
{
    /// <summary>
    /// A pull request as listed back, with the trace's owner and the profiler that collected it.
    /// </summary>
    public class PullRequestResponse : PullRequest
    {
        [JsonEncrypt]
        public Guid? TraceOwnerID { get; set; }

        [JsonEncrypt]
        public Guid? ProfilerID { get; set; }
    }
}
