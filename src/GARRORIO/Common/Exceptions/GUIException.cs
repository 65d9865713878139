/*
 * Defines a user-interface exception whose message, inner-exception and parameterless constructors
 * each call ExceptionLogging.Log on the new object; the serialization constructor does not.
 */
using System;
using System.Runtime.Serialization;

namespace GARRORIO.Common.Exceptions {
 
  [Serializable]
  public class GUIException : GARRORIOBaseException {

    public GUIException() {
      // Runs before any throw, so Log sees the object without a stack trace.
      ExceptionLogging.Log(this);
    }

    public GUIException(string message)
        : base(message) {
      ExceptionLogging.Log(this);
    }

    public GUIException(string message, Exception innerException)
        : base(message, innerException) {
      ExceptionLogging.Log(this);
    }

    public GUIException(SerializationInfo serializationInfo,
                                  StreamingContext streamingContext)
        : base(serializationInfo, streamingContext) {
    }

  }  // class GUIException
}  // namespace GARRORIO.Common.Exceptions
