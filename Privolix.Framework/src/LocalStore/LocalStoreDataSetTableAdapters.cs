/*
 * Gives each table of the local SQLite store an adapter that runs its queries with positional
 * parameters. Every query goes through Run, which opens the adapter's one connection only when it
 * is closed and closes it again only if it opened it, so a caller that opened Connection first
 * keeps it open across several calls. Fill loads rows into a typed table, the Scalar methods read
 * one value with NULL turned into null, and Execute returns the affected row count. UpdateTable
 * writes a table's pending rows back by building DELETE, UPDATE or INSERT text from its column
 * names. Connection starts with no connection string, so a caller must set one before the first
 * query.
 */
using System;
using System.ComponentModel;
using System.Data;
using Mono.Data.Sqlite;

namespace Privolix.Framework.LocalStore.LocalStoreDataSetTableAdapters
{
    #region class LocalStoreTableAdapter

    /// <summary>
    /// Runs one table's queries against the store named by Connection.ConnectionString. Every
    /// value goes in as a parameter (@p0, @p1, ...).
    /// </summary>
    internal abstract class LocalStoreTableAdapter : Component
    {
        /// <summary>
        /// One connection per adapter, created empty and disposed with the adapter.
        /// </summary>
        private SqliteConnection m_Connection = new SqliteConnection();

        /// <summary>
        /// Callers set ConnectionString here, or open the connection themselves so that Run leaves
        /// it open between calls.
        /// </summary>
        internal SqliteConnection Connection
        {
            get { return this.m_Connection; }
        }

        private SqliteCommand CreateCommand(string sql, object[] values)
        {
            SqliteCommand command = this.m_Connection.CreateCommand();
            command.CommandText = sql;
            for (int index = 0; index < values.Length; index++)
            {
                // A null value is sent as DBNull.Value so it reaches SQL as NULL; for example
                // Execute(sql, "a", null) binds @p0 = "a" and @p1 = NULL.
                command.Parameters.AddWithValue("@p" + index, values[index] ?? DBNull.Value);
            }
            return command;
        }

        /// <summary>
        /// Runs work on an open connection. Calls nested inside work find the connection already
        /// open, so they neither reopen nor close it.
        /// </summary>
        private T Run<T>(Func<T> work)
        {
            bool opened = this.m_Connection.State != ConnectionState.Open;
            if (opened)
            {
                this.m_Connection.Open();
            }
            try
            {
                return work();
            }
            finally
            {
                // Closes only what this call opened, even when work throws.
                if (opened)
                {
                    this.m_Connection.Close();
                }
            }
        }

        /// <summary>
        /// Fills the caller's table and returns that same instance.
        /// </summary>
        protected TTable Fill<TTable>(TTable table, string sql, params object[] values) where TTable : DataTable
        {
            return this.Run(() =>
            {
                using (SqliteCommand command = this.CreateCommand(sql, values))
                using (IDataReader reader = command.ExecuteReader())
                {
                    table.Load(reader);
                }
                // Leaves every loaded row Unchanged, so a later UpdateTable writes only edits made
                // after the fill.
                table.AcceptChanges();
                return table;
            });
        }

        /// <summary>
        /// ExecuteScalar gives null when no row matches and DBNull when the value is NULL; both
        /// come back as null, so callers see either case the same way.
        /// </summary>
        protected object Scalar(string sql, params object[] values)
        {
            return this.Run(() =>
            {
                using (SqliteCommand command = this.CreateCommand(sql, values))
                {
                    object result = command.ExecuteScalar();
                    return result == DBNull.Value ? null : result;
                }
            });
        }

        /// <summary>
        /// Null when no row matches or the value is NULL. SQLite integers such as COUNT(*) come
        /// back as 64-bit values, which Convert narrows: 3L becomes 3, and a value beyond int range
        /// throws OverflowException.
        /// </summary>
        protected int? ScalarInt(string sql, params object[] values)
        {
            object result = this.Scalar(sql, values);
            return result == null ? (int?)null : Convert.ToInt32(result);
        }

        /// <summary>
        /// Null when no row matches, so callers can tell a missing row from false.
        /// Convert.ToBoolean turns a stored 1 into true and 0 into false.
        /// </summary>
        protected bool? ScalarBool(string sql, params object[] values)
        {
            object result = this.Scalar(sql, values);
            return result == null ? (bool?)null : Convert.ToBoolean(result);
        }

