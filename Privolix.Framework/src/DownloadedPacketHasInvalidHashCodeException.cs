using System;
using System.Runtime.Serialization;
using Privolix.Framework.Properties;

namespace Privolix.Framework
{
    /// <summary>
    /// Thrown when a downloaded packet fails its hash check. WritePacketsToFileStream catches it
    /// to mark that packet for re-download.
    /// </summary>
    [Serializable]
    public class DownloadedPacketHasInvalidHashCodeException : Exception
    {
        public DownloadedPacketHasInvalidHashCodeException() 
            : base()
        {
        }

        public DownloadedPacketHasInvalidHashCodeException(string message) 
            : base(message)
        {
        }

        public DownloadedPacketHasInvalidHashCodeException(
            string message, Exception inner) 
            : base(message, inner)
        {
        }

        /// <summary>
        /// Needed to deserialize this [Serializable] exception.
        /// </summary>
        protected DownloadedPacketHasInvalidHashCodeException(
          SerializationInfo info, StreamingContext context) 
            : base(info, context)
        {
        }
    }
}
