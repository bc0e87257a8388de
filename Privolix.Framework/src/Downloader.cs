using System;
using System.Diagnostics;
using System.IO;
using Privolix.Framework.Properties;

namespace Privolix.Framework
{
    #region class Downloader

    /// <summary>
    /// Downloads the packets of an update one at a time. The local store records which packets
    /// are reserved by a process and which are complete, so a download can pause and go on.
    /// </summary>
    internal sealed class Downloader
    {
        #region class definition
        /// <summary>
        /// Controller whose server session and folders are used.
        /// </summary>
        private FrameworkController m_Controller;

        /// <summary>
        /// Id of this process, written on the packets it reserves.
        /// </summary>
        private int m_ProcessId;
        #endregion class definition

        #region constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="Downloader"/> class.
        /// </summary>
        /// <param name="controller">Controller to download with</param>
        internal Downloader(FrameworkController controller)
        {
            this.m_Controller = controller;
            this.m_ProcessId = Process.GetCurrentProcess().Id;
        }
        #endregion constructors

        #region static methods
        /// <summary>
        /// Gets the number of packets in all files of an update.
        /// </summary>
        internal static int GetTotalNumberOfPackets(UpdateDefinition update)
        {
            int total = 0;
            foreach (UpdateFile file in update.UpdateFiles)
            {
                total += file.Packets.Length;
            }
            return total;
        }
        #endregion static methods

        #region instance methods
        /// <summary>
        /// Records the update, its files and packets in the store, and frees the packets still
        /// reserved by processes that no longer run.
        /// </summary>
        internal void PrepareDownloadInLocalStore(UpdateDefinition update)
        {
            LocalStoreWrapper.EnsureUpdateDefinitionExistsInLocalStore(update);
            using (LocalStore.LocalStoreDataSet.DownloadPacketsDataTable running = LocalStoreWrapper.GetCurrentDownloadProcesses())
            {
                foreach (LocalStore.LocalStoreDataSet.DownloadPacketsRow row in running)
                {
                    if (!IsProcessRunning(row.StartedByProcess))
                    {
                        LocalStoreWrapper.MarkPacketDownloadsAsNotStarted(row.StartedByProcess);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the number of packets of an update already downloaded.
        /// </summary>
        internal int GetNumberOfPacketsCompleted(UpdateDefinition update)
        {
            return LocalStoreWrapper.GetNumberOfCompletedPacketsForDownload(update.UpdateGuid);
        }

        /// <summary>
        /// Reserves the next packet waiting, fetches it from the server, writes it to the update's
        /// download folder and marks it complete.
        /// </summary>
        /// <returns>False when no packet is waiting</returns>
        internal bool DownloadNextAvailablePacket(UpdateDefinition update)
        {
            Guid packetGuid = LocalStoreWrapper.GetAPacketAvailableForDownloadAndMarkAsDownloadStart(update.UpdateGuid, this.m_ProcessId);
            if (packetGuid == Guid.Empty)
            {
                return false;
            }

            FrameworkController.Logging.LogMessage(Resources.LoggingMessageDownloadingPacket);
            UpdatePacket packet = update.GetPacket(packetGuid);
            WebServiceHandler handler = this.m_Controller.WebServiceHandler;
            handler.GetInteractionKeyFromServer(InteractionRequestType.DownloadUpdates, this.m_Controller.UserContext);
            byte[] packetBytes = handler.GetUpdatePacketFromServer(packetGuid);
            if (packet.Compressed)
            {
                packetBytes = PrivolixCompression.DecompressBytes(packetBytes);
            }

            string folder = this.m_Controller.GetUpdateDownloadFolder(update.ProductGuid, update.UpdateGuid);
            File.WriteAllBytes(Path.Combine(folder, packetGuid.ToString()), packetBytes);
            LocalStoreWrapper.SetPacketDownloadComplete(packetGuid);
            return true;
        }

        /// <summary>
        /// Frees the packets this process reserved, so a later run fetches them again.
        /// </summary>
        internal void ResetDownloadInLocalStore(UpdateDefinition update)
        {
            LocalStoreWrapper.MarkPacketDownloadsAsNotStarted(this.m_ProcessId);
        }

        private static bool IsProcessRunning(int processId)
        {
            try
            {
                return !Process.GetProcessById(processId).HasExited;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }
        #endregion instance methods
    }

    #endregion class Downloader
}
