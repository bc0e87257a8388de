/*
 * Carries one GUID through XML under root ReqPack, written as attribute G holding its 16 bytes
 * instead of the Guid value itself.
 */
using System;
using System.Xml.Serialization;

namespace Privolix.Framework
{
    [XmlRoot("ReqPack")]
    public sealed class RequestPacketParameter
    {

        private Guid m_UpdatePacketGuid;
        [XmlIgnore]
        public Guid UpdatePacketGuid
        {
            get { return m_UpdatePacketGuid; }
            set { m_UpdatePacketGuid = value; }
        }

        /// <summary>
        /// Serialized form of UpdatePacketGuid.
        /// </summary>
        [XmlAttribute("G")]
        public byte[] SerializationUpdatePacketGuid
        {
            get { return m_UpdatePacketGuid.ToByteArray(); }
            // The Guid byte-array constructor needs exactly 16 bytes; any other length throws, so
            // a malformed G attribute makes deserialization fail.
            set { m_UpdatePacketGuid = new Guid(value); }
        }
    }
}
