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
		/// Guid that identifies the update.
		/// </summary>
		private Guid m_UpdateGuid;

		/// <summary>
		/// Serializable propert that gets or sets a guid that uniquely identifies an update.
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
		[XmlAttribute("G")]
		public byte[] SerializationUpdateGuid
		{
			// The guid travels as 16 raw bytes in the G attribute; the setter throws unless given
			// exactly 16 bytes.
			get { return m_UpdateGuid.ToByteArray(); }
			set { m_UpdateGuid = new Guid(value); }
		}
	}
}
