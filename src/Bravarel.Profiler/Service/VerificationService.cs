using Bravarel.Profiler.Service.Interfaces;

namespace Bravarel.Profiler.Service
{
    /// <summary>
    /// Checks that the external executables of every registered <see cref="IExecutableDependencyVerifier"/> can be run.
    /// </summary>
    public class VerificationService
    {
        private readonly IEnumerable<IExecutableDependencyVerifier> _verifiers;

        /// <summary>
        /// Initializes a new instance of the <see cref="VerificationService"/> class.
        /// </summary>
        /// <param name="verifiers">The services whose executables are verified.</param>
        public VerificationService(IEnumerable<IExecutableDependencyVerifier> verifiers)
        {
            _verifiers = verifiers;
        }

        /// <summary>
        /// Runs each listed executable with its verification arguments, one after another.
        /// </summary>
        /// <returns>One message for each executable that could not be started or exited with a
        /// non-zero code; empty when all of them ran.</returns>
        public async Task<IReadOnlyList<string>> Verify()
        {
            List<string> failures = new List<string>();

            foreach (ExecutableDependencyVerifier executable in _verifiers.SelectMany(v => v.Executables))
            {
                string call = string.Join(" ", executable.Arguments.Prepend(executable.Executable));

                try
                {
                    (int exitCode, string output, string error) = await DotNetTool.RunAsync(executable.Executable, executable.Arguments);
                    if (exitCode != 0)
                    {
                        failures.Add($"'{call}' exited with code {exitCode}: {DotNetTool.ErrorText(output, error)}");
                    }
                }
                catch (Exception ex)
                {
                    failures.Add($"'{call}' could not be run: {ex.Message}");
                }
            }

            return failures;
        }
    }
}
