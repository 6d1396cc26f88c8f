namespace Bravarel.Client.Model.Environments
{
    /// <summary>
    /// An application a customer profiles.
    /// </summary>
    public class Application
    {
        public string ID { get; set; }

        public string Name { get; set; }
    }
}
