/*
 * Holds one user message in a form XmlSerializer can write under a root named UserMess. Each Guid
 * field has two properties. One is a Guid property that the serializer ignores, for use in code.
 * The other is a byte[] property mapped to a short attribute, for the XML. Both properties read
 * and write the same field, so setting either one changes the other. Subject, type and date are
 * attributes, and the body is the child element B.
 */
using System;
using System.Xml.Serialization;

namespace Privolix.Framework
{
    [XmlRootAttribute(ElementName = "UserMess")]
    public sealed class UserMessage
    {
        private Guid m_MessageId;
        private string m_Subject;
        private Guid m_FromUser;
        private Guid m_ToUser;
        private Guid m_ToGroup;
        private string m_Body;
        private UserMessageTypes m_MessageType;
        private DateTime m_MessageDate;

        /// <summary>
        /// XmlSerializer calls this constructor before it applies values from the XML, so any
        /// attribute missing from the XML keeps these defaults: empty strings, the current local
        /// time, and new random Guids rather than Guid.Empty.
        /// </summary>
        public UserMessage() : base()
        {
            m_Body = "";
            m_FromUser = Guid.NewGuid();
            m_MessageDate = DateTime.Now;
            m_MessageId = Guid.NewGuid();
            m_MessageType = UserMessageTypes.Suggestion;
            m_Subject = "";
            m_ToGroup = Guid.NewGuid();
            m_ToUser = Guid.NewGuid();
        }
        [System.Xml.Serialization.XmlIgnore()]
        [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = false, StripAfterObfuscation = true, Feature = "renaming")]
        public Guid MessageId
        {
            get
            {
                return this.m_MessageId;
            }
            set
            {
                this.m_MessageId = value;
            }
        }
        /// <summary>
        /// The getter builds a new 16-byte array from Guid.ToByteArray on every call. XmlSerializer
        /// writes that array as base64. The setter needs exactly 16 bytes, because the Guid
        /// constructor rejects a null array or any other length, and that makes deserialization
        /// fail.
        /// </summary>
        [XmlAttribute(AttributeName = "ID")]
        public byte[] SerializationMessageId
        {
            get
            {
                return this.m_MessageId.ToByteArray();
            }
            set { this.m_MessageId = new Guid(value); }
        }
            
        [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = false, StripAfterObfuscation = true, Feature = "renaming")]
        [XmlAttribute(AttributeName = "S")]
        public string Subject
        {
            get
            {
                return this.m_Subject;
            }
            set
            {
                this.m_Subject = value;
            }
        }
        [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = false, StripAfterObfuscation = true, Feature = "renaming")]
        [System.Xml.Serialization.XmlIgnore()]
        public Guid FromUser
        {
            get
            {
                return this.m_FromUser;
            }
            set
            {
                this.m_FromUser = value;
            }
        }
        /// <summary>
        /// Works the same byte[] round trip as SerializationMessageId, for FromUser.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute(AttributeName = "FrU")]
        public byte[] SerializationFromUser
        {
            get
            {
                return this.m_FromUser.ToByteArray();
            }
            set { this.m_FromUser = new Guid(value); }
        }
        [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = false, StripAfterObfuscation = true, Feature = "renaming")]
        [System.Xml.Serialization.XmlIgnore()]
        public Guid ToUser
        {
            get
            {
                return this.m_ToUser;
            }
            set
            {
                this.m_ToUser = value;
            }
        }
        /// <summary>
        /// Works the same byte[] round trip as SerializationMessageId, for ToUser.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute(AttributeName = "ToU")]
        public byte[] SerializationToUser
        {
            get
            {
                return this.m_ToUser.ToByteArray();
            }
            set { this.m_ToUser = new Guid(value); }
        }
        [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = false, StripAfterObfuscation = true, Feature = "renaming")]
        [System.Xml.Serialization.XmlIgnore()]
        public Guid ToGroup
        {
            get{return this.m_ToGroup;}
            set{this.m_ToGroup = value;}
        }
        /// <summary>
        /// Works the same byte[] round trip as SerializationMessageId, for ToGroup.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute(AttributeName = "ToG")]
        public byte[] SerializationToGroup
        {
            get
            {
                return this.m_ToGroup.ToByteArray();
            }
            set { this.m_ToGroup = new Guid(value); }
        }
        [System.Xml.Serialization.XmlElement(ElementName = "B")]
        [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = false, StripAfterObfuscation = true, Feature = "renaming")]
        public string Body
        {
            get{return this.m_Body;}
            set{this.m_Body = value;}
        }
        /// <summary>
        /// XmlSerializer writes the enum member's name as text, so renaming a UserMessageTypes
        /// member breaks reading XML that was written earlier.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = false, StripAfterObfuscation = true, Feature = "renaming")]
        [System.Xml.Serialization.XmlAttribute(AttributeName = "T")]
        public UserMessageTypes MessageType
        {
            get { return this.m_MessageType; }
            set { this.m_MessageType = value;}
        }
        [System.Xml.Serialization.XmlAttribute(AttributeName = "D")]
        [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = false, StripAfterObfuscation = true, Feature = "renaming")]
        public DateTime MessageDate
        {
            get{return this.m_MessageDate;}
            set{this.m_MessageDate = value;}
        }
    }
}
