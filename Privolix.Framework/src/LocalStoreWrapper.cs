/*
 * Persists the framework's local state through typed table adapters over two stores: a primary
 * local store and a second hidden store. The connection strings are held in static fields, so
 * SetLocalStoreConnectionString must run before any other method, because each method copies them
 * onto a newly created adapter. User ids, settings, licenses and product records are written to
 * both stores. Settings reads fall back to the hidden store, and user lookups consult both.
 * Downloads, files, packets and messages live only in the primary store. Most serialized objects
 * are encrypted before storage, while messages are stored as plain serialized text.
 */
using System;
using System.Collections.Generic;
using Privolix.Framework.LocalStore;
using Privolix.Framework.LocalStore.LocalStoreDataSetTableAdapters;
using System.Data;
using System.Collections;

namespace Privolix.Framework
{
    /// <summary>
    /// Static-only access layer. Every call opens its own adapter and disposes it before returning,
    /// so no connection stays open between calls.
    /// </summary>
    internal sealed class LocalStoreWrapper
    {
        /// <summary>
        /// Connection string for the primary store. Almost every method reads it, and it stays null
        /// until SetLocalStoreConnectionString is called.
        /// </summary>
        private static string m_LocalStoreConnectionString;
        /// <summary>
        /// Connection string for the hidden store. Only the user, settings, license and product
        /// paths use it.
        /// </summary>
        private static string m_HiddenStoreConnectionString;

        /// <summary>
        /// Sets both store locations at once. Later calls replace the values for all subsequent
        /// operations, because adapters pick up the strings only at the moment they are created.
        /// </summary>
        internal static void SetLocalStoreConnectionString(string newString, string hiddenStoreString)
        {
            LocalStoreWrapper.m_LocalStoreConnectionString = newString;
            LocalStoreWrapper.m_HiddenStoreConnectionString = hiddenStoreString;
        }

        private static void EnsureUserExistsInLocalStore(UsersTableAdapter adapter, UserProductContext context, Guid userGuid)
        {
            adapter.GetDataByUserName(context.UserName);
        }

        /// <summary>
        /// Resolves the user id for userContext.UserName and writes it into userContext.UserId,
        /// creating a user row in whichever store lacks one. The primary store's id wins over the
        /// hidden store's id. If the two stores hold different ids, neither is rewritten.
        /// </summary>
        internal static void GetUserInformation(UserProductContext userContext)
        {
            UsersTableAdapter adapter = new UsersTableAdapter();
            adapter.Connection.ConnectionString = LocalStoreWrapper.m_LocalStoreConnectionString;
            UsersTableAdapter hiddenAdapter = new UsersTableAdapter();
            hiddenAdapter.Connection.ConnectionString = LocalStoreWrapper.m_HiddenStoreConnectionString;
            try
            {
                // Both lookups run before any decision is made, because whether each store needs
                // an insert depends on what the other store returned.
                string publicGuidString = adapter.GetGuidForUser(userContext.UserName);
                string hiddenGuidString = hiddenAdapter.GetGuidForUser(userContext.UserName);

                bool shouldAddToPublic = false;
                bool shouldAddToHidden = false;
                // Trace of the cases. If the primary store has an id, that id is used, and the
                // hidden store gets a row only if it has none. If only the hidden store has an id,
                // that id is reused and copied into the primary store. If neither store has one, a
                // new Guid is generated and inserted into both.
                if (!string.IsNullOrEmpty(publicGuidString))
                {
                    userContext.UserId = FrameworkConstants.ConvertStringToGuid(publicGuidString);
                }
                else
                {
                    shouldAddToPublic = true;
                    // A brand-new Guid is created only when both stores are empty for this user
                    // name. This keeps an id that still exists in the hidden store from being
                    // replaced.
                    if (string.IsNullOrEmpty(hiddenGuidString))
                    {
                        userContext.UserId = Guid.NewGuid();
                    }
                    else
                    {
                        userContext.UserId = FrameworkConstants.ConvertStringToGuid(hiddenGuidString);
                    }
                }

                // This check does not depend on the primary store's result. The hidden store is
                // filled whenever it lacks the user, even when the id came from the primary store.
                if (string.IsNullOrEmpty(hiddenGuidString))
                {
                    shouldAddToHidden = true;
                }

                if (shouldAddToPublic)
                {
                    // Inserts carry the resolved id, so both stores end up holding the same id for
                    // this user name.
                    adapter.InsertUser(FrameworkConstants.ConvertGuidToString(userContext.UserId), userContext.UserName, string.Empty);
                }
                if (shouldAddToHidden)
                {
                    hiddenAdapter.InsertUser(FrameworkConstants.ConvertGuidToString(userContext.UserId), userContext.UserName, string.Empty);
                }

            }
            finally
            {
                // Both adapters are disposed even if a lookup, conversion or insert throws partway
                // through.
                adapter.Dispose();
                hiddenAdapter.Dispose();
            }
        }

