/*
 * Data record for an analysis phase: a database-generated Guid? id, a name, an optional Sequence,
 * a Tracked flag, and created and deleted audit fields. Only the id and the two user ids carry
 * JsonEncrypt; names, sequence and dates do not.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using Bravarel.Data.Base;
using Bravarel.Data.Base.Attributes;

namespace Bravarel.Data.Analysis
{
    public class AnalysisPhase : IEntityID, IEntityName, ISequential, ICreated, ICreatedBy, ICreatedDate, IDeleted, IDeletedBy, IDeletedDate
    {
        /// <summary>
        /// Null until the database assigns it, as set by the Identity option.
        /// </summary>
        [JsonEncrypt]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public Guid? ID { get; set; }

        public string Name { get; set; }

        public int? Sequence { get; set; }

        public bool Tracked { get; set; }

        [JsonEncrypt]
        public Guid? CreatedByID { get; set; }

        public DateTime? CreatedDate { get; set; }

        [JsonEncrypt]
        public Guid? DeletedByID { get; set; }

        public DateTime? DeletedDate { get; set; }
    }
}
