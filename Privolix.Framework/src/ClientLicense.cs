namespace Privolix.Framework
{
	using System;
	using System.Reflection;
	using System.Runtime.InteropServices;
	using System.Security.Cryptography;
	using System.Windows.Forms;
	using System.Xml;
	using System.Xml.Serialization;

	/// <summary>
	/// Used to create a xml serializable license file.
	/// </summary>
	[ Obfuscation(ApplyToMembers=true, Exclude=true, StripAfterObfuscation=true, Feature="renaming") ]
	[ XmlRoot("L") ]
	public sealed class LicenseWrapper
	{
		Guid m_LicenseGuid;
		DateTime m_IssueDate;
		string m_Key;
		int m_LifeSpan;

		/// <summary>
		/// The one-letter XML names are the saved format. Renaming any of them stops license files
		/// written earlier from loading.
		/// </summary>
		[ XmlAttribute("L") ]
		[ Obfuscation(ApplyToMembers=true, Exclude=true, StripAfterObfuscation=true, Feature="renaming") ]
		public int LifeSpan
		{
			get{ return this.m_LifeSpan; }
			set{ this.m_LifeSpan = value; }
		}

		[ XmlAttribute("I") ]
		[ Obfuscation(ApplyToMembers=true, Exclude=true, StripAfterObfuscation=true, Feature="renaming") ]
		public DateTime IssueDate
		{
			get{ return this.m_IssueDate; }
			set{ this.m_IssueDate = value; }
		}

		[ Obfuscation(ApplyToMembers=true, Exclude=true, StripAfterObfuscation=true, Feature="renaming") ]
		[ XmlIgnore ]
		public Guid LicenseGuid
		{
			get{ return this.m_LicenseGuid; }
			set{ this.m_LicenseGuid = value; }
		}

		/// <summary>
		/// The Guid is stored through this property as base64 of its 16 bytes, not as Guid text.
		/// LicenseGuid itself is skipped by the serializer.
		/// </summary>
		[ XmlAttribute("G") ]
		public byte[] SerializationLicenseGuid
		{
			get{ return this.m_LicenseGuid.ToByteArray(); }
			// new Guid throws unless the array holds exactly 16 bytes, so an empty or truncated
			// "G" attribute fails the whole deserialization.
			set{ this.m_LicenseGuid = new Guid( value ); }
		}

		[ XmlAttribute("K") ]
		[ Obfuscation(ApplyToMembers=true, Exclude=true, StripAfterObfuscation=true, Feature="renaming") ]
		public string Key
		{
			get{ return this.m_Key; }
			set{ this.m_Key = value; }
		}
	}

	/// <summary>
	/// Interaction key given to a client to validate themself with our server.
	/// </summary>
	[ Serializable ]
	[ XmlRoot("IntKey") ]
	public sealed class InteractionKey
	{
		DateTime m_Expires;
		Guid m_Key;
		bool m_NewVersionAvailable;

		public InteractionKey()
		{
			// The serializer uses this constructor. The random key is replaced when "K" is read,
			// and Expires stays DateTime.MinValue until set, so KeyExpired is true meanwhile.
			this.m_Key = Guid.NewGuid();
		}

		public InteractionKey( Guid key, DateTime expiry, bool newVersionExists )
		{
			this.m_Key = key;
			this.m_Expires = expiry;
			this.m_NewVersionAvailable = newVersionExists;
		}

		/// <summary>
		/// The interaction key.
		/// </summary>
		[ XmlIgnore ]
		public Guid Key
		{
			get{ return this.m_Key; }
			set{ this.m_Key = value; }
		}

		/// <summary>
		/// Whether or not the interaction key has expired.
		/// </summary>
		[ XmlIgnore ]
		public bool KeyExpired
		{
			// DateTime comparison ignores Kind, so a UTC Expires is compared as if it were local
			// time.
			get{ return DateTime.Now > this.m_Expires; }
		}

		/// <summary>
		/// The interaction key.
		/// </summary>
		[ XmlElement("K") ]
		public byte[] KeySerialization
		{
			get{ return this.m_Key.ToByteArray(); }
			// Same 16-byte rule as the license Guid applies here.
			set{ this.m_Key = new Guid( value ); }
		}

		/// <summary>
		/// When the interaction key expires.
		/// </summary>
		[ XmlAttribute("E") ]
		public DateTime Expires
		{
			get{ return this.m_Expires; }
			set{ this.m_Expires = value; }
		}
	}
}

namespace Privolix.Framework.Updates
{
	using System;
	using System.Reflection;

	/// <summary>
	/// Event argument for privolix product updater status report
	/// </summary>
	[ Obfuscation(Exclude=true, ApplyToMembers=true) ]
	public class PrivolixProductUpdaterReportStatusEventArgs : EventArgs
	{
		string m_StatusMessage;
		/// <summary>
		/// updater status message
		/// </summary>
		public string StatusMessage
		{
			get{ return this.m_StatusMessage; }
			set{ this.m_StatusMessage = value; }
		}

		/// <summary>
		/// constructs the status event argument
		/// </summary>
		/// <param name="message">status report message</param>
		public PrivolixProductUpdaterReportStatusEventArgs(string message)
		{
			this.m_StatusMessage = message;
		}
	}
}
