/*
 * Runs the MineVo command-line tool inside the test process by finding its non-public static Main
 * through reflection. For each call, Run points the console and the working directory at a private
 * writer and the given folder, then restores both afterwards. One test packs a temporary folder
 * tree, unpacks it again, and checks the effect of the /filter, /guidprefix and /recurse switches.
 * The other test checks the exit code and usage text when /mode is missing.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using Xunit;

namespace GARRORIO.Tests
{
    public class MineVoTests
    {
        /// <summary>Kalder MineVo's egen Main og giver exitkoden og det skrevne tilbage.</summary>
        private static int Run(string folder, out string output, params string[] args)
        {
            // The assembly is loaded by name, so MineVo has to be resolvable from the test's load
            // context. If no static non-public Main exists, GetMethod returns null and the Invoke
            // below fails.
            MethodInfo main = Assembly.Load("MineVo").GetType("MineVo.MineVo").GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
            // Console.Out and the current directory belong to the whole process. Saving them here
            // lets the finally block restore them even when Main throws, so later tests do not
            // write into this writer or run in a deleted temporary folder.
            TextWriter oldOut = Console.Out;
            string oldDir = Environment.CurrentDirectory;
            StringWriter writer = new StringWriter();
            try
            {
                Console.SetOut(writer);
                // Relative switch values such as /sourcedir:data and /zipfile:pakke.zip resolve
                // against this folder.
                Environment.CurrentDirectory = folder;
                // The args array is wrapped in an object[] so that it reaches Main as its single
                // string[] parameter. The int cast expects Main to return int.
                return (int)main.Invoke(null, new object[] { args });
            }
            finally
            {
                Console.SetOut(oldOut);
                Environment.CurrentDirectory = oldDir;
                // Assigning the out parameter in finally covers the normal return path as well.
                output = writer.ToString();
            }
        }

        [Fact]
        public void ZipThenUnzipGivesTheSameFiles()
        {
            // The "N" format gives 32 hex digits with no hyphens, so each run gets its own folder
            // under the temp path.
            string root = Path.Combine(Path.GetTempPath(), "minevo_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(root, "data", "under", "dybere"));
            File.WriteAllText(Path.Combine(root, "data", "a.txt"), "første fil");
            File.WriteAllText(Path.Combine(root, "data", "under", "dybere", "b.sql"), "SELECT 1");
            string output;

            Assert.Equal(0, Run(root, out output, "/mode:zip", "/zipfile:pakke.zip", "/sourcedir:data", "/filter:*", "/recurse"));
            Directory.CreateDirectory(Path.Combine(root, "ud"));
            // The archive is moved into the target folder before unpacking, so this test expects
            // /zipfile to be found inside /targetdir.
            File.Move(Path.Combine(root, "pakke.zip"), Path.Combine(root, "ud", "pakke.zip"));
            Assert.Equal(0, Run(root, out output, "/mode:unzip", "/zipfile:pakke.zip", "/targetdir:ud", "/filter:*"));

            // The unpacked paths begin with ud/data, so archive entries keep the source folder's
            // name as their top level.
            Assert.Equal("første fil", File.ReadAllText(Path.Combine(root, "ud", "data", "a.txt")));
            Assert.Equal("SELECT 1", File.ReadAllText(Path.Combine(root, "ud", "data", "under", "dybere", "b.sql")));

            // Med /filter:*.txt og /guidprefix udpakkes kun a.txt, med et nyt GUID foran navnet.
            Directory.CreateDirectory(Path.Combine(root, "ud2"));
            File.Copy(Path.Combine(root, "ud", "pakke.zip"), Path.Combine(root, "ud2", "pakke.zip"));
            Assert.Equal(0, Run(root, out output, "/mode:unzip", "/zipfile:pakke.zip", "/targetdir:ud2", "/filter:*.txt", "/guidprefix"));
            // Assert.Single returns the one file found and fails if b.sql was unpacked as well.
            string unzipped = Assert.Single(Directory.GetFiles(Path.Combine(root, "ud2", "data"), "*", SearchOption.AllDirectories));
            // The 36 characters of hex digits and hyphens match a hyphenated GUID (8-4-4-4-12),
            // followed by an underscore and the original name.
            Assert.Matches("^[0-9a-f-]{36}_a\\.txt$", Path.GetFileName(unzipped));

            // Uden /recurse pakkes kun mappens egne filer, der passer til filteret.
            Assert.Equal(0, Run(root, out output, "/mode:zip", "/zipfile:txt.zip", "/sourcedir:data", "/filter:*.txt"));
            using (ZipArchive zip = ZipFile.OpenRead(Path.Combine(root, "txt.zip")))
            {
                // Entry names use forward slashes and start with the source folder, for example
                // "data/a.txt".
                Assert.Equal(new[] { "data/a.txt" }, zip.Entries.Select(e => e.FullName));
            }
            Directory.Delete(root, true);
        }

        [Fact]
        public void MissingModeGivesMinusOneAndUsage()
        {
            string output;
            // Only /zipfile is given, so the expected -1 and the usage text come from the missing
            // /mode.
            Assert.Equal(-1, Run(Path.GetTempPath(), out output, "/zipfile:x.zip"));
            Assert.Contains("Mangler værdi for parameter \"/mode:\"", output);
            Assert.Contains("Anvendelse:", output);
        }
    }
}
