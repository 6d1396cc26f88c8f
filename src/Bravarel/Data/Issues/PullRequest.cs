using System;
using System.ComponentModel.DataAnnotations.Schema;
using Bravarel.Data.Base;
using Bravarel.Data.Base.Attributes;

namespace Bravarel.Data.Issues
{
    /// <summary>
    /// A pull request raised to fix what the analysis of a trace found.
    /// </summary>
    public class PullRequest : IEntityID
    {
        [JsonEncrypt]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public Guid? ID { get; set; }

        [JsonEncrypt]
        public Guid TraceFileID { get; set; }

        public string Title { get; set; }

        public string Url { get; set; }
    }
}
