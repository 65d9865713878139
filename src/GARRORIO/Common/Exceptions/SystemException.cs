/*
 * Defines a self-logging exception beneath GARRORIOBaseException, calling ExceptionLogging.Log
 * from every constructor except the serialization one.
 */
using System;
using System.Runtime.Serialization;

namespace GARRORIO.Common.Exceptions {
 
  [Serializable]
  public class SystemException : GARRORIOBaseException {

    public SystemException() {
      ExceptionLogging.Log(this);
    }

    public SystemException(string message)
        : base(message) {
      ExceptionLogging.Log(this);
    }

    public SystemException(string message, Exception innerException)
        : base(message, innerException) {
      ExceptionLogging.Log(this);
    }

    public SystemException(SerializationInfo serializationInfo,
                                  StreamingContext streamingContext)
        : base(serializationInfo, streamingContext) {
    }

  }  // class SystemException
}  // namespace GARRORIO.Common.Exceptions
