using Bravarel.Profiler.Service.Interfaces;

namespace Bravarel.Profiler.Service
{
    /// <summary>
    /// Collects memory dumps of a process with dotnet-dump.
    /// </summary>
    public class DumpService : IExecutableDependencyVerifier
    {
        private const string DumpTool = "dotnet-dump";

        /// <inheritdoc/>
        public IEnumerable<ExecutableDependencyVerifier> Executables { get; } = new[]
        {
            new ExecutableDependencyVerifier(DumpTool, "--version")
        };

        /// <summary>
        /// Writes a full dump of the process to the file with <c>dotnet-dump collect</c>. A relative
        /// file name is resolved against the current directory.
        /// </summary>
        /// <param name="fileName">The dump file to write.</param>
        /// <param name="processID">The ID of the process to dump.</param>
        /// <exception cref="InvalidOperationException">dotnet-dump exited with a non-zero code; the
        /// message holds its error text.</exception>
        public async Task CreateDump(string fileName, int processID)
        {
            (int exitCode, string output, string error) = await DotNetTool.RunAsync(DumpTool, new[]
            {
                "collect",
                "-p", processID.ToString(),
                "-o", Path.GetFullPath(fileName)
            });

            if (exitCode != 0)
            {
                throw new InvalidOperationException($"{DumpTool} exited with code {exitCode}: {DotNetTool.ErrorText(output, error)}");
            }
        }
    }
}
