/*
 * Command-line tool that either packs files from a source folder into a new zip archive or
 * extracts matching entries from an existing archive into a target folder. Main reads named
 * arguments into static properties, ValidateArgs checks them and fills a shared error list, and
 * only a passing check lets Main run the chosen mode. Exceptions outside the per-entry loop become
 * a printed message and a non-zero exit code, while a failure on one extracted entry only skips
 * that entry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text.RegularExpressions;
using FenroRen;

namespace MineVo
{
    class MineVo
    {
        /// <summary>
        /// These static properties are the state shared by Main and ValidateArgs, so Main has to
        /// fill them before ValidateArgs reads them.
        /// </summary>
        private static string ProgramMode
        {
            get;
            set;
        }
        private static string ZipFileName
        {
            get;
            set;
        }
        private static string TargetDirectory
        {
            get;
            set;
        }
        private static string FileFilter
        {
            get;
            set;
        }
        private static bool GuidPrefix
        {
            get;
            set;
        }
        private static string SourceDirectory
        {
            get;
            set;
        }
        private static bool Recurse
        {
            get;
            set;
        }
    static int Main(string[] args)
    {
            int retVal = 0;
            string oPrgArgStr = String.Empty;
            List<string> errorList = new List<string>();

            GuidPrefix = false;
            Recurse = false;

            PrgArguments prgParams = new PrgArguments(args);

            ProgramMode = prgParams.GetArgumentValue("mode");
            ZipFileName = prgParams.GetArgumentValue("zipfile");
            TargetDirectory = prgParams.GetArgumentValue("targetdir");
            FileFilter = prgParams.GetArgumentValue("filter");            
            GuidPrefix = prgParams.GetArgumentFlag("guidprefix");
            SourceDirectory = prgParams.GetArgumentValue("sourcedir");
            Recurse = prgParams.GetArgumentFlag("recurse");

           // Kept so the raw arguments can be echoed under the usage text and after a general
           // failure.
           oPrgArgStr = prgParams.ArgumentStr;

            // Validate Arguments
            if (!ValidateArgs(errorList))
            {
                retVal = -1; // if validation fails, then error.
            }

            // Print error meassage meassage if validation went bad.
            if (retVal == -1)
            {
                // The list holds at most one message, because ValidateArgs stops checking after
                // its first failure.
                foreach (var item in errorList)
                {
                    Console.WriteLine(item);
                }

                // Usage info
                Console.WriteLine("Anvendelse:");
                Console.WriteLine("Opret Zip-fil: GARRORIO_ZipApp.exe \"/mode:[zip]\" \"/zipfile:[Zip filename]\" \"/sourcedir:[Zip-from Directory]\" \"/filter:[Include files]\" [/recurse]");
                Console.WriteLine("Udpak Zip-fil: GARRORIO_ZipApp.exe \"/mode:[unzip]\" \"/zipfile:[Zip filename]\" \"/targetdir:[UnZip-to Directory]\" \"/filter:[Include files]\" [/guidprefix]");
                Console.WriteLine("Parametre angivet:");
                Console.WriteLine(oPrgArgStr);
            }
            else
            {
                try
                {
                    // ValidateArgs has already ensured the mode is zip or unzip, ignoring case, so
                    // one of the two branches runs.
                    if (ProgramMode.ToLower().Equals("zip"))
                    {
                      // Only files matching FileFilter are packed, from subfolders only with
                      // Recurse; entry names keep the base folder name.
                      string sourceRoot = Path.GetFullPath(SourceDirectory).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                      // Trimming first makes GetFileName return the folder itself: sourcedir
                      // C:\data\in\ gives sourceRoot C:\data\in and baseName in.
                      string baseName = Path.GetFileName(sourceRoot);
                      // Create mode makes a new file, and an existing zip file makes Open throw
                      // IOException, which the outer handler reports as a warning with exit code
                      // 2.
                      using (ZipArchive zipArchive = ZipFile.Open(ZipFileName, ZipArchiveMode.Create))
                      {
                          foreach (string file in Directory.GetFiles(sourceRoot, FileFilter, Recurse ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly))
                          {
                              string entryName = baseName + "/" + file.Substring(sourceRoot.Length + 1).Replace(Path.DirectorySeparatorChar, '/');
                              zipArchive.CreateEntryFromFile(file, entryName, CompressionLevel.Optimal);
                          }
                      }
                    }
                    else if (ProgramMode.ToLower().Equals("unzip"))
                    {
                        // The archive is looked for inside TargetDirectory, and Path.Combine
                        // returns ZipFileName unchanged when it is an absolute path.
                        using (ZipArchive archive = ZipFile.OpenRead(Path.Combine(TargetDirectory, ZipFileName)))
                        {
                            foreach (ZipArchiveEntry entry in archive.Entries)
                            {
                                // The try wraps a single entry so a bad entry is skipped instead
                                // of ending the whole extraction.
                                try
                                {
                                    // Only entries whose name matches FileFilter are extracted;
                                    // with GuidPrefix each file name gets a new GUID in front.
                                    if (!Regex.IsMatch(entry.Name, "^" + Regex.Escape(FileFilter).Replace(@"\*", ".*").Replace(@"\?", ".") + "$", RegexOptions.IgnoreCase))
                                    {
                                        // The filter is escaped and then \* and \? are turned back
                                        // into .* and ., so *.txt becomes ^.*\.txt$, and it is
                                        // tested against the entry's file name only, not its
                                        // folder.
                                        continue;
                                    }
                                    // GetDirectoryName gives an empty string for a root-level
                                    // entry, so Combine leaves just the prefixed name, and a fresh
                                    // GUID per entry keeps same-named files from overwriting each
                                    // other.
                                    string entryName = GuidPrefix ? Path.Combine(Path.GetDirectoryName(entry.FullName), Guid.NewGuid().ToString() + "_" + entry.Name) : entry.FullName;

                                    // Exactly one trailing separator is added so that a sibling
                                    // such as C:\out2 does not pass as inside C:\out.
                                    string targetRoot = Path.GetFullPath(TargetDirectory).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                                    string targetPath = Path.GetFullPath(Path.Combine(TargetDirectory, entryName));
                                    // Entries whose path resolves outside the target folder, such
                                    // as ../x.txt, are skipped.
                                    if (!targetPath.StartsWith(targetRoot, StringComparison.OrdinalIgnoreCase))
                                    {
                                        continue;
                                    }

                                    FileInfo newFile = new FileInfo(Path.Combine(TargetDirectory, entryName));
                                    // Nested entries need their folder created before extraction
                                    // can write the file there.
                                    if (!newFile.Directory.Exists)
                                    {
                                        newFile.Directory.Create();
                                    }

                                    // Passing true overwrites an existing file of the same name.
                                    entry.ExtractToFile(Path.Combine(TargetDirectory, entryName), true);
                                }
                                catch (Exception ex)
                                {
                                    // Ignore
                                }
                            }
                        }
                    }
                }
                catch (IOException ex) 
                {
                    // IOException is caught before the general handler so file problems count as a
                    // warning rather than a failure.
                    retVal = 2;
                    Console.WriteLine("Advarsel: " + ex.Message);
                }
                catch (Exception ex) 
                {
                    retVal = -2;
                    Console.WriteLine("FEJL: " + ex.Message);
                    Console.WriteLine(" Parametre angivet:");
                    Console.WriteLine(oPrgArgStr);
                }
            }

            // Return Value: 0 = OK, -1 = Invalid arguments, 2 = IO warning, -2 = Fail.
            return retVal;
        }

        /// <summary>
        /// Each check after the first runs only while retVal is still true, so at most one message
        /// is added and ProgramMode is never lowercased when it is null or empty. The result is
        /// true only when the mode is zip or unzip and that mode's required values are all
        /// non-empty.
        /// </summary>
        public static bool ValidateArgs(List<string> errorList)
        {
            bool retVal = true;

            if (String.IsNullOrEmpty(ProgramMode))
            {
                retVal = false;
                errorList.Add("FEJL: Mangler værdi for parameter \"/mode:\".");
            }

            if (retVal && (!ProgramMode.ToLower().Equals("zip")) && (!ProgramMode.ToLower().Equals("unzip")))
            {
                retVal = false;
                errorList.Add("FEJL: Forkert værdi for parameter \"/mode:\". (Angivet: " + ProgramMode + ")");
            }

            if (retVal && (ProgramMode.ToLower().Equals("zip")))
            {
                // The filter is required for both modes.
                if (String.IsNullOrEmpty(ZipFileName) || 
                    String.IsNullOrEmpty(SourceDirectory) ||
                    String.IsNullOrEmpty(FileFilter))
                {
                    retVal = false;
                    errorList.Add("FEJL: Mangler en eller flere parametre for Zip mode");
                }
            }

            if (retVal && (ProgramMode.ToLower().Equals("unzip")))
            {
                // Unzip needs TargetDirectory in place of SourceDirectory, since the archive is
                // read from there and extracted into it.
                if (String.IsNullOrEmpty(ZipFileName) || 
                    String.IsNullOrEmpty(TargetDirectory) ||
                    String.IsNullOrEmpty(FileFilter))
                {
                    retVal = false;
                    errorList.Add("FEJL: Mangler en eller flere parametre for UnZip mode");
                }
            }

            return retVal;
        }
    }
}
