/*
 * Holds one log record. Callers set fields such as message, category, severity and priority, and
 * both constructors gather facts about the running process at creation time. Extended properties
 * live in a dictionary created on first use, which callers, AddStackTrace and GetCategoryId share.
 * Error messages build up newest-first in a StringBuilder. The class can be serialized, uses
 * logEntry as its XML root name, is marked as a management instrumentation event, maps its
 * severity to an event-log entry type and can be copied with Clone.
 */
using System;
using System.Text;
using System.Collections;
using System.Globalization;
using System.Diagnostics;
using System.Threading;
using System.Management.Instrumentation;
using System.Xml.Serialization;
using GARRORIO.Common.Logging;

namespace GARRORIO.Common
{
  [Serializable]
  [XmlRootAttribute("logEntry")]
  [InstrumentationClass(InstrumentationType.Event)]
  public class GARRORIOLogEntry: ICloneable
  {
    private string message = string.Empty;
    private string title = string.Empty;
    private string category = string.Empty;
    private int eventId;
    private LogSeverity severity;

    private string machineName = string.Empty;

    /// <summary>
    /// Stays -1 until a caller sets Priority.
    /// </summary>
    private int priority = -1;

    /// <summary>
    /// Placeholder only: both constructors overwrite it with DateTime.Now.
    /// </summary>
    private DateTime timeStamp = DateTime.MaxValue;
    private StringBuilder errorMessages;
    private IDictionary extendedProperties;
    private string appDomainName;
    private string processId;
    private string processName;
    private string threadName;
    private string win32ThreadId;

    /// <summary>
    /// Warning and Error map to the entry types of the same name; any other severity becomes
    /// Information.
    /// </summary>
    public EventLogEntryType GetEventLogEntryType()
    {
      switch (Severity)
      {
        case LogSeverity.Warning:
          return EventLogEntryType.Warning;
        case LogSeverity.Error:
          return EventLogEntryType.Error;
        default:
          return EventLogEntryType.Information;
      }
    } 

    public GARRORIOLogEntry()
    {
      this.CollectIntrinsticProperties();
    }

    /// <summary>
    /// The fields are set before the process facts are collected, and the timestamp is taken at
    /// construction. A null message throws NullReferenceException from ToString.
    /// </summary>
    public GARRORIOLogEntry(object message, string category, int priority, int eventId, LogSeverity severity, string title,
                      IDictionary properties)
    {
      Message = message.ToString();
      Priority = priority;
      Category = category;
      EventId = eventId;
      Severity = severity;
      Title = title;
      ExtendedProperties = properties;
      this.CollectIntrinsticProperties();
    }

    public string Message
    {
      get { return message; }
      set { message = value; }
    }

    public string Category
    {
      get 
      {
        // A null category, for example one assigned through the setter, reads back as an empty
        // string.
        if (category == null)
          return "";
        else
          return category; 
      }
      set { category = value; }
    }

    public int Priority
    {
      get { return priority; }
      set { priority = value; }
    }

    public int EventId
    {
      get { return eventId; }
      set { eventId = value; }
    }

    /// <summary>
    /// Severity is excluded from instrumentation; LoggedSeverity exposes the same value as an int.
    /// </summary>
    [IgnoreMember]
    public LogSeverity Severity
    {
      get { return severity; }
      set { severity = value; }
    }

    public int LoggedSeverity
    {
      get { return (int) severity; }
      // The int is written as invariant decimal text and parsed back, so 2 becomes the LogSeverity
      // whose underlying value is 2. Enum.Parse also accepts a number that has no named member.
      set { severity = (LogSeverity) Enum.Parse(typeof (LogSeverity), value.ToString(CultureInfo.InvariantCulture)); }
    }

    public string Title
    {
      get { return title; }
      set { title = value; }
    }

    public DateTime TimeStamp
    {
      get { return timeStamp; }
      set { timeStamp = value; }
    }

    public string MachineName
    {
      get { return machineName; }
      set { machineName = value; }
    }

    public string AppDomainName
    {
      get { return appDomainName; }
      set { appDomainName = value; }
    }

    public string ProcessId
    {
      get { return processId; }
      set { processId = value; }
    }

    public string ProcessName
    {
      get { return processName; }
      set { processName = value; }
    }

    public string ManagedThreadName
    {
      get { return threadName; }
      set { threadName = value; }
    }

    public string Win32ThreadId
    {
      get { return win32ThreadId; }
      set { win32ThreadId = value; }
    }

    [IgnoreMember]
    public IDictionary ExtendedProperties
    {
      get
      { 
        // The dictionary is created on first read, so the getter never returns null, even after
        // null has been assigned through the setter.
        if (extendedProperties == null)
          extendedProperties = new Hashtable();
        
        return extendedProperties; 
      }
      set { extendedProperties = value; }
    }

    public string TimeStampString
    {
      // Uses the current culture, so the same timestamp can give different text under different
      // regional settings.
      get { return TimeStamp.ToString(CultureInfo.CurrentCulture); }
    }

    #region ICloneable Members

