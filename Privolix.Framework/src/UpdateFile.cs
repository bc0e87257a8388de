/*
 * Describes one file in an update as XML with short element and attribute names, together with its
 * download packets and a SHA-1 hash of its content. Each Guid and bool is exposed twice. A typed
 * property is excluded from XML, and a byte or byte-array shadow property is what the serializer
 * actually reads and writes. The hash is stored by either CalculateHashCode overload and later
 * checked against a file on disk by VerifyHashCode. UnlockInteractionKeyResult holds the server's
 * reply to the unlock step that WebServiceHandler performs.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Xml.Serialization;
namespace Privolix.Framework
{
	[Obfuscation(ApplyToMembers = false, Exclude = true, StripAfterObfuscation = true, Feature = "renaming")]
	[XmlRoot("UpF")]
	public sealed class UpdateFile
	{
		/// <summary>
		/// Held only in memory because its property is excluded from XML, so a freshly deserialized
		/// instance starts with false.
		/// </summary>
		private bool m_DownloadComplete;
		/// <summary>
		/// Reached through FileGuid in code and through SerializationFileGuid, which carries the
		/// same value as 16 bytes in element G.
		/// </summary>
		private System.Guid m_FileGuid;
		private string m_FilePath;
		private long m_FileSize;
		/// <summary>
		/// SHA-1 digest (20 bytes) of the file content, written by either CalculateHashCode
		/// overload and compared by VerifyHashCode.
		/// </summary>
		private byte[] m_HashCode;
		private UpdateFileInstructions m_Instructions;
		/// <summary>
		/// Must be non-null before either GetPacket overload runs, because both enumerate it
		/// directly.
		/// </summary>
		private UpdatePacket[] m_Packets;
		private bool m_PathIsRelativeToProductRoot;
		private string m_FileName;
		private bool m_IsMsi;
		[Obfuscation(ApplyToMembers = false, Exclude = true, StripAfterObfuscation = true, Feature = "renaming")]
		[XmlIgnore]
		public System.Guid FileGuid
		{
			get
			{
				return this.m_FileGuid;
			}
			set
			{
				this.m_FileGuid = value;
			}
		}
		/// <summary>
		/// The setter hands the array to the Guid constructor, which needs exactly 16 bytes, so a G
		/// element of any other length makes deserialization throw.
		/// </summary>
		[XmlElement("G")]
		public byte[] SerializationFileGuid
		{
			get
			{
				return this.m_FileGuid.ToByteArray();
			}
			set
			{
				this.m_FileGuid = new System.Guid(value);
			}
		}
		[Obfuscation(ApplyToMembers = false, Exclude = true, StripAfterObfuscation = true, Feature = "renaming")]
		[XmlAttribute("FN")]
		public string FileName
		{
			get
			{
				return this.m_FileName;
			}
			set
			{
				this.m_FileName = value;
			}
		}
		[XmlAttribute("FP")]
		[Obfuscation(ApplyToMembers = false, Exclude = true, StripAfterObfuscation = true, Feature = "renaming")]
		public string FilePath
		{
			get
			{
				return this.m_FilePath;
			}
			set
			{
				this.m_FilePath = value;
			}
		}
		[XmlIgnore]
		[Obfuscation(ApplyToMembers = false, Exclude = true, StripAfterObfuscation = true, Feature = "renaming")]
		public bool PathIsRelativeToProductRoot
		{
			get
			{
				return this.m_PathIsRelativeToProductRoot;
			}
			set
			{
				this.m_PathIsRelativeToProductRoot = value;
			}
		}
		/// <summary>
		/// Writes the flag as 1 or 0 in attribute PR; on reading, only 1 counts as true, so a
		/// stored 2 comes back as false.
		/// </summary>
		[XmlAttribute("PR")]
		public byte SerialziationPathIsRelativeToProductRoot
		{
			get
			{
				if (this.m_PathIsRelativeToProductRoot)
				{
					return 1;
				}
				return 0;
			}
			set
			{
				this.m_PathIsRelativeToProductRoot = value == 1;
			}
		}
		[XmlIgnore]
		[Obfuscation(ApplyToMembers = false, Exclude = true, StripAfterObfuscation = true, Feature = "renaming")]
		public bool DownloadComplete
		{
			get
			{
				return this.m_DownloadComplete;
			}
			set
			{
				this.m_DownloadComplete = value;
			}
		}
		/// <summary>
		/// XmlSerializer writes a byte array in an attribute as base64 text.
		/// </summary>
		[Obfuscation(ApplyToMembers = false, Exclude = true, StripAfterObfuscation = true, Feature = "renaming")]
		[XmlAttribute("H")]
		public byte[] HashCode
		{
			get
			{
				return this.m_HashCode;
			}
			set
			{
				this.m_HashCode = value;
			}
		}
		[XmlElement("IN")]
		[Obfuscation(ApplyToMembers = false, Exclude = true, StripAfterObfuscation = true, Feature = "renaming")]
		public UpdateFileInstructions Instructions
		{
			get
			{
				return this.m_Instructions;
			}
			set
			{
				this.m_Instructions = value;
			}
		}
		[XmlArray("PK")]
		[Obfuscation(ApplyToMembers = false, Exclude = true, StripAfterObfuscation = true, Feature = "renaming")]
		public UpdatePacket[] Packets
		{
			get
			{
				return this.m_Packets;
			}
			set
			{
				this.m_Packets = value;
			}
		}
		[Obfuscation(ApplyToMembers = false, Exclude = true, StripAfterObfuscation = true, Feature = "renaming")]
		[XmlElement("FS")]
		public long FileSize
		{
			get
			{
				return this.m_FileSize;
			}
			set
			{
				this.m_FileSize = value;
			}
		}
		[XmlIgnore]
		[Obfuscation(ApplyToMembers = false, Exclude = true, StripAfterObfuscation = true, Feature = "renaming")]
		public bool IsMsi
		{
			get
			{
				return this.m_IsMsi;
			}
			set
			{
				this.m_IsMsi = value;
			}
		}
		/// <summary>
		/// Same 1/0 mapping as PR, but written as element IP; any byte other than 1 reads back as
		/// false.
		/// </summary>
		[XmlElement("IP")]
		public byte SerializationIsMsi
		{
			get
			{
				if (this.m_IsMsi)
				{
					return 1;
				}
				return 0;
			}
			set
			{
				this.m_IsMsi = value == 1;
			}
		}
		/// <summary>
		/// Returns the first packet whose PacketGuid matches, or null when none does; if two
		/// packets share a GUID, only the earlier one in the array is ever found.
		/// </summary>
		[Obfuscation(ApplyToMembers = false, Exclude = true, StripAfterObfuscation = true, Feature = "renaming")]
		public UpdatePacket GetPacket(System.Guid packetGuid)
		{
			foreach (UpdatePacket packet in this.m_Packets)
			{
				if (packet.PacketGuid == packetGuid)
				{
					return packet;
				}
			}
			return null;
		}

		/// <summary>
		/// Compares each packet's Position value rather than its array index, so position 3 may sit
		/// at any index; returns the first match or null.
		/// </summary>
		[Obfuscation(ApplyToMembers = false, Exclude = true, StripAfterObfuscation = true, Feature = "renaming")]
		public UpdatePacket GetPacket(int position)
		{
			foreach (UpdatePacket packet in this.m_Packets)
			{
				if (packet.Position == position)
				{
					return packet;
				}
			}
			return null;
		}

		/// <summary>
		/// Opens the file read-only, hashes it to the end and replaces m_HashCode; if File.OpenRead
		/// throws, the previous hash is left in place.
		/// </summary>
		public void CalculateHashCode(string filePath)
		{
			SHA1Managed sha = new SHA1Managed();
			using (FileStream fileStream = File.OpenRead(filePath))
			{
				this.m_HashCode = sha.ComputeHash(fileStream);
				fileStream.Close();
			}
			sha.Clear();
			sha = null;
		}

		/// <summary>
		/// Hashes from the stream's current position to its end; the stream stays open and belongs
		/// to the caller.
		/// </summary>
		public void CalculateHashCode(Stream streamIn)
		{
			SHA1Managed sha = new SHA1Managed();
			this.m_HashCode = sha.ComputeHash(streamIn);
			sha.Clear();
			sha = null;
		}

		/// <summary>
		/// Recomputes the file's SHA-1 and returns FrameworkConstants.CompareByteArrays on it and
		/// the stored hash, so m_HashCode must already be set by CalculateHashCode or
		/// deserialization.
		/// </summary>
		public bool VerifyHashCode(string filePath)
		{
			SHA1Managed sha = new SHA1Managed();
			byte[] hash;
			using (FileStream fileStream = File.OpenRead(filePath))
			{
				hash = sha.ComputeHash(fileStream);
				fileStream.Close();
			}
			sha.Clear();
			sha = null;
			return FrameworkConstants.CompareByteArrays(hash, this.m_HashCode);
		}

		public UpdateFile()
		{
		}

	}

	/// <summary>
	/// Deserialized from the unlock reply in WebServiceHandler; a MinutesKeyExpires of zero or less
	/// means the received interaction key is not adopted.
	/// </summary>
	public sealed class UnlockInteractionKeyResult
	{
		private int m_MinutesKeyExpires;
		public int MinutesKeyExpires
		{
			get
			{
				return this.m_MinutesKeyExpires;
			}
			set
			{
				this.m_MinutesKeyExpires = value;
			}
		}
		public UnlockInteractionKeyResult()
		{
		}

	}
}
