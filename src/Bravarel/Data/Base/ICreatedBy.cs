using System;

namespace Bravarel.Data.Base
{
    /// <summary>
    /// An entity that records which user created it.
    /// </summary>
    public interface ICreatedBy
    {
        Guid? CreatedByID { get; set; }
    }
}
