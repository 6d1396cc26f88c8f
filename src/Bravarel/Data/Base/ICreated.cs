namespace Bravarel.Data.Base
{
    /// <summary>
    /// Marks an entity that keeps a record of its creation; ICreatedBy and ICreatedDate carry the
    /// details.
    /// </summary>
    public interface ICreated
    {
    }
}
