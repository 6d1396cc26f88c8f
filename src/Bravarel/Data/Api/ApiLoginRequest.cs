namespace Bravarel.Data.Api
{
    /// <summary>
    /// Login of a profiler with an API key, describing where it runs and which trigger rules it
    /// was started with.
    /// </summary>
    public class ApiLoginRequest
    {
        public string KeyID { get; set; }

        public string Secret { get; set; }

        public string Environment { get; set; }

        public string Machine { get; set; }

        public string Executable { get; set; }

        /// <summary>
        /// The profiler's trigger rules serialized as JSON.
        /// </summary>
        public string TriggerConfiguration { get; set; }
    }
}