        /// <summary>
        /// Returns the decrypted and deserialized settings. The primary store is read first, then
        /// the hidden store if the primary is empty. When both are empty, defaults are generated
        /// and persisted to both stores.
        /// </summary>
        internal static FrameworkSettings LoadSettings()
        {
            SettingsTableAdapter adapter = new SettingsTableAdapter();
            adapter.Connection.ConnectionString = LocalStoreWrapper.m_LocalStoreConnectionString;
            string encryptedSettingsString = adapter.GetSettingsString();
            adapter.Dispose();
            // A null or empty value from the primary store sends the read to the hidden store.
            // Settings found only in the hidden store are returned but are not copied back to the
            // primary store.
            if (string.IsNullOrEmpty(encryptedSettingsString))
            {
                //try hidden one 
                SettingsTableAdapter hiddenAdapter = new SettingsTableAdapter();
                hiddenAdapter.Connection.ConnectionString = LocalStoreWrapper.m_HiddenStoreConnectionString;
                encryptedSettingsString = hiddenAdapter.GetSettingsString();
                hiddenAdapter.Dispose();
                hiddenAdapter = null;
            }
            // Reached only when neither store has settings. SaveSettings writes the new defaults
            // to both stores, so the next call takes the normal decrypt path and sees the same
            // FrameworkInstanceGuid.
            if (string.IsNullOrEmpty(encryptedSettingsString))
            {
                //generate the default settings!
                FrameworkSettings defaultSettings = GenerateDefaultSettings();
                SaveSettings(defaultSettings);
                return defaultSettings;
            }
            string settingsString = FrameworkConstants.DecryptString(encryptedSettingsString);
            //deserialize settings
            FrameworkSettings deserializedSettings = FrameworkConstants.DeserializeClass(settingsString, typeof(FrameworkSettings)) as FrameworkSettings;
            return deserializedSettings;
        }

        /// <summary>
        /// Writes the same encrypted settings string to the primary store and then to the hidden
        /// store, so both stores hold identical content afterwards.
        /// </summary>
        internal static void SaveSettings(FrameworkSettings settings)
        {
            SettingsTableAdapter adapter = new SettingsTableAdapter();
            adapter.Connection.ConnectionString = LocalStoreWrapper.m_LocalStoreConnectionString;
            // The settings are serialized and encrypted once, and that one string is reused for
            // both stores.
            string encryptedSettingsString = FrameworkConstants.EncryptString(FrameworkConstants.SerializeClassToString(settings));
            SaveSettingsUsingAdapter(adapter, encryptedSettingsString);
            adapter.Dispose();

            // A fresh adapter is needed for the hidden store, because the previous adapter was
            // disposed after the first write.
            adapter = new SettingsTableAdapter();
            adapter.Connection.ConnectionString = LocalStoreWrapper.m_HiddenStoreConnectionString;
            SaveSettingsUsingAdapter(adapter, encryptedSettingsString);
            adapter.Dispose();
        }

        /// <summary>
        /// Upserts the single settings value through the given adapter and then disposes that
        /// adapter.
        /// </summary>
        private static void SaveSettingsUsingAdapter(SettingsTableAdapter adapter, string encryptedString)
        {
            // A row count of zero means the table is empty, so the value is inserted. Any other
            // count updates the existing settings string instead, so repeated saves do not add
            // rows.
            if (adapter.GetSettingsRowCount() == 0)
            {
                adapter.InsertSettings(encryptedString);
            }
            else
            {
                adapter.UpdateSettingsString(encryptedString);
            }
            adapter.Dispose();
        }

        /// <summary>
        /// Builds first-run settings from the embedded default service URL and a newly generated
        /// instance Guid. Each call produces a different FrameworkInstanceGuid.
        /// </summary>
        private static FrameworkSettings GenerateDefaultSettings()
        {
            FrameworkSettings defaults = new FrameworkSettings();
            defaults.ServerUrl = global::Privolix.Framework.Properties.Resources.DefaultServiceUrl;
            defaults.FrameworkInstanceGuid = Guid.NewGuid();
            return defaults;
        }

        /// <summary>
        /// Records an update in the downloads table if it is missing, then does the same for each
        /// of its files and their packets. Calling it again for the same update adds only the
        /// entries that are still absent.
        /// </summary>
        internal static void EnsureUpdateDefinitionExistsInLocalStore(UpdateDefinition update)
        {
            using (DownloadsTableAdapter adapter = new DownloadsTableAdapter())
            {
                adapter.Connection.ConnectionString = LocalStoreWrapper.m_LocalStoreConnectionString;
                // The existence check is keyed by UpdateGuid. An update that is already stored is
                // left as it is, and its stored object is not refreshed.
                if (adapter.GetCountOfDownloadsByGuid(FrameworkConstants.ConvertGuidToString(update.UpdateGuid)) == 0)
                {
                    //insert into local store
                    string updateStreamString = FrameworkConstants.SerializeClassToString(update);
                    updateStreamString = FrameworkConstants.EncryptString(updateStreamString);
                    // The download row stores the encrypted serialized UpdateDefinition together
                    // with its version and product Guid, and both of its boolean columns start out
                    // false.
                    adapter.InsertDownload(FrameworkConstants.ConvertGuidToString(update.UpdateGuid), update.ProductVersion.ToString(), FrameworkConstants.ConvertGuidToString(update.ProductGuid), false, updateStreamString, false);
                }

                // Files are processed even when the download row already existed, so files or
                // packets that were missing from an earlier partial save are filled in.
                foreach (UpdateFile updateFile in update.UpdateFiles)
                {
                    EnsureUpdateFileExistsInLocalStore(updateFile, update);
                }
            }

        }

