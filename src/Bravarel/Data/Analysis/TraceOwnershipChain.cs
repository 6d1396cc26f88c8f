/*
 * Data record tying an analyst to a trace file with JsonEncrypt Guid ids, an optional sequence and
 * an optional expiration. Only ID is nullable and database-generated.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using Bravarel.Data.Base;
using Bravarel.Data.Base.Attributes;
using Bravarel.Data.Trace;

namespace Bravarel.Data.Analysis
{
    public class TraceOwnershipChain : IEntityID, ISequential
    {
        [JsonEncrypt]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public Guid? ID { get; set; }

        [JsonEncrypt]
        public Guid TraceFileID { get; set; }

        public TraceFile TraceFile { get; set; }

        [JsonEncrypt]
        public Guid AnalystID { get; set; }

        public int? Sequence { get; set; }

        /// <summary>
        /// Null when no expiration time is recorded.
        /// </summary>
        public DateTime? OwnershipExpiration { get; set; }
    }
}
