using Bravarel.Client.Model.Environments;
using Environment = Bravarel.Client.Model.Environments.Environment;

namespace Bravarel.Client.Model.Api
{
    /// <summary>
    /// An API key for one application in one environment; a profiler logs in with its ID and
    /// secret.
    /// </summary>
    public class ApiKey
    {
        public string ID { get; set; }

        public Application Application { get; set; }

        public Environment Environment { get; set; }

        public string Secret { get; set; }
    }
}
