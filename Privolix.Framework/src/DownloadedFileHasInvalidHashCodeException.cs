/*
 * Exception thrown once a merged download file fails its whole-file hash check;
 * AssembleAndVerifyDownloadedFile catches it to clear the file and packet completion state, then
 * rethrows it.
 */
using System;
using System.Runtime.Serialization;
using Privolix.Framework.Properties;

namespace Privolix.Framework
{
    [Serializable]
    public class DownloadedFileHasInvalidHashCodeException : Exception
    {
        public DownloadedFileHasInvalidHashCodeException() 
            : base()
        {
        }

        public DownloadedFileHasInvalidHashCodeException(string message) 
            : base(message)
        {
        }

        public DownloadedFileHasInvalidHashCodeException(
            string message, Exception inner) 
            : base(message, inner)
        {
        }

        /// <summary>
        /// Serialization constructor that hands the stored state to Exception's own.
        /// </summary>
        protected DownloadedFileHasInvalidHashCodeException(
          SerializationInfo info, StreamingContext context) 
            : base(info, context)
        {
        }
    }
}
