/*
 * Defines a self-logging exception whose three public constructors call ExceptionLogging.Log; its
 * serialization constructor is protected, unlike those in several sibling classes.
 */
using System;
using System.Runtime.Serialization;

namespace GARRORIO.Common.Exceptions {
 
  [Serializable]
  public class PostconditionException : GARRORIOBaseException {

    public PostconditionException() {
      ExceptionLogging.Log(this);
    }

    public PostconditionException(string message)
        : base(message) {
      ExceptionLogging.Log(this);
    }

    public PostconditionException(string message, Exception innerException)
        : base(message, innerException) {
      ExceptionLogging.Log(this);
    }

    /// <summary>
    /// Being protected, this is reachable by the runtime's serialization and by derived classes,
    /// not by ordinary callers.
    /// </summary>
    protected PostconditionException(SerializationInfo serializationInfo,
                                  StreamingContext streamingContext)
        : base(serializationInfo, streamingContext) {
    }

  }  // class PostconditionException
}  // namespace GARRORIO.Common.Exceptions
