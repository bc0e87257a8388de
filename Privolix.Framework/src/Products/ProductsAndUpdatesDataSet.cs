/*
 * Holds one table, "Updates", whose rows carry a product uid, a version, a registration key, a
 * name, an information address and a hash. In ServerProxy.CheckForUpdates, one set lists the
 * products asked about and a second set returns one row per update offered. The table builds every
 * row as an UpdatesRow, which is what lets NewUpdatesRow, the indexer and a typed foreach cast
 * safely. Callers fill a new row's properties and then pass it to AddUpdatesRow.
 */
using System;
using System.Collections;
using System.Data;

namespace Privolix.Framework.Products
{
    #region class ProductsAndUpdatesDataSet

    /// <summary>
    /// Products the client asks the server about, and the updates the server offers for them.
    /// </summary>
    public sealed class ProductsAndUpdatesDataSet : DataSet
    {
        #region class definition
        /// <summary>
        /// Created with the set; the same instance is what Updates returns.
        /// </summary>
        private UpdatesDataTable m_Updates = new UpdatesDataTable();
        #endregion class definition

        #region constructors
        public ProductsAndUpdatesDataSet()
        {
            // Attaches the table to this set; a DataTable can belong to only one DataSet, so
            // adding this instance to another set throws.
            this.Tables.Add(this.m_Updates);
        }
        #endregion constructors

        #region class properties
        /// <summary>
        /// Gets the table of products and updates.
        /// </summary>
        public UpdatesDataTable Updates
        {
            get { return this.m_Updates; }
        }
        #endregion class properties

        #region class UpdatesDataTable
        public sealed class UpdatesDataTable : DataTable, IEnumerable
        {
            public UpdatesDataTable() : base("Updates")
            {
                // These names must match the strings the UpdatesRow properties index by; a name
                // missing here only fails when that property is read or set.
                this.Columns.Add("UpdateUid", typeof(Guid));
                this.Columns.Add("ProductUid", typeof(Guid));
                this.Columns.Add("Version", typeof(string));
                this.Columns.Add("RegistrationKey", typeof(Guid));
                this.Columns.Add("FriendlyName", typeof(string));
                this.Columns.Add("InformationUrl", typeof(string));
                this.Columns.Add("HashCode", typeof(byte[]));
            }

            public int Count
            {
                get { return this.Rows.Count; }
            }

            /// <summary>
            /// Valid for 0 to Count - 1; other indexes throw.
            /// </summary>
            public UpdatesRow this[int index]
            {
                get { return (UpdatesRow)this.Rows[index]; }
            }

            /// <summary>
            /// Yields rows as object, so a foreach with an UpdatesRow variable casts each one.
            /// </summary>
            public IEnumerator GetEnumerator()
            {
                return this.Rows.GetEnumerator();
            }

            public UpdatesRow NewUpdatesRow()
            {
                // NewRow goes through NewRowFromBuilder, so the cast holds; the row stays
                // detached, outside Rows and Count, until AddUpdatesRow.
                return (UpdatesRow)this.NewRow();
            }

            public void AddUpdatesRow(UpdatesRow row)
            {
                // Throws if the row already belongs to a table, this one included.
                this.Rows.Add(row);
            }

            protected override Type GetRowType()
            {
                return typeof(UpdatesRow);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new UpdatesRow(builder);
            }
        }
        #endregion class UpdatesDataTable

        #region class UpdatesRow
        public sealed class UpdatesRow : DataRow
        {
            internal UpdatesRow(DataRowBuilder builder) : base(builder)
            {
            }

            public Guid UpdateUid
            {
                // Every column starts as DBNull in a new row, so reading a property that was never
                // set throws InvalidCastException; only InformationUrl has a null test.
                get { return (Guid)this["UpdateUid"]; }
                set { this["UpdateUid"] = value; }
            }

            public Guid ProductUid
            {
                get { return (Guid)this["ProductUid"]; }
                set { this["ProductUid"] = value; }
            }

            public string Version
            {
                get { return (string)this["Version"]; }
                set { this["Version"] = value; }
            }

            public Guid RegistrationKey
            {
                get { return (Guid)this["RegistrationKey"]; }
                set { this["RegistrationKey"] = value; }
            }

            public string FriendlyName
            {
                get { return (string)this["FriendlyName"]; }
                set { this["FriendlyName"] = value; }
            }

            public string InformationUrl
            {
                get { return (string)this["InformationUrl"]; }
                set { this["InformationUrl"] = value; }
            }

            public byte[] HashCode
            {
                get { return (byte[])this["HashCode"]; }
                set { this["HashCode"] = value; }
            }

            public bool IsInformationUrlNull()
            {
                return this.IsNull("InformationUrl");
            }
        }
        #endregion class UpdatesRow
    }

    #endregion class ProductsAndUpdatesDataSet
}
