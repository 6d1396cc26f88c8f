namespace Bravarel.Data.Customers
{
    /// <summary>
    /// A contact request made through the public site, with the same fields as a signed-in
    /// customer's request.
    /// </summary>
    public class PublicCustomerContact : CustomerContact
    {
    }
}
