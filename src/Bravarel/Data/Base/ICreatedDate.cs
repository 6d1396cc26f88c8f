using System;

namespace Bravarel.Data.Base
{
    /// <summary>
    /// An entity that records when it was created.
    /// </summary>
    public interface ICreatedDate
    {
        DateTime? CreatedDate { get; set; }
    }
}
