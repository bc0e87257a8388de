using System;
using System.Reflection;
using System.Xml.Serialization;

namespace Privolix.Framework
{
	/// <summary>
	/// Class that holds parameters for the request update information method on the server.
	/// </summary>
	[Obfuscation(ApplyToMembers=false, Exclude=true, Feature = "renaming", StripAfterObfuscation=true)]
	[XmlRoot("ReqUpdParam")]
	public sealed class RequestUpdateInformationParameter
	{

		/// <summary>
		/// Guid that defines a update packet.
		/// </summary>
		private Guid m_UpdatePacketGuid;

		/// <summary>
		/// Serializable propert that gets or sets a guid that uniquely identifies an update file packet.
		/// </summary>
		[XmlIgnore]
		[Obfuscation(StripAfterObfuscation = true, Exclude = true, ApplyToMembers = false, Feature = "renaming")]
		public Guid UpdatePacketGuid
		{
			get { return m_UpdatePacketGuid; }
			set { m_UpdatePacketGuid = value; }
		}

		/// <summary>
		/// Serialization property that gets or sets update packet guid.
		/// </summary>
		[XmlAttribute("G")]
		public byte[] SerializationUpdatePacketGuid
		{
			// The guid travels as 16 raw bytes in the G attribute; the setter throws unless given
			// exactly 16 bytes.
			get { return m_UpdatePacketGuid.ToByteArray(); }
			set { m_UpdatePacketGuid = new Guid(value); }
		}
	}
}
