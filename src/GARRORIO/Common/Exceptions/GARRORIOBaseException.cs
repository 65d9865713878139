/*
 * Defines the common root for the GARRORIO exception classes; its constructors only forward to
 * Exception and do no logging, leaving that to each subclass.
 */
using System;
using System.Runtime.Serialization;

namespace GARRORIO.Common.Exceptions {
 
  [Serializable]
  public class GARRORIOBaseException : Exception {
    public GARRORIOBaseException() {
    }

    public GARRORIOBaseException(string message)
        : base(message) {
    }

    public GARRORIOBaseException(string message, Exception innerException)
        : base(message, innerException) {
    }

    /// <summary>
    /// Lets subclasses chain their serialization constructors to Exception.
    /// </summary>
    public GARRORIOBaseException(SerializationInfo serializationInfo,
                                  StreamingContext streamingContext)
        : base(serializationInfo, streamingContext) {
    }
  }  // class GARRORIOBaseException
}  // namespace GARRORIO.Common.Exceptions
