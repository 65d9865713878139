/*
 * Defines an exception under GARRORIOBaseException that passes itself to ExceptionLogging.Log from
 * each constructor used in code.
 */
using System;
using System.Runtime.Serialization;

namespace GARRORIO.Common.Exceptions {
 
  [Serializable]
  public class InUseException : GARRORIOBaseException {

    public InUseException() {
      ExceptionLogging.Log(this);
    }

    public InUseException(string message)
        : base(message) {
      ExceptionLogging.Log(this);
    }

    public InUseException(string message, Exception innerException)
        : base(message, innerException) {
      ExceptionLogging.Log(this);
    }

    /// <summary>
    /// Deserialization skips logging, so an exception crossing a serialization boundary is logged
    /// only where it was first built.
    /// </summary>
    public InUseException(SerializationInfo serializationInfo,
                                  StreamingContext streamingContext)
        : base(serializationInfo, streamingContext) {
    }

  }  // class InUseException
}  // namespace GARRORIO.Common.Exceptions
