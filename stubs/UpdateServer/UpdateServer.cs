// Stand-in for the vendor's update server, which is not here. It answers the calls that the
// framework's WebServiceHandler makes through WebServiceProxy, over HTTP on 127.0.0.1, with
// updates made from the files in a folder: <folder>/<product guid>/<version>/<files>.
// It keeps the private half of the key pair whose public half is the framework's
// ServerPublicKey resource.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Threading;
using Privolix.Framework;

namespace Privolix.UpdateServer
{
    /// <summary>
    /// Serves the updates of one folder until stopped.
    /// </summary>
    public sealed class UpdateServer : IDisposable
    {
        /// <summary>Bytes in one packet of a file.</summary>
        public const int PacketSize = 16384;

        /// <summary>Minutes an unlocked interaction key lasts.</summary>
        private const int m_MinutesKeyExpires = 15;

        private readonly HttpListener m_Listener = new HttpListener();
        private readonly RSACryptoServiceProvider m_PrivateKey = new RSACryptoServiceProvider();
        private readonly List<UpdateDefinition> m_Updates = new List<UpdateDefinition>();
        private readonly Dictionary<Guid, byte[]> m_PacketBytes = new Dictionary<Guid, byte[]>();
        private readonly Dictionary<Guid, byte[]> m_Sessions = new Dictionary<Guid, byte[]>();
        private readonly List<Guid> m_Unlocked = new List<Guid>();
        private readonly List<UserMessage> m_Messages = new List<UserMessage>();

        /// <summary>
        /// Reads the updates in the folder and starts listening on 127.0.0.1 at the port.
        /// </summary>
        public UpdateServer(string updatesFolder, int port)
        {
            using (StreamReader reader = new StreamReader(typeof(UpdateServer).Assembly.GetManifestResourceStream("ServerPrivateKey.xml")))
            {
                this.m_PrivateKey.FromXmlString(reader.ReadToEnd());
            }
            foreach (string productFolder in Directory.GetDirectories(updatesFolder))
            {
                foreach (string versionFolder in Directory.GetDirectories(productFolder))
                {
                    this.m_Updates.Add(this.MakeUpdate(new Guid(Path.GetFileName(productFolder)), new Version(Path.GetFileName(versionFolder)), versionFolder));
                }
            }
            this.m_Listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
            this.m_Listener.Start();
            new Thread(this.Listen) { IsBackground = true }.Start();
        }

        /// <summary>Gets the updates served.</summary>
        public IList<UpdateDefinition> Updates
        {
            get { return this.m_Updates; }
        }

        /// <summary>Gets the messages users posted.</summary>
        public IList<UserMessage> Messages
        {
            get { return this.m_Messages; }
        }

        /// <summary>
        /// An update of every file in a version folder, each split in packets numbered from 1.
        /// A packet is sent compressed where that makes it smaller.
        /// </summary>
        private UpdateDefinition MakeUpdate(Guid product, Version version, string folder)
        {
            UpdateDefinition update = new UpdateDefinition();
            update.UpdateGuid = Guid.NewGuid();
            update.ProductGuid = product;
            update.ProductVersion = version;
            update.AddedDate = Directory.GetLastWriteTime(folder);
            List<UpdateFile> files = new List<UpdateFile>();
            foreach (string path in Directory.GetFiles(folder))
            {
                byte[] content = File.ReadAllBytes(path);
                UpdateFile file = new UpdateFile();
                file.FileGuid = Guid.NewGuid();
                file.FileName = Path.GetFileName(path);
                file.FileSize = content.Length;
                file.IsMsi = Path.GetExtension(path).ToUpperInvariant() == FrameworkConstants.MsiExtensionText;
                file.CalculateHashCode(path);
                List<UpdatePacket> packets = new List<UpdatePacket>();
                for (int offset = 0; offset < content.Length || offset == 0; offset += PacketSize)
                {
                    UpdatePacket packet = new UpdatePacket();
                    packet.PacketGuid = Guid.NewGuid();
                    packet.Position = packets.Count + 1;
                    packet.PacketBytes = new byte[Math.Min(PacketSize, content.Length - offset)];
                    Array.Copy(content, offset, packet.PacketBytes, 0, packet.PacketBytes.Length);
                    packet.PacketSize = packet.PacketBytes.Length;
                    packet.ComputHash();
                    byte[] plain = packet.PacketBytes;
                    packet.CompressPacket();
                    if (packet.PacketBytes.Length >= plain.Length)
                    {
                        packet.PacketBytes = plain;
                        packet.Compressed = false;
                    }
                    this.m_PacketBytes[packet.PacketGuid] = packet.PacketBytes;
                    packet.PacketBytes = null;
                    packets.Add(packet);
                }
                file.Packets = packets.ToArray();
                files.Add(file);
            }
            update.UpdateFiles = files.ToArray();
            return update;
        }

        private void Listen()
        {
            while (this.m_Listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = this.m_Listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(delegate { this.Answer(context); });
            }
        }

        private void Answer(HttpListenerContext context)
        {
            byte[] reply;
            try
            {
                BinaryReader reader = new BinaryReader(context.Request.InputStream);
                byte[] key = reader.ReadBytes(reader.ReadInt32());
                MemoryStream data = new MemoryStream();
                context.Request.InputStream.CopyTo(data);
                lock (this.m_Sessions)
                {
                    reply = this.Call(context.Request.Url.AbsolutePath.Trim('/'), key, data.ToArray());
                }
            }
            catch (Exception exception)
            {
                Console.Error.WriteLine(exception);
                reply = new byte[] { (byte)InteractionDeclined.InvalidRequest };
            }
            context.Response.ContentType = "application/octet-stream";
            context.Response.OutputStream.Write(reply, 0, reply.Length);
            context.Response.Close();
        }

