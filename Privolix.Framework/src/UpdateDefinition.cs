using System;
using System.IO.Compression;
using System.Reflection;
using System.Security.Cryptography;
using System.Xml.Serialization;

namespace Privolix.Framework 
{
	/// <summary>
	/// Class that holds update definition information and can be serialized as an xml file that can be used
	/// as an update definition.
	/// </summary>
	[Obfuscation(ApplyToMembers = false, Exclude = true, StripAfterObfuscation = true, Feature = "renaming")]
	[XmlRoot("UpdDef")]
	public sealed class UpdateDefinition 
	{
		#region Private Members

		private Guid m_UpdateGuid;
		private Guid m_ProductGuid;
		private Version m_ProductVersion;
		private DateTime m_AddedDate;
		private UpdateFile[] m_UpdateFiles;

		#endregion

		#region Serializable Properties

		/// <summary>
		/// Gets or sets the added date of the this.
		/// </summary>
		[XmlAttribute("AD")]
		public DateTime AddedDate
		{
			get { return m_AddedDate; }
			set { m_AddedDate = value; }
		}

		/// <summary>
		/// Gets or sets the Update Guid that uniquely identifies the update definition.
		/// </summary>
		[XmlIgnore]
		[Obfuscation(StripAfterObfuscation = true, Exclude = true, ApplyToMembers = false, Feature = "renaming")]
		public Guid UpdateGuid
		{
			get { return m_UpdateGuid; }
			set { m_UpdateGuid = value; }
		}

		/// <summary>
		/// Serialization property that gets or sets update guid.
		/// </summary>
		[XmlAttribute("UG")]
		public byte[] SerializationUpdateGuid
		{
			// The raw 16 Guid bytes are written into an attribute; reading requires exactly 16
			// bytes.
			get { return m_UpdateGuid.ToByteArray(); }
			set { m_UpdateGuid = new Guid(value); }
		}

		/// <summary>
		/// Gets or sets the Product Guid that uniquely identifes the product for which the update is applied to.
		/// </summary>
		[XmlIgnore]
		[Obfuscation(StripAfterObfuscation = true, Exclude = true, ApplyToMembers = false, Feature = "renaming")]
		public Guid ProductGuid
		{
			get { return m_ProductGuid; }
			set { m_ProductGuid = value; }
		}

		/// <summary>
		/// Serialization property that gets or sets product guid.
		/// </summary>
		[XmlAttribute("PG")]
		public byte[] SerializationProductGuid
		{
			get { return m_ProductGuid.ToByteArray(); }
			set { m_ProductGuid = new Guid(value); }
		}

		/// <summary>
		/// Gets or sets the product version to which this update is applied to.
		/// </summary>
		[XmlIgnore]
		[Obfuscation(StripAfterObfuscation = true, Exclude = true, ApplyToMembers = false, Feature = "renaming")]
		public Version ProductVersion
		{
			get { return m_ProductVersion; }
			set { m_ProductVersion = value; }
		}

		/// <summary>
		/// Serialization property that gets or sets product version.
		/// </summary>
		[XmlAttribute("PV")]
		public string SerializationProductVersion
		{
			// Throws if ProductVersion was never set, since ToString is called on a null Version.
			get { return m_ProductVersion.ToString(); }
			set { m_ProductVersion = new Version(value); }
		}


		/// <summary>
		/// Gets or sets the Update Files list.
		/// </summary>
		[XmlElement("UF")]
		[Obfuscation(StripAfterObfuscation = true, Exclude = true, ApplyToMembers = false, Feature = "renaming")]
		public UpdateFile[] UpdateFiles
		{
			get { return m_UpdateFiles; }
			set { m_UpdateFiles = value; }
		}
		#endregion

		#region Public Object Methods

		/// <summary>
		/// Method that gets the update packet.
		/// </summary>
		/// <param name="packetGuid">Guid that identifies the current update packet.</param>
		/// <returns></returns>
		[Obfuscation(StripAfterObfuscation = true, Exclude = true, ApplyToMembers = false, Feature = "renaming")]
		public UpdatePacket GetPacket(Guid packetGuid)
		{
			UpdatePacket packet = null;
			// Throws if UpdateFiles is null. Files are searched in array order and the first
			// matching packet is returned.
			foreach (UpdateFile file in m_UpdateFiles)
			{
				packet = file.GetPacket(packetGuid);
				if (packet != null) return packet;
			}
			// A null result means no file in this definition holds a packet with that guid.
			return null; //Nothing found so return null.
		}

		#endregion
	}
}
