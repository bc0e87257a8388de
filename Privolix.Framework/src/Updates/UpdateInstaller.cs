using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Diagnostics;
using System.Reflection;
using System.Globalization;

namespace Privolix.Framework.Updates
{
	/// <summary>
	/// Class for installing updates.
	/// </summary>
	internal class UpdateInstaller
	{
        private const string m_ErrorRunningMsiPackage = "Error running MSI \"{0}\"";
        private const string m_MsiPackageFailed = "MSI \"{0}\" ended with exit code {1}";
        private const string m_RunningMsiPackage = "Installing package {0}\nusing {1}";
        private const string m_MsiArguments = "REINSTALLMODE=a /norestart /passive /Le \"{0}\" TARGETDIR=\"{1}\"";
        private const string m_InstallLogFileName = "UpdateLog_{0}.txt";
        public static void InstallUpdate(FrameworkController controller, UpdateDefinition currentUpdate)
        {
            InstallUpdate(controller, currentUpdate, true);
        }
        /// <summary>
        /// Installs the specified update by applying all its updated files/MSIs.
        /// </summary>
        /// <param name="controller">Controller.</param>
        /// <param name="currentUpdate">Current Update.</param>
        public static void InstallUpdate(FrameworkController controller, UpdateDefinition currentUpdate, bool waitForMsi)
        {
            try
            {
                FrameworkController.Logging.LogMessage("Processing update " + currentUpdate.UpdateGuid.ToString());
                bool isValid = true;
                string currentError = string.Empty;

                //Get the next update in the list (the list should be in order, as we generated it in order
                //when figuring out the updates required.

                //Set where the current update is stored.
                string currentUpdateFolder = controller.GetUpdateDownloadFolder(currentUpdate.ProductGuid, currentUpdate.UpdateGuid);
                //Hashtable is UpdateFileGuid => File
                System.Collections.Hashtable downloadedUpdateFiles = new System.Collections.Hashtable();

                foreach (UpdateFile currentUpdateFile in currentUpdate.UpdateFiles)
                {
                    string renamedUpdate = RenameUpdateFile(currentUpdateFolder, currentUpdateFile, controller, currentUpdate, out isValid);
                    downloadedUpdateFiles.Add(currentUpdateFile.FileGuid, renamedUpdate);
                    if (isValid == false)
                    {
                        throw new Privolix.Framework.Exceptions.InvalidUpdateFileException();
                    }
                }
                ProcessValidUpdate(currentUpdate, controller, downloadedUpdateFiles, waitForMsi);

                controller.MarkUpdateAsInstalled(currentUpdate);
            }
            catch (Exception exc)
            {
                FrameworkController.Logging.LogException("The PRIVOLIX Framework Updater couldn't run properly.", exc);
                throw;
            }
        }
        private static string GenerateCurrentMsiBackupPath(UpdateDefinition currentUpdate, FrameworkController controller)
        {
            string itemFolder = Path.Combine(FrameworkController.GetFrameworkFolder(), FrameworkConstants.BackupFolderName);
            if (Directory.Exists(itemFolder) == false)
            {
                Directory.CreateDirectory(itemFolder);
            }
            itemFolder = Path.Combine(itemFolder, FrameworkConstants.ConvertGuidToString(currentUpdate.ProductGuid));
            if (Directory.Exists(itemFolder) == false)
            {
                Directory.CreateDirectory(itemFolder);
            }
            string productFolder = string.Empty;
            Version currentProductVersion = null;
            controller.GetProductInformation(currentUpdate.ProductGuid, out productFolder, out currentProductVersion);
            if(currentProductVersion == null)
                currentProductVersion=new Version(0,0); 

            string msiDestination = Path.Combine(itemFolder,currentProductVersion.ToString() + FrameworkConstants.MsiExtensionText);
            int duplicateNumber=0;
            while (File.Exists(msiDestination))
            {
                duplicateNumber= duplicateNumber+1;  
                msiDestination = Path.Combine(itemFolder, currentProductVersion.ToString() +"_"+duplicateNumber.ToString() + FrameworkConstants.MsiExtensionText);
            }
            return msiDestination;
        }

