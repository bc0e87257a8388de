/*
 * Defines the XML messages of the handshake. InteractionParameters is the first request and
 * RequestInteractionResult is the server's answer to it. UnlockInteractionParameters is the second
 * request. Each class maps its members to short XML names. Guids travel as 16-byte arrays,
 * Versions as strings and the forward address as a string parsed into a Uri.
 */
using System;
namespace Privolix.Framework
{
	[Serializable]
	[System.Xml.Serialization.XmlRoot("ReqIntRes")]
	public sealed class RequestInteractionResult
	{
		private InteractionKey m_Key;
		/// <summary>
		/// Null means no forward; the ForwardUrl property turns null into an empty string so the
		/// handler's IsNullOrEmpty check sees it.
		/// </summary>
		private System.Uri m_ForwardUrl;
		private bool m_PermanentForward;
		private bool m_CanUnlockAtForwardUrl;
		private System.Guid m_NewFrameworkVersionUpdateGuid;
		private System.Version m_NewFrameworkVersionAvailable;
		/// <summary>
		/// Consulted by the handler only when ForwardUrl is non-empty.
		/// </summary>
		[System.Xml.Serialization.XmlElement("C")]
		public bool CanUnlockAtForwardUrl
		{
			get
			{
				return this.m_CanUnlockAtForwardUrl;
			}
			set
			{
				this.m_CanUnlockAtForwardUrl = value;
			}
		}
		[System.Xml.Serialization.XmlElement("K")]
		public InteractionKey Key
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
		/// Null or empty input clears the forward. Any other text goes to the Uri constructor,
		/// which throws on a relative or malformed address and so fails deserialization.
		/// </summary>
		[System.Xml.Serialization.XmlAttribute("F")]
		public string ForwardUrl
		{
			get
			{
				if (this.m_ForwardUrl == null)
				{
					return string.Empty;
				}
				return this.m_ForwardUrl.ToString();
			}
			set
			{
				if (string.IsNullOrEmpty(value))
				{
					this.m_ForwardUrl = null;
					return;
				}
				this.m_ForwardUrl = new System.Uri(value);
			}
		}
		[System.Xml.Serialization.XmlAttribute("P")]
		public bool PermanentForward
		{
			get
			{
				return this.m_PermanentForward;
			}
			set
			{
				this.m_PermanentForward = value;
			}
		}

		[System.Xml.Serialization.XmlIgnore]
		public System.Version NewFrameworkVersion
		{
			get
			{
				return this.m_NewFrameworkVersionAvailable;
			}
			set
			{
				this.m_NewFrameworkVersionAvailable = value;
			}
		}
		/// <summary>
		/// Returns null when no version is known, so XmlSerializer writes no N attribute. Empty
		/// input is ignored, leaving any earlier value in place.
		/// </summary>
		[System.Xml.Serialization.XmlAttribute("N")]
		public string NewFrameworkVersionSerialization
		{
			get
			{
				if (this.m_NewFrameworkVersionAvailable != null)
				{
					return this.m_NewFrameworkVersionAvailable.ToString();
				}
				return null;
			}
			set
			{
				if (!string.IsNullOrEmpty(value))
				{
					this.m_NewFrameworkVersionAvailable = new System.Version(value);
				}
			}
		}
		[System.Xml.Serialization.XmlIgnore]
		public System.Guid NewFrameworkVersionUpdateGuid
		{
			get
			{
				return this.m_NewFrameworkVersionUpdateGuid;
			}
			set
			{
				this.m_NewFrameworkVersionUpdateGuid = value;
			}
		}
		/// <summary>
		/// Guid.Empty is written as null, so the G attribute is omitted, and a missing attribute
		/// reads back as Guid.Empty, keeping the round trip exact. Other values must decode to 16
		/// bytes.
		/// </summary>
		[System.Xml.Serialization.XmlAttribute("G")]
		public byte[] NewFrameworkVersionUpdateGuidSerialization
		{
			get
			{
				if (this.m_NewFrameworkVersionUpdateGuid != System.Guid.Empty)
				{
					return this.m_NewFrameworkVersionUpdateGuid.ToByteArray();
				}
				return null;
			}
			set
			{
				if (value == null)
				{
					this.m_NewFrameworkVersionUpdateGuid = System.Guid.Empty;
					return;
				}
				this.m_NewFrameworkVersionUpdateGuid = new System.Guid(value);
			}
		}
		public RequestInteractionResult()
		{
		}

	}

