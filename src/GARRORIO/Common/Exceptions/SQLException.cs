/*
 * Defines a database-error exception that, beyond logging itself, logs every exception in the
 * chain of inner exceptions it wraps.
 */
using System;
using System.Runtime.Serialization;

namespace GARRORIO.Common.Exceptions {
 
  [Serializable]
  public class SQLException : GARRORIOBaseException {

    public SQLException() {
      ExceptionLogging.Log(this);
    }

    public SQLException(string message)
        : base(message) {
      ExceptionLogging.Log(this);
    }

    public SQLException(string message, Exception innerException)
        : base(message, innerException) {
      ExceptionLogging.Log(this);
      // Walks InnerException links until null: wrapping A, whose inner is B, makes three Log calls
      // (this, A, B); a null innerException gives just one.
      Exception ex = innerException;
      while (ex != null) {
        ExceptionLogging.Log(ex);
        ex = ex.InnerException;
      }
    }

    protected SQLException(SerializationInfo serializationInfo,
                                  StreamingContext streamingContext)
        : base(serializationInfo, streamingContext) {
    }
  }  // class SQLException
}  // namespace GARRORIO.Common.Exceptions
