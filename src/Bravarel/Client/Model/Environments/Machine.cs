namespace Bravarel.Client.Model.Environments
{
    /// <summary>
    /// A machine a profiler has reported from.
    /// </summary>
    public class Machine
    {
        public string ID { get; set; }

        public string Name { get; set; }
    }
}
