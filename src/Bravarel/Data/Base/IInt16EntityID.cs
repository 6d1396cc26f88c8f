namespace Bravarel.Data.Base
{
    /// <summary>
    /// An entity keyed by a short, as reference lists are; null until the store assigns one.
    /// </summary>
    public interface IInt16EntityID
    {
        short? ID { get; set; }
    }
}
