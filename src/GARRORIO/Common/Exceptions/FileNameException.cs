using System;
using System.Runtime.Serialization;

namespace GARRORIO.Common.Exceptions {
 
  /// <summary>
  /// A database file name with characters that are not allowed in a file name.
  /// </summary>
  [Serializable]
  public class FileNameException : GARRORIOBaseException {

    public FileNameException() {
      ExceptionLogging.Log(this);
    }

    public FileNameException(string message)
        : base(message) {
      ExceptionLogging.Log(this);
    }

    public FileNameException(string message, Exception innerException)
        : base(message, innerException) {
      ExceptionLogging.Log(this);
    }

    /// <summary>
    /// No logging on deserialization.
    /// </summary>
    public FileNameException(SerializationInfo serializationInfo,
                                  StreamingContext streamingContext)
        : base(serializationInfo, streamingContext) {
    }

  }  // class FileNameException
}  // namespace GARRORIO.Common.Exceptions
