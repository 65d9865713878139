/*
 * Formats one entry as a header line plus one indented line per extended property, then appends it
 * to the log file.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;

namespace GARRORIO.Common.Logging
{
    /// <summary>
    /// Writes log entries to the program's log file, GARRORIO.log beside the program.
    /// </summary>
    public class Logger
    {
        public void Write(GARRORIOLogEntry logEntry)
        {
            StringBuilder text = new StringBuilder();
            // The header holds, in this order, the time, the severity in brackets, the category,
            // the process name, the process id and thread id joined by "/", and then the message.
            text.AppendLine(logEntry.TimeStampString + " [" + logEntry.Severity + "] " + logEntry.Category + " ("
                + logEntry.ProcessName + ", " + logEntry.ProcessId + "/" + logEntry.Win32ThreadId + "): " + logEntry.Message);
            if (logEntry.ExtendedProperties != null)
            {
                foreach (DictionaryEntry property in logEntry.ExtendedProperties)
                {
                    text.AppendLine("    " + property.Key + ": " + property.Value);
                }
            }
            // AppendAllText creates the file when it is missing, and it opens and closes the file
            // on each call.
            File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GARRORIO.log"), text.ToString());
        }
    }
}
