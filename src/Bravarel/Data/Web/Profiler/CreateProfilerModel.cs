namespace Bravarel.Data.Web.Profiler
{
    /// <summary>
    /// A new profiler for one application in one environment, both given by name.
    /// </summary>
    public class CreateProfilerModel
    {
        public string ApplicationName { get; set; }

        public string EnvironmentName { get; set; }
    }
}
