using Bravarel.Client.Model.Api;
using Bravarel.Client.Model.Environments;
using Environment = Bravarel.Client.Model.Environments.Environment;
using Bravarel.Data.Configuration;

namespace Bravarel.Client.Model.Profiler
{
    /// <summary>
    /// A profiler registered for one application in one environment, with the API key it logs in
    /// with and the configuration it is given.
    /// </summary>
    public class Profiler
    {
        public string ID { get; set; }

        public Application Application { get; set; }

        public Environment Environment { get; set; }

        public ApiKey ApiKey { get; set; }

        public ProfilerConfiguration Configuration { get; set; }
    }
}
