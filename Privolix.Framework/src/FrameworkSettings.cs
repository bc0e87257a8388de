namespace Privolix.Framework
{
    using System;
    using System.Xml.Serialization;

    #region class FrameworkSettings

    /// <summary>Holds framework settings such as the server URL.</summary>
    [XmlRoot("S")]
    public sealed class FrameworkSettings
    {
        #region class definition
        /// <summary>
        /// This is a uri that points to the URL to the ACTIVE INTERNET SERVER.
        /// </summary>
        private Uri m_ServerUrl;

        /// <summary>
        /// Gets or sets the GUID of framework instance.
        /// </summary>
        [XmlAttribute("F")]
        public Guid FrameworkInstanceGuid
        {
            get { return this.m_FrameworkInstanceGuid; }
            set { this.m_FrameworkInstanceGuid = value; }
        }

        /// <summary>
        /// Holds the guid.
        /// </summary>
        private Guid m_FrameworkInstanceGuid = Guid.Empty;
        #endregion class definition

        #region class properties
        /// <summary>
        /// Gets or sets the active URL.
        /// </summary>
        [XmlAttribute("U")]
        public string ServerUrl
        {
            get
            {
                // An unset URL reads as an empty string, never null.
                if (this.m_ServerUrl == null)
                {
                    return string.Empty;
                }

                return this.m_ServerUrl.ToString();
            }

            set
            {
                // Null or empty input is ignored and keeps the previous URL, so the empty string
                // written for an unset URL reads back without throwing. Relative or malformed text
                // throws UriFormatException.
                if (!string.IsNullOrEmpty(value))
                {
                    this.m_ServerUrl = new Uri(value);
                }
            }
        }
        #endregion class properties
    }

    #endregion class FrameworkSettings
}
