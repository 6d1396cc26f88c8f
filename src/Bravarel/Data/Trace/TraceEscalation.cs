using System;
using System.ComponentModel.DataAnnotations.Schema;
using Bravarel.Data.Base;
using Bravarel.Data.Base.Attributes;

namespace Bravarel.Data.Trace
{
    /// <summary>
    /// Raises the urgency of a trace; the client subclass carries the IDs as encrypted strings.
    /// </summary>
    public class TraceEscalation : IEntityID
    {
        [JsonEncrypt]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public Guid? ID { get; set; }

        [JsonEncrypt]
        public Guid TraceID { get; set; }

        [JsonEncrypt]
        public short UrgencyID { get; set; }
    }
}
