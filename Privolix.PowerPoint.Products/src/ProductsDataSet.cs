/*
 * Holds one table, "Licenses", with eleven columns describing a licence: its uid, the user,
 * product and machine it belongs to, a type and a remaining count as shorts, an expiration and two
 * launch times, and a registration key as a guid and as text. Every row is built as a LicensesRow;
 * a row comes from NewLicensesRow, gets its properties set, and joins the table through
 * AddLicensesRow. The table has no indexer or enumerator of its own, so readers go through Rows
 * and cast each item to LicensesRow.
 */
using System;
using System.Data;

namespace Privolix.PowerPoint.Products
{
    #region class ProductsDataSet

    /// <summary>
    /// The product's licences; LicenseSerializer writes one to XML and reads it back.
    /// </summary>
    public class ProductsDataSet : DataSet
    {
        /// <summary>
        /// Created with the set and the same instance Licenses returns.
        /// </summary>
        private LicensesDataTable m_Licenses = new LicensesDataTable();

        public ProductsDataSet()
        {
            // If the set is written with DataSet's own XML methods, each row becomes an element
            // named after this table, so renaming "Licenses" changes that XML.
            this.Tables.Add(this.m_Licenses);
        }

        public LicensesDataTable Licenses
        {
            get { return this.m_Licenses; }
        }

        #region class LicensesDataTable
        public class LicensesDataTable : DataTable
        {
            public LicensesDataTable() : base("Licenses")
            {
                // Each name is the key a LicensesRow property indexes by, and each type decides
                // what a value stored through the row must be: Type and Remaining hold Int16, so
                // their properties take short.
                this.Columns.Add("LicenseUid", typeof(Guid));
                this.Columns.Add("UserUid", typeof(Guid));
                this.Columns.Add("ProductUid", typeof(Guid));
                this.Columns.Add("MachineUid", typeof(Guid));
                this.Columns.Add("Type", typeof(short));
                this.Columns.Add("Remaining", typeof(short));
                this.Columns.Add("Expiration", typeof(DateTime));
                this.Columns.Add("RegistrationKey", typeof(Guid));
                this.Columns.Add("RegistrationKeyText", typeof(string));
                this.Columns.Add("FirstStartTime", typeof(DateTime));
                this.Columns.Add("LastLaunchTime", typeof(DateTime));
            }

            public LicensesRow NewLicensesRow()
            {
                // NewRow calls NewRowFromBuilder, which makes the cast hold; the row is detached
                // until AddLicensesRow.
                return (LicensesRow)this.NewRow();
            }

            public void AddLicensesRow(LicensesRow row)
            {
                this.Rows.Add(row);
            }

            protected override Type GetRowType()
            {
                return typeof(LicensesRow);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new LicensesRow(builder);
            }
        }
        #endregion class LicensesDataTable

        #region class LicensesRow
        public class LicensesRow : DataRow
        {
            internal LicensesRow(DataRowBuilder builder) : base(builder)
            {
            }

            /// <summary>
            /// A new row holds DBNull in every column, so reading an unset property throws
            /// InvalidCastException; LicenseUid, unlike the other ten columns, has no null test.
            /// </summary>
            public Guid LicenseUid
            {
                get { return (Guid)this["LicenseUid"]; }
                set { this["LicenseUid"] = value; }
            }

            public Guid UserUid
            {
                get { return (Guid)this["UserUid"]; }
                set { this["UserUid"] = value; }
            }

            public Guid ProductUid
            {
                get { return (Guid)this["ProductUid"]; }
                set { this["ProductUid"] = value; }
            }

            public Guid MachineUid
            {
                get { return (Guid)this["MachineUid"]; }
                set { this["MachineUid"] = value; }
            }

            public short Type
            {
                get { return (short)this["Type"]; }
                set { this["Type"] = value; }
            }

            public short Remaining
            {
                get { return (short)this["Remaining"]; }
                set { this["Remaining"] = value; }
            }

            public DateTime Expiration
            {
                get { return (DateTime)this["Expiration"]; }
                set { this["Expiration"] = value; }
            }

            public Guid RegistrationKey
            {
                get { return (Guid)this["RegistrationKey"]; }
                set { this["RegistrationKey"] = value; }
            }

            public string RegistrationKeyText
            {
                get { return (string)this["RegistrationKeyText"]; }
                set { this["RegistrationKeyText"] = value; }
            }

            public DateTime FirstStartTime
            {
                get { return (DateTime)this["FirstStartTime"]; }
                set { this["FirstStartTime"] = value; }
            }

            public DateTime LastLaunchTime
            {
                get { return (DateTime)this["LastLaunchTime"]; }
                set { this["LastLaunchTime"] = value; }
            }

            /// <summary>
            /// Each test lets a caller check before reading: for a row with only LicenseUid set,
            /// IsExpirationNull returns true and reading Expiration would throw.
            /// </summary>
            public bool IsUserUidNull() { return this.IsNull("UserUid"); }

            public bool IsProductUidNull() { return this.IsNull("ProductUid"); }

            public bool IsMachineUidNull() { return this.IsNull("MachineUid"); }

            public bool IsTypeNull() { return this.IsNull("Type"); }

            public bool IsRemainingNull() { return this.IsNull("Remaining"); }

            public bool IsExpirationNull() { return this.IsNull("Expiration"); }

            public bool IsRegistrationKeyNull() { return this.IsNull("RegistrationKey"); }

            public bool IsRegistrationKeyTextNull() { return this.IsNull("RegistrationKeyText"); }

            public bool IsFirstStartTimeNull() { return this.IsNull("FirstStartTime"); }

            public bool IsLastLaunchTimeNull() { return this.IsNull("LastLaunchTime"); }
        }
        #endregion class LicensesRow
    }

    #endregion class ProductsDataSet
}