	[Serializable]
	[System.Xml.Serialization.XmlRoot("IntParam")]
	public sealed class InteractionParameters
	{
		private System.Version m_Version;
		private System.Guid m_UserGuid;
		private System.Guid m_FrameworkInstallationGuid;
		private string m_WindowsUserName;
		private UserLicense m_License;
		private InteractionRequestType m_InteractionRequestType;
		/// <summary>
		/// Written as a nested element L using UserLicense's own short attribute names.
		/// </summary>
		[System.Xml.Serialization.XmlElement("L")]
		public UserLicense License
		{
			get
			{
				return this.m_License;
			}
			set
			{
				this.m_License = value;
			}
		}
		/// <summary>
		/// XmlSerializer writes the enum member's name as the text of attribute RT.
		/// </summary>
		[System.Xml.Serialization.XmlAttribute("RT")]
		public InteractionRequestType InteractionRequestType
		{
			get
			{
				return this.m_InteractionRequestType;
			}
			set
			{
				this.m_InteractionRequestType = value;
			}
		}
		[System.Xml.Serialization.XmlAttribute("W")]
		public string WindowsUserName
		{
			get
			{
				return this.m_WindowsUserName;
			}
			set
			{
				this.m_WindowsUserName = value;
			}
		}
		[System.Xml.Serialization.XmlIgnore]
		public System.Guid FrameworkInstallationGuid
		{
			get
			{
				return this.m_FrameworkInstallationGuid;
			}
			set
			{
				this.m_FrameworkInstallationGuid = value;
			}
		}
		/// <summary>
		/// 16-byte Guid written as base64; the reading side needs exactly 16 bytes.
		/// </summary>
		[System.Xml.Serialization.XmlAttribute("F")]
		public byte[] FrameworkInstallationGuidSerialization
		{
			get
			{
				return this.m_FrameworkInstallationGuid.ToByteArray();
			}
			set
			{
				this.m_FrameworkInstallationGuid = new System.Guid(value);
			}
		}
		[System.Xml.Serialization.XmlIgnore]
		public System.Guid UserGuid
		{
			get
			{
				return this.m_UserGuid;
			}
			set
			{
				this.m_UserGuid = value;
			}
		}
		[System.Xml.Serialization.XmlAttribute("U")]
		public byte[] UserGuidSerialization
		{
			get
			{
				return this.m_UserGuid.ToByteArray();
			}
			set
			{
				this.m_UserGuid = new System.Guid(value);
			}
		}
		[System.Xml.Serialization.XmlIgnore]
		public System.Version FrameworkVersion
		{
			get
			{
				return this.m_Version;
			}
			set
			{
				this.m_Version = value;
			}
		}
		/// <summary>
		/// FrameworkVersion must be set before serialization because the getter calls ToString;
		/// RequestInteractionFromServer fills it from FrameworkController.FrameworkVersion.
		/// </summary>
		[System.Xml.Serialization.XmlAttribute("V")]
		public string FrameworkVersionSerialization
		{
			get
			{
				return this.m_Version.ToString();
			}
			set
			{
				this.m_Version = new System.Version(value);
			}
		}
		public InteractionParameters()
		{
		}

	}

	/// <summary>
	/// Second handshake request, carrying the key GUID from RequestInteractionResult and the
	/// client's local time.
	/// </summary>
	[Serializable]
	[System.Xml.Serialization.XmlRoot("UnIntParam")]
	public sealed class UnlockInteractionParameters
	{
		private System.DateTime m_ClientTime;
		private System.Guid m_Key;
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
		/// Written as element K rather than an attribute, holding the key GUID's 16 bytes.
		/// </summary>
		[System.Xml.Serialization.XmlElement("K")]
		public byte[] KeySerialization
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
		/// <summary>
		/// Filled from DateTime.Now, so it carries local time, not UTC.
		/// </summary>
		[System.Xml.Serialization.XmlAttribute("T")]
		public System.DateTime ClientTime
		{
			get
			{
				return this.m_ClientTime;
			}
			set
			{
				this.m_ClientTime = value;
			}
		}
		public UnlockInteractionParameters()
		{
		}

	}
}
