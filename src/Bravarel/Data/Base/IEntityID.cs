using System;

namespace Bravarel.Data.Base
{
    /// <summary>
    /// An entity keyed by a Guid; null until the store assigns one.
    /// </summary>
    public interface IEntityID
    {
        Guid? ID { get; set; }
    }
}
