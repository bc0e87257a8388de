/*
 * Defines an exception for invalid data sent to the server. Each constructor forwards its message,
 * inner exception or serialized data to Exception and adds no state.
 */
using System;
using System.Runtime.Serialization;

namespace Privolix.Framework
{
    [Serializable]
    public class InvalidDataSentToServerException : Exception
    {
        public InvalidDataSentToServerException()
        {
        }

        public InvalidDataSentToServerException(string message) : base(message)
        {
        }

        public InvalidDataSentToServerException(string message, Exception inner) : base(message, inner)
        {
        }

        /// <summary>
        /// Restores the base Exception state when a serialized instance is read back.
        /// </summary>
        protected InvalidDataSentToServerException(
          SerializationInfo info,
          StreamingContext context) : base(info, context)
        {
        }
    }
}
