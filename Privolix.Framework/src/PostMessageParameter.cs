/*
 * Wraps an array of UserMessage objects so that XmlSerializer writes them under a root element PM,
 * with the array held in an element MSGS.
 */
using System.Xml.Serialization;

namespace Privolix.Framework
{
    [XmlRootAttribute(ElementName = "PM")]
    public sealed class PostMessageParameter
    {
        private UserMessage[] m_Messages;

        [XmlElement(ElementName = "MSGS")]
        [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = false, StripAfterObfuscation = true, Feature = "renaming")]
        public UserMessage[] Messages
        {
            get { return this.m_Messages; }
            set { this.m_Messages = value; }
        }
    }
}
