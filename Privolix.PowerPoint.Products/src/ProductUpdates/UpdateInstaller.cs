using System;
using System.Collections.Generic;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using PrivolixFramework = Privolix.Framework;
using System.IO;
using Privolix.PowerPoint.Products;

namespace Privolix.PowerPoint.Products.ProductUpdates

{
    /// <summary>
    /// Determines product updates required for the currently installed product and then installs those updates.
    /// </summary>
    [Obsolete]
    public static class UpdateInstaller
    {
        /// <summary>
        /// Verifies that the public key token of the assembly matches that of this assembly.
        /// </summary>
        /// <param name="assemblyName">The assembly for which the public key token should be verified.</param>
        private static bool VerifyAssemblysPublicKeyToken(AssemblyName assemblyName)
        {
            // Only an assembly signed with the same key as this one passes. Tokens of different
            // length are rejected before the byte loop indexes them.
            byte[] assemblyPKT = assemblyName.GetPublicKeyToken();
            byte[] suitePKT = typeof(UpdateInstaller).Assembly.GetName().GetPublicKeyToken();

            if (assemblyPKT.Length != suitePKT.Length)
            {
                return false;
            }

            for (int i = 0; i < suitePKT.Length; i++)
            {
                if (assemblyPKT[i] != suitePKT[i])
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Installs the updates found in the specified assembly.
        /// </summary>
        /// <param name="installationFolder">
        /// The PRIVOLIX folder where it is installed for this product.
        /// </param>
        /// <param name="updateAssemblyFilePath">Path to the file that contains the updates.</param>
        /// <param name="message">Any message resulting from applying the updates.</param>
        public static bool InstallUpdate(
           string installationFolder,
            string updateAssemblyFilePath, out string message)
        {
            // Reads the identity from the file without loading it; Assembly.Load then resolves the
            // assembly by that name.
            AssemblyName assemblyName = AssemblyName.GetAssemblyName(updateAssemblyFilePath);
            return InstallUpdate(installationFolder, Assembly.Load(assemblyName), out message);
        }

        /// <summary>
        /// Installs the updates found in the specified assembly.
        /// </summary>
        /// <param name="updateAssembly">Assembly that contains the updates.</param>
        /// <param name="message">Any message resulting from applying the updates.</param>
        /// <param name="installationFolder">
        /// The PRIVOLIX folder where it is installed for this product.
        /// </param>
        public static bool InstallUpdate(string installationFolder, Assembly updateAssembly, out string message)
        {
            // The token check comes before any type is listed or created, so no code from an
            // assembly signed with another key runs here.
            if (!VerifyAssemblysPublicKeyToken(updateAssembly.GetName()))
            {
                throw new System.Security.SecurityException(Privolix.PowerPoint.Products.Properties.Resources.InvalidUpdateStrongName);
            }

            List<Type> classes = new List<Type>();

            foreach (Type type in updateAssembly.GetTypes())
            {
                if (typeof(PrivolixFramework.Updates.PrivolixProductUpdater).IsAssignableFrom(type))
                {
                    classes.Add(type);
                }
            }

            if (classes.Count == 0)
            {
                throw new ApplicationException("No updates defined in assembly.");
            }

            PrivolixFramework.Updates.PrivolixProductUpdater updater;
            string tempMessage = null;
            StringBuilder messages = new StringBuilder();

            bool proceedWithNextUpdate = true;

            // Updaters run in the order GetTypes returns them. The first failure stops the rest,
            // and updates that already succeeded stay applied because their backups are already
            // deleted.
            foreach (Type updater_type in classes)
            {
                updater = Activator.CreateInstance(updater_type) as PrivolixFramework.Updates.PrivolixProductUpdater;
                proceedWithNextUpdate = RunUpdate(installationFolder, updater, out tempMessage);
                // Every message is kept, including the failing update's, each followed by CRLF.
                messages.Append(tempMessage);
                messages.Append("\r\n");

                if (!proceedWithNextUpdate)
                {
                    break;
                }
            }

            // Returns the last run's result, which is true only when every update succeeded.
            message = messages.ToString();
            return proceedWithNextUpdate;
        }

        private static bool RunUpdate(
            string installationFolder,
            PrivolixFramework.Updates.PrivolixProductUpdater update, out string updateMessage)
        {
            bool success = true;

            // The backup is taken before PerformUpdate so that a restore has copies to return.
            string[] filesToBackup = update.FilesToBackup(installationFolder);

            BackupFiles(installationFolder, filesToBackup);

            try
            {
                update.PerformUpdate(installationFolder);
                updateMessage = update.GetType().Name + " performed.";
                success = update.VerifyUpdate(installationFolder);
            }
            catch(Exception ex)
            {
                success = false;
                updateMessage = "Error on update: " + ex.Message + "\n" + ex.StackTrace;
            }

            // On failure the backups are moved back over the originals; on success the whole
            // backup folder is removed.
            if (!success)
            {
                RestoreFiles(installationFolder, filesToBackup);
            }
            else
            {
                CleanBackup(installationFolder);
            }

            return success;
        }

        private static void RestoreFiles(string installationFolder, string[] filesToBackup)
        {
            string folder = GenerateCurrentProductBackupPath(installationFolder);

            foreach (string fileToBackup in filesToBackup)
            {
                // Backups are stored flat by file name alone, so files with the same name in
                // different folders share one backup entry.
                string restoreFilePath = Path.Combine(folder, Path.GetFileName(fileToBackup));

                try
                {
                    // Each file's error is swallowed so the remaining files are still restored.
                    File.Delete(fileToBackup);
                    File.Move(restoreFilePath, fileToBackup);
                }
                catch (Exception)
                { }
            }
        }

        private static void CleanBackup(string installationFolder)
        {
            string folder = GenerateCurrentProductBackupPath(installationFolder);

            // The recursive delete removes the folder together with everything in it.
            Directory.Delete(folder, true);
        }

        private static void BackupFiles(string installationFolder, string[] filesToBackup)
        {
            string folder = GenerateCurrentProductBackupPath(installationFolder);
            Directory.CreateDirectory(folder);

            foreach (string filePath in filesToBackup)
            {
                string backupFilePath = Path.Combine(folder, Path.GetFileName(filePath));

                try
                {
                    // A stale backup of the same name, left by an earlier failed update, is
                    // overwritten. A missing source throws, the error is swallowed, and the file is
                    // skipped.
                    File.Copy(filePath, backupFilePath, true);
                }
                catch (Exception)
                { }
            }
        }

        private static string GenerateCurrentProductBackupPath(string installationFolder)
        {
            // Every update uses this one fixed backup folder inside the installation folder.
            return Path.Combine(installationFolder, "PRIVOLIXUpdateBackup");
        }
    }
}
