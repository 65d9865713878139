using System;
using System.IO;
using ZenraRel;

namespace PriviLin
{
  internal class Program
  {
    [STAThread]
    public static int Main(string[] args)
    {
      int result = 0;
      SSRSUtils ssrsUtils = null;
      string debugFileFullName = string.Empty;

      try
      {
        debugFileFullName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SSRSUtilAppLog_" + $"{DateTime.Now:yyyy-MM-dd_HHmmss}") + ".txt";

        ssrsUtils = new SSRSUtils();

        result = ssrsUtils.Setup(args);
        if (result >= 0)
        {
          if (!string.IsNullOrEmpty(ssrsUtils.DatabaseEDV))
          {
            // The log name is rebuilt with the database name once Setup has read it; if Setup
            // fails, the name without it from before is kept.
            debugFileFullName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SSRSUtilAppLog_" + ssrsUtils.DatabaseEDV + "_" + $"{DateTime.Now:yyyy-MM-dd_HHmmss}") + ".txt";
          }

          foreach (string datamartWithReports in ssrsUtils.DatamartWithReportsList)
          {
            // A negative result is kept once seen, so an earlier failure is not overwritten by a
            // later success.
            int datamartResult = ssrsUtils.SetupDatamart(datamartWithReports);
            if (datamartResult > 0)
            {
              datamartResult = ssrsUtils.Run();
            }
            if (result >= 0)
            {
              result = datamartResult;
            }
          }
        }
      }
      catch (Exception e)
      {
        ssrsUtils.StatusText.AppendLine("Uhåndteret fejl i afvikling af SSRSUtilApp:");
        ssrsUtils.StatusText.AppendLine(e.Message);

        // -3 marks an unhandled exception, which makes the finally block print the batch number
        // and write the debug text.
        result = -3;
      }
      finally
      {
        // Lukning af alle åbne ConnectionObjecter (databaser), samt initialisering og opdatering af DebugLog
        ssrsUtils.EndUp();

        // Visning af status oplysninger i Command Prompt (cmd) vinduet
        if (ssrsUtils.StatusText.Length > 0)
        {
          Console.WriteLine(ssrsUtils.StatusText);
        }

        // Fejl, print LogBatchNr
        if (result < 0)
        {
          Console.WriteLine(ssrsUtils.ThisProgramName + " LogBatchNr=" + ssrsUtils.LogBatchNr);
          // Skrivning af diagnose informationer til fil, hvis der findes nogen
          if (ssrsUtils.DebugText.Length > 0)
          {
            AppendDataToFile(ssrsUtils.DebugText.ToString(), debugFileFullName);
          }
        }

        // Alt er ok, print LogBatchNr i verbose mode
        if (ssrsUtils.verboseMode && result >= 0)
        {
          Console.WriteLine(ssrsUtils.ThisProgramName + " LogBatchNr=" + ssrsUtils.LogBatchNr);
          // Skrivning af diagnose informationer til fil, hvis der findes nogen
          if (ssrsUtils.DebugText.Length > 0)
          {
            AppendDataToFile(ssrsUtils.DebugText.ToString(), debugFileFullName);
          }
        }

      }

      // An exit status of 1 from the last step is reported to the shell as 10; every other value,
      // including negative error codes, is returned unchanged.
      if (result == 1)
      {
        result = 10;
      }

      return result;
    }

    public static void AppendDataToFile(string dataContent, string fileFullName)
    {
      try
      {
        if (string.IsNullOrEmpty(fileFullName))
        {
          return;
        }

        var tempDirPath = System.IO.Path.GetDirectoryName(fileFullName);

        if (!System.IO.Directory.Exists(tempDirPath))
        {
          System.IO.Directory.CreateDirectory(tempDirPath);
        }

        // File.AppendText creates the file if needed and adds to it, so repeated calls within the
        // same second share one file.
        using (System.IO.StreamWriter streamWriter = File.AppendText(fileFullName))
        {
          streamWriter.WriteLine(dataContent);
          streamWriter.Close();
        }

      }
      catch (Exception e)
      {
        // Write errors are only printed, so logging can never change the exit code.
        Console.WriteLine("FEJL ifm udskrivning til fil: \"" + fileFullName + "\"; " + e.Message);
      }

    }
  }
}
