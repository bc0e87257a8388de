/*
 * Holds a user's license, which LocalStoreWrapper supplies and WebServiceHandler attaches to the
 * first handshake request. It is serialized as root L with one-letter attribute names, and the
 * Guid key travels as a 16-byte array.
 */
using System;
namespace Privolix.Framework
{
	[System.Xml.Serialization.XmlRoot("L")]
	public class UserLicense
	{
		private System.DateTime m_Expires;
		private int m_NumberOfLaunchesRemaining;
		private string m_RegisteredUserName;
		private System.Guid m_Key;
		[System.Xml.Serialization.XmlAttribute("NL")]
		public int NumberOfLaunchesRemaining
		{
			get
			{
				return this.m_NumberOfLaunchesRemaining;
			}
			set
			{
				this.m_NumberOfLaunchesRemaining = value;
			}
		}
		/// <summary>
		/// Written with XmlSerializer's standard date-time text format in attribute E.
		/// </summary>
		[System.Xml.Serialization.XmlAttribute("E")]
		public System.DateTime Expires
		{
			get
			{
				return this.m_Expires;
			}
			set
			{
				this.m_Expires = value;
			}
		}
		[System.Xml.Serialization.XmlAttribute("U")]
		public string RegisteredUserName
		{
			get
			{
				return this.m_RegisteredUserName;
			}
			set
			{
				this.m_RegisteredUserName = value;
			}
		}
		/// <summary>
		/// Excluded from XML; its value travels through SerializationKey instead.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public System.Guid Key
		{
			get
			{
				return this.m_Key;
			}
			set
			{
				this.m_Key = value;
			}
		}
		/// <summary>
		/// Base64 bytes in attribute K; on read, an array that is not 16 bytes long makes the Guid
		/// constructor throw.
		/// </summary>
		[System.Xml.Serialization.XmlAttribute("K")]
		public byte[] SerializationKey
		{
			get
			{
				return this.m_Key.ToByteArray();
			}
			set
			{
				this.m_Key = new System.Guid(value);
			}
		}
		public UserLicense()
		{
		}

	}
}
