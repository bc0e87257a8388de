/*
 * Converts a license between a typed data-set row and a compact XML element named L whose short
 * attribute names carry the license fields. The row constructor copies only the non-null columns
 * and turns Guid columns into 32-digit hex strings with the "N" format, and GenerateLicenseRow
 * turns those strings back into Guids on a new row of a given table. ToString writes the object
 * with XmlSerializer, and it is read back either by Deserialize through XmlSerializer or by
 * DeserializePerf, which reads the attributes one by one through XPath.
 */
using System;
using System.Xml.Serialization;
using System.Xml;
using System.IO;
using System.Xml.XPath;

namespace Privolix.PowerPoint.Products
{
    /// <summary>
    /// DeserializePerf selects the element by this same name, so a rename here must be made there
    /// too.
    /// </summary>
    [XmlRoot("L")]
    public class LicenseSerializer
    {
        private string m_LicenseUid;
        private string m_UserUid;
        private string m_ProductUid;
        private short m_LicenseType;
        private string m_MachineUid;
        private short m_UsesRemaining;
        private int m_DaysRemaining;
        /// <summary>
        /// When the row's Expiration is null this stays DateTime.MinValue, and that value is still
        /// written as the E attribute because a DateTime attribute is always serialized.
        /// </summary>
        private DateTime m_Expiration;
        private string m_RegistrationKey;
        private string m_RegistrationKeyText;
        private DateTime m_FirstStartDate;

        public LicenseSerializer()
        {
        }

        public LicenseSerializer(PowerPoint.Products.ProductsDataSet.LicensesRow license)
        {
            if (!license.IsExpirationNull())
            {
                this.m_Expiration = license.Expiration;
            }
            if (!license.IsTypeNull())
            {
                this.m_LicenseType = license.Type;
            }
            // LicenseUid has no null check, unlike the other columns. The "N" format gives 32 hex
            // digits with no hyphens or braces, which the Guid string constructor in
            // GenerateLicenseRow accepts.
            this.m_LicenseUid = license.LicenseUid.ToString("N");
            if (!license.IsMachineUidNull())
            {
                this.m_MachineUid = license.MachineUid.ToString("N");
            }
            if (!license.IsProductUidNull())
            {
                this.m_ProductUid = license.ProductUid.ToString("N");
            }
            if (!license.IsRegistrationKeyNull())
            {
                this.m_RegistrationKey = license.RegistrationKey.ToString("N");
            }
            if (!license.IsUserUidNull())
            {
                this.m_UserUid = license.UserUid.ToString("N");
            }
            if (!license.IsRemainingNull())
            {
                this.m_UsesRemaining = license.Remaining;
            }
            // LastStartDate below has no backing field, so both dates are set through their
            // properties.
            if (!license.IsFirstStartTimeNull())
                FirstStartDate = license.FirstStartTime;

            if (!license.IsLastLaunchTimeNull())
                LastStartDate = license.LastLaunchTime;

            if (!license.IsRegistrationKeyTextNull())
            {
                this.m_RegistrationKeyText = license.RegistrationKeyText;
            }
        }

        [XmlAttribute("RKTxt")]
        public string RegistrationKeyText
        {
            get
            {
                return this.m_RegistrationKeyText;
            }
            set
            {
                this.m_RegistrationKeyText = value;
            }
        }

        [XmlAttribute("K")]
        public string RegistrationKey
        {
            get
            {
                return this.m_RegistrationKey;
            }
            set
            {
                this.m_RegistrationKey = value;
            }
        }

        [XmlAttribute("E")]
        public DateTime Expiration
        {
            get
            {
                return this.m_Expiration;
            }
            set
            {
                this.m_Expiration = value;
            }
        }

        [XmlAttribute("FSD")]
        public DateTime FirstStartDate
        {
            get
            {
                return this.m_FirstStartDate;
            }
            set
            {
                this.m_FirstStartDate = value;
            }
        }

        /// <summary>
        /// This auto-property is the only member without an m_ field. A row with a null
        /// LastLaunchTime leaves it at DateTime.MinValue.
        /// </summary>
        [XmlAttribute("LSD")]
        public DateTime LastStartDate
        {
            get;
            set;
        }

        [XmlAttribute("U")]
        public short UsesRemaining
        {
            get
            {
                return this.m_UsesRemaining;
            }
            set
            {
                this.m_UsesRemaining = value;
            }
        }

        [XmlAttribute("M")]
        public string MachineUid
        {
            get
            {
                return this.m_MachineUid;
            }
            set
            {
                this.m_MachineUid = value;
            }
        }

        [XmlAttribute("T")]
        public short LicenseType
        {
            get
            {
                return this.m_LicenseType;
            }
            set
            {
                this.m_LicenseType = value;
            }
        }

        [XmlAttribute("P")]
        public string ProductUid
        {
            get
            {
                return this.m_ProductUid;
            }
            set
            {
                this.m_ProductUid = value;
            }
        }

        [XmlAttribute("UG")]
        public string UserUid
        {
            get
            {
                return this.m_UserUid;
            }
            set
            {
                this.m_UserUid = value;
            }
        }

        [XmlAttribute("LG")]
        public string LicenseUid
        {
            get
            {
                return this.m_LicenseUid;
            }
            set
            {
                this.m_LicenseUid = value;
            }
        }