        private static void ProcessMsiFile(string msiFile, UpdateDefinition currentUpdate, FrameworkController controller, bool waitForMsi)
        {
            //Backup the current MSI to the backup directory.
            // get currentMsiFile
            string currentMsiFile = FrameworkController.GenerateMsiPathForProduct(currentUpdate.ProductGuid);
            if (File.Exists(currentMsiFile))
            {
                // move file to backup location
                string currentMsiLocation = GenerateCurrentMsiBackupPath(currentUpdate, controller);
                FrameworkController.Logging.LogMessage("Backing up existing MSI \"" +
                    currentMsiFile + "\"" + Environment.NewLine + "To: \"" + currentMsiLocation + "\"");
                File.Move(currentMsiFile, currentMsiLocation);
            }
            FrameworkController.Logging.LogMessage("Backing up MSI: " + msiFile + Environment.NewLine + "To: " + currentMsiFile);
            // After we backed up the current version, we'll copy the new one.
            if (File.Exists(currentMsiFile))
            {
                File.Delete(currentMsiFile);
            }
            File.Copy(msiFile, currentMsiFile);

            //Fall back to the framework's installed products folder when the product's install folder is unknown.
            string installedLocation;
            string newMsiLocation;
            bool isInstalled;
            if (!controller.GetProductInformation(currentUpdate.ProductGuid, out installedLocation, out isInstalled, out newMsiLocation))
                installedLocation = Path.Combine(Path.Combine(FrameworkController.GetFrameworkFolder(), "Installed Products"), FrameworkConstants.ConvertGuidToString(currentUpdate.ProductGuid));
            RunMsiPackage(installedLocation, currentMsiFile, "UPGRADE_" + FrameworkConstants.ConvertGuidToString(currentUpdate.UpdateGuid), waitForMsi);
        }
        private static int RunMsiPackage(string currentFolder, string msiToRun, string friendlyName, bool waitForMsi)
        {
            try
            {
                FrameworkController.Logging.LogMessage(String.Format(CultureInfo.CurrentCulture, m_RunningMsiPackage, friendlyName, msiToRun));

                string logFile = string.Format(CultureInfo.CurrentCulture, m_InstallLogFileName,friendlyName);
                string logFilePath = Path.Combine(currentFolder, logFile);

                string args = string.Format(CultureInfo.CurrentCulture, m_MsiArguments, logFilePath, currentFolder);

                using (Process msiProc = Process.Start(msiToRun, args))
                {
                    if (waitForMsi)
                    {
                        msiProc.WaitForExit();
                        // 0 is success and 3010 success with a restart needed (suppressed by
                        // /norestart); any other code leaves the update not installed.
                        if (msiProc.ExitCode != 0 && msiProc.ExitCode != 3010)
                        {
                            throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, m_MsiPackageFailed, msiToRun, msiProc.ExitCode));
                        }
                    }
                    return msiProc.Id;
                }
            }
            catch (Exception excep)
            {
                FrameworkController.Logging.LogException(string.Format(CultureInfo.CurrentCulture, m_ErrorRunningMsiPackage, msiToRun), excep);
                throw;
            }
        }

        private static void ProcessValidUpdate(UpdateDefinition currentUpdate, FrameworkController controller, System.Collections.Hashtable downloadedFiles, bool waitForMsi)
        {
            //Iterate through each file in the update.
            foreach (UpdateFile currentFile in currentUpdate.UpdateFiles)
            {
                string currentFileLocation = (string)downloadedFiles[currentFile.FileGuid];

                // If we're an MSI, we'll undergo backup and install
                if (currentFile.IsMsi)
                {
                    ProcessMsiFile(currentFileLocation, currentUpdate, controller, waitForMsi);
                }
                else if (Path.GetExtension(currentFileLocation).ToUpper() == FrameworkConstants.DllExtensionText)
                {
                    //If we're another format. See if we're a .DLL. We'll check if we have a class that is a subclass of PRIVOLIXProductUpdater, in which case we will run that class's DLL.
                    ProcessDownloadedAssembly(currentFileLocation, controller, currentUpdate);
                }
                else
                {
                    // We're a loose file, skip.
                }
            }
        }
        private static string RenameUpdateFile(string updateDownloadFolder, UpdateFile currentUpdateFile, FrameworkController controller, UpdateDefinition update, out bool updateValid)
        {
            // GUID'd file name to verify and extracted file's name
            string updateSourcePath = Path.Combine(updateDownloadFolder, FrameworkConstants.ConvertGuidToString(currentUpdateFile.FileGuid));
            string updateDestinationPath = Path.Combine(updateDownloadFolder, currentUpdateFile.FileName);

            updateValid = true;
            FrameworkController.Logging.LogMessage("Processing update file " + currentUpdateFile.FileGuid.ToString() + Environment.NewLine + updateSourcePath);

            if (!IsPathInsideFolder(updateDownloadFolder, updateDestinationPath))
            {
                FrameworkController.Logging.LogMessage("Update file name \"" + currentUpdateFile.FileName + "\" is outside the update folder. Update is invalid.");
                updateValid = false;
                return updateDestinationPath;
            }

            //Verify if the update file exists.
            if (File.Exists(updateSourcePath) == false)
            {
                if (File.Exists(updateDestinationPath))
                {
                    FrameworkController.Logging.LogMessage("The update file was missing, but the extracted file exists. Using the extracted file.");
                }
                else
                {
                    FrameworkController.Logging.LogMessage("Update file doesn't exist. Update is invalid.");
                    updateValid = false;
                }
            }
            else
            {
                FrameworkController.Logging.LogMessage("Moving file to " + updateDestinationPath);
                // If there already exists a file with the update name, delete it first.
                if (File.Exists(updateDestinationPath))
                {
                    File.Delete(updateDestinationPath);
                }
                File.Move(updateSourcePath, updateDestinationPath);
            }
            return updateDestinationPath;
        }

        private static bool IsPathInsideFolder(string folder, string path)
        {
            string fullFolder = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
            fullFolder = fullFolder.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(fullFolder, StringComparison.OrdinalIgnoreCase);
        }

        private static void ProcessDownloadedAssembly(string assemblyPath, FrameworkController controller, UpdateDefinition currentUpdate)
        {
            //Find the folder to be backed up -- the product's current folder.

            string productFolder;
            bool updatedProductFolder;
            string newMsiLocation;
            if (!controller.GetProductInformation(currentUpdate.ProductGuid, out productFolder, out updatedProductFolder, out newMsiLocation))
                productFolder = string.Empty;

            //Load the assembly and look for a type that can be used to update.
            Assembly newUpdateAssembly = Assembly.LoadFile(assemblyPath);
            Type[] exportedTypes = newUpdateAssembly.GetExportedTypes();

            foreach (Type currentType in exportedTypes)
            {
                //Is this a valid type? Look for PRIVOLIXProductUpdater
                if (currentType.BaseType == typeof(PrivolixProductUpdater))
                {
                    FrameworkController.Logging.LogMessage("Performing update for type " + currentType.ToString());

                    PrivolixProductUpdater currentObject = Activator.CreateInstance(currentType) as PrivolixProductUpdater;

                    string[] filesToBackup = currentObject.FilesToBackup(productFolder);

                    //Set the backup folder for the files here.
                    string backupFolder = GenerateCurrentProductBackupPath(currentUpdate, controller);

                    //We move the files to the backup folder.
                    foreach (string currentBackupFilePath in filesToBackup)
                    {
                        //Generate the backup file path.
                        string backupFile = Path.Combine(backupFolder, Path.GetFileName(currentBackupFilePath));
                        //Move the file needing to be backed up.
                        try
                        {
                            File.Move(currentBackupFilePath, backupFile);
                        }
                        catch (Exception exc)
                        {
                            FrameworkController.Logging.LogException("Couldn't backup file " + currentBackupFilePath + Environment.NewLine + "To " + backupFile, exc);
                        }
                    }

                    currentObject.PerformUpdate(productFolder);
                    // An update that fails its verification is not marked installed.
                    if (!currentObject.VerifyUpdate(productFolder))
                    {
                        throw new InvalidOperationException("Update " + currentType.ToString() + " could not be verified.");
                    }
                }
            }
        }

        /// <summary>
        /// Generates the backup folder for the specified update.
        /// </summary>
        /// <param name="currentUpdate">Current Update.</param>
        /// <param name="controller">Controller.</param>
        private static string GenerateCurrentProductBackupPath(UpdateDefinition currentUpdate, FrameworkController controller)
        {
            //Next try to generate the path of the current directory.
            string backupFolder = Path.Combine(FrameworkController.GetFrameworkFolder(), FrameworkConstants.BackupFolderName);
            if (Directory.Exists(backupFolder) == false)
            {
                Directory.CreateDirectory(backupFolder);
            }
            backupFolder = Path.Combine(backupFolder, FrameworkConstants.ConvertGuidToString(currentUpdate.ProductGuid));
            if (Directory.Exists(backupFolder) == false)
            {
                Directory.CreateDirectory(backupFolder);
            }
            string productFolder = string.Empty;
            Version currentProductVersion = null;
            controller.GetProductInformation(currentUpdate.ProductGuid, out productFolder, out currentProductVersion);
            if(currentProductVersion == null)
                currentProductVersion = new Version(0,0);

            string backupPath = Path.Combine(backupFolder, currentProductVersion.ToString());
            int duplicateNumber = 0;
            while (Directory.Exists(backupPath))
            {
                duplicateNumber = duplicateNumber + 1;
                backupPath = Path.Combine(backupFolder, currentProductVersion.ToString() + "_" + duplicateNumber.ToString());
            }
            Directory.CreateDirectory(backupPath);

            return backupPath;
        }

        public static void LaunchUpdater(UpdateDefinition[] updatesToInstall, int processToWaitFor)
        {
            string managerLocation = BackupManagerApplication();
            string managerArgs = String.Format(CultureInfo.CurrentCulture, "{0}={1} {2}={3}", FrameworkConstants.FrameworkManagerCommandArgument, FrameworkConstants.FrameworkManagerUpdateCommand, FrameworkConstants.FrameworkManagerWaitForProcessArgument, processToWaitFor.ToString());

            foreach (UpdateDefinition currentDef in updatesToInstall)
            {
                managerArgs += String.Format(CultureInfo.CurrentCulture, " {0}=\"{1}\"", FrameworkConstants.FrameworkManagerUpdateGuid, currentDef.UpdateGuid.ToString());
            }
            Process.Start(managerLocation, managerArgs);
        }

        private static string BackupManagerApplication()
        {
            //Next try to generate the path of the current directory.
            string backupFile = Path.Combine(FrameworkController.GetFrameworkFolder(), FrameworkConstants.BackupFolderName);
            if (Directory.Exists(backupFile) == false)
            {
                Directory.CreateDirectory(backupFile);
            }
            //We'll delete the existing manager, if we exist. If not, we'll move it to temporary files.
            backupFile = Path.Combine(backupFile, FrameworkConstants.FrameworkManagerFileName);
            if (File.Exists(backupFile))
            {
                try
                {
                    File.Delete(backupFile);
                }
                catch (Exception) //if delete fails, move it
                {
                    File.Move(backupFile, Path.Combine(Path.GetDirectoryName(backupFile), Guid.NewGuid().ToString() + ".tmp"));
                }
            }
            string currentLocation = Path.Combine(FrameworkController.GetFrameworkFolder(), FrameworkConstants.FrameworkManagerFileName);
            //The file should not exist now, and we should just move the file there.
            File.Copy(currentLocation, backupFile);
            return backupFile;
        }
	}
}
