using System;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Threading;
using System.Windows.Forms;
using Privolix.Framework.Logging;
using Privolix.Framework.UserControls;
using Privolix.Framework.Updates;

namespace Privolix.Framework.Products.FrameworkServerUpdates
{
    #region class UpdatesHandler

    /// <summary>
    /// Downloads the client's updates through the framework and installs them with the
    /// framework's installer.
    /// </summary>
    public static class UpdatesHandler
    {
        #region static methods
        /// <summary>
        /// Names each product by the folder the store records it in, or by its guid.
        /// </summary>
        public static void FillInAdditionalUpdateInfo(ProductsAndUpdatesDataSet updates)
        {
            foreach (ProductsAndUpdatesDataSet.UpdatesRow row in updates.Updates)
            {
                string folderPath;
                bool installed;
                string msiPath;
                if (LocalStoreWrapper.GetProductInformation(row.ProductUid, out folderPath, out installed, out msiPath) && !string.IsNullOrEmpty(folderPath))
                {
                    row.FriendlyName = Path.GetFileName(folderPath.TrimEnd(Path.DirectorySeparatorChar));
                }
                else
                {
                    row.FriendlyName = row.ProductUid.ToString();
                }
            }
        }

        /// <summary>
        /// Downloads each update's packets from the server with the framework's downloader, and
        /// keeps the merged file in the client's isolated storage. The tray icon's text follows
        /// the progress.
        /// </summary>
        public static void DownloadUpdates(ProductsAndUpdatesDataSet updates, ProductHandler product, string storePassword, NotifyIcon notifyIcon)
        {
            using (UserControlDownloader downloader = new UserControlDownloader())
            using (IsolatedStorageFile storage = ClientFrameworkStorage.GetIsolatedStorage())
            {
                Label status = (Label)downloader.Controls.Find("m_LabelDownloadStatus", true)[0];
                foreach (ProductsAndUpdatesDataSet.UpdatesRow row in updates.Updates)
                {
                    UpdateDefinition update = LocalStoreWrapper.GetUpdateFromStoreByGuid(row.UpdateUid);
                    downloader.DownloadUpdate(product.Controller, update);
                    while (downloader.IsCurrentlyDownloading)
                    {
                        Application.DoEvents();
                        Thread.Sleep(20);
                        if (notifyIcon != null && status.Text.Length < 64)
                        {
                            notifyIcon.Text = status.Text;
                        }
                    }
                    Application.DoEvents();

                    string mergedFile = MergedFilePath(product.Controller, update);
                    if (LocalStoreWrapper.IsDownloadComplete(update.UpdateGuid) && File.Exists(mergedFile))
                    {
                        string folder = ClientFrameworkStorage.GetOrCreateFolderForUpdate(row.ProductUid, row.UpdateUid, storage);
                        using (IsolatedStorageFileStream target = new IsolatedStorageFileStream(ClientFrameworkStorage.GenerateDownloadedUpdatePath(folder, row.UpdateUid), FileMode.Create, FileAccess.Write, storage))
                        {
                            byte[] content = File.ReadAllBytes(mergedFile);
                            target.Write(content, 0, content.Length);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Installs a downloaded update into the product's folder recorded in the store.
        /// </summary>
        /// <param name="updatePath">Path of the update's file in the storage</param>
        /// <param name="storage">The client's isolated storage</param>
        /// <param name="message">What was installed, or why it failed</param>
        /// <returns>True when installed</returns>
        public static bool InstallUpdate(string updatePath, IsolatedStorageFile storage, out string message)
        {
            try
            {
                FrameworkController controller = ServerProxy.CurrentProduct.Controller;
                UpdateDefinition update = LocalStoreWrapper.GetUpdateFromStoreByGuid(new Guid(Path.GetFileNameWithoutExtension(updatePath)));
                string mergedFile = MergedFilePath(controller, update);
                using (IsolatedStorageFileStream source = new IsolatedStorageFileStream(updatePath, FileMode.Open, FileAccess.Read, storage))
                using (FileStream target = File.Create(mergedFile))
                {
                    source.CopyTo(target);
                }
                UpdateInstaller.InstallUpdate(controller, update);
                message = string.Format(CultureInfo.CurrentCulture, "Version {0} of {1} is installed.", update.ProductVersion, update.ProductGuid);
                return true;
            }
            catch (Exception exception)
            {
                PrivolixLogging.LogException("Couldn't install update " + updatePath, exception);
                message = exception.Message + " ";
                return false;
            }
        }
        /// <summary>
        /// The file the framework's download merges an update's first file into.
        /// </summary>
        private static string MergedFilePath(FrameworkController controller, UpdateDefinition update)
        {
            return Path.Combine(controller.GetUpdateDownloadFolder(update.ProductGuid, update.UpdateGuid), FrameworkConstants.ConvertGuidToString(update.UpdateFiles[0].FileGuid));
        }
        #endregion static methods
    }

    #endregion class UpdatesHandler
}
