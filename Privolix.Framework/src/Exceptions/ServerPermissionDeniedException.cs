/*
 * Defines an exception for a server refusing permission. Every constructor passes its arguments
 * straight to Exception and adds no fields of its own.
 */
using System;
using System.Runtime.Serialization;
using System.Reflection;

namespace Privolix.Framework.Exceptions
{
    [Serializable(), Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class ServerPermissionDeniedException : Exception
    {
        public ServerPermissionDeniedException()
        {
        }

        public ServerPermissionDeniedException(string message) : base(message)
        {
        }

        public ServerPermissionDeniedException(string message, Exception inner) : base(message, inner)
        {
        }

        /// <summary>
        /// Lets deserialization rebuild the exception from SerializationInfo. This matches the
        /// Serializable attribute above.
        /// </summary>
        protected ServerPermissionDeniedException(SerializationInfo info, StreamingContext context):base(info,context)
	    {
	    }
    }
}
