using System;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace Privolix.Framework 
{
	/// <summary>
	/// Holds information about individual segments of update packet that are to be sent to individual clients.
	/// </summary>
	[XmlRoot("UpdPack")]
	public sealed class UpdatePacket 
	{
		/// <summary>
		/// Guid that uniquely identifies the packet within an update definition file.
		/// </summary>
		private Guid m_PacketGuid;

		/// <summary>
		/// Byte array that holds the packeted data that needs to be sent to the client.
		/// </summary>
		private byte[] m_PacketBytes;

		/// <summary>
		/// Size of the file/packet (Used to send progress notifications to the client)
		/// </summary>
		private long m_PacketSize;

		/// <summary>
		/// Starting position of the packet bytes within the complete file
		/// </summary>
		private int m_Position;

		/// <summary>
		/// ID of the process that is responsible for synchronizing and firing the PreDownload and DownloadComplete events.
		/// </summary>
		private int m_StartedByProcess;

		/// <summary>
		/// Hash code of the compressed packet bytes for message digest values.
		/// </summary>
		private byte[] m_CompressedHashValue;

		/// <summary>
		/// Hash code of the packet bytes for message digest values.
		/// </summary>
		private byte[] m_HashValue;

		/// <summary>
		/// Set to true when the DownloadComplete event has been fired.
		/// </summary>
		private bool m_DownloadComplete;

		/// <summary>
		/// Set to true when the packet bytes are compressed using Deflate.
		/// </summary>
		private bool m_Compressed;

		/// <summary>
		/// Max buffer size used during encryption and decryption tasks.
		/// </summary>
		private const int m_MaxEncryptionBuffer = 1024;

		#region Serialize-Deserialize Properties

		/// <summary>
		/// Gets or sets an indicator if the packet has been compressed.
		/// </summary>
		[XmlAttribute("CMP")]
		public bool Compressed
		{
			get { return m_Compressed; }
			set { m_Compressed = value; }
		}

		/// <summary>
		/// Serialization property that gets or sets compressed packet hash byte array
		/// </summary>
		[XmlElement("CHV")]
		[Obfuscation(StripAfterObfuscation = true, Exclude = true, ApplyToMembers = false, Feature = "renaming")]
		public byte[] CompressedHashValue
		{
			get { return m_CompressedHashValue; }
			set { m_CompressedHashValue = value; }
		}

		/// <summary>
		/// Serialization property that gets or sets packet hash byte array.
		/// </summary>
		[XmlElement("HV")]
		[Obfuscation(StripAfterObfuscation = true, Exclude = true, ApplyToMembers = false, Feature = "renaming")]
		public byte[] HashValue
		{
			get { return m_HashValue; }
			set { m_HashValue = value; }
		}

		#endregion

		#region Instance Level Methods

		/// <summary>
		/// Computes the respective message digests for the packet bytes.
		/// </summary>
		public void ComputHash()
		{
			// Only one of the two digests is refreshed per call: the compressed digest while
			// compressed, the plain digest otherwise, so a caller wanting both must call this
			// before and after compressing.
			if (m_Compressed == true)
				m_CompressedHashValue = FrameworkConstants.ComputeHash(m_PacketBytes);
			else
				m_HashValue = FrameworkConstants.ComputeHash(m_PacketBytes);
		}

		/// <summary>
		/// Compresses the packet bytes using Deflate compression if not already compressed
		/// </summary>
		public void CompressPacket()
		{
			if (!m_Compressed)
			{
				Stream memoryIn = new MemoryStream(m_PacketBytes);
				Stream memoryOut = new MemoryStream();

				CompressBytes(memoryIn, memoryOut);

				memoryIn.Close();
				memoryOut.Close();

				// ToArray still returns the buffer contents after the stream is closed, so reading
				// it after Close is valid; the DeflateStream must be closed first so its final
				// block is written.
				m_PacketBytes = ((MemoryStream)memoryOut).ToArray();
				m_Compressed = true;
                // The hash is taken after m_Compressed is set, so this fills the compressed digest
                // and leaves the plain digest as it was.
                this.ComputHash();
			}
		}

		/// <summary>
		/// Decompresses the packet bytes using Deflate decompress if already compressed.
		/// </summary>
		public void DecompressPacket()
		{
			if (m_Compressed)
			{
				Stream memoryIn = new MemoryStream(m_PacketBytes);
				Stream memoryOut = new MemoryStream();

				DecompressBytes(memoryIn, memoryOut);

				memoryIn.Close();
				memoryOut.Close();

				m_PacketBytes = ((MemoryStream)memoryOut).ToArray();
				// No hash is recomputed here, so both digests keep their earlier values after
				// decompressing.
				m_Compressed = false;
			}
        }

		/// <summary>
		/// Decompresses the bytes using Deflate decompress.
		/// </summary>
		/// <param name="streamIn">Compressed input stream</param>
		/// <param name="streamOut">Decompressed stream</param>
		private static void DecompressBytes(Stream streamIn, Stream streamOut)
		{
			// The buffer is capped at 1024 bytes and sized by the compressed input; for example a
			// 300 byte compressed packet reads in 300 byte chunks. An empty input gives a
			// zero-size buffer, so Read returns 0 and the loop ends at once.
			int bufferSize = Math.Min(m_MaxEncryptionBuffer, (int)streamIn.Length);

			byte[] buffer = new byte[bufferSize];
			int bytesRead = 1;

			//Use DeflateStream to decompress the bytes
            DeflateStream stream = new DeflateStream(streamIn, CompressionMode.Decompress);
            // bytesRead starts at 1 so the loop runs at least once; it stops when Read returns 0
            // at the end of the deflate data.
            while (bytesRead > 0)
            {
                bytesRead = stream.Read(buffer, 0, bufferSize);
                streamOut.Write(buffer, 0, bytesRead);
            }

            stream.Close();
		}


		/// <summary>
		/// Compresses the memory input stream using Deflate compression.
		/// </summary>
		/// <param name="memoryIn">Decompressed input stream</param>
		/// <param name="streamOut">Compressed output stream</param>
		private static void CompressBytes(Stream memoryIn, Stream streamOut)
		{
			// For a 5000 byte packet the buffer is 1024 bytes and the loop writes five chunks of
			// 1024, 1024, 1024, 1024 and 904 bytes.
			int bufferSize = Math.Min(m_MaxEncryptionBuffer, (int)memoryIn.Length);

			//Use DeflateStream to compress the bytes
			DeflateStream stream = new DeflateStream(streamOut, 
				CompressionMode.Compress);

			byte[] buffer = new byte[bufferSize];

			long position = 0;
			long length = memoryIn.Length;
			int read;

			// The loop stops once position reaches length; an empty input skips it and only the
			// deflate end block is written on Close.
			while (position < length)
			{
				read = memoryIn.Read(buffer, 0, bufferSize);

				stream.Write(buffer, 0, read);
				position += read;
			}
            stream.Flush();
            // Closing the DeflateStream also closes streamOut, which is why the caller reads the
            // result through ToArray.
            stream.Close();
		}

		#endregion

		#region Object Properties

		/// <summary>
		/// An indicator if the DownloadComplete event of the packet has already been fired.
		/// </summary>
        [XmlIgnore]
		[Obfuscation(StripAfterObfuscation = true, Exclude = true, ApplyToMembers = false, Feature = "renaming")]
		public bool DownloadComplete
		{
            get { return  m_DownloadComplete;}
            set { m_DownloadComplete = value; }
		}

        /// <summary>
        /// An indicator if the DownloadComplete event of the packet has already been fired.
        /// </summary>
        [XmlAttribute("DC")]
        public Byte SerializationDownloadComplete
        {
            // Serialized as 1 or 0; on read only the value 1 means true, any other byte means
            // false.
            get { return m_DownloadComplete  ? (byte)0x1 : (byte)0x0; }
            set { m_DownloadComplete = (value == 0x1)? true:false; }
        }

		/// <summary>
		/// Gets or Sets the guid value that uniquely identifies the update packet.
		/// </summary>
        [XmlIgnore]
		[Obfuscation(StripAfterObfuscation = true, Exclude = true, ApplyToMembers = false, Feature = "renaming")]
		public Guid PacketGuid
		{
			get { return m_PacketGuid; }
			set { m_PacketGuid = value; }
		}

		/// <summary>
		/// Serialization property that gets or sets the guid value that uniquely identifies the update packet.
		/// </summary>
		[XmlElement("G")]
		public byte[] SerializationPacketGuid
		{
			// Emitted as the 16 raw Guid bytes; the setter expects exactly 16 bytes and throws on
			// a null array or any other length.
			get { return m_PacketGuid.ToByteArray(); }
			set { m_PacketGuid = new Guid(value); }
		}

		/// <summary>
		/// Gets or sets the length of the packet/file for informing the client while downloading the packet.
		/// </summary>
		[XmlAttribute("FS")]
		[Obfuscation(StripAfterObfuscation = true, Exclude = true, ApplyToMembers = false, Feature = "renaming")]
		public long PacketSize
		{
			get { return m_PacketSize; }
			set { m_PacketSize = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating the ID of the processes that started the respective thread that handles the DownloadComplete event.
		/// </summary>
		[XmlAttribute("PID")]
		[Obfuscation(StripAfterObfuscation = true, Exclude = true, ApplyToMembers = false, Feature = "renaming")]
		public int StartedByProcess
		{
			get { return m_StartedByProcess; }
			set { m_StartedByProcess = value; }
		}

		/// <summary>
		/// Gets or Sets the start position of the packet bytes in the complete file data
		/// </summary>
		[Obfuscation(StripAfterObfuscation = true, Exclude = true, ApplyToMembers = false, Feature = "renaming")]
		public int Position
		{
			get { return m_Position; }
			set { m_Position = value; }
		}

		/// <summary>
		/// Gets or Sets the byte array that holds the packet data.
		/// </summary>
		[Obfuscation(StripAfterObfuscation = true, Exclude = true, ApplyToMembers = false, Feature = "renaming")]
		public byte[] PacketBytes
		{
			get { return m_PacketBytes; }
			set { m_PacketBytes = value; }
		}

		#endregion
	}
}
