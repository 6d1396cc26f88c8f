using Microsoft.Extensions.Configuration;

namespace Bravarel.Client.Registration
{
    /// <summary>
    /// Client settings bound from the "Performance:Client" configuration section: the name of the
    /// environment the client talks to and the address of the product's REST API.
    /// </summary>
    public class PerformanceClientOptions
    {
        /// <summary>
        /// The configuration section both AddPerformanceClient overloads bind.
        /// </summary>
        public const string SectionName = "Performance:Client";

        /// <summary>
        /// Name of the environment, written to the log when the HTTP client is configured.
        /// </summary>
        public string Environment { get; set; }

        /// <summary>
        /// Absolute base address of the REST API, for example "http://host:port/api".
        /// </summary>
        public string ApiUrl { get; set; }

        /// <summary>
        /// Binds the "Performance:Client" section; a missing section gives options with no values.
        /// </summary>
        public static PerformanceClientOptions CreateDefault(IConfiguration configuration) =>
            configuration?.GetSection(SectionName).Get<PerformanceClientOptions>() ?? new PerformanceClientOptions();
    }
}
