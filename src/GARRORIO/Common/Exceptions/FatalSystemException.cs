/*
 * Defines a fatal-failure exception; each constructor but the serialization one passes the new
 * object to ExceptionLogging.Log once the base has stored the message and inner exception.
 */
using System;
using System.Runtime.Serialization;

namespace GARRORIO.Common.Exceptions {
 
  [Serializable]
  public class FatalSystemException : GARRORIOBaseException {

    public FatalSystemException() {
      ExceptionLogging.Log(this);
    }

    public FatalSystemException(string message)
        : base(message) {
      ExceptionLogging.Log(this);
    }

    public FatalSystemException(string message, Exception innerException)
        : base(message, innerException) {
      ExceptionLogging.Log(this);
    }

    /// <summary>
    /// Deserializing does not log, so a rebuilt copy is not recorded again.
    /// </summary>
    public FatalSystemException(SerializationInfo serializationInfo,
                                  StreamingContext streamingContext)
        : base(serializationInfo, streamingContext) {
    }

  }  // class FatalSystemException

  
}  // namespace GARRORIO.Common.Exceptions
