namespace Bravarel.Data.Base.Client
{
    /// <summary>
    /// A client model that belongs to a customer, whose key travels as an opaque string.
    /// </summary>
    public interface IEncryptedCustomerID
    {
        string CustomerID { get; set; }
    }
}
