namespace Bravarel.Data.Base.Client
{
    /// <summary>
    /// Client form of IEntityID: the key travels as an opaque string.
    /// </summary>
    public interface IEncryptedEntityID
    {
        string ID { get; set; }
    }
}
