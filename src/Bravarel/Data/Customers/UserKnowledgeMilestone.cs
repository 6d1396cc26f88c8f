/*
 * Data record of a user's progress on a knowledge milestone. Every property is nullable and
 * explicitly initialised to null, which is already the default for these types. The ids are
 * JsonEncrypt, and KnowledgeMilestoneID is a short? paired with a KnowledgeMilestone navigation.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Bravarel.Data.Base;
using Bravarel.Data.Base.Attributes;
using Bravarel.Data.Meta;

namespace Bravarel.Data.Customers
{
    public class UserKnowledgeMilestone : IEntityID, ICreated, ICreatedBy, ICreatedDate
    {
        [JsonEncrypt]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public Guid? ID { get; set; } = null;

        [JsonEncrypt]
        public Guid? UserID { get; set; } = null;

        [JsonEncrypt]
        public short? KnowledgeMilestoneID { get; set; } = null;

        public KnowledgeMilestone KnowledgeMilestone { get; set; } = null;

        /// <summary>
        /// Nullable int; no range is enforced here.
        /// </summary>
        public int? Completed { get; set; } = null;

        [JsonEncrypt]
        public Guid? CreatedByID { get; set; } = null;

        public DateTime? CreatedDate { get; set; } = null;
    }
}
