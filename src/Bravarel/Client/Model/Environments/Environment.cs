namespace Bravarel.Client.Model.Environments
{
    /// <summary>
    /// An environment a customer's applications run in, such as production.
    /// </summary>
    public class Environment
    {
        public string ID { get; set; }

        public string Name { get; set; }
    }
}