        public PowerPoint.Products.ProductsDataSet.LicensesRow GenerateLicenseRow(PowerPoint.Products.ProductsDataSet.LicensesDataTable table)
        {
            // The new row takes the table's schema but is not added to it; the caller must add it.
            ProductsDataSet.LicensesRow newLicense = table.NewLicensesRow();

            // Expiration, Remaining, Type and both dates are always assigned. A column that was
            // null in the source row therefore comes back as DateTime.MinValue or 0, not as null.
            newLicense.Expiration = this.m_Expiration;
            // There is no emptiness check here: a null string throws ArgumentNullException and
            // malformed text throws FormatException.
            newLicense.LicenseUid = new System.Guid(this.m_LicenseUid);
            // An empty or null id leaves the Guid column unset on the new row, which matches the
            // constructor skipping null columns.
            if (!string.IsNullOrEmpty(this.m_MachineUid))
            {
                newLicense.MachineUid = new System.Guid(this.m_MachineUid);
            }
            if (!string.IsNullOrEmpty(this.m_ProductUid))
            {
                newLicense.ProductUid = new System.Guid(this.m_ProductUid);
            }
            if (!string.IsNullOrEmpty(this.m_RegistrationKey))
            {
                newLicense.RegistrationKey = new System.Guid(this.m_RegistrationKey);
            }
            newLicense.Remaining = this.m_UsesRemaining;
            newLicense.Type = this.m_LicenseType;
            newLicense.LastLaunchTime = this.LastStartDate;
            newLicense.FirstStartTime = this.FirstStartDate;

            if (!string.IsNullOrEmpty(this.m_UserUid))
            {
                newLicense.UserUid = new System.Guid(this.m_UserUid);
            }

            if (!string.IsNullOrEmpty(this.m_RegistrationKeyText))
                newLicense.RegistrationKeyText = this.m_RegistrationKeyText;

            return newLicense;
        }

        public override string ToString()
        {
            // The serializer is built from GetType(), so a derived type is written with its own
            // members.
            XmlSerializer serializer = new XmlSerializer(this.GetType());

            using (StringWriter writer = new StringWriter())
            {
                serializer.Serialize(writer, this);
                writer.Flush();

                // A StringWriter reports UTF-16, so the XML declaration in the result names that
                // encoding.
                return writer.ToString();
            }
        }

        /// <summary>
        /// Unlike Deserialize, the E, T and U attributes are required here: GetAttribute returns an
        /// empty string for a missing attribute, and DateTime.Parse and Convert.ToInt16 throw
        /// FormatException on an empty string.
        /// </summary>
        public static LicenseSerializer DeserializePerf(string serialXml)
        {
            LicenseSerializer result = new LicenseSerializer();

            XmlTextReader xmlReader = new XmlTextReader(new StringReader(serialXml));
            // With no resolver, external entities and DTDs that the text refers to are not
            // fetched.
            xmlReader.XmlResolver = null;
            XPathDocument doc = new XPathDocument(xmlReader);
            XPathNavigator nav = doc.CreateNavigator();

            // This moves from the document root to its first child, expected to be the L element
            // that ToString writes.
            nav.MoveToFirstChild();
            XPathNodeIterator interator = nav.Select("L");

            string registrationKey = interator.Current.GetAttribute("K", string.Empty);
            string expiration = interator.Current.GetAttribute("E", string.Empty);
            string uses = interator.Current.GetAttribute("U", string.Empty);
            string machineUid = interator.Current.GetAttribute("M", string.Empty);
            string licenseType = interator.Current.GetAttribute("T", string.Empty);
            string productUid = interator.Current.GetAttribute("P", string.Empty);
            string userUid = interator.Current.GetAttribute("UG", string.Empty);
            string licenseUid = interator.Current.GetAttribute("LG", string.Empty);
            string firstStartDateText = interator.Current.GetAttribute("FSD", string.Empty);
            string lastStartDateText = interator.Current.GetAttribute("LSD", string.Empty);
            string textRegKey = interator.Current.GetAttribute("RKTxt", string.Empty);

            // DateTime.Parse uses the current culture. The ISO 8601 form that XmlSerializer writes
            // for E, FSD and LSD parses under it.
            result.Expiration = DateTime.Parse(expiration);
            // The two start dates are optional; when they are absent the DateTime.MinValue
            // defaults stay.
            if (!string.IsNullOrEmpty(firstStartDateText))
                result.FirstStartDate = DateTime.Parse(firstStartDateText);

            if (!string.IsNullOrEmpty(lastStartDateText))
                result.LastStartDate = DateTime.Parse(lastStartDateText);

            result.LicenseType = Convert.ToInt16(licenseType);
            // Missing id attributes arrive as empty strings rather than null, and
            // GenerateLicenseRow treats those as "leave the column unset".
            result.LicenseUid = licenseUid;
            result.MachineUid = machineUid;
            result.ProductUid = productUid;
            result.RegistrationKey = registrationKey;
            result.RegistrationKeyText = textRegKey;
            result.UserUid = userUid;
            result.UsesRemaining = Convert.ToInt16(uses);

            return result;
        }

        /// <summary>
        /// Missing attributes keep their default values here, for example 0 for U and T.
        /// XmlReader.Create with default settings refuses DTD processing.
        /// </summary>
        public static LicenseSerializer Deserialize(string serialXml)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(LicenseSerializer));

            using (StringReader reader = new StringReader(serialXml))
            using (XmlReader xmlReader = XmlReader.Create(reader))
            {
                return (LicenseSerializer)serializer.Deserialize(xmlReader);
            }
        }
    }
}
