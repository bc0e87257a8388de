using System;
using System.IO;
using System.Net;

namespace Privolix.Framework
{
    #region class WebServiceProxy

    /// <summary>
    /// Carries the framework's calls to the update server over plain HTTP. Each call posts the
    /// key and the data to Settings.ServerUrl followed by the call's name; the body is the key's
    /// length as four bytes, the key, then the data. The reply body is returned as it came.
    /// </summary>
    internal sealed class WebServiceProxy
    {
        #region class definition
        /// <summary>
        /// Settings holding the server address.
        /// </summary>
        private FrameworkSettings m_Settings;
        #endregion class definition

        #region constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="WebServiceProxy"/> class.
        /// </summary>
        /// <param name="settings">Settings holding the server address</param>
        internal WebServiceProxy(FrameworkSettings settings)
        {
            this.m_Settings = settings;
        }
        #endregion constructors

        #region class properties
        /// <summary>
        /// Gets the settings holding the server address.
        /// </summary>
        internal FrameworkSettings Settings
        {
            get { return this.m_Settings; }
        }
        #endregion class properties

        #region server calls
        internal byte[] GetInteractionKey(byte[] key, byte[] data)
        {
            return this.Post("GetInteractionKey", key, data);
        }

        internal byte[] UnlockInteractionKey(byte[] key, byte[] data)
        {
            return this.Post("UnlockInteractionKey", key, data);
        }

        internal byte[] CheckForUpdates(byte[] key, byte[] data)
        {
            return this.Post("CheckForUpdates", key, data);
        }

        internal byte[] GetUpdateInformation(byte[] key, byte[] data)
        {
            return this.Post("GetUpdateInformation", key, data);
        }

        internal byte[] GetUpdatePacket(byte[] key, byte[] data)
        {
            return this.Post("GetUpdatePacket", key, data);
        }

        internal byte[] PostMessage(byte[] key, byte[] data)
        {
            return this.Post("PostMessage", key, data);
        }

        /// <summary>
        /// Posts one call and returns the reply body.
        /// </summary>
        private byte[] Post(string callName, byte[] key, byte[] data)
        {
            using (MemoryStream body = new MemoryStream())
            {
                BinaryWriter writer = new BinaryWriter(body);
                writer.Write(key.Length);
                writer.Write(key);
                writer.Write(data);
                writer.Flush();
                using (WebClient client = new WebClient())
                {
                    return client.UploadData(new Uri(new Uri(this.m_Settings.ServerUrl), callName), body.ToArray());
                }
            }
        }
        #endregion server calls
    }

    #endregion class WebServiceProxy
}
