using System.ComponentModel.DataAnnotations.Schema;
using Bravarel.Data.Base;
using Bravarel.Data.Base.Attributes;

namespace Bravarel.Data.Analysis
{
    /// <summary>
    /// Analyst level lookup with a database-generated short? id marked JsonEncrypt, a Level text
    /// and an optional Sequence.
    /// </summary>
    public class AnalystLevel : IInt16EntityID, ISequential
    {
        [JsonEncrypt]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public short? ID { get; set; }

        public string Level { get; set; }

        public int? Sequence { get; set; }
    }
}
