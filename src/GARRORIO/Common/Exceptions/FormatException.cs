/*
 * Defines a format exception that logs itself through ExceptionLogging.Log whenever it is
 * constructed in code.
 */
using System;
using System.Runtime.Serialization;

namespace GARRORIO.Common.Exceptions {
 
  [Serializable]
  public class FormatException : GARRORIOBaseException {

    public FormatException() {
      ExceptionLogging.Log(this);
    }

    public FormatException(string message)
        : base(message) {
      ExceptionLogging.Log(this);
    }

    public FormatException(string message, Exception innerException)
        : base(message, innerException) {
      ExceptionLogging.Log(this);
    }

    public FormatException(SerializationInfo serializationInfo,
                                  StreamingContext streamingContext)
        : base(serializationInfo, streamingContext) {
    }

  }  // class FormatException
}  // namespace GARRORIO.Common.Exceptions
