/*
 * Exception type for an invalid authorization code; it adds no members of its own and passes any
 * message and inner exception straight to Exception.
 */
using System;
using System.Runtime.Serialization;

namespace Veldalin.Api.OAuth
{
    public class InvalidAuthCodeException : Exception
    {
        public InvalidAuthCodeException()
        {
        }

        public InvalidAuthCodeException(string message) : base(message)
        {
        }

        public InvalidAuthCodeException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Serialization constructor, used when an instance is rebuilt from serialized data.
        /// </summary>
        protected InvalidAuthCodeException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
