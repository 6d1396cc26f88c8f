/*
 * ContactMethod counts up from zero, while PreferredContact uses powers of two.
 */
namespace Bravarel.Data.Customers
{
    public enum ContactMethod
    {
        Email = 0,
        PhoneNumber = 1,
        Text = 2
    }

    public enum PreferredContact
    {
        Email = 1,
        Phone = 2,
        Text = 4
    }
}
