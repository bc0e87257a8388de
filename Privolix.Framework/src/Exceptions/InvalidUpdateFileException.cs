/*
 * Declares a serializable exception type that adds no members and passes each constructor's
 * arguments straight to System.Exception.
 */
namespace Privolix.Framework.Exceptions {
    using System;
    using System.Runtime.Serialization;
    
    [Serializable()]
    public class InvalidUpdateFileException : System.Exception
    {

        public InvalidUpdateFileException() 
        {
        }

        public InvalidUpdateFileException(string message) : base(message)
        {
        }

        public InvalidUpdateFileException(string message, Exception inner) : base(message, inner)
        {
        }

        /// <summary>
        /// Called by the formatter to rebuild the exception from serialized data; a [Serializable]
        /// exception without this constructor cannot be deserialized.
        /// </summary>
        protected InvalidUpdateFileException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
