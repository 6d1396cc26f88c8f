namespace Bravarel.Data.Base.Client
{
    /// <summary>
    /// Client form of ICreated: marks a model that keeps a record of its creation.
    /// </summary>
    public interface IEncryptedCreated
    {
    }
}