        /// <summary>
        /// Returns the number of rows changed, which is 0 when the WHERE clause matches nothing.
        /// </summary>
        protected int Execute(string sql, params object[] values)
        {
            return this.Run(() =>
            {
                using (SqliteCommand command = this.CreateCommand(sql, values))
                {
                    return command.ExecuteNonQuery();
                }
            });
        }

        /// <summary>
        /// Writes the table's added, changed and deleted rows back to the store by its key.
        /// A key the store generates is left out of inserts and read back.
        /// </summary>
        protected int UpdateTable(DataTable table, bool keyIsGenerated)
        {
            // Only the first primary key column is used, and a table without a primary key throws
            // here before anything is written.
            DataColumn key = table.PrimaryKey[0];
            return this.Run(() =>
            {
                int count = 0;
                // Select returns an array of only the added, modified and deleted rows, skipping
                // unchanged ones, so UpdateRow can write a generated key into a row without
                // disturbing the loop.
                foreach (DataRow row in table.Select(null, null, DataViewRowState.Added | DataViewRowState.ModifiedCurrent | DataViewRowState.Deleted))
                {
                    // Each Execute and Scalar call inside UpdateRow reuses the connection this Run
                    // opened. Rows are not wrapped in a transaction, so a failure leaves the
                    // earlier rows already written.
                    count += this.UpdateRow(table, key, row, keyIsGenerated);
                }
                // Reached only when every row succeeded; it then removes deleted rows and marks
                // the rest Unchanged. After a failure the table keeps all of its pending changes.
                table.AcceptChanges();
                return count;
            });
        }

        private int UpdateRow(DataTable table, DataColumn key, DataRow row, bool keyIsGenerated)
        {
            // A deleted row's current values can't be read, so the key comes from its Original
            // version.
            if (row.RowState == DataRowState.Deleted)
            {
                return this.Execute("DELETE FROM " + table.TableName + " WHERE " + key.ColumnName + " = @p0", row[key, DataRowVersion.Original]);
            }

            string names = string.Empty;
            string places = string.Empty;
            string sets = string.Empty;
            // Sized for every column plus one extra slot for an UPDATE's key parameter. The array
            // is trimmed before it is used, so the parameter count matches the placeholders.
            object[] values = new object[table.Columns.Count + 1];
            int count = 0;
            // Builds three lists with the same numbering. For example, with columns Id (a
            // generated key), B and C, names is "B, C", places is "@p0, @p1" and sets is "B = @p0,
            // C = @p1".
            foreach (DataColumn column in table.Columns)
            {
                // A generated key is left out so that the store assigns it. A key that isn't
                // generated is included, and in an UPDATE it is set to its own value.
                if (column == key && keyIsGenerated)
                {
                    continue;
                }
                string separator = count == 0 ? string.Empty : ", ";
                names += separator + column.ColumnName;
                places += separator + "@p" + count;
                sets += separator + column.ColumnName + " = @p" + count;
                values[count++] = row[column];
            }
            // The key is bound after the other values: with B and C, count is 2, so the statement
            // ends WHERE Id = @p2.
            if (row.RowState == DataRowState.Modified)
            {
                values[count] = row[key];
                Array.Resize(ref values, count + 1);
                return this.Execute("UPDATE " + table.TableName + " SET " + sets + " WHERE " + key.ColumnName + " = @p" + count, values);
            }

            // Any row that is neither deleted nor modified is an added row and is inserted.
            Array.Resize(ref values, count);
            int inserted = this.Execute("INSERT INTO " + table.TableName + " (" + names + ") VALUES (" + places + ")", values);
            if (keyIsGenerated)
            {
                // Clears ReadOnly so the row can take the generated value; the column stays
                // writable afterwards.
                key.ReadOnly = false;
                // last_insert_rowid is kept per connection, so this works only because
                // UpdateTable's Run keeps the same connection open between the INSERT and this
                // read. The value comes back as a 64-bit integer.
                row[key] = this.Scalar("SELECT last_insert_rowid()");
            }
            return inserted;
        }

