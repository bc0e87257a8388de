namespace Privolix.Framework
{
	using System.Xml;
	using System.Xml.Serialization;

	/// <summary>
	/// Results from the web service.
	/// </summary>
	[System.Xml.Serialization.XmlRoot("ReqUpdInf")]
	public sealed class RequestUpdateInformationResult
	{
		/// <summary>
		/// Update definition the server sent.
		/// </summary>
		private UpdateDefinition m_UpdateDefinition;

		/// <summary>
		/// Get the update definition the server sent.
		/// </summary>
		[System.Xml.Serialization.XmlElement("UD")]
		public UpdateDefinition UpdateDefinition
		{
			// Stays null when the deserialized response has no UD element.
			get { return m_UpdateDefinition; }
			// XmlSerializer needs this public setter to fill the property while reading the
			// response.
			set { m_UpdateDefinition = value; }
		}
	}
}
