namespace Bravarel.Data.Base.Client
{
    /// <summary>
    /// Client form of IDeletedBy: the deleting user's key travels as an opaque string.
    /// </summary>
    public interface IEncryptedDeletedBy
    {
        string DeletedByID { get; set; }
    }
}
