/*
 * Defines a self-logging exception that CouldNotConnectException builds on; derived constructors
 * run these first, so their own Log call is a second one.
 */
using System;
using System.Runtime.Serialization;

namespace GARRORIO.Common.Exceptions {
 
  [Serializable]
  public class SecurityException : GARRORIOBaseException {

    public SecurityException() {
      ExceptionLogging.Log(this);
    }

    public SecurityException(string message)
        : base(message) {
      ExceptionLogging.Log(this);
    }

    public SecurityException(string message, Exception innerException)
        : base(message, innerException) {
      ExceptionLogging.Log(this);
    }

    /// <summary>
    /// Protected, so CouldNotConnectException can chain to it while other callers cannot.
    /// </summary>
    protected SecurityException(SerializationInfo serializationInfo,
                                  StreamingContext streamingContext)
        : base(serializationInfo, streamingContext) {
    }

  }  // class SecurityException
}  // namespace GARRORIO.Common.Exceptions