    /// <summary>
    /// Copies through the properties, so a null category comes out as an empty string.
    /// Win32ThreadId and error messages are not copied: the clone keeps the thread id its own
    /// constructor collected and starts with no error messages.
    /// </summary>
    public object Clone()
    {
      GARRORIOLogEntry clone = new GARRORIOLogEntry();
      clone.Message = Message;
      clone.Category = Category;
      clone.EventId = EventId;
      clone.Title = Title;
      clone.Severity = Severity;
      clone.Priority = Priority;
      clone.TimeStamp = TimeStamp;
      clone.MachineName = MachineName;
      clone.AppDomainName = AppDomainName;
      clone.ProcessId = ProcessId;
      clone.ProcessName = ProcessName;
      clone.ManagedThreadName = ManagedThreadName;

      // Reads the field rather than the property, so an entry whose dictionary was never created
      // passes none to the clone. A Hashtable clone is shallow: the keys are separate, but the
      // values are shared objects.
      if (extendedProperties is ICloneable)
        clone.ExtendedProperties = (IDictionary) ((ICloneable) extendedProperties).Clone();

      return clone;
    }

    #endregion

    /// <summary>
    /// Each message is inserted at the front with two line breaks after it. Adding "a" then "b"
    /// gives b, blank line, a, blank line, so the newest message comes first.
    /// </summary>
    public virtual void AddErrorMessage(string message)
    {
      if (errorMessages == null)
        errorMessages = new StringBuilder();

      errorMessages.Insert(0, Environment.NewLine);
      errorMessages.Insert(0, Environment.NewLine);
      errorMessages.Insert(0, message);
    }

    /// <summary>
    /// Null until AddErrorMessage has been called at least once.
    /// </summary>
    public string ErrorMessages
    {
      get
      {
        if (errorMessages == null)
          return null;
        return errorMessages.ToString();
      }
    }

    /// <summary>
    /// Finds the key categoryid, ignoring case, and returns its value as a short. A missing value
    /// gives 0. So does a value that is not an invariant integer, such as "4.5", and one outside
    /// the short range, such as "70000", which passes TryParse but overflows in Convert.ToInt16. A
    /// key that is not a string fails the foreach cast and also gives 0, because every exception is
    /// swallowed.
    /// </summary>
    public short GetCategoryId()
    {
      short retVal = 0;
      try
      {
        if (ExtendedProperties == null)
          return retVal;

        object propValue = null;
        foreach (string key in ExtendedProperties.Keys)

          if (String.Compare(key, "categoryid", true, CultureInfo.InvariantCulture) == 0)
          {
            propValue = ExtendedProperties[key];
            break;
          }
        double result;
        if (propValue != null && double.TryParse(propValue.ToString(), NumberStyles.Integer,
                                                 CultureInfo.InvariantCulture, out result))
          retVal = Convert.ToInt16(propValue, CultureInfo.InvariantCulture);
      }
      catch
      {
      }
      return retVal;
    }

    /// <summary>
    /// Each value is read in its own try block, so one failure leaves a marker text in that field
    /// while the others are still collected. ManagedThreadName is null for a thread that has no
    /// name.
    /// </summary>
    private void CollectIntrinsticProperties()
    {
      TimeStamp = DateTime.Now;

      try
      {
          MachineName = Environment.MachineName;
      }
      catch (Exception)
      {
        MachineName = "<ERROR getting machinename>";
      }

      try
      {
        appDomainName = AppDomain.CurrentDomain.FriendlyName;
      }
      catch (Exception)
      {
        appDomainName = "<ERROR getting appDomainName>";
      }

      try
      {
        processId = NativeMethods.GetCurrentProcessId().ToString(NumberFormatInfo.InvariantInfo);
      }
      catch (Exception)
      {
        processId = "<ERROR getting processId>";
      }

      try
      {
        processName = GetProcessName();
      }
      catch (Exception)
      {
        processName = "<ERROR getting processName>";
      }

      try
      {
        threadName = Thread.CurrentThread.Name;
      }
      catch (Exception)
      {
        threadName = "<ERROR getting threadName>";
      }

      try
      {
        win32ThreadId = NativeMethods.GetCurrentThreadId().ToString(NumberFormatInfo.InvariantInfo);
      }
      catch (Exception)
      {
        win32ThreadId = "<ERROR getting win32ThreadId>";
      }
    }

    /// <summary>
    /// The native calls write into a buffer with room for 1024 characters, and whatever they wrote
    /// there is returned.
    /// </summary>
    internal static string GetProcessName()
    {
      StringBuilder sBuilder = new StringBuilder(1024);
      NativeMethods.GetModuleFileName(NativeMethods.GetModuleHandle(null), sBuilder, sBuilder.Capacity);
      return sBuilder.ToString();
    }

    /// <summary>
    /// Uses Add, so calling this twice on one entry, or on a dictionary that already holds
    /// StackTrace, throws. Passing true asks for file and line information in the captured frames.
    /// </summary>
    public void AddStackTrace()
    {
      DebugUtils du = new DebugUtils();

      ExtendedProperties.Add("StackTrace", du.GetStackTraceWithSourceInfo(new StackTrace(true)));

    }
  }
}
