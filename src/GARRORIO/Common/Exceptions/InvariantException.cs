/*
 * Defines an exception that logs itself via ExceptionLogging.Log in its message, inner-exception
 * and parameterless constructors.
 */
using System;
using System.Runtime.Serialization;

namespace GARRORIO.Common.Exceptions {
 
  [Serializable]
  public class InvariantException : GARRORIOBaseException {

    public InvariantException() {
      ExceptionLogging.Log(this);
    }

    public InvariantException(string message)
        : base(message) {
      ExceptionLogging.Log(this);
    }

    /// <summary>
    /// The base call stores message and innerException before Log runs, so the logged object
    /// already carries both.
    /// </summary>
    public InvariantException(string message, Exception innerException)
        : base(message, innerException) {
      ExceptionLogging.Log(this);
    }

    public InvariantException(SerializationInfo serializationInfo,
                                  StreamingContext streamingContext)
        : base(serializationInfo, streamingContext) {
    }

  }  // class InvariantException
}  // namespace GARRORIO.Common.Exceptions
