/*
 * Typed tables and rows for the local store, built on DataSet, DataTable and DataRow. A generic
 * base table builds its columns from alternating name and type arguments, can set a one-column
 * primary key, and offers a row count, a typed indexer and enumeration. Each concrete table
 * overrides NewRowFromBuilder, so rows made through NewRow or Rows.Add come back as that table's
 * row class. Row properties read a column by name and cast it. Only MsiPath and UpdateObject turn
 * DBNull into null; the other getters throw InvalidCastException on DBNull.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using Mono.Data.Sqlite;

namespace Privolix.Framework.LocalStore
{
    #region class LocalStoreDataSet

    /// <summary>
    /// Typed tables and rows of the local store (schema in LocalStore.sql).
    /// </summary>
    internal sealed class LocalStoreDataSet : DataSet
    {
        #region typed table base
        /// <summary>
        /// A table whose rows are of one typed row class.
        /// </summary>
        internal abstract class LocalStoreDataTable<TRow> : DataTable, IEnumerable where TRow : DataRow
        {
            /// <summary>
            /// The columns array holds pairs: a name at each even index and its Type right after
            /// it. For example, ("A", typeof(string), "B", typeof(bool)) reads names at indexes 0
            /// and 2 and types at 1 and 3. An odd-length array makes columns[index + 1] go out of
            /// range, and a misplaced entry fails its cast.
            /// </summary>
            protected LocalStoreDataTable(string tableName, string keyColumn, params object[] columns) : base(tableName)
            {
                for (int index = 0; index < columns.Length; index += 2)
                {
                    this.Columns.Add((string)columns[index], (Type)columns[index + 1]);
                }
                // A null keyColumn leaves the table without a primary key, so Rows.Find cannot be
                // used on it.
                if (keyColumn != null)
                {
                    this.PrimaryKey = new DataColumn[] { this.Columns[keyColumn] };
                }
            }

            public int Count
            {
                get { return this.Rows.Count; }
            }

            /// <summary>
            /// The cast holds because NewRowFromBuilder creates every row as TRow. A bad index
            /// throws from Rows.
            /// </summary>
            public TRow this[int index]
            {
                get { return (TRow)this.Rows[index]; }
            }

            /// <summary>
            /// The enumerator yields untyped rows. A foreach with a typed loop variable, as
            /// Downloader does over DownloadPacketsDataTable, casts each row.
            /// </summary>
            public IEnumerator GetEnumerator()
            {
                return this.Rows.GetEnumerator();
            }

            /// <summary>
            /// Tells DataTable which row class it builds. It must agree with each subclass's
            /// NewRowFromBuilder.
            /// </summary>
            protected override Type GetRowType()
            {
                return typeof(TRow);
            }

            /// <summary>
            /// Values go in the order the columns were added. A duplicate key makes Rows.Add throw
            /// a ConstraintException.
            /// </summary>
            protected TRow AddRow(params object[] values)
            {
                return (TRow)this.Rows.Add(values);
            }
        }
        #endregion typed table base

        #region Users
        internal sealed class UsersDataTable : LocalStoreDataTable<UsersRow>
        {
            public UsersDataTable() : base("Users", "UserGuid", "UserGuid", typeof(string), "UserName", typeof(string), "UserSettings", typeof(string)) { }

            /// <summary>
            /// Without this override NewRow would build plain DataRow objects, and the casts to the
            /// typed row would fail.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new UsersRow(builder);
            }
        }

        internal sealed class UsersRow : DataRow
        {
            internal UsersRow(DataRowBuilder builder) : base(builder) { }
        }
        #endregion Users

        #region Products
        internal sealed class ProductsDataTable : LocalStoreDataTable<ProductsRow>
        {
            public ProductsDataTable() : base("Products", "ProductGuid", "ProductGuid", typeof(string), "ProductName", typeof(string), "ProductDescription", typeof(string), "FolderPath", typeof(string), "Installed", typeof(bool), "Version", typeof(string), "MsiPath", typeof(string)) { }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new ProductsRow(builder);
            }

            /// <summary>
            /// The arguments follow the column order given in the constructor. Passing a
            /// productGuid already in the table throws, because ProductGuid is the key.
            /// </summary>
            public ProductsRow AddProductsRow(string productGuid, string productName, string productDescription, string folderPath, bool installed, string version, string msiPath)
            {
                return this.AddRow(productGuid, productName, productDescription, folderPath, installed, version, msiPath);
            }
        }

        internal sealed class ProductsRow : DataRow
        {
            internal ProductsRow(DataRowBuilder builder) : base(builder) { }

            public string ProductGuid
            {
                // The key has no setter, so a row's identity stays fixed once the row is added.
                get { return (string)this["ProductGuid"]; }
            }

            public string FolderPath
            {
                get { return (string)this["FolderPath"]; }
                set { this["FolderPath"] = value; }
            }

            public bool Installed
            {
                get { return (bool)this["Installed"]; }
                set { this["Installed"] = value; }
            }

            public string Version
            {
                get { return (string)this["Version"]; }
                set { this["Version"] = value; }
            }

            public string MsiPath
            {
                get { return this.IsNull("MsiPath") ? null : (string)this["MsiPath"]; }
                set { this["MsiPath"] = value; }
            }

            /// <summary>
            /// Check this before reading Version, because that getter casts DBNull to string and
            /// throws.
            /// </summary>
            public bool IsVersionNull()
            {
                return this.IsNull("Version");
            }
        }
        #endregion Products

        #region Downloads
        internal sealed class DownloadsDataTable : LocalStoreDataTable<DownloadsRow>
        {
            public DownloadsDataTable() : base("Downloads", "DownloadGuid", "DownloadGuid", typeof(string), "VersionNumber", typeof(string), "ProductGuid", typeof(string), "Complete", typeof(bool), "UpdateObject", typeof(string), "Installed", typeof(bool)) { }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new DownloadsRow(builder);
            }
        }

        internal sealed class DownloadsRow : DataRow
        {
            internal DownloadsRow(DataRowBuilder builder) : base(builder) { }

            public string DownloadGuid
            {
                get { return (string)this["DownloadGuid"]; }
            }

            public string VersionNumber
            {
                get { return (string)this["VersionNumber"]; }
            }

            public bool Complete
            {
                get { return (bool)this["Complete"]; }
            }

            public bool Installed
            {
                get { return (bool)this["Installed"]; }
            }

            public string UpdateObject
            {
                // A null result means the column holds DBNull.
                get { return this.IsNull("UpdateObject") ? null : (string)this["UpdateObject"]; }
            }
        }
        #endregion Downloads

        #region DownloadPackets
        internal sealed class DownloadPacketsDataTable : LocalStoreDataTable<DownloadPacketsRow>
        {
            /// <summary>
            /// StartedByProcess holds the id of the process that reserved the packet, and Complete
            /// marks a packet already fetched.
            /// </summary>
            public DownloadPacketsDataTable() : base("DownloadPackets", "PacketGuid", "PacketGuid", typeof(string), "DownloadGuid", typeof(string), "FileGuid", typeof(string), "Complete", typeof(bool), "StartedByProcess", typeof(int)) { }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new DownloadPacketsRow(builder);
            }

            /// <summary>
            /// Looks the packet up through the PacketGuid primary key. Rows.Find returns null when
            /// no row matches.
            /// </summary>
            public DownloadPacketsRow FindByPacketGuid(string packetGuid)
            {
                return (DownloadPacketsRow)this.Rows.Find(packetGuid);
            }

            /// <summary>
            /// The row is detached until it is passed to AddDownloadPacketsRow, so its columns can
            /// be filled before the key is checked.
            /// </summary>
            public DownloadPacketsRow NewDownloadPacketsRow()
            {
                return (DownloadPacketsRow)this.NewRow();
            }

            /// <summary>
            /// Adding a row twice, or a row made by another table, makes Rows.Add throw.
            /// </summary>
            public void AddDownloadPacketsRow(DownloadPacketsRow row)
            {
                this.Rows.Add(row);
            }
        }

        internal sealed class DownloadPacketsRow : DataRow
        {
            internal DownloadPacketsRow(DataRowBuilder builder) : base(builder) { }

            public string PacketGuid
            {
                get { return (string)this["PacketGuid"]; }
                set { this["PacketGuid"] = value; }
            }

            public string DownloadGuid
            {
                get { return (string)this["DownloadGuid"]; }
                set { this["DownloadGuid"] = value; }
            }

            public string FileGuid
            {
                get { return (string)this["FileGuid"]; }
                set { this["FileGuid"] = value; }
            }

            public bool Complete
            {
                get { return (bool)this["Complete"]; }
                set { this["Complete"] = value; }
            }

            public int StartedByProcess
            {
                // Downloader passes this id to IsProcessRunning and to
                // MarkPacketDownloadsAsNotStarted. There is no setter, and DBNull makes the cast
                // throw.
                get { return (int)this["StartedByProcess"]; }
            }
        }
        #endregion DownloadPackets

        #region UserLicenses
        internal sealed class UserLicensesDataTable : LocalStoreDataTable<UserLicensesRow>
        {
            public UserLicensesDataTable() : base("UserLicenses", "LicenseId", "LicenseId", typeof(long), "UserGuid", typeof(string), "ProductGuid", typeof(string), "LicenseFile", typeof(string), "Expires", typeof(DateTime))
            {
                // New rows get negative ids until the store gives them theirs.
                this.Columns["LicenseId"].AutoIncrement = true;
                // With seed -1 and step -1, new rows get -1, then -2, then -3. These ids cannot
                // clash with positive ids already in the store.
                this.Columns["LicenseId"].AutoIncrementSeed = -1;
                this.Columns["LicenseId"].AutoIncrementStep = -1;
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new UserLicensesRow(builder);
            }

            /// <summary>
            /// NewRow assigns the next negative LicenseId at once, before the row is added.
            /// </summary>
            public UserLicensesRow NewUserLicensesRow()
            {
                return (UserLicensesRow)this.NewRow();
            }

            public void AddUserLicensesRow(UserLicensesRow row)
            {
                this.Rows.Add(row);
            }
        }

        internal sealed class UserLicensesRow : DataRow
        {
            internal UserLicensesRow(DataRowBuilder builder) : base(builder) { }

            public long LicenseId
            {
                // The id is read-only here and keeps its negative value until the store gives the
                // row its own.
                get { return (long)this["LicenseId"]; }
            }

            public string UserGuid
            {
                get { return (string)this["UserGuid"]; }
                set { this["UserGuid"] = value; }
            }

            public string ProductGuid
            {
                get { return (string)this["ProductGuid"]; }
                set { this["ProductGuid"] = value; }
            }

            public string LicenseFile
            {
                get { return (string)this["LicenseFile"]; }
                set { this["LicenseFile"] = value; }
            }

            public DateTime Expires
            {
                // The cast throws when Expires holds DBNull.
                get { return (DateTime)this["Expires"]; }
                set { this["Expires"] = value; }
            }
        }
        #endregion UserLicenses

        #region Messages
        internal sealed class MessagesDataTable : LocalStoreDataTable<MessagesRow>
        {
            /// <summary>
            /// MessageId is the string key, and Direction is a bool column.
            /// </summary>
            public MessagesDataTable() : base("Messages", "MessageId", "MessageId", typeof(string), "MessageObject", typeof(string), "FromUser", typeof(string), "Direction", typeof(bool)) { }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new MessagesRow(builder);
            }
        }

        internal sealed class MessagesRow : DataRow
        {
            internal MessagesRow(DataRowBuilder builder) : base(builder) { }

            public string MessageObject
            {
                // Unlike MsiPath and UpdateObject, this getter does not check for DBNull first, so
                // an empty MessageObject throws.
                get { return (string)this["MessageObject"]; }
            }
        }
        #endregion Messages
    }

    #endregion class LocalStoreDataSet
}
