namespace Bravarel.Data.Base
{
    /// <summary>
    /// An entity with a display name.
    /// </summary>
    public interface IEntityName
    {
        string Name { get; set; }
    }
}
