namespace Bravarel.Profiler.Service.Interfaces
{
    /// <summary>
    /// Identifies a service as having .NET (external) executable dependencies.
    /// </summary>
    public interface IExecutableDependencyVerifier
    {
        /// <summary>
        /// Gets the .NET executables and arguments to perform verification on.
        /// </summary>
        IEnumerable<ExecutableDependencyVerifier> Executables { get; }
    }
}
