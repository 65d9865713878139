// The stand-ins' folders are named by environment variables, which are the whole process's, so
// the tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace GARRORIO.Tests
{
    using System;
    using System.Diagnostics;
    using System.IO;

    internal static class Programs
    {
        internal static readonly string OutFolder = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "out"));

        /// <summary>Starter out/&lt;exe&gt; under mono som en bruger gør, på stand-in'ens mappe.</summary>
        internal static int Run(string exe, string standInDir, out string output, params string[] args)
        {
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(OutFolder, exe) + "\" " + string.Join(" ", args));
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            start.RedirectStandardError = true;
            start.WorkingDirectory = OutFolder;
            start.EnvironmentVariables["SQLSERVER_STANDIN_DIR"] = standInDir;
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process process = Process.Start(start))
            {
                string error = process.StandardError.ReadToEndAsync().Result;
                output = process.StandardOutput.ReadToEnd() + error;
                process.WaitForExit();
                return process.ExitCode;
            }
        }
    }
}
