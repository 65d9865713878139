/*
 * Defines a connection-failure exception beneath SecurityException whose code-built constructors
 * call ExceptionLogging.Log, so it is recorded when created, thrown or not.
 */
using System;
using System.Runtime.Serialization;

namespace GARRORIO.Common.Exceptions
{
    [Serializable]
    public class CouldNotConnectException : SecurityException
    {
        /// <summary>
        /// SecurityException's constructor, run first, calls Log too, so Log receives this object
        /// twice.
        /// </summary>
        public CouldNotConnectException()
        {
            ExceptionLogging.Log(this);
        }

        public CouldNotConnectException(string message) : base(message)
        {
            ExceptionLogging.Log(this);
        }

        public CouldNotConnectException(string message, Exception innerException) : base(message, innerException)
        {
            ExceptionLogging.Log(this);
        }

        public CouldNotConnectException(SerializationInfo serializationInfo,
            StreamingContext streamingContext) : base(serializationInfo, streamingContext)
        {
        }
    }
}
