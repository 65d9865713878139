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

namespace GARRORIO.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Windows.Forms;

    internal static class Dialogs
    {
        /// <summary>Kører action og lukker de modale beskedbokse den viser, som en bruger trykker OK; giver deres titler.</summary>
        internal static List<string> AnswerMessageBoxes(Action action)
        {
            List<string> titles = new List<string>();
            using (Timer timer = new Timer { Interval = 100 })
            {
                timer.Tick += (sender, e) =>
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                    {
                        titles.Add(form.Text);
                        form.Close();
                    }
                };
                timer.Start();
                action();
            }
            return titles;
        }

        /// <summary>En dialogs kontrol (et privat felt), som brugeren ser den.</summary>
        internal static T Control<T>(object dialog, string name)
        {
            return (T)dialog.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog);
        }
    }
}
