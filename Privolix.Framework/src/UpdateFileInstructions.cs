namespace Privolix.Framework
{
    using System.Reflection;
    using System.Xml.Serialization;

    #region class UpdateFileInstructions
    /// <summary>
    /// Enumerates special installation instructions to be attached to a certain Packet.
    /// </summary>
    /// <remarks>This class is designed to enable quick serialization and deserialization.
    /// </remarks>
    [Obfuscation(ApplyToMembers = false, Exclude = true, StripAfterObfuscation = true, Feature = "renaming")]
    [XmlRoot("UpFInst")]
    public sealed class UpdateFileInstructions
    {
        #region class definition
        /// <summary>
        /// This variable holds the value of the AddToGac property.
        /// </summary>
        private bool m_AddToGac = false;

        /// <summary>
        /// This variable holds the value of the RegisterInCom property.
        /// </summary>
        private bool m_RegisterInCom = false;

        /// <summary>
        /// This variable holds the value of the IsDotNet property.
        /// </summary>
        private bool m_IsDotNet = false;

        /// <summary>
        /// This variable holds the value of the DotNetVersion property.
        /// </summary>
        private System.Version m_DotNetVersion;

        /// <summary>
        /// This variable holds the value of the RegisterWithRegAsm property.
        /// </summary>
        private bool m_RegisterWithRegAsm;
        #endregion class definition

        #region class properties
        /// <summary>
        /// Gets or sets property that indicates if the file should be Gac'ed.
        /// </summary>
        [XmlIgnore]
        [Obfuscation(ApplyToMembers = false, Exclude = true, StripAfterObfuscation = true, Feature = "renaming")]
        public bool AddToGac
        {
            // This bool form is excluded from the XML; SerializationAddToGac carries the value
            // instead.
            get
            {
                return this.m_AddToGac;
            }

            set
            {
                this.m_AddToGac = value;
            }
        }

        /// <summary>
        /// Gets or sets property that indicates if the file should be Gac'ed, but used for serialization.
        /// </summary>
        [XmlAttribute("G")]
        public byte SerializationAddToGac
        {
            get
            {
                // Written to the XML as attribute G, with 1 for true and 0 for false.
                if (this.m_AddToGac)
                {
                    return 1;
                }

                return 0;
            }

            set
            {
                // Only 1 means true. Any other byte, such as 2, turns the flag off.
                this.m_AddToGac = value == 1;
            }
        }

        /// <summary>
        /// Gets or sets a property that indicates if the file should be registered in COM.
        /// </summary>
        [XmlIgnore]
        [Obfuscation(ApplyToMembers = false, Exclude = true, StripAfterObfuscation = true, Feature = "renaming")]
        public bool RegisterInCom
        {
            get
            {
                return this.m_RegisterInCom;
            }

            set
            {
                this.m_RegisterInCom = value;
            }
        }

        /// <summary>
        /// Gets or sets a property that indicates if the file should be registered in COM, but
        /// is used for serialization.
        /// </summary>
        [XmlAttribute("C")]
        public byte SerializationRegisterInCom
        {
            get
            {
                if (this.m_RegisterInCom)
                {
                    return 1;
                }

                return 0;
            }

            set
            {
                // Same rule as attribute G: only 1 sets the flag.
                this.m_RegisterInCom = value == 1;
            }
        }

        /// <summary>
        /// Gets or sets a property that indicates if the file is a managed .NET assembly.
        /// </summary>
        [XmlIgnore]
        [Obfuscation(ApplyToMembers = false, Exclude = true, StripAfterObfuscation = true, Feature = "renaming")]
        public bool IsDotNet
        {
            get
            {
                return this.m_IsDotNet;
            }

            set
            {
                this.m_IsDotNet = value;
            }
        }

        /// <summary>
        /// Gets or sets a property that indicates if the file is a managed .NET assembly, but
        /// is used for serialzation.
        /// </summary>
        [XmlAttribute("N")]
        public byte SerializationIsDotNet
        {
            get
            {
                if (this.m_IsDotNet)
                {
                    return 1;
                }

                return 0;
            }

            set
            {
                // Only 1 sets the flag; 0 or any other value clears it.
                this.m_IsDotNet = value == 1;
            }
        }

        /// <summary>
        /// Gets or sets a property that indicates the required .NET version of the file.
        /// </summary>
        [XmlIgnore]
        [Obfuscation(ApplyToMembers = false, Exclude = true, StripAfterObfuscation = true, Feature = "renaming")]
        public System.Version DotNetVersion
        {
            get
            {
                return m_DotNetVersion;
            }

            set
            {
                this.m_DotNetVersion = value;
            }
        }

        /// <summary>
        /// Gets or sets a property that indicates the required .NET version of the file, but
        /// is used for serialization.
        /// </summary>
        [XmlAttribute("V")]
        public string SerializationDotNetVersion
        {
            get
            {
                if (this.m_DotNetVersion == null)
                {
                    // Returning null leaves attribute V out of the XML entirely.
                    return null;
                }

                return this.m_DotNetVersion.ToString();
            }

            set
            {
                // Only called when V is present, so an absent attribute leaves DotNetVersion null.
                // The text needs at least major and minor parts: "4.0" parses, while "4" throws
                // ArgumentException.
                this.m_DotNetVersion = new System.Version(value);
            }
        }

        /// <summary>
        /// Gets or sets a property that indicates if the file should be registered using RegAsm.exe.
        /// </summary>
        [XmlIgnore]
        [Obfuscation(ApplyToMembers = false, Exclude = true, StripAfterObfuscation = true, Feature = "renaming")]
        public bool RegisterWithRegAsm
        {
            get
            {
                // Unlike the other fields this one has no initializer, but it still starts false
                // as the bool default.
                return m_RegisterWithRegAsm;
            }

            set
            {
                m_RegisterWithRegAsm = value;
            }
        }

        /// <summary>
        /// Gets or sets a property that indicates if the file should be registered using RegAsm.exe, but
        /// is used for serialization.
        /// </summary>
        [XmlAttribute("R")]
        public byte SerializationRegisterWithRegAsm
        {
            get
            {
                if (m_RegisterWithRegAsm)
                {
                    return 1;
                }

                return 0;
            }

            set
            {
                // Only 1 sets the flag; any other byte clears it.
                m_RegisterWithRegAsm = value == 1;
            }
        }
        #endregion class properties
    }
    #endregion class UpdateFileInstructions
}
