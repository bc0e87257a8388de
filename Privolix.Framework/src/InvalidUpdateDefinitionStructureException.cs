using System;
using System.Runtime.Serialization;

namespace Privolix.Framework
{
    /// <summary>
    /// A structural problem was found in the update definition.
    /// </summary>
    [Serializable]
    public class InvalidUpdateDefinitionStructureException : System.Exception
    {
        /// <summary>
        /// Initializes a new instance of the System.Qpm.Framework.InvalidUpdateDefinitionStructureException class.
        /// </summary>
        public InvalidUpdateDefinitionStructureException() : base() { }

        /// <summary>
        /// Initializes a new instance of the InvalidUpdateDefinitionStructureException class with a specified error message.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public InvalidUpdateDefinitionStructureException( string message ) : base( message ) { }

        /// <summary>
        /// Initializes a new instance of the InvalidUpdateDefinitionStructureException class with a specified error
        /// message and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception. </param>
        /// <param name="inner">
        /// The exception that is the cause of the current exception. If the innerException parameter
        /// is not null, the current exception is raised in a catch block that handles the inner exception.
        /// </param>
        public InvalidUpdateDefinitionStructureException( string message, System.Exception inner ) : base( message, inner ) { }

        /// <summary>
        /// Initializes a new instance of the InvalidUpdateDefinitionStructureException class with serialized data.
        /// </summary>
        /// <param name="info">The System.Runtime.Serialization.SerializationInfo that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The System.Runtime.Serialization.StreamingContext that contains contextual information about the source or destination.</param>
        protected InvalidUpdateDefinitionStructureException( SerializationInfo info, StreamingContext context ) : base( info, context ) { }
    }

    /// <summary>
    /// Cannot reach the server to do the activity
    /// </summary>
    [Serializable]
    public class CannotReachServerException : System.Exception
    {
        /// <summary>
        /// Initializes a new instance of the System.Qpm.Framework.CannotReachServerException class.
        /// </summary>
        public CannotReachServerException() : base() { }

        /// <summary>
        /// Initializes a new instance of the CannotReachServerException class with a specified error message.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public CannotReachServerException( string message ) : base( message ) { }

        /// <summary>
        /// Initializes a new instance of the CannotReachServerException class with a specified error
        /// message and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception. </param>
        /// <param name="inner">
        /// The exception that is the cause of the current exception. If the innerException parameter
        /// is not null, the current exception is raised in a catch block that handles the inner exception.
        /// </param>
        public CannotReachServerException( string message, System.Exception inner ) : base( message, inner ) { }

        /// <summary>
        /// Initializes a new instance of the CannotReachServerException class with serialized data.
        /// </summary>
        /// <param name="info">The System.Runtime.Serialization.SerializationInfo that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The System.Runtime.Serialization.StreamingContext that contains contextual information about the source or destination.</param>
        protected CannotReachServerException( SerializationInfo info, StreamingContext context ) : base( info, context ) { }

    }
}
