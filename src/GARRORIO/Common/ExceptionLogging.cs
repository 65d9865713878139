/*
 * Builds one log entry from either a plain message or an exception and writes it through Logger.
 * For an exception, its type picks the severity. Details of the exception, its first inner
 * exception and its innermost exception are added to the caller's dictionary, which then becomes
 * the entry's extended properties, and a stack trace is appended. The write runs with the working
 * directory switched to the application's startup folder and switched back afterwards. If the
 * write throws, a second, shorter entry is tried, and if that also fails the text goes to the
 * console.
 */
using System;
using System.Collections;
using GARRORIO.Common.Logging;
using GARRORIO.Common.Exceptions;

namespace GARRORIO.Common
{
  /// <summary>
  /// Static entry points that turn a message or an exception into one GARRORIOLogEntry and write it
  /// through Logger. The private constructor prevents instances.
  /// </summary>
  public class ExceptionLogging
  {
    private ExceptionLogging() { }

    /// <summary>
    /// Writes an Information entry in category Standard; no extended properties are set here.
    /// </summary>
    public static void Log(string message)
    {
      GARRORIOLogEntry logEntry = new GARRORIOLogEntry();
      logEntry.Message     = message;
      logEntry.Category    = "Standard";
      logEntry.Severity    = LogSeverity.Information;

      Logger logger = new Logger();
      logger.Write(logEntry);
    }
    /// <summary>
    /// Gives the detailed overload a new, empty Hashtable, so none of the keys it adds can collide
    /// with existing ones.
    /// </summary>
    public static void Log(Exception exception)
    {
      Hashtable properties = new Hashtable();
      Log(exception, properties);
    }

    /// <summary>
    /// contextInfo must be non-null and writable, and must not already hold any key this method
    /// adds, because each key goes in with Add, which throws on an existing key. The entry keeps
    /// this same dictionary, so afterwards the caller sees every added key, including StackTrace.
    /// </summary>
    public static void Log(Exception exception, IDictionary contextInfo)
    {
      GARRORIOLogEntry logEntry = new GARRORIOLogEntry();
      logEntry.Message =  exception.Message;
      // The checks run in this order and the first match wins. CouldNotConnectException,
      // FormatException, GUIException and InUseException give Warning. Every other type, including
      // the final else, gives Error. Every branch sets the category to Standard.
      if (exception is CouldNotConnectException)
      {
        logEntry.Category    = "Standard";
        logEntry.Severity    = LogSeverity.Warning;
      }
      else if(exception is FatalSystemException)
      {
        logEntry.Category    = "Standard";
        logEntry.Severity    = LogSeverity.Error;
      }
      else if(exception is Exceptions.FormatException)
      {
        logEntry.Category    = "Standard";
        logEntry.Severity    = LogSeverity.Warning;
      }
      else if(exception is GUIException)
      {
        logEntry.Category    = "Standard";
        logEntry.Severity    = LogSeverity.Warning;
      }
      else if(exception is InUseException)
      {
        logEntry.Category    = "Standard";
        logEntry.Severity    = LogSeverity.Warning;
      }
      else if(exception is InvariantException)
      {
        logEntry.Category    = "Standard";
        logEntry.Severity    = LogSeverity.Error;
      }
      else if(exception is PostconditionException)
      {
        logEntry.Category    = "Standard";
        logEntry.Severity    = LogSeverity.Error;
      }
      else if(exception is PreconditionException)
      {
        logEntry.Category    = "Standard";
        logEntry.Severity    = LogSeverity.Error;
      }
      else if(exception is SecurityException)
      {
        logEntry.Category    = "Standard";
        logEntry.Severity    = LogSeverity.Error;
      }
      else if(exception is SQLException)
      {
        logEntry.Category    = "Standard";
        logEntry.Severity    = LogSeverity.Error;
      }
      else if(exception is Exceptions.SystemException)
      {
        logEntry.Category    = "Standard";
        logEntry.Severity    = LogSeverity.Error;
      }
      else
      {
        logEntry.Category    = "Standard";
        logEntry.Severity    = LogSeverity.Error;
      }

      // The inner-exception keys appear only when there is an inner exception; the three
      // Exception.* keys below are added in every case.
      if (exception.InnerException!= null)
      {
        contextInfo.Add("InnerException.Type",        exception.InnerException.GetType().ToString());
        contextInfo.Add("InnerException.Message",     exception.InnerException.Message);
        contextInfo.Add("InnerException.Source",      exception.InnerException.Source);
        contextInfo.Add("InnerException.StackTrace",  exception.InnerException.StackTrace);

        // Starts two levels down. If A wraps B, B wraps C and C wraps D, then B is recorded above
        // and the loop walks from C to D, recording D as innermost. If A wraps B and B wraps C, C
        // is recorded without looping. If A wraps only B, there are no InnermostEx keys.
        Exception innermostEx = exception.InnerException.InnerException;

        while (innermostEx != null && innermostEx.InnerException != null)
        {
          innermostEx = innermostEx.InnerException;
          // Go to most inner exception
        }
        if (innermostEx != null)
        {
          contextInfo.Add("InnermostEx.Type",       innermostEx.GetType().ToString());
          contextInfo.Add("InnermostEx.Message",    innermostEx.Message);
          contextInfo.Add("InnermostEx.Source",     innermostEx.Source);
          contextInfo.Add("InnermostEx.StackTrace", innermostEx.StackTrace);
        }
      }
      contextInfo.Add("Exception.Type",                 exception.GetType().ToString());
      contextInfo.Add("Exception.Message",              exception.Message);
      contextInfo.Add("Exception.StackTrace",           exception.StackTrace);

      logEntry.ExtendedProperties = contextInfo;

      // Captures the stack of this logging call itself, not the exception's stack, and adds it
      // under the key StackTrace.
      logEntry.AddStackTrace();

      // HACK - change to startpath for at undgå fejl ved logging
      string currentDir = System.IO.Directory.GetCurrentDirectory();
      // The directory saved just above is restored after both write attempts.
      System.IO.Directory.SetCurrentDirectory(System.Windows.Forms.Application.StartupPath);

      try
      {
        Logger logger = new Logger();
        logger.Write(logEntry);
      }
      catch (Exception ex1)
      {
        // The fallback entry is Information even when the original was Error. It carries only the
        // two messages joined together, not the extended properties.
        try
        {
          GARRORIOLogEntry logEntry1 = new GARRORIOLogEntry();
          logEntry1.Message     = "Error while logging '" + ex1.Message + "' .... " + logEntry.Message;
          logEntry1.Category    = "Standard";
          logEntry1.Severity    = LogSeverity.Information;

          Logger logger = new Logger();
          logger.Write(logEntry1);

        }
        catch 
        {
          // Last resort, used when Logger cannot write at all.
          Console.WriteLine("Error while logging '" + ex1.Message + "' .... " + logEntry.Message);
        }
      }
      System.IO.Directory.SetCurrentDirectory(currentDir);
    }
  }
}
