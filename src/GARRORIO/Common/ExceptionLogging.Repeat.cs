/*
 * Writes log entries through the Logger, either as a plain informational message or as an
 * exception with its details. For an exception, its type picks the severity. The type, message and
 * stack trace of the exception and of its first inner exception go into a context dictionary,
 * which becomes the entry's extended properties. The write runs with the current directory
 * switched to the startup folder. A failing write falls back to a second, simpler entry and then
 * to the console, so the exception overload does not pass a logging failure on to its caller.
 */
using System.Diagnostics;
using System.IO;

namespace GARRORIO.Common
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Runtime.Serialization.Formatters.Binary;
    using System.Windows.Forms;
    using Exceptions;
    using Logging;
    using Microsoft.Win32;

    public class ExceptionLogging
    {
        /// <summary>
        /// The private constructor keeps the class from being instantiated, so callers use only the
        /// static methods.
        /// </summary>
        private ExceptionLogging()
        {
        }

        /// <summary>
        /// Logs the specified message.
        /// </summary>
        /// <param name="message">The message.</param>
        public static void Log(string message)
        {
            GARRORIOLogEntry logEntry = new GARRORIOLogEntry();
            logEntry.Message = message;
            // Plain messages are logged as Information in the "Standard" category, with no
            // extended properties and no stack trace.
            logEntry.Category = "Standard";
            logEntry.Severity = LogSeverity.Information;
            Logger logger = new Logger();
            logger.Write(logEntry);
        }

        /// <summary>
        /// Logs the specified exception.
        /// </summary>
        /// <param name="exception">The exception.</param>
        public static void Log(Exception exception)
        {
            Hashtable extendedInfo = new Hashtable();
            // A fresh Hashtable starts empty, so the keys added by the overload below cannot clash
            // with anything already in it.
            Log(exception, extendedInfo);
        }

        /// <summary>
        /// Logs the specified exception.
        /// Vi gør det super simpelt og logger alt til det samme sted
        /// </summary>
        /// <param name="exception">The exception.</param>
        /// <param name="contextInfo">The context info.</param>
        public static void Log(Exception exception, IDictionary contextInfo)
        {
            GARRORIOLogEntry logEntry = new GARRORIOLogEntry();
            logEntry.Message = exception.Message;
            // The first matching type decides the severity. CouldNotConnectException, the
            // library's FormatException, GUIException and InUseException become Warning, while the
            // other listed types and any unlisted exception become Error. The category is
            // "Standard" in every branch, so a plain ArgumentException falls to the else and is
            // logged as Error.
            if (exception is CouldNotConnectException)
            {
                logEntry.Category = "Standard";
                logEntry.Severity = LogSeverity.Warning;
            }
            else if (exception is FatalSystemException)
            {
                logEntry.Category = "Standard";
                logEntry.Severity = LogSeverity.Error;
            }
            else if (exception is GARRORIO.Common.Exceptions.FormatException)
            {
                logEntry.Category = "Standard";
                logEntry.Severity = LogSeverity.Warning;
            }
            else if (exception is GUIException)
            {
                logEntry.Category = "Standard";
                logEntry.Severity = LogSeverity.Warning;
            }
            else if (exception is InUseException)
            {
                logEntry.Category = "Standard";
                logEntry.Severity = LogSeverity.Warning;
            }
            else if (exception is InvariantException)
            {
                logEntry.Category = "Standard";
                logEntry.Severity = LogSeverity.Error;
            }
            else if (exception is PostconditionException)
            {
                logEntry.Category = "Standard";
                logEntry.Severity = LogSeverity.Error;
            }
            else if (exception is PreconditionException)
            {
                logEntry.Category = "Standard";
                logEntry.Severity = LogSeverity.Error;
            }
            else if (exception is SecurityException)
            {
                logEntry.Category = "Standard";
                logEntry.Severity = LogSeverity.Error;
            }
            else if (exception is GARRORIO.Common.Exceptions.SQLException)
            {
                logEntry.Category = "Standard";
                logEntry.Severity = LogSeverity.Error;
            }
            else if (exception is GARRORIO.Common.Exceptions.SystemException)
            {
                logEntry.Category = "Standard";
                logEntry.Severity = LogSeverity.Error;
            }
            else
            {
                logEntry.Category = "Standard";
                logEntry.Severity = LogSeverity.Error;
            }

            // Only one level of inner exception is recorded, and deeper nested exceptions add no
            // keys.
            if (exception.InnerException != null)
            {
                contextInfo.Add("InnerException.Type", exception.InnerException.GetType().ToString());
                contextInfo.Add("InnerException.Message", exception.InnerException.Message);
                contextInfo.Add("InnerException.Source", exception.InnerException.Source);
                contextInfo.Add("InnerException.StackTrace", exception.InnerException.StackTrace);
            }

            // Keys are added with Add, which on a Hashtable throws when a key already exists. A
            // caller's dictionary must therefore not already hold these names, and the same
            // dictionary cannot go through this method twice.
            contextInfo.Add("Exception.Type", exception.GetType().ToString());
            contextInfo.Add("Exception.Message", exception.Message);
            contextInfo.Add("Exception.StackTrace", exception.StackTrace);

            logEntry.ExtendedProperties = contextInfo;
            logEntry.AddStackTrace();

            // The current directory is saved and then set to the startup folder, so any relative
            // path resolved while writing is taken from there. It is restored after the write and
            // any fallback.
            string activeAppDir = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(Application.StartupPath);

            try
            {
                Logger logger = new Logger();
                logger.Write(logEntry);
            }
            catch (Exception logEx)
            {
                // If writing fails, a second Information entry holds the logging error followed by
                // the original message, without extended properties. If that also fails, the same
                // text goes to the console and nothing is rethrown.
                try
                {
                    GARRORIOLogEntry logEntry2 = new GARRORIOLogEntry();
                    logEntry2.Message = "Error while logging '" + logEx.Message + "' .... " + logEntry.Message; 
                    logEntry2.Category = "Standard";
                    logEntry2.Severity = LogSeverity.Information;
                    Logger logger = new Logger();
                    logger.Write(logEntry2);
                }
                catch
                {
                    Console.WriteLine("Error while logging '" + logEx.Message + "' .... " + logEntry.Message);
                }
            }

            Directory.SetCurrentDirectory(activeAppDir);
        }
    }
}
