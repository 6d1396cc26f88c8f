using System.IO.Compression;
using Bravarel.Data.Trace;
using Bravarel.Profiler.Service.Interfaces;

namespace Bravarel.Profiler.Service
{
    /// <summary>
    /// Collects EventPipe traces of a process with dotnet-trace.
    /// </summary>
    public class TraceService : IExecutableDependencyVerifier
    {
        private const string TraceTool = "dotnet-trace";

        /// <inheritdoc/>
        public IEnumerable<ExecutableDependencyVerifier> Executables { get; } = new[]
        {
            new ExecutableDependencyVerifier(TraceTool, "--version")
        };

        /// <summary>
        /// Traces the process for the duration with <c>dotnet-trace collect</c> and stores what
        /// dotnet-trace wrote (the .nettrace file, plus the Chromium file when that format is
        /// asked for) as a zip archive under <paramref name="fileName"/>, replacing any file there.
        /// dotnet-trace writes into a working folder beside the archive, named after the archive
        /// without its .zip extension.
        /// </summary>
        /// <param name="fileName">The zip archive to write; a relative name is resolved against the current directory.</param>
        /// <param name="processID">The ID of the process to trace.</param>
        /// <param name="traceFileType">The trace format; <see cref="TraceFileType.Chromium"/> adds a Chromium file, any other value keeps NetTrace only.</param>
        /// <param name="providers">The EventPipe provider specifications, joined with commas for --providers; none leaves dotnet-trace's default profiles.</param>
        /// <param name="clrEvents">The CLR runtime event keywords, joined with '+' for --clrevents.</param>
        /// <param name="durationSeconds">How long to trace, in seconds.</param>
        /// <param name="keepTraceFiles">When <c>true</c>, the working folder with the files dotnet-trace wrote is kept; otherwise it is deleted.</param>
        /// <returns>Whether the archive was written, dotnet-trace's exit code and its error text.</returns>
        public async Task<(bool success, int exitCode, string errorMessage)> Trace(string fileName, int processID, TraceFileType traceFileType, string[] providers, string[] clrEvents, int durationSeconds, bool keepTraceFiles)
        {
            string archivePath = Path.GetFullPath(fileName);
            string workingFolder = Path.Combine(Path.GetDirectoryName(archivePath), Path.GetFileNameWithoutExtension(archivePath));
            string tracePath = Path.Combine(workingFolder, Path.GetFileNameWithoutExtension(workingFolder) + ".nettrace");

            List<string> arguments = new List<string>
            {
                "collect",
                "-p", processID.ToString(),
                "--duration", TimeSpan.FromSeconds(durationSeconds).ToString(@"dd\:hh\:mm\:ss"),
                "--format", traceFileType == TraceFileType.Chromium ? "Chromium" : "NetTrace",
                "-o", tracePath
            };

            if (providers != null && providers.Length > 0)
            {
                arguments.Add("--providers");
                arguments.Add(string.Join(",", providers));
            }

            if (clrEvents != null && clrEvents.Length > 0)
            {
                arguments.Add("--clrevents");
                arguments.Add(string.Join("+", clrEvents));
            }

            Directory.CreateDirectory(workingFolder);

            try
            {
                (int exitCode, string output, string error) = await DotNetTool.RunAsync(TraceTool, arguments);

                if (exitCode != 0 || !File.Exists(tracePath))
                {
                    return (false, exitCode, DotNetTool.ErrorText(output, error));
                }

                File.Delete(archivePath);
                ZipFile.CreateFromDirectory(workingFolder, archivePath);

                return (true, exitCode, error);
            }
            finally
            {
                if (!keepTraceFiles)
                {
                    Directory.Delete(workingFolder, true);
                }
            }
        }
    }
}
