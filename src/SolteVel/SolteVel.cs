/*
 * Drives the manager as a console program. It builds a timestamped log path in the application's
 * base directory and calls Setup with the command-line arguments. Only when Setup returns 0 does
 * it call DeployPS1. Failures from either step are printed to the console and, with the manager's
 * log, appended to the log file through AppendDataToFile. A successful run writes the log only in
 * debug mode. The returned int is the process exit code.
 */
using System;
using System.IO;

namespace SolteVel
{
    class SolteVel
    {
        static int Main(string[] args)
        {
            int result = 0;
            // Starts empty so that, if an exception is thrown before a path is built,
            // AppendDataToFile in the catch block returns without writing anything.
            string logFileFullName = "";
            try
            {
                
                // This first name is the one used when Setup fails or when no database name is
                // set.
                logFileFullName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"PS1UtilAppLog_" + String.Format("{0:yyyy-MM-dd_HHmmss}", DateTime.Now)) + ".txt";
                RensaRix.GARRORIO_PS1UtilManager garrorio_PS1UtilManager = new RensaRix.GARRORIO_PS1UtilManager();
                result = garrorio_PS1UtilManager.Setup(args);
                if (result == 0)
                {
                    // Update logFileFullName with EDVDatabaseName if Set:
                    if (!String.IsNullOrEmpty(garrorio_PS1UtilManager.appArguments.EDVDatabaseName))
                    {
                        // DateTime.Now is read again here, so this timestamp can differ slightly
                        // from the one in the first name.
                        logFileFullName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"PS1UtilAppLog_" + garrorio_PS1UtilManager.appArguments.EDVDatabaseName + "_" + String.Format("{0:yyyy-MM-dd_HHmmss}", DateTime.Now)) + ".txt";
                    }

                    result = garrorio_PS1UtilManager.DeployPS1();

                    // Only negative results count as failure; zero and positive results take the
                    // success branch.
                    if (result < 0)
                    {
                        Console.WriteLine(garrorio_PS1UtilManager.ReportErrors());
                        AppendDataToFile(garrorio_PS1UtilManager.ReportErrors(), logFileFullName);
                        AppendDataToFile(garrorio_PS1UtilManager.ReportLog(), logFileFullName);
                    }
                    else
                    {
                        if (garrorio_PS1UtilManager.appArguments.DebugMode)
                        {
                            Console.WriteLine(garrorio_PS1UtilManager.ThisProgramName + " LogBatchNr=" + garrorio_PS1UtilManager.LogBatchNr);
                            AppendDataToFile(garrorio_PS1UtilManager.ReportLog(), logFileFullName);
                        }
                    }
                }
                else
                {
                    // Setup returned nonzero, so DeployPS1 is skipped and Setup's result becomes
                    // the exit code.
                    Console.WriteLine(garrorio_PS1UtilManager.ReportErrors());
                    AppendDataToFile(garrorio_PS1UtilManager.ReportErrors(), logFileFullName);
                    AppendDataToFile(garrorio_PS1UtilManager.ReportLog(), logFileFullName);
                }

            }
            catch (Exception ex)
            {
                // Any exception from Setup, DeployPS1 or the reporting calls maps to exit code -2.
                result = -2;
                AppendDataToFile("FEJL: " + ex.Message, logFileFullName);
            }
            return result;
        }

        /// <summary>
        /// Tilføjer dataContent til sidst i filen
        /// </summary>
        /// <param name="dataContent"></param>
        /// <param name="fileFullName"></param>
        public static void AppendDataToFile(string dataContent, string fileFullName)
        {
            try
            {
                // With no known path, nothing is written.
                if (String.IsNullOrEmpty(fileFullName))
                {
                    return;
                }
                string directoryName = Path.GetDirectoryName(fileFullName);
                if (!Directory.Exists(directoryName))
                {
                    Directory.CreateDirectory(directoryName);
                }
                // File.AppendText creates the file if it is missing, so repeated calls add one
                // line-terminated block each.
                using (StreamWriter sw = File.AppendText(fileFullName))
                {
                    sw.WriteLine(dataContent);
                    sw.Close();
                }
            }
            catch (Exception ex)
            {
                // Write failures only reach the console, so logging never changes the exit code
                // Main returns.
                Console.WriteLine("FEJL ifm udskrivning til fil: \"" + fileFullName + "\"; " + ex.Message);
            }
        }
    }
}
