namespace Bravarel.Data.Base.Client
{
    /// <summary>
    /// Client form of IDeleted: marks a model that is deleted softly.
    /// </summary>
    public interface IEncryptedDeleted
    {
    }
}
