/*
 * Makes sure the framework's local store file exists in a folder under Program Files, and keeps a
 * backup copy of it in step. InstallFrameworkOnMachine gets the folder from LocalStoreLocation,
 * which creates it if needed, and passes it to ExportDatabaseFile. The store is taken from an
 * existing file, the backup, or an embedded resource, in that order. The file name and the backup
 * path come from FrameworkConstants.
 */
using System;
using System.IO;
using Privolix.Framework.Properties;

namespace Privolix.Framework
{
    sealed class FrameworkInstaller
    {
        const string m_TelriMexFolder = "TelriMex";
        const string m_FrameworkFolder = "PRIVOLIX Framework";
        /// <summary>
        /// Reading LocalStoreLocation first means the folder exists before the store file is
        /// written into it.
        /// </summary>
        public void InstallFrameworkOnMachine()
        {
            string destinationLocation = LocalStoreLocation;
            ExportDatabaseFile(destinationLocation);
        }
        /// <summary>
        /// Each read creates the TelriMex folder and the framework folder inside it, parent first,
        /// if they are missing, so the returned path always exists.
        /// </summary>
        internal static string LocalStoreLocation
        {
            get
            {
                string returnValue = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
                returnValue = Path.Combine(returnValue, m_TelriMexFolder);
                if (!Directory.Exists(returnValue))
                {
                    Directory.CreateDirectory(returnValue);
                }
                returnValue = Path.Combine(returnValue, m_FrameworkFolder);
                if (!Directory.Exists(returnValue))
                {
                    Directory.CreateDirectory(returnValue);
                }
                return returnValue;

            }
        }
        /// <summary>
        /// The finally block runs on every non-failing path, including both early returns, so
        /// whichever store ends up in place is copied to the backup location if no backup exists
        /// yet.
        /// </summary>
        private static void ExportDatabaseFile(string targetPath)
        {
            string filename = Path.Combine(targetPath, FrameworkConstants.DatabaseFileName);
            bool failed = false;
            try
            {
                if (File.Exists(filename))
                {
                    // For example, if the store exists but the backup does not, this return still
                    // reaches finally, which creates the backup from the store.
                    return;
                }
                if (File.Exists(FrameworkConstants.StoreBackupLocation))
                {
                    File.Copy(FrameworkConstants.StoreBackupLocation, filename);
                    return;
                }
                using (FileStream targetFile = File.Create(filename))
                {
                    targetFile.Write(Resources.PRIVOLIXFrameworkLocalStore, 0, Resources.PRIVOLIXFrameworkLocalStore.Length);
                    targetFile.Flush();
                }
            }
            catch (Exception)
            {
                // A store that failed to be written is not copied to the backup.
                failed = true;
                throw;
            }
            finally
            {
                // Trace: on a fresh machine the resource bytes are written and then copied to the
                // backup; on the next run both files exist and nothing is written.
                if (!failed && !File.Exists(FrameworkConstants.StoreBackupLocation))
                {
                    File.Copy(filename, FrameworkConstants.StoreBackupLocation);
                }
            }
        }
    }
}
