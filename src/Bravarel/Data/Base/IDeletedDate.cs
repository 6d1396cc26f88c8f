using System;

namespace Bravarel.Data.Base
{
    /// <summary>
    /// An entity that records when it was deleted; null while it is live.
    /// </summary>
    public interface IDeletedDate
    {
        DateTime? DeletedDate { get; set; }
    }
}