        private byte[] Call(string callName, byte[] key, byte[] data)
        {
            Console.WriteLine(callName);
            switch (callName)
            {
                case "GetInteractionKey":
                case "UnlockInteractionKey":
                    return this.Handshake(callName, this.m_PrivateKey.Decrypt(key, true), data);
            }

            Guid interactionKey = new Guid(this.m_PrivateKey.Decrypt(key, true));
            if (!this.m_Unlocked.Contains(interactionKey))
            {
                return new byte[] { (byte)InteractionDeclined.InvalidInteractionKey };
            }
            byte[] sessionKey;
            byte[] sessionVector;
            FrameworkConstants.SplitByteArray(this.m_Sessions[interactionKey], out sessionKey, out sessionVector);
            switch (callName)
            {
                case "CheckForUpdates":
                    CheckForUpdatesParameter check = (CheckForUpdatesParameter)FrameworkConstants.DeserializeClass(data, sessionKey, sessionVector, typeof(CheckForUpdatesParameter));
                    CheckForUpdatesResult result = new CheckForUpdatesResult();
                    foreach (CheckForUpdatesProduct product in check.Products)
                    {
                        UpdateDefinition latest = this.LatestUpdate(product.ProductGuid, product.ProductVersion);
                        if (latest != null)
                        {
                            result.AddUpdateDefinition(latest);
                        }
                    }
                    return FrameworkConstants.SerializeAndEncryptClassToString(result, sessionKey, sessionVector);
                case "GetUpdateInformation":
                    RequestUpdateInformationParameter information = (RequestUpdateInformationParameter)FrameworkConstants.DeserializeClass(data, sessionKey, sessionVector, typeof(RequestUpdateInformationParameter));
                    RequestUpdateInformationResult informationResult = new RequestUpdateInformationResult();
                    informationResult.UpdateDefinition = this.m_Updates.Find(update => update.UpdateGuid == information.UpdateGuid);
                    return FrameworkConstants.SerializeAndEncryptClassToString(informationResult, sessionKey, sessionVector);
                case "GetUpdatePacket":
                    RequestPacketParameter packet = (RequestPacketParameter)FrameworkConstants.DeserializeClass(data, sessionKey, sessionVector, typeof(RequestPacketParameter));
                    byte[] bytes;
                    return this.m_PacketBytes.TryGetValue(packet.UpdatePacketGuid, out bytes) ? bytes : new byte[] { (byte)InteractionDeclined.InvalidRequest };
                case "PostMessage":
                    PostMessageParameter post = (PostMessageParameter)FrameworkConstants.DeserializeClass(data, sessionKey, sessionVector, typeof(PostMessageParameter));
                    this.m_Messages.AddRange(post.Messages);
                    return FrameworkConstants.SerializeAndEncryptClassToString(new PostMessageResult(), sessionKey, sessionVector);
            }
            return new byte[] { (byte)InteractionDeclined.InvalidRequest };
        }

        /// <summary>
        /// The two handshake calls: the client's symmetric secret comes under RSA, and the replies
        /// are encrypted with it.
        /// </summary>
        private byte[] Handshake(string callName, byte[] combinedPassword, byte[] data)
        {
            if (callName == "GetInteractionKey")
            {
                FrameworkConstants.DeserializeClass(data, combinedPassword, typeof(InteractionParameters));
                RequestInteractionResult result = new RequestInteractionResult();
                result.Key = new InteractionKey(Guid.NewGuid(), DateTime.Now.AddMinutes(m_MinutesKeyExpires), false);
                this.m_Sessions[result.Key.Key] = combinedPassword;
                return FrameworkConstants.SerializeAndEncryptClassToString(result, combinedPassword);
            }

            UnlockInteractionParameters unlock = (UnlockInteractionParameters)FrameworkConstants.DeserializeClass(data, combinedPassword, typeof(UnlockInteractionParameters));
            byte[] sessionPassword;
            if (!this.m_Sessions.TryGetValue(unlock.Key, out sessionPassword) || !sessionPassword.SequenceEqual(combinedPassword))
            {
                return new byte[] { (byte)InteractionDeclined.InvalidInteractionKey };
            }
            this.m_Unlocked.Add(unlock.Key);
            UnlockInteractionKeyResult unlockResult = new UnlockInteractionKeyResult();
            unlockResult.MinutesKeyExpires = m_MinutesKeyExpires;
            return FrameworkConstants.SerializeAndEncryptClassToString(unlockResult, combinedPassword);
        }

        /// <summary>The newest update of a product above the version the client has.</summary>
        private UpdateDefinition LatestUpdate(Guid product, Version current)
        {
            UpdateDefinition latest = null;
            foreach (UpdateDefinition update in this.m_Updates)
            {
                if (update.ProductGuid == product && update.ProductVersion > current && (latest == null || update.ProductVersion > latest.ProductVersion))
                {
                    latest = update;
                }
            }
            return latest;
        }

        public void Dispose()
        {
            this.m_Listener.Close();
        }
    }
}
