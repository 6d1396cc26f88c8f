namespace Bravarel.Data.Base
{
    /// <summary>
    /// Marks an entity that is deleted softly, by recording the deletion rather than removing the
    /// row; IDeletedBy and IDeletedDate carry the details.
    /// </summary>
    public interface IDeleted
    {
    }
}
