namespace Bravarel.Client.Model.Customers
{
    /// <summary>
    /// A customer of the service; its users, applications and traces belong to it.
    /// </summary>
    public class Customer
    {
        public string ID { get; set; }

        public string Name { get; set; }
    }
}
