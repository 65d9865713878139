using System;
using System.IO;
using System.Text;
using GARRORIO.Framework.Interface;

namespace GARRORIO.Framework.Classes
{
    /// <summary>
    /// Værktøjernes fælles hovedprogram (FendaVo, LorroLor), som PriviLin's Main: Setup, DeployDatamart
    /// pr. datamart, EndUp, statusteksten i konsollen og exitkoden.
    /// </summary>
    /// <typeparam name="T">Værktøjet, en IUtility med en offentlig konstruktør uden parametre.</typeparam>
    public static class UtilityProgram<T> where T : IUtility, new()
    {
        /// <summary>
        /// Afvikler værktøjet. Exitkoden er den laveste status fra Setup, DeployDatamart og EndUp:
        /// 0 eller mere er ok, negativ er fejl (-2 fejl i argumenterne eller ved opstarten, -1 fejl i
        /// afviklingen, -3 en uhåndteret fejl).
        /// </summary>
        public static int RunMain(string[] args)
        {
            int result = 0;
            T utility = default(T);
            string programName = typeof(T).Name;
            string debugFileFullName = string.Empty;
            // BaseUtility's EndUp bygger StatusText og DebugText forfra, så programmets egne linjer
            // samles her og tilføjes bagefter.
            StringBuilder runText = new StringBuilder();

            try
            {
                utility = new T();
                programName = utility.ThisProgramName;
                debugFileFullName = LogFileName(programName, "");

                result = utility.Setup(args);
                if (utility.ApplicationArguments != null && utility.ApplicationArguments.AnyErrors)
                {
                    runText.AppendLine("FEJL i Setup(): " + utility.ApplicationArguments.Errors);
                    runText.AppendLine("Anvendelse:");
                    runText.AppendLine(programName + ".exe" + utility.ApplicationArguments.AppArgumentsUsages);
                    runText.AppendLine("Anvendte parametre:");
                    runText.AppendLine(utility.ApplicationArguments.SuppliedArgs);
                }
                else if (result >= 0)
                {
                    if (!string.IsNullOrEmpty(utility.ApplicationArguments.EDVDatabaseName))
                    {
                        debugFileFullName = LogFileName(programName, utility.ApplicationArguments.EDVDatabaseName + "_");
                    }

                    if (utility.DatamartList != null)
                    {
                        foreach (string datamart in utility.DatamartList)
                        {
                            // Den laveste status bevares, så en fejl i én datamart ikke skjules af den næste.
                            result = Math.Min(result, utility.DeployDatamart(datamart));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                runText.AppendLine("Uhåndteret fejl i afvikling af " + programName + ":");
                runText.AppendLine(e.Message);
                result = -3;
            }
            finally
            {
                if (utility != null)
                {
                    // Afslutning (log og status gemmes i EDV'en); ved fejl i argumenterne er der
                    // ingen forbindelse at afslutte.
                    if (utility.ApplicationArguments == null || !utility.ApplicationArguments.AnyErrors)
                    {
                        try
                        {
                            result = Math.Min(result, utility.EndUp());
                        }
                        catch (Exception e)
                        {
                            runText.AppendLine("Uhåndteret fejl i afslutning af " + programName + ":");
                            runText.AppendLine(e.Message);
                            result = -3;
                        }
                    }
                    utility.StatusText.Append(runText.ToString());
                    utility.DebugText.Append(runText.ToString());

                    // Visning af status oplysninger i Command Prompt (cmd) vinduet
                    if (utility.StatusText.Length > 0)
                    {
                        Console.WriteLine(utility.StatusText);
                    }

                    // Fejl, eller alt er ok i debug mode: print LogBatchNr og skriv diagnose informationerne til fil
                    bool debugMode = utility.ApplicationArguments != null && utility.ApplicationArguments.DebugMode;
                    if (result < 0 || debugMode)
                    {
                        Console.WriteLine(programName + " LogBatchNr=" + utility.LogBatchNr);
                        if (utility.DebugText.Length > 0)
                        {
                            AppendDataToFile(utility.DebugText.ToString(), debugFileFullName);
                        }
                    }
                }
                else
                {
                    Console.WriteLine(runText);
                }
            }

            return result;
        }

        /// <summary>
        /// Logfilen ved siden af programmet, f.eks. FendaVoAppLog_EDV_2024-03-05_141502.txt.
        /// </summary>
        private static string LogFileName(string programName, string edvPrefix)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, programName + "AppLog_" + edvPrefix + String.Format("{0:yyyy-MM-dd_HHmmss}", DateTime.Now)) + ".txt";
        }

        /// <summary>
        /// Tilføjer dataContent til sidst i filen; en fejl skrives kun i konsollen.
        /// </summary>
        private static void AppendDataToFile(string dataContent, string fileFullName)
        {
            try
            {
                if (string.IsNullOrEmpty(fileFullName))
                {
                    return;
                }
                string directoryName = Path.GetDirectoryName(fileFullName);
                if (!Directory.Exists(directoryName))
                {
                    Directory.CreateDirectory(directoryName);
                }
                using (StreamWriter streamWriter = File.AppendText(fileFullName))
                {
                    streamWriter.WriteLine(dataContent);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("FEJL ifm udskrivning til fil: \"" + fileFullName + "\"; " + e.Message);
            }
        }
    }
}
