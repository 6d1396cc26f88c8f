namespace Bravarel.Profiler.Service
{
    /// <summary>
    /// Names an external .NET executable and the arguments of a cheap call that proves it can be
    /// run, such as <c>--version</c>.
    /// </summary>
    public class ExecutableDependencyVerifier
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ExecutableDependencyVerifier"/> class.
        /// </summary>
        /// <param name="executable">The executable, or local dotnet tool, command name.</param>
        /// <param name="arguments">The arguments of the verification call.</param>
        public ExecutableDependencyVerifier(string executable, params string[] arguments)
        {
            Executable = executable;
            Arguments = arguments ?? Array.Empty<string>();
        }

        /// <summary>
        /// Gets the executable, or local dotnet tool, command name.
        /// </summary>
        public string Executable { get; }

        /// <summary>
        /// Gets the arguments of the verification call.
        /// </summary>
        public string[] Arguments { get; }
    }
}
