using Bravarel.Client.Registration;

namespace Bravarel.Client.Factories
{
    /// <summary>
    /// The single place the API address is read from, so every controller and the named HTTP
    /// client agree on it.
    /// </summary>
    public class UrlFactory
    {
        private readonly PerformanceClientOptions _performanceClientOptions;

        public UrlFactory(PerformanceClientOptions performanceClientOptions)
        {
            _performanceClientOptions = performanceClientOptions;
        }

        /// <summary>
        /// The configured API address without a trailing slash.
        /// </summary>
        public string GetUrl() => _performanceClientOptions.ApiUrl?.TrimEnd('/');
    }
}
