using System;
using System.ComponentModel.DataAnnotations.Schema;
using Bravarel.Data.Base;
using Bravarel.Data.Base.Attributes;

namespace Bravarel.Data.Trace
{
    /// <summary>
    /// One dump or trace collected by a profiler and stored as a blob, with its lifecycle status.
    /// </summary>
    public class TraceFile : IEntityID
    {
        [JsonEncrypt]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public Guid? ID { get; set; }

        /// <summary>
        /// Blob name the profiler uploaded the file under.
        /// </summary>
        public string FileName { get; set; }

        public TraceFileType TraceFileType { get; set; }

        public TraceFileStatus Status { get; set; }
    }
}
