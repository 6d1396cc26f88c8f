namespace Bravarel.Data.Base.Client
{
    /// <summary>
    /// Client form of ICreatedBy: the creating user's key travels as an opaque string.
    /// </summary>
    public interface IEncryptedCreatedBy
    {
        string CreatedByID { get; set; }
    }
}
