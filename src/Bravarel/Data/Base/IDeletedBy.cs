using System;

namespace Bravarel.Data.Base
{
    /// <summary>
    /// An entity that records which user deleted it; null while it is live.
    /// </summary>
    public interface IDeletedBy
    {
        Guid? DeletedByID { get; set; }
    }
}
