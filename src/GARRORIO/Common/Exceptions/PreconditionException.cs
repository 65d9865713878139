/*
 * Defines a self-logging exception; each public constructor hands the new object to
 * ExceptionLogging.Log after the base constructor has run.
 */
using System;
using System.Runtime.Serialization;

namespace GARRORIO.Common.Exceptions {
 
  [Serializable]
  public class PreconditionException : GARRORIOBaseException {

    public PreconditionException() {
      ExceptionLogging.Log(this);
    }

    public PreconditionException(string message)
        : base(message) {
      ExceptionLogging.Log(this);
    }

    public PreconditionException(string message, Exception innerException)
        : base(message, innerException) {
      ExceptionLogging.Log(this);
    }

    /// <summary>
    /// Protected, so only serialization or a subclass can call it, and it does not log.
    /// </summary>
    protected PreconditionException(SerializationInfo serializationInfo,
                                  StreamingContext streamingContext)
        : base(serializationInfo, streamingContext) {
    }

  }  // class PreconditionException
}  // namespace GARRORIO.Common.Exceptions
