using System;
using System.Runtime.Serialization;

namespace GARRORIO.Common.Exceptions {
 
  /// <summary>
  /// An automation file's action that cannot be carried out on the dialog shown.
  /// </summary>
  [Serializable]
  public class AutomationException : GARRORIOBaseException {

    public AutomationException() {
      ExceptionLogging.Log(this);
    }

    public AutomationException(string message)
        : base(message) {
      ExceptionLogging.Log(this);
    }

    public AutomationException(string message, Exception innerException)
        : base(message, innerException) {
      ExceptionLogging.Log(this);
    }

    /// <summary>
    /// No logging on deserialization.
    /// </summary>
    public AutomationException(SerializationInfo serializationInfo,
                                  StreamingContext streamingContext)
        : base(serializationInfo, streamingContext) {
    }

  }  // class AutomationException
}  // namespace GARRORIO.Common.Exceptions
