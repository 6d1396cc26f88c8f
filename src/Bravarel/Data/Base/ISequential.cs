namespace Bravarel.Data.Base
{
    /// <summary>
    /// An entity ordered among its siblings by Sequence; null when it has no place in the order.
    /// </summary>
    public interface ISequential
    {
        int? Sequence { get; set; }
    }
}
