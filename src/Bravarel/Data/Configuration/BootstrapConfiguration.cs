using System;

namespace Bravarel.Data.Configuration
{
    /// <summary>
    /// What a profiler needs before it can reach the API: the API key it logs in with, the
    /// environment it runs in and its own ID. A host binds it from the "Performance:Profiler"
    /// section; the API hands it out per application and environment.
    /// </summary>
    public class BootstrapConfiguration
    {
        public string KeyID { get; set; }

        public string Secret { get; set; }

        public string Environment { get; set; }

        public Guid ProfilerID { get; set; }
    }
}
