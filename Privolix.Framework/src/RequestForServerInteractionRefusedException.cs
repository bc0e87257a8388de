using System;
using System.Runtime.Serialization;

namespace Privolix.Framework
{
    /// <summary>
    /// The user said he/she did not want to interact with the server.
    /// </summary>
    [Serializable]
    public class RequestForServerInteractionRefusedException : System.Exception
    {
        /// <summary>
        /// Initializes a new instance of the System.Qpm.Framework.RequestForServerInteractionRefusedException class.
        /// </summary>
        public RequestForServerInteractionRefusedException() : base() { }

        /// <summary>
        /// Initializes a new instance of the RequestForServerInteractionRefusedException class with a specified error message.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public RequestForServerInteractionRefusedException( string message ) : base( message ) { }

        /// <summary>
        /// Initializes a new instance of the RequestForServerInteractionRefusedException class with a specified error
        /// message and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception. </param>
        /// <param name="inner">
        /// The exception that is the cause of the current exception. If the innerException parameter
        /// is not null, the current exception is raised in a catch block that handles the inner exception.
        /// </param>
        public RequestForServerInteractionRefusedException( string message, System.Exception inner ) : base( message, inner ) { }
        /// <summary>
        /// Initializes a new instance of the RequestForServerInteractionRefusedException class with serialized data.
        /// </summary>
        /// <param name="info">The System.Runtime.Serialization.SerializationInfo that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The System.Runtime.Serialization.StreamingContext that contains contextual information about the source or destination.</param>
        protected RequestForServerInteractionRefusedException( SerializationInfo info, StreamingContext context ) : base( info, context )
        {
            m_Reason = (InteractionDeclined)info.GetValue( "Reason", typeof( InteractionDeclined ) );
        }

        /// <summary>
        /// Writes the reason with the exception's serialized data.
        /// </summary>
        public override void GetObjectData( SerializationInfo info, StreamingContext context )
        {
            base.GetObjectData( info, context );
            info.AddValue( "Reason", m_Reason );
        }

        /// <summary>
        /// Initializes a new instance of the RequestForServerInteractionRefusedException class with the given reason. 
        /// </summary>
        /// <param name="reason">The reason why the interaction was declined.</param>
        public RequestForServerInteractionRefusedException( InteractionDeclined reason )
        {
            // This constructor leaves Message at the default Exception text, so Reason is the only
            // cause carried.
            m_Reason = reason;
        }

        /// <summary>
        /// Gets or sets the associated reason why the request was declined.
        /// </summary>
        public InteractionDeclined Reason
        {
            get
            {
                return m_Reason;
            }
            // Settable after construction, so callers can attach a reason to an instance made by
            // another constructor.
            set
            {
                m_Reason = value;
            }
        }

        /// <summary>
        /// Instances built by the other constructors keep the default InteractionDeclined value,
        /// the enum member equal to zero.
        /// </summary>
        private InteractionDeclined m_Reason;
    }
}