        /// <summary>
        /// Disposes the connection along with the component.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.m_Connection.Dispose();
            }
            base.Dispose(disposing);
        }
    }

    #endregion class LocalStoreTableAdapter

    #region table adapters
    /// <summary>
    /// Looks up users by UserName. GetGuidForUser returns null when no user matches, and its cast
    /// expects UserGuid to be stored as text.
    /// </summary>
    internal sealed class UsersTableAdapter : LocalStoreTableAdapter
    {
        internal LocalStoreDataSet.UsersDataTable GetDataByUserName(string userName)
        {
            return this.Fill(new LocalStoreDataSet.UsersDataTable(), "SELECT UserGuid, UserName, UserSettings FROM Users WHERE UserName = @p0", userName);
        }

        internal string GetGuidForUser(string userName)
        {
            return (string)this.Scalar("SELECT UserGuid FROM Users WHERE UserName = @p0", userName);
        }

        internal int InsertUser(string userGuid, string userName, string userSettings)
        {
            return this.Execute("INSERT INTO Users (UserGuid, UserName, UserSettings) VALUES (@p0, @p1, @p2)", userGuid, userName, userSettings);
        }
    }

    /// <summary>
    /// Treats Settings as a single row: the read takes only the first row and the update has no
    /// WHERE clause, so it changes every row. The row count lets a caller choose between inserting
    /// and updating, and its Value is always present because COUNT always returns a row.
    /// </summary>
    internal sealed class SettingsTableAdapter : LocalStoreTableAdapter
    {
        internal string GetSettingsString()
        {
            return (string)this.Scalar("SELECT SettingsString FROM Settings LIMIT 1");
        }

        internal int GetSettingsRowCount()
        {
            return this.ScalarInt("SELECT COUNT(*) FROM Settings").Value;
        }

        internal int InsertSettings(string settingsString)
        {
            return this.Execute("INSERT INTO Settings (SettingsString) VALUES (@p0)", settingsString);
        }

        internal int UpdateSettingsString(string settingsString)
        {
            return this.Execute("UPDATE Settings SET SettingsString = @p0", settingsString);
        }
    }

    /// <summary>
    /// The three readers share one column list so every typed table is filled with the same
    /// columns.
    /// </summary>
    internal sealed class ProductsTableAdapter : LocalStoreTableAdapter
    {
        private const string m_Select = "SELECT ProductGuid, ProductName, ProductDescription, FolderPath, Installed, Version, MsiPath FROM Products";

        internal LocalStoreDataSet.ProductsDataTable GetData()
        {
            return this.Fill(new LocalStoreDataSet.ProductsDataTable(), m_Select);
        }

        internal LocalStoreDataSet.ProductsDataTable GetDataByProductGuid(string productGuid)
        {
            return this.Fill(new LocalStoreDataSet.ProductsDataTable(), m_Select + " WHERE ProductGuid = @p0", productGuid);
        }

        /// <summary>
        /// Counts installed products, leaving out the row whose guid is passed in.
        /// </summary>
        internal int? GetNumberOfProductsInstalled(string frameworkGuid)
        {
            return this.ScalarInt("SELECT COUNT(*) FROM Products WHERE Installed = 1 AND ProductGuid <> @p0", frameworkGuid);
        }

        /// <summary>
        /// The product key is supplied by the caller, so inserts send ProductGuid and nothing is
        /// read back.
        /// </summary>
        internal int Update(LocalStoreDataSet.ProductsDataTable table)
        {
            return this.UpdateTable(table, false);
        }
    }

    /// <summary>
    /// Each download is addressed by its DownloadGuid; the Complete and Installed flags are bound
    /// as bool parameters.
    /// </summary>
    internal sealed class DownloadsTableAdapter : LocalStoreTableAdapter
    {
        private const string m_Select = "SELECT DownloadGuid, VersionNumber, ProductGuid, Complete, UpdateObject, Installed FROM Downloads";

        internal int GetCountOfDownloadsByGuid(string downloadGuid)
        {
            // Value is always present because COUNT returns a row even when nothing matches.
            return this.ScalarInt("SELECT COUNT(*) FROM Downloads WHERE DownloadGuid = @p0", downloadGuid).Value;
        }

        internal int InsertDownload(string downloadGuid, string versionNumber, string productGuid, bool complete, string updateObject, bool installed)
        {
            return this.Execute("INSERT INTO Downloads (DownloadGuid, VersionNumber, ProductGuid, Complete, UpdateObject, Installed) VALUES (@p0, @p1, @p2, @p3, @p4, @p5)", downloadGuid, versionNumber, productGuid, complete, updateObject, installed);
        }

        internal LocalStoreDataSet.DownloadsDataTable GetDataByUpdateGuid(string downloadGuid)
        {
            return this.Fill(new LocalStoreDataSet.DownloadsDataTable(), m_Select + " WHERE DownloadGuid = @p0", downloadGuid);
        }

        internal LocalStoreDataSet.DownloadsDataTable GetDataByProductGuid(string productGuid)
        {
            return this.Fill(new LocalStoreDataSet.DownloadsDataTable(), m_Select + " WHERE ProductGuid = @p0", productGuid);
        }

        internal LocalStoreDataSet.DownloadsDataTable GetDataByCompleteAndInstalled(bool complete, bool installed)
        {
            return this.Fill(new LocalStoreDataSet.DownloadsDataTable(), m_Select + " WHERE Complete = @p0 AND Installed = @p1", complete, installed);
        }

        /// <summary>
        /// Null when there is no download with that guid.
        /// </summary>
        internal bool? IsDownloadComplete(string downloadGuid)
        {
            return this.ScalarBool("SELECT Complete FROM Downloads WHERE DownloadGuid = @p0", downloadGuid);
        }

        internal int SetDownloadInstalled(bool installed, string downloadGuid)
        {
            return this.Execute("UPDATE Downloads SET Installed = @p0 WHERE DownloadGuid = @p1", installed, downloadGuid);
        }

        internal int SetUpdateDownloadComplete(bool complete, string downloadGuid)
        {
            return this.Execute("UPDATE Downloads SET Complete = @p0 WHERE DownloadGuid = @p1", complete, downloadGuid);
        }
    }

    /// <summary>
    /// The incomplete-packet count reads DownloadPackets by file, not this file's own table.
    /// </summary>
    internal sealed class DownloadFilesTableAdapter : LocalStoreTableAdapter
    {
        internal int GetCountOfFileByGuid(string fileGuid)
        {
            return this.ScalarInt("SELECT COUNT(*) FROM DownloadFiles WHERE FileGuid = @p0", fileGuid).Value;
        }

        internal int InsertFile(string fileGuid, bool complete, string downloadGuid, string instructions)
        {
            return this.Execute("INSERT INTO DownloadFiles (FileGuid, Complete, DownloadGuid, Instructions) VALUES (@p0, @p1, @p2, @p3)", fileGuid, complete, downloadGuid, instructions);
        }

        internal int SetFileDownloadAsComplete(bool complete, string fileGuid)
        {
            return this.Execute("UPDATE DownloadFiles SET Complete = @p0 WHERE FileGuid = @p1", complete, fileGuid);
        }

        internal bool? IsFileMarkedAsComplete(string fileGuid)
        {
            return this.ScalarBool("SELECT Complete FROM DownloadFiles WHERE FileGuid = @p0", fileGuid);
        }

        /// <summary>
        /// Counts the file's packets whose Complete flag is 0.
        /// </summary>
        internal int? GetNumberOfIncompletePackets(string fileGuid)
        {
            return this.ScalarInt("SELECT COUNT(*) FROM DownloadPackets WHERE FileGuid = @p0 AND Complete = 0", fileGuid);
        }
    }

    /// <summary>
    /// A packet whose StartedByProcess is NULL is held by no process; a process id there marks the
    /// packet as taken by that process.
    /// </summary>
    internal sealed class DownloadPacketsTableAdapter : LocalStoreTableAdapter
    {
        private const string m_Select = "SELECT PacketGuid, DownloadGuid, FileGuid, Complete, StartedByProcess FROM DownloadPackets";

        internal LocalStoreDataSet.DownloadPacketsDataTable GetDataByFileGuid(string fileGuid)
        {
            return this.Fill(new LocalStoreDataSet.DownloadPacketsDataTable(), m_Select + " WHERE FileGuid = @p0", fileGuid);
        }

        internal LocalStoreDataSet.DownloadPacketsDataTable GetDataByPacketToDownloadByUpdate(string downloadGuid)
        {
            // Returns only packets of the download that are neither complete nor held by any
            // process.
            return this.Fill(new LocalStoreDataSet.DownloadPacketsDataTable(), m_Select + " WHERE DownloadGuid = @p0 AND Complete = 0 AND StartedByProcess IS NULL", downloadGuid);
        }

        internal LocalStoreDataSet.DownloadPacketsDataTable GetDataByRunningProcesses()
        {
            // Returns incomplete packets that some process holds.
            return this.Fill(new LocalStoreDataSet.DownloadPacketsDataTable(), m_Select + " WHERE Complete = 0 AND StartedByProcess IS NOT NULL");
        }

        internal int GetCountOfPackets(string packetGuid)
        {
            return this.ScalarInt("SELECT COUNT(*) FROM DownloadPackets WHERE PacketGuid = @p0", packetGuid).Value;
        }

        /// <summary>
        /// A null startedByProcess is stored as NULL, which inserts the packet as not held by any
        /// process.
        /// </summary>
        internal int InsertPacket(string packetGuid, string downloadGuid, string fileGuid, bool complete, int? startedByProcess)
        {
            return this.Execute("INSERT INTO DownloadPackets (PacketGuid, DownloadGuid, FileGuid, Complete, StartedByProcess) VALUES (@p0, @p1, @p2, @p3, @p4)", packetGuid, downloadGuid, fileGuid, complete, startedByProcess);
        }

        /// <summary>
        /// Writes the process id whatever value StartedByProcess had before.
        /// </summary>
        internal int ReservePacketForProcess(int processId, string packetGuid)
        {
            return this.Execute("UPDATE DownloadPackets SET StartedByProcess = @p0 WHERE PacketGuid = @p1", processId, packetGuid);
        }

        internal int SetPacketDownloadAsComplete(bool complete, string packetGuid)
        {
            return this.Execute("UPDATE DownloadPackets SET Complete = @p0 WHERE PacketGuid = @p1", complete, packetGuid);
        }

        internal int SetDownloadCompleteForFile(bool complete, string fileGuid)
        {
            return this.Execute("UPDATE DownloadPackets SET Complete = @p0 WHERE FileGuid = @p1", complete, fileGuid);
        }

        /// <summary>
        /// Releases every packet held by the given process.
        /// </summary>
        internal int MarkProcessStartsAsNull(int processId)
        {
            return this.Execute("UPDATE DownloadPackets SET StartedByProcess = NULL WHERE StartedByProcess = @p0", processId);
        }

        internal int? GetNumberOfCompletedPacketsForDownload(string downloadGuid)
        {
            return this.ScalarInt("SELECT COUNT(*) FROM DownloadPackets WHERE DownloadGuid = @p0 AND Complete = 1", downloadGuid);
        }

        internal int Update(LocalStoreDataSet.DownloadPacketsDataTable table)
        {
            return this.UpdateTable(table, false);
        }
    }

    /// <summary>
    /// LicenseId is generated by the store, so Update leaves it out of inserts and reads each new
    /// row's id back into the table.
    /// </summary>
    internal sealed class UserLicensesTableAdapter : LocalStoreTableAdapter
    {
        internal LocalStoreDataSet.UserLicensesDataTable GetDataByUserAndProduct(string userGuid, string productGuid)
        {
            // Orders the rows by LicenseId, so they come back in the order they were inserted.
            return this.Fill(new LocalStoreDataSet.UserLicensesDataTable(), "SELECT LicenseId, UserGuid, ProductGuid, LicenseFile, Expires FROM UserLicenses WHERE UserGuid = @p0 AND ProductGuid = @p1 ORDER BY LicenseId", userGuid, productGuid);
        }

        internal int Delete(long licenseId)
        {
            return this.Execute("DELETE FROM UserLicenses WHERE LicenseId = @p0", licenseId);
        }

        internal int Update(LocalStoreDataSet.UserLicensesDataTable table)
        {
            return this.UpdateTable(table, true);
        }
    }

    /// <summary>
    /// Messages are split by the Direction flag; each query reads, counts or deletes one direction.
    /// </summary>
    internal sealed class MessagesTableAdapter : LocalStoreTableAdapter
    {
        internal LocalStoreDataSet.MessagesDataTable GetDataByDirection(bool direction)
        {
            return this.Fill(new LocalStoreDataSet.MessagesDataTable(), "SELECT MessageId, MessageObject, FromUser, Direction FROM Messages WHERE Direction = @p0", direction);
        }

        internal int InsertMessage(string messageId, string messageObject, string fromUser, bool direction)
        {
            return this.Execute("INSERT INTO Messages (MessageId, MessageObject, FromUser, Direction) VALUES (@p0, @p1, @p2, @p3)", messageId, messageObject, fromUser, direction);
        }

        internal int DeleteMessagesByDirection(bool direction)
        {
            return this.Execute("DELETE FROM Messages WHERE Direction = @p0", direction);
        }

        internal int? GetCountOfMessages(bool direction)
        {
            return this.ScalarInt("SELECT COUNT(*) FROM Messages WHERE Direction = @p0", direction);
        }
    }
    #endregion table adapters
}