        /// <summary>
        /// Ensures a file row exists, then adds a packet row for each packet of the file that is
        /// not yet in the packet table. Packets are matched by Guid against the rows currently
        /// stored for this file.
        /// </summary>
        private static void EnsureUpdateFileExistsInLocalStore(UpdateFile file, UpdateDefinition update)
        {
            using (DownloadFilesTableAdapter adapter = new DownloadFilesTableAdapter())
            {
                adapter.Connection.ConnectionString = LocalStoreWrapper.m_LocalStoreConnectionString;
                if (adapter.GetCountOfFileByGuid(FrameworkConstants.ConvertGuidToString(file.FileGuid)) == 0)
                {
                    string testInstructions = string.Empty;
                    // Files without instructions are stored with an empty string, not with a
                    // serialized null object.
                    if (file.Instructions != null)
                    {
                        testInstructions = FrameworkConstants.SerializeClassToString(file.Instructions);
                    }
                    adapter.InsertFile(FrameworkConstants.ConvertGuidToString(file.FileGuid), false, FrameworkConstants.ConvertGuidToString(update.UpdateGuid), testInstructions);
                }

                DownloadPacketsTableAdapter packetAdapter = new DownloadPacketsTableAdapter();
                try
                {
                    packetAdapter.Connection.ConnectionString = LocalStoreWrapper.m_LocalStoreConnectionString;
                    // Loads all existing packet rows for this file into memory once, so each
                    // packet's existence is checked with a local FindByPacketGuid rather than with
                    // a query per packet.
                    LocalStoreDataSet.DownloadPacketsDataTable dataTable = packetAdapter.GetDataByFileGuid(FrameworkConstants.ConvertGuidToString(file.FileGuid));
                    try
                    {
                        bool needUpdateDataTable = false;
                        foreach (UpdatePacket updatePacket in file.Packets)
                        {
                            string packetGuidString = FrameworkConstants.ConvertGuidToString(updatePacket.PacketGuid);
                            if (dataTable.FindByPacketGuid(packetGuidString) == null)
                            {
                                needUpdateDataTable = true;
                                // New rows link the packet to both its download and its file, and
                                // they start as not complete.
                                LocalStoreDataSet.DownloadPacketsRow newRow = dataTable.NewDownloadPacketsRow();
                                newRow.PacketGuid = packetGuidString;
                                newRow.DownloadGuid = FrameworkConstants.ConvertGuidToString(update.UpdateGuid);
                                newRow.FileGuid = FrameworkConstants.ConvertGuidToString(file.FileGuid);
                                newRow.Complete = false;
                                dataTable.AddDownloadPacketsRow(newRow);
                            }

                            if (needUpdateDataTable)
                            {
                                // Sends the added rows back to the store through the adapter's
                                // Update, which inserts the in-memory rows that are new.
                                packetAdapter.Update(dataTable);
                            }
                        }
                    }
                    finally
                    {
                        // The data table and the packet adapter are disposed in nested finally
                        // blocks, so both are released even if Update throws.
                        if (dataTable != null)
                        {
                            dataTable.Dispose();
                        }
                    }
                }
                finally
                {
                    if (packetAdapter != null)
                    {
                        packetAdapter.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Inserts a single packet row, keyed by PacketGuid, when none exists. The row is marked
        /// not complete, and its last value is null.
        /// </summary>
        private static void EnsureUpdatePacketExistsInLocalStore(UpdatePacket packet, UpdateFile file, UpdateDefinition update)
        {
            using (DownloadPacketsTableAdapter adapter = new DownloadPacketsTableAdapter())
            {
                adapter.Connection.ConnectionString = LocalStoreWrapper.m_LocalStoreConnectionString;
                if (adapter.GetCountOfPackets(FrameworkConstants.ConvertGuidToString(packet.PacketGuid)) == 0)
                {
                    adapter.InsertPacket(FrameworkConstants.ConvertGuidToString(packet.PacketGuid), FrameworkConstants.ConvertGuidToString(update.UpdateGuid), FrameworkConstants.ConvertGuidToString(file.FileGuid), /* complete */ false, default(int?));
                }
            }
        }

        /// <summary>
        /// Returns the stored UpdateDefinition for a Guid. It returns null when there is no row or
        /// when the row's serialized object is empty, and the first row is used if several match.
        /// </summary>
        internal static UpdateDefinition GetUpdateFromStoreByGuid(Guid updateGuid)
        {
            using (DownloadsTableAdapter adapter = new DownloadsTableAdapter())
            {
                adapter.Connection.ConnectionString = LocalStoreWrapper.m_LocalStoreConnectionString;
                using (LocalStoreDataSet.DownloadsDataTable dataTable = adapter.GetDataByUpdateGuid(FrameworkConstants.ConvertGuidToString(updateGuid)))
                {
                    if (dataTable.Rows.Count == 0)
                    {
                        return null;
                    }

                    LocalStoreDataSet.DownloadsRow updateRow = dataTable.Rows[0] as LocalStoreDataSet.DownloadsRow;
                    // Without this check, an empty object column would be passed to DecryptString.
                    // Such a row is reported as missing instead.
                    if (string.IsNullOrEmpty(updateRow.UpdateObject))
                    {
                        return null;
                    }

                    string updateStreamString = FrameworkConstants.DecryptString(updateRow.UpdateObject);
                    UpdateDefinition update = FrameworkConstants.DeserializeClass(updateStreamString, typeof(UpdateDefinition)) as UpdateDefinition;
                    return update;
                }
            }
        }

        /// <summary>
        /// Returns the data table itself, which stays valid after the adapter is disposed. The
        /// caller owns the table and is responsible for disposing it.
        /// </summary>
        internal static LocalStoreDataSet.DownloadsDataTable GetUpdatesForProduct(Guid produuctGuid)
        {
            using (DownloadsTableAdapter adapter = new DownloadsTableAdapter())
            {
                adapter.Connection.ConnectionString = LocalStoreWrapper.m_LocalStoreConnectionString;
                return adapter.GetDataByProductGuid(FrameworkConstants.ConvertGuidToString(produuctGuid));
            }
        }

        /// <summary>
        /// Picks one downloadable packet of the update, reserves it for processId, and returns its
        /// Guid. It returns Guid.Empty when nothing is available.
        /// </summary>
        internal static Guid GetAPacketAvailableForDownloadAndMarkAsDownloadStart(Guid updateGuid, int processId)
        {
            Guid retVal = Guid.Empty;
            using (DownloadPacketsTableAdapter packetAdapter = new DownloadPacketsTableAdapter())
            {
                packetAdapter.Connection.ConnectionString = LocalStoreWrapper.m_LocalStoreConnectionString;
                using (LocalStoreDataSet.DownloadPacketsDataTable dataTable = packetAdapter.GetDataByPacketToDownloadByUpdate(FrameworkConstants.ConvertGuidToString(updateGuid)))
                {
                    if (dataTable.Rows.Count == 0)
                    {
                        return retVal;
                    }

                    LocalStoreDataSet.DownloadPacketsRow firstPacketRow = null;
                    // With one candidate, that row is taken directly. With several, a random row
                    // is chosen so that concurrent processes tend to pick different packets.
                    if (dataTable.Rows.Count == 1)
                    {
                        firstPacketRow = dataTable.Rows[0] as LocalStoreDataSet.DownloadPacketsRow;
                    }
                    else
                    {
                        Random rand = new Random();
                        // The random index is NextDouble scaled by Count-1 and rounded by
                        // Convert.ToInt32. For example, with 3 rows, 0.8 × 2 = 1.6 rounds to index
                        // 1. The result always lies between 0 and Count-1.
                        int randomIndex = Convert.ToInt32(rand.NextDouble() * (dataTable.Rows.Count - 1));
                        firstPacketRow = dataTable.Rows[randomIndex] as LocalStoreDataSet.DownloadPacketsRow;
                        rand = null;
                    }
                    // The reservation is written before the Guid is returned, so later queries for
                    // packets to download can take the reserved state into account.
                    packetAdapter.ReservePacketForProcess(processId, firstPacketRow.PacketGuid);
                    retVal = FrameworkConstants.ConvertStringToGuid(firstPacketRow.PacketGuid);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Shorthand that marks the packet as complete.
        /// </summary>
        internal static void SetPacketDownloadComplete(Guid packetGuid)
        {
            SetPacketDownloadComplete(packetGuid, true);
        }

        /// <summary>
        /// Sets the completion flag of a single packet. Passing false resets the packet so that it
        /// can be downloaded again.
        /// </summary>
        internal static void SetPacketDownloadComplete(Guid packetGuid, bool complete)
        {
            using (DownloadPacketsTableAdapter adapter = new DownloadPacketsTableAdapter())
            {
                adapter.Connection.ConnectionString = LocalStoreWrapper.m_LocalStoreConnectionString;
                adapter.SetPacketDownloadAsComplete(complete, FrameworkConstants.ConvertGuidToString(packetGuid));
            }
        }

        /// <summary>
        /// Sets the completion flag on every packet row of the file in one call.
        /// </summary>
        internal static void SetPacketDownloadCompleteForFile(Guid fileGuid, bool complete)
        {
            using (DownloadPacketsTableAdapter adapter = new DownloadPacketsTableAdapter())
            {
                adapter.Connection.ConnectionString = LocalStoreWrapper.m_LocalStoreConnectionString;
                adapter.SetDownloadCompleteForFile(complete, FrameworkConstants.ConvertGuidToString(fileGuid));
            }
        }

        /// <summary>
        /// Returns a table owned by the caller. The adapter is disposed, but the returned table
        /// remains usable.
        /// </summary>
        internal static LocalStoreDataSet.DownloadPacketsDataTable GetCurrentDownloadProcesses()
        {
            using (DownloadPacketsTableAdapter adapter = new DownloadPacketsTableAdapter())
            {
                adapter.Connection.ConnectionString = LocalStoreWrapper.m_LocalStoreConnectionString;
                return adapter.GetDataByRunningProcesses();
            }
        }

        /// <summary>
        /// Clears the process reservation of packets held by processId, so those packets can be
        /// picked by GetAPacketAvailableForDownloadAndMarkAsDownloadStart again.
        /// </summary>
        internal static void MarkPacketDownloadsAsNotStarted(int processId)
        {
            using (DownloadPacketsTableAdapter adapter = new DownloadPacketsTableAdapter())
            {
                adapter.Connection.ConnectionString = LocalStoreWrapper.m_LocalStoreConnectionString;
                adapter.MarkProcessStartsAsNull(processId);
            }
        }

        /// <summary>
        /// Shorthand that marks the file as complete.
        /// </summary>
        internal static void SetFileDownloadAsComplete(Guid fileGuid)
        {
            SetFileDownloadAsComplete(fileGuid, true);
        }

        internal static void SetFileDownloadAsComplete(Guid fileGuid, bool complete)
        {
            using (DownloadFilesTableAdapter adapter = new DownloadFilesTableAdapter())
            {
                adapter.Connection.ConnectionString = LocalStoreWrapper.m_LocalStoreConnectionString;
                adapter.SetFileDownloadAsComplete(complete, FrameworkConstants.ConvertGuidToString(fileGuid));
            }
        }

        /// <summary>
        /// Reads the file's stored completion flag through the Value of the scalar query result.
        /// </summary>
        internal static bool IsFileDownloadMarkedAsComplete(Guid fileGuid)
        {
            bool isComplete = false;
            using (DownloadFilesTableAdapter adapter = new DownloadFilesTableAdapter())
            {
                adapter.Connection.ConnectionString = LocalStoreWrapper.m_LocalStoreConnectionString;
                isComplete = adapter.IsFileMarkedAsComplete(FrameworkConstants.ConvertGuidToString(fileGuid)).Value;
            }
            return isComplete;
        }

        /// <summary>
        /// Returns the count of incomplete packets, as the file-level scalar query computes it for
        /// this file Guid.
        /// </summary>
        internal static int GetNumberOfIncompletePackets(Guid fileGuid)
        {
            int count = 0;
            using (DownloadFilesTableAdapter adapter = new DownloadFilesTableAdapter())
            {
                adapter.Connection.ConnectionString = LocalStoreWrapper.m_LocalStoreConnectionString;
                count = adapter.GetNumberOfIncompletePackets(FrameworkConstants.ConvertGuidToString(fileGuid)).Value;
            }
            return count;
        }

        /// <summary>
        /// Reads the download's stored completion flag through the Value of the scalar query
        /// result.
        /// </summary>
        internal static bool IsDownloadComplete(Guid downloadGuid)
        {
            bool isComplete = false;
            using (DownloadsTableAdapter adapter = new DownloadsTableAdapter())
            {
                adapter.Connection.ConnectionString = LocalStoreWrapper.m_LocalStoreConnectionString;
                isComplete = adapter.IsDownloadComplete(FrameworkConstants.ConvertGuidToString(downloadGuid)).Value;
            }
            return isComplete;
        }

        /// <summary>
        /// Returns every download whose completion flag is true and whose installed flag is false,
        /// each decrypted and deserialized into an UpdateDefinition.
        /// </summary>
        internal static UpdateDefinition[] GetDownloadsThatHaveCompletedAndNotInstalled()
        {
            using (DownloadsTableAdapter adapter = new DownloadsTableAdapter())
            {
                adapter.Connection.ConnectionString = LocalStoreWrapper.m_LocalStoreConnectionString;
                using (LocalStoreDataSet.DownloadsDataTable dataTable = adapter.GetDataByCompleteAndInstalled(true, false))
                {
                    // The array is sized to the row count and filled in table order. An empty
                    // result yields a zero-length array, not null.
                    UpdateDefinition[] retVal = new UpdateDefinition[dataTable.Count];
                    int index = 0;
                    foreach (LocalStoreDataSet.DownloadsRow row in dataTable)
                    {
                        // Each entry goes through the same decrypt-then-deserialize path that
                        // EnsureUpdateDefinitionExistsInLocalStore's encrypt-then-insert produced.
                        // A failed `as` cast leaves a null entry at that index.
                        retVal[index] = FrameworkConstants.DeserializeClass(FrameworkConstants.DecryptString(row.UpdateObject), typeof(UpdateDefinition)) as UpdateDefinition;
                        index++;
                    }
                    return retVal;
                }
            }
        }

        /// <summary>
        /// Sets the installed flag, which controls whether a completed download is returned by
        /// GetDownloadsThatHaveCompletedAndNotInstalled.
        /// </summary>
        internal static void SetDownloadAsInstalled(Guid downloadGuid, bool installed)
        {
            using (DownloadsTableAdapter adapter = new DownloadsTableAdapter())
            {
                adapter.Connection.ConnectionString = LocalStoreWrapper.m_LocalStoreConnectionString;
                adapter.SetDownloadInstalled(installed, FrameworkConstants.ConvertGuidToString(downloadGuid));
            }
        }

        /// <summary>
        /// Sets the download-level completion flag. This flag is separate from the per-file and
        /// per-packet flags.
        /// </summary>
        internal static void SetUpdateDownloadAsCompleted(Guid downloadGuid, bool complete)
        {
            using (DownloadsTableAdapter adapter = new DownloadsTableAdapter())
            {
                adapter.Connection.ConnectionString = LocalStoreWrapper.m_LocalStoreConnectionString;
                adapter.SetUpdateDownloadComplete(complete, FrameworkConstants.ConvertGuidToString(downloadGuid));
            }
        }

        /// <summary>
        /// Counts the completed packets across all files of the download, for example to compare
        /// against the total packet count.
        /// </summary>
        internal static int GetNumberOfCompletedPacketsForDownload(Guid downloadGuid)
        {
            int retVal = 0;
            using (DownloadPacketsTableAdapter adapter = new DownloadPacketsTableAdapter())
            {
                adapter.Connection.ConnectionString = LocalStoreWrapper.m_LocalStoreConnectionString;
                retVal = adapter.GetNumberOfCompletedPacketsForDownload(FrameworkConstants.ConvertGuidToString(downloadGuid)).Value;
            }
            return retVal;
        }

        /// <summary>
        /// Returns the stored license for a user and product, or null when there is none. When
        /// several rows match, the extra rows are deleted from the store, and the license in row 0
        /// is returned.
        /// </summary>
        internal static UserLicense GetLicenseForUser(Guid user, Guid product)
        {
            using (UserLicensesTableAdapter adapter = new UserLicensesTableAdapter())
            {
                adapter.Connection.ConnectionString = LocalStoreWrapper.m_LocalStoreConnectionString;
                using (LocalStoreDataSet.UserLicensesDataTable dataTable = adapter.GetDataByUserAndProduct(FrameworkConstants.ConvertGuidToString(user), FrameworkConstants.ConvertGuidToString(product)))
                {
                    if (dataTable.Rows.Count == 0)
                    {
                        return null;
                    }

                    LocalStoreDataSet.UserLicensesRow datarow = null;
                    // The loop walks from the last row down to index 1 and never touches row 0.
                    // Rows are deleted until the first one with unlimited launches (-1) is found.
                    // That unlimited row is kept, and every lower-indexed row except row 0 is
                    // deleted. For example, with rows 0–3 where row 2 is unlimited: row 3 is
                    // deleted, row 2 is kept, and row 1 is deleted.
                    if (dataTable.Rows.Count > 1)
                    {
                        //this should not happen anymore. But, old bug might exist in some locations..
                        // or unlimited licenses might still exist.. either way there should only be 
                        // one license per user per product.. If there are more, then clean up.
                        bool unlimitedFound = false;
                        for (int index = dataTable.Rows.Count - 1; index > 0; index--)
                        {
                            if (unlimitedFound)
                            {
                                // Once an unlimited license has been seen, the rows below it are
                                // deleted by LicenseId without being deserialized.
                                adapter.Delete(((LocalStoreDataSet.UserLicensesRow)(dataTable.Rows[index])).LicenseId);
                            }
                            else if (index != 0)
                            {
                                datarow = dataTable.Rows[index] as LocalStoreDataSet.UserLicensesRow;
                                UserLicense license = FrameworkConstants.DeserializeClass(FrameworkConstants.DecryptString(datarow.LicenseFile), typeof(UserLicense)) as UserLicense;
                                if (license.NumberOfLaunchesRemaining == -1)
                                {
                                    unlimitedFound = true;
                                }
                                else
                                {
                                    adapter.Delete(datarow.LicenseId);
                                }
                            }
                        }
                    }

                    // The deletions went straight to the store, while the in-memory table still
                    // holds its rows, so row 0 is always available to be returned here.
                    datarow = dataTable.Rows[0] as LocalStoreDataSet.UserLicensesRow;
                    return FrameworkConstants.DeserializeClass(FrameworkConstants.DecryptString(datarow.LicenseFile), typeof(UserLicense)) as UserLicense;
                }
            }
        }

        /// <summary>
        /// Encrypts the license once and upserts it, together with its expiry, into the primary
        /// store and then into the hidden store, so that both stores hold the same license text.
        /// </summary>
        internal static void SaveLicenseForUser(Guid user, Guid product, DateTime expires, UserLicense license)
        {
            string licStream = FrameworkConstants.SerializeAndEncryptClassToString(license);
            using (UserLicensesTableAdapter adapter = new UserLicensesTableAdapter())
            {
                adapter.Connection.ConnectionString = LocalStoreWrapper.m_LocalStoreConnectionString;
                // The ref parameters let the helper read the caller's values without copying them.
                // The helper does not reassign them.
                InsertOrUpdateLicenseInAdapter(ref user, ref product, ref expires, adapter, licStream);
            }

            using (UserLicensesTableAdapter hiddenAdapter = new UserLicensesTableAdapter())
            {
                hiddenAdapter.Connection.ConnectionString = LocalStoreWrapper.m_HiddenStoreConnectionString;
                InsertOrUpdateLicenseInAdapter(ref user, ref product, ref expires, hiddenAdapter, licStream);
            }
        }

        /// <summary>
        /// Upserts the license for the user and product through the given adapter. An existing row
        /// is overwritten, otherwise a new row is added, and the change is written with
        /// adapter.Update.
        /// </summary>
        private static void InsertOrUpdateLicenseInAdapter(ref Guid user, ref Guid product, ref DateTime expires, UserLicensesTableAdapter adapter, string licenseFile)
        {
            string userGuidString = FrameworkConstants.ConvertGuidToString(user);
            string productGuidString = FrameworkConstants.ConvertGuidToString(product);
            using (LocalStoreDataSet.UserLicensesDataTable licenseTable = adapter.GetDataByUserAndProduct(userGuidString, productGuidString))
            {
                LocalStoreDataSet.UserLicensesRow dataRow;
                // Only the first matching row is updated. Any other rows for the same user and
                // product stay as they are.
                if (licenseTable.Rows.Count > 0)
                {
                    dataRow = licenseTable.Rows[0] as LocalStoreDataSet.UserLicensesRow;
                    dataRow.LicenseFile = licenseFile;
                    dataRow.Expires = expires;
                }
                else
                {
                    // A new row needs its user and product Guid strings set, because those are the
                    // keys GetDataByUserAndProduct filters on later.
                    dataRow = licenseTable.NewUserLicensesRow();
                    dataRow.LicenseFile = licenseFile;
                    dataRow.ProductGuid = productGuidString;
                    dataRow.Expires = expires;
                    dataRow.UserGuid = userGuidString;

                    licenseTable.AddUserLicensesRow(dataRow);
                }
                // Update writes the modified or added row back to the store that the adapter's
                // connection points to.
                adapter.Update(licenseTable);
            }
        }

        /// <summary>
        /// Writes the same product record to both stores. The version is converted to its string
        /// form once, and a null version throws before either store is touched.
        /// </summary>
        internal static void EnsureProductExistsInStore(Guid productGuid, string folderPath, bool installed, Version version, string msiPath)
        {
            string productGuidString = FrameworkConstants.ConvertGuidToString(productGuid);
            string productVersionString = version.ToString();

            EnsureProductExistsInStoreHelper(folderPath, installed, productGuidString, productVersionString, msiPath, LocalStoreWrapper.m_LocalStoreConnectionString);
            EnsureProductExistsInStoreHelper(folderPath, installed, productGuidString, productVersionString, msiPath, LocalStoreWrapper.m_HiddenStoreConnectionString);
        }

        /// <summary>
        /// Fills the out parameters from the first product row in the primary store and returns
        /// true. If no row exists, the out parameters keep their defaults (empty strings, false)
        /// and the method returns false.
        /// </summary>
        internal static bool GetProductInformation(Guid productGuid, out string folderPath, out bool installed, out string msiPath)
        {
            string productGuidString = FrameworkConstants.ConvertGuidToString(productGuid);
            folderPath = string.Empty;
            installed = false;
            msiPath = string.Empty;

            using (ProductsTableAdapter adapter = new ProductsTableAdapter())
            {
                adapter.Connection.ConnectionString = LocalStoreWrapper.m_LocalStoreConnectionString;
                using (LocalStoreDataSet.ProductsDataTable dataTable = adapter.GetDataByProductGuid(productGuidString))
                {
                    if (dataTable.Rows.Count == 0)
                    {
                        return false;
                    }

                    LocalStoreDataSet.ProductsRow dataRow = dataTable.Rows[0] as LocalStoreDataSet.ProductsRow;
                    folderPath = dataRow.FolderPath;
                    installed = dataRow.Installed;
                    msiPath = dataRow.MsiPath;

                    return true;
                }
            }
        }

        /// <summary>
        /// Same as the four-argument overload, but also reports the stored version. The version
        /// stays null when there is no row or when the version column is null.
        /// </summary>
        internal static bool GetProductInformation(Guid productGuid, out string folderPath, out bool installed, out string msiPath, out Version currentVersion)
        {
            string productGuidString = FrameworkConstants.ConvertGuidToString(productGuid);
            folderPath = string.Empty;
            installed = false;
            msiPath = string.Empty;
            currentVersion = null;

            using (ProductsTableAdapter adapter = new ProductsTableAdapter())
            {
                adapter.Connection.ConnectionString = LocalStoreWrapper.m_LocalStoreConnectionString;
                using (LocalStoreDataSet.ProductsDataTable dataTable = adapter.GetDataByProductGuid(productGuidString))
                {
                    if (dataTable.Rows.Count == 0)
                    {
                        return false;
                    }

                    LocalStoreDataSet.ProductsRow dataRow = dataTable.Rows[0] as LocalStoreDataSet.ProductsRow;
                    folderPath = dataRow.FolderPath;
                    installed = dataRow.Installed;
                    msiPath = dataRow.MsiPath;
                    // The null check is needed because reading a null typed column throws. A
                    // non-null but malformed string still makes the Version constructor throw.
                    if (!dataRow.IsVersionNull())
                    {
                        currentVersion = new System.Version(dataRow.Version);
                    }

                    return true;
                }
            }
        }

        /// <summary>
        /// Upserts one product row into the store given by connectionString. This is what lets the
        /// same code serve both the primary store and the hidden store.
        /// </summary>
        private static void EnsureProductExistsInStoreHelper(string folderPath, bool installed, string productGuidString, string productVersionString, string msiPath, string connectionString)
        {
            using (ProductsTableAdapter adapter = new ProductsTableAdapter())
            {
                adapter.Connection.ConnectionString = connectionString;
                using (LocalStoreDataSet.ProductsDataTable dataTable = adapter.GetDataByProductGuid(productGuidString))
                {
                    LocalStoreDataSet.ProductsRow dataRow;
                    // A new row is given empty strings for its second and third columns. An
                    // existing row has only its folder path, installed flag, version and MSI path
                    // overwritten.
                    if (dataTable.Rows.Count == 0)
                    {
                        dataRow = dataTable.AddProductsRow(productGuidString, string.Empty, string.Empty, folderPath, installed, productVersionString, msiPath);
                    }
                    else
                    {
                        dataRow = dataTable.Rows[0] as LocalStoreDataSet.ProductsRow;
                        dataRow.FolderPath = folderPath;
                        dataRow.Installed = installed;
                        dataRow.Version = productVersionString;
                        dataRow.MsiPath = msiPath;
                    }
                    // AddProductsRow already attached the new row to the table, so this single
                    // Update covers both the insert path and the modify path.
                    adapter.Update(dataTable);
                }
            }
        }

        /// <summary>
        /// Passes the framework's own product Guid as the argument of the installed-products count
        /// query on the primary store.
        /// </summary>
        internal static int GetNumberOfInstalledProducts()
        {
            int retVal = 0;

            using (ProductsTableAdapter adapter = new ProductsTableAdapter())
            {
                adapter.Connection.ConnectionString = LocalStoreWrapper.m_LocalStoreConnectionString;
                retVal = adapter.GetNumberOfProductsInstalled(FrameworkConstants.ConvertGuidToString(FrameworkConstants.FrameworkProductGuid)).Value;
            }
            return retVal;
        }

        /// <summary>
        /// Returns every product row in the primary store. The caller owns the returned table.
        /// </summary>
        internal static LocalStoreDataSet.ProductsDataTable GetProducts()
        {
            using (ProductsTableAdapter adapter = new ProductsTableAdapter())
            {
                adapter.Connection.ConnectionString = LocalStoreWrapper.m_LocalStoreConnectionString;
                return adapter.GetData();
            }
        }


        /// <summary>
        /// Stores a message under its MessageId and sender, together with the given direction flag.
        /// </summary>
        internal static void InsertMessage(UserMessage message, bool messageDirection)
        {
            using (MessagesTableAdapter adapter = new MessagesTableAdapter())
            {
                adapter.Connection.ConnectionString = LocalStoreWrapper.m_LocalStoreConnectionString;
                // The message object is serialized without encryption.
                adapter.InsertMessage(FrameworkConstants.ConvertGuidToString(message.MessageId), FrameworkConstants.SerializeClassToString(message), FrameworkConstants.ConvertGuidToString(message.FromUser), messageDirection);
            }
        }

        /// <summary>
        /// Removes every stored message whose direction flag matches the argument.
        /// </summary>
        internal static void DeleteMessagesByDirection(bool messageDirection)
        {
            using (MessagesTableAdapter adapter = new MessagesTableAdapter())
            {
                adapter.Connection.ConnectionString = LocalStoreWrapper.m_LocalStoreConnectionString;
                adapter.DeleteMessagesByDirection(messageDirection);
            }
        }

        /// <summary>
        /// Counts the stored messages whose direction flag matches the argument.
        /// </summary>
        internal static int GetCountOfMessages(bool messageDirection)
        {
            int retVal = 0;

            using (MessagesTableAdapter adapter = new MessagesTableAdapter())
            {
                adapter.Connection.ConnectionString = LocalStoreWrapper.m_LocalStoreConnectionString;
                retVal = adapter.GetCountOfMessages(messageDirection).Value;
            }

            return retVal;
        }

        /// <summary>
        /// Loads the messages for one direction value and returns them as an array in table order.
        /// When there are none, the array has zero length.
        /// </summary>
        internal static UserMessage[] GetEnqueudMessages(bool messageDirection)
        {
            using (MessagesTableAdapter adapter = new MessagesTableAdapter())
            {
                adapter.Connection.ConnectionString = LocalStoreWrapper.m_LocalStoreConnectionString;
                using (LocalStoreDataSet.MessagesDataTable dataTable = adapter.GetDataByDirection(messageDirection))
                {
                    ArrayList messageList = new ArrayList();
                    for (int index = 0; index < dataTable.Rows.Count; index++)
                    {
                        LocalStoreDataSet.MessagesRow row = dataTable.Rows[index] as LocalStoreDataSet.MessagesRow;
                        // No decryption step is needed here, because InsertMessage stores the
                        // serialized text as it is.
                        messageList.Add(FrameworkConstants.DeserializeClass(row.MessageObject, typeof(UserMessage)));
                    }
                    // The array is sized from the list, and CopyTo moves the deserialized objects
                    // into the typed array in their original order.
                    UserMessage[] retVal = new UserMessage[messageList.Count];
                    messageList.CopyTo(retVal);
                    messageList.Clear();
                    return retVal;
                }
            }
        }
    }
}
