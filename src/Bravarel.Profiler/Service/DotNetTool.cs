using System.Diagnostics;

namespace Bravarel.Profiler.Service
{
    /// <summary>
    /// Runs a .NET diagnostic tool such as dotnet-dump or dotnet-trace and captures its output. A
    /// tool found by name on the PATH (a global tool, for example) is run directly. Otherwise it is
    /// run as a local tool with <c>dotnet tool run</c>, from the nearest folder at or above the
    /// current directory, then at or above the application's base directory, whose
    /// <c>.config/dotnet-tools.json</c> (or <c>dotnet-tools.json</c>) lists it; with no such folder it
    /// runs from the current directory and the tool's own error says what is missing.
    /// </summary>
    internal static class DotNetTool
    {
        /// <summary>
        /// Runs the tool with the arguments and waits for it to exit. Standard input is closed so
        /// the tool never waits on the host's console.
        /// </summary>
        /// <param name="command">The tool's command name, e.g. <c>dotnet-dump</c>.</param>
        /// <param name="arguments">The arguments passed to the tool.</param>
        /// <returns>The exit code, the standard output and the standard error text.</returns>
        internal static async Task<(int exitCode, string output, string error)> RunAsync(string command, IEnumerable<string> arguments)
        {
            ProcessStartInfo startInfo = CreateStartInfo(command, arguments);

            using Process process = Process.Start(startInfo)
                ?? throw new InvalidOperationException($"Unable to start '{command}'.");
            process.StandardInput.Close();

            Task<string> output = process.StandardOutput.ReadToEndAsync();
            Task<string> error = process.StandardError.ReadToEndAsync();
            await process.WaitForExitAsync();

            return (process.ExitCode, await output, await error);
        }

        /// <summary>
        /// Returns the standard error text, or the standard output when the error text is empty.
        /// </summary>
        internal static string ErrorText(string output, string error)
            => string.IsNullOrWhiteSpace(error) ? output?.Trim() : error.Trim();

        private static ProcessStartInfo CreateStartInfo(string command, IEnumerable<string> arguments)
        {
            ProcessStartInfo startInfo;
            string executablePath = FindOnPath(command);

            if (executablePath != null)
            {
                startInfo = new ProcessStartInfo(executablePath);
            }
            else
            {
                startInfo = new ProcessStartInfo(DotNetHostPath)
                {
                    WorkingDirectory = FindManifestDirectory(command) ?? Environment.CurrentDirectory
                };
                startInfo.ArgumentList.Add("tool");
                startInfo.ArgumentList.Add("run");
                startInfo.ArgumentList.Add(command);
                // Everything after "--" goes to the tool, so options such as --help are not taken
                // by "dotnet tool run" itself.
                startInfo.ArgumentList.Add("--");
            }

            foreach (string argument in arguments)
            {
                startInfo.ArgumentList.Add(argument);
            }

            startInfo.UseShellExecute = false;
            startInfo.CreateNoWindow = true;
            startInfo.RedirectStandardInput = true;
            startInfo.RedirectStandardOutput = true;
            startInfo.RedirectStandardError = true;

            return startInfo;
        }

        /// <summary>
        /// Gets the dotnet host: the one named by DOTNET_HOST_PATH, else the running process when
        /// it is the dotnet host, else <c>dotnet</c> from the PATH.
        /// </summary>
        private static string DotNetHostPath
        {
            get
            {
                string hostPath = Environment.GetEnvironmentVariable("DOTNET_HOST_PATH");
                if (!string.IsNullOrEmpty(hostPath) && File.Exists(hostPath))
                {
                    return hostPath;
                }

                string processPath = Environment.ProcessPath;
                if (processPath != null && Path.GetFileNameWithoutExtension(processPath) == "dotnet")
                {
                    return processPath;
                }

                return "dotnet";
            }
        }

        private static string FindOnPath(string command)
        {
            string[] fileNames = OperatingSystem.IsWindows()
                ? new[] { command + ".exe", command + ".cmd" }
                : new[] { command };
            string[] folders = (Environment.GetEnvironmentVariable("PATH") ?? string.Empty)
                .Split(Path.PathSeparator, StringSplitOptions.RemoveEmptyEntries);

            foreach (string folder in folders)
            {
                foreach (string fileName in fileNames)
                {
                    string candidate = Path.Combine(folder, fileName);
                    if (File.Exists(candidate))
                    {
                        return candidate;
                    }
                }
            }

            return null;
        }

        private static string FindManifestDirectory(string command)
        {
            foreach (string start in new[] { Environment.CurrentDirectory, AppContext.BaseDirectory })
            {
                for (DirectoryInfo folder = new DirectoryInfo(start); folder != null; folder = folder.Parent)
                {
                    foreach (string manifest in new[] { Path.Combine(folder.FullName, ".config", "dotnet-tools.json"), Path.Combine(folder.FullName, "dotnet-tools.json") })
                    {
                        if (File.Exists(manifest) && File.ReadAllText(manifest).Contains($"\"{command}\"", StringComparison.OrdinalIgnoreCase))
                        {
                            return folder.FullName;
                        }
                    }
                }
            }

            return null;
        }
    }
}
