using System;
using System.ComponentModel.DataAnnotations.Schema;
using Bravarel.Data.Base;
using Bravarel.Data.Base.Attributes;

namespace Bravarel.Data.Payment
{
    /// <summary>
    /// An invoice issued to a customer; the client subclass carries the IDs as encrypted strings.
    /// </summary>
    public class Invoice : IEntityID
    {
        [JsonEncrypt]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public Guid? ID { get; set; }

        public decimal Total { get; set; }

        public DateTime? DueDate { get; set; }
    }
}
