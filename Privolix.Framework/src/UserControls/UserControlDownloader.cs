/*
 * Downloads an update on a BackgroundWorker and shows its progress in this control. DownloadUpdate
 * starts the worker, and DoWork fetches packets through a Downloader until all are in, nothing is
 * left, or cancellation is requested. After that it joins each fully downloaded file's packets in
 * order, checks packet and file hashes, and records completion in LocalStoreWrapper. Status text
 * and percentages reach the UI thread through ReportProgress. Pause and Cancel both call
 * CancelAsync, and m_Paused lets RunWorkerCompleted tell them apart. Resume calls DownloadUpdate
 * again with the saved update and controller, and packet counting starts from what the store
 * already holds.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Privolix.Framework.Updates;
using Privolix.Framework.Logging;
using Privolix.Framework.Properties;
using System.Globalization;
using System.IO;

namespace Privolix.Framework.UserControls
{
    public partial class UserControlDownloader : UserControl 
    {
        /// <summary>
        /// Everything DoWork needs, passed as the worker argument. Being a struct, the worker gets
        /// its own copy.
        /// </summary>
        private struct ThreadDownloadArguments
        {
            public BackgroundWorker Worker;
            public UpdateDefinition Update;
            public FrameworkController Controller;
        }

        /// <summary>
        /// Kept with m_CurrentController so Resume can restart the same download.
        /// </summary>
        private UpdateDefinition m_CurrentUpdate;
        private FrameworkController m_CurrentController;
        /// <summary>
        /// Set by Pause and cleared by DownloadUpdate and Resume. RunWorkerCompleted reads it to
        /// tell a pause from a finished, failed or cancelled run.
        /// </summary>
        private bool m_Paused = false;

        public UserControlDownloader()
        {
            this.InitializeComponent();

            // The Cancel click handler is wired in InitializeComponent; the rest are wired here.
            this.m_ThreadDownloader.DoWork += new DoWorkEventHandler(ThreadDownloader_DoWork);
            this.m_ThreadDownloader.ProgressChanged += new ProgressChangedEventHandler(ThreadDownloader_ProgressChanged);
            this.m_ThreadDownloader.RunWorkerCompleted += new RunWorkerCompletedEventHandler(ThreadDownloader_RunWorkerCompleted);

            this.m_ButtonPause.Click += new EventHandler(ButtonPause_Click);
            this.m_ButtonResume.Click += new EventHandler(ButtonResume_Click);
        }

        private void ButtonResume_Click(object sender, EventArgs e)
        {
            // Enabled only once the paused run has stopped (see RunWorkerCompleted), as
            // DownloadUpdate does nothing while the worker is still busy.
            this.DownloadUpdate(
                this.m_CurrentController, this.m_CurrentUpdate);

            // Repeats the button and pause state that DownloadUpdate already set.
            this.m_ButtonResume.Enabled = false;
            this.m_ButtonPause.Enabled = true;
            this.m_Paused = false;
        }

        private void ButtonPause_Click(object sender, EventArgs e)
        {
            // Set before CancelAsync so the completion handler sees the pause. Both buttons stay
            // off until the worker has actually stopped, when RunWorkerCompleted enables Resume.
            this.m_Paused = true;
            this.m_ThreadDownloader.CancelAsync();
            this.m_ButtonResume.Enabled = false;
            this.m_ButtonPause.Enabled = false;
        }

        /// <summary>
        /// Runs on the UI thread once DoWork returns, whether it finished, was cancelled or caught
        /// an error. A run that wasn't paused leaves every button disabled.
        /// </summary>
        private void ThreadDownloader_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (this.m_Paused == false)
            {
                this.m_ButtonCancel.Enabled = false;
                this.m_ButtonPause.Enabled = false;
                this.m_ButtonResume.Enabled = false;
            }
            else
            {
                this.m_ButtonResume.Enabled = true;
            }

            // The error state is read back from the label, which DoWork's catch block fills with
            // the error message via ReportProgress.
            if (this.m_LabelDownloadStatus.Text == Resources.UserControlMessageDownloadError)
            {
                m_LabelDownloadStatus.ForeColor = Color.DarkRed;
            }
            else
            {
                m_LabelDownloadStatus.ForeColor = Color.FromKnownColor(KnownColor.ControlText);
            }
        }

        private void ThreadDownloader_ProgressChanged(
            object sender, ProgressChangedEventArgs e)
        {
            // Percentages are kept from 0 to 100 by every caller, which matches the bar's default
            // range.
            this.m_ProgressBarDownload.Value = e.ProgressPercentage;
            // The first ReportProgress in DownloadAllPackets passes no state, so this is null
            // there.
            string TextDescription = (string)e.UserState;
            this.m_LabelDownloadStatus.Text = TextDescription;
        }

        /// <summary>
        /// Runs on the worker thread: prepare the local store, fetch packets, then merge. Any
        /// exception is reported as the error text, logged, and the update's download is reset in
        /// the local store.
        /// </summary>
        private void ThreadDownloader_DoWork(object sender, DoWorkEventArgs e)
        {
            ThreadDownloadArguments Arguments = (ThreadDownloadArguments)e.Argument;

            Downloader PatchDownloader = new Downloader(Arguments.Controller);

            try
            {
                Arguments.Worker.ReportProgress(0, Resources.UserControlMessagePreparingDownload);

                PatchDownloader.PrepareDownloadInLocalStore(Arguments.Update);

                int TotalNumberOfPackets = Downloader.GetTotalNumberOfPackets(Arguments.Update);

                DownloadAllPackets(Arguments, PatchDownloader, TotalNumberOfPackets);

                // A pause or cancel skips merging and marks the run cancelled, so partly
                // downloaded files are never assembled.
                if (Arguments.Worker.CancellationPending == true)
                {
                    e.Cancel = true;
                    return;
                }

                MergeDownloadedFiles(Arguments, TotalNumberOfPackets);

                Arguments.Worker.ReportProgress(100, Resources.UserControlMessageDownloadingComplete);
            }
            catch (Exception ExceptionCaught)
            {
                Arguments.Worker.ReportProgress(0, Resources.UserControlMessageDownloadError);

                FrameworkController.Logging.LogException(
                    Resources.UserControlMessageDownloadError,ExceptionCaught);

                PatchDownloader.ResetDownloadInLocalStore(Arguments.Update);
            }
        }

        /// <summary>
        /// Assembles each file whose packets are all in and which isn't yet marked complete.
        /// BasePacketCount offsets the merge progress. For example, with files of 3 and 2 packets
        /// (total 5), the second file reports 4/5 and then 5/5.
        /// </summary>
        private void MergeDownloadedFiles(
            ThreadDownloadArguments arguments,int totalNumberOfPackets)
        {
            UpdateDefinition Update = arguments.Update;

            int BasePacketCount = 0;

            // Any file still missing packets leaves the whole update incomplete; a file already
            // merged in an earlier run counts as complete.
            bool DownloadIsCompleted = true;
            foreach (UpdateFile File in Update.UpdateFiles)
            {
                if (!LocalStoreWrapper.IsFileDownloadMarkedAsComplete(File.FileGuid))
                {
                    if (LocalStoreWrapper.GetNumberOfIncompletePackets(File.FileGuid) == 0)
                    {
                        // Marked complete before assembly. If assembly fails, it clears the mark
                        // and rethrows, so the update flag below is not written.
                        LocalStoreWrapper.SetFileDownloadAsComplete(File.FileGuid);

                        AssembleAndVerifyDownloadedFile(
                            arguments,File,totalNumberOfPackets,BasePacketCount);
                        BasePacketCount+=File.Packets.Length;
                    }
                    else
                    {
                        DownloadIsCompleted = false;
                    }
                }
            }

            LocalStoreWrapper.SetUpdateDownloadAsCompleted(
                Update.UpdateGuid, DownloadIsCompleted);
        }
        

        /// <summary>
        /// Writes the file's packets into one file named after the file GUID, then checks its hash.
        /// Packets are deleted only after that check passes. A hash failure clears both file and
        /// packet completion so they are downloaded again. Any other failure clears only the file
        /// mark, leaving the packets for a retry.
        /// </summary>
        private void AssembleAndVerifyDownloadedFile(
            ThreadDownloadArguments arguments,
            UpdateFile file,int totalNumberOfPackets,int basePacketCount)
        {
            try
            {
                Guid ProductGuid = arguments.Update.ProductGuid;
                Guid UpdateGuid = arguments.Update.UpdateGuid;

                FrameworkController Controller = arguments.Controller;

                string Folder = Controller.GetUpdateDownloadFolder(
                    ProductGuid, UpdateGuid);

                string FileName = Path.Combine(
                    Folder, FrameworkConstants.ConvertGuidToString(file.FileGuid));

                //Always delete previous merged file
                if (File.Exists(FileName))
                    File.Delete(FileName);                

                // File.OpenWrite does not truncate an existing file, which is why the old merged
                // file is deleted first.
                using (FileStream FileOut = File.OpenWrite(FileName))
                {
                    WritePacketsToFileStream(
                        file, Folder, FileOut, arguments,
                        totalNumberOfPackets, basePacketCount);

                    FileOut.Flush();
                    FileOut.Close();
                }

                bool HashVerified = file.VerifyHashCode(FileName);
                if (HashVerified == false)
                {
                    throw new DownloadedFileHasInvalidHashCodeException();
                }

                DeleteFilePacketsInFolder(file, Folder);

                FrameworkController.Logging.LogMessage(
                    String.Format(CultureInfo.CurrentCulture, 
                    Resources.LoggingMessageDownloadedFileMerged,
                    file.FileGuid, FileName), LoggingDetail.Medium);
            }
            catch (DownloadedFileHasInvalidHashCodeException)
            {
                LocalStoreWrapper.SetFileDownloadAsComplete(file.FileGuid, false);
                LocalStoreWrapper.SetPacketDownloadCompleteForFile(file.FileGuid, false);
                throw; //Rethrow
            }
            catch (Exception)
            {
                LocalStoreWrapper.SetFileDownloadAsComplete(file.FileGuid, false);
                throw;
            }
        }

        /// <summary>
        /// Each deletion's errors are swallowed, so one stuck packet neither stops the rest nor
        /// fails an already verified merge.
        /// </summary>
        private static void DeleteFilePacketsInFolder(
            UpdateFile file, string packetFolder)
        {
            foreach (UpdatePacket CurrentPacket in file.Packets)
            {
                try
                {
                    string PacketFileName = Path.Combine(
                    packetFolder, CurrentPacket.PacketGuid.ToString());

                    if (File.Exists(PacketFileName))
                        File.Delete(PacketFileName);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Packets are fetched by 1-based number and written in that order. Progress uses
        /// Convert.ToInt32, which rounds: 2 of 3 packets gives 66.67, reported as 67.
        /// </summary>
        private static void WritePacketsToFileStream(
            UpdateFile file, string packetFolder,
            FileStream fileOut, ThreadDownloadArguments arguments,
            int totalNumberOfPackets, int basePacketCount)
        {
            int CurrentPacketCount = basePacketCount;
            for (int i = 0; i < file.Packets.Length; i++)
            {
                UpdatePacket CurrentPacket = file.GetPacket(i + 1);
                try
                {
                    OpenDownloadedPacketAndWriteToFile(
                        file, packetFolder, fileOut, CurrentPacket);

                    CurrentPacketCount++;

                    string TextDescription = String.Format(CultureInfo.CurrentCulture,
                                                        Resources.UserControlMessageMergingDownloadedFiles,
                                                        CurrentPacketCount, totalNumberOfPackets);
                    int Progress = Convert.ToInt32(((double)CurrentPacketCount / (double)totalNumberOfPackets) * 100);
                    arguments.Worker.ReportProgress(Progress,TextDescription);
                }
                catch (DownloadedPacketHasInvalidHashCodeException)
                {
                    // Only the bad packet and its file are marked incomplete, so the next run
                    // downloads just that packet again.
                    LocalStoreWrapper.SetPacketDownloadComplete(
                        CurrentPacket.PacketGuid, false);
                    LocalStoreWrapper.SetFileDownloadAsComplete(
                        file.FileGuid, false);

                    throw; //Rethrow
                }
            }
        }

        /// <summary>
        /// Reads PacketSize bytes of the packet file named by its GUID and checks the hash over
        /// them. Only then are they appended to the output, so a failing packet's bytes are never
        /// written.
        /// </summary>
        private static void OpenDownloadedPacketAndWriteToFile(
            UpdateFile file, string packetFolder,
            FileStream fileOut,UpdatePacket currentPacket)
        {
            if (currentPacket == null)
            {
                // GetPacket gave no packet for this number, meaning the definition lacks it.
                throw new InvalidUpdateDefinitionStructureException();
            }

            string PacketFileName = Path.Combine(
                packetFolder, currentPacket.PacketGuid.ToString());

            if (!File.Exists(PacketFileName))
            {
                throw new FileNotFoundException();
            }

            byte[] Data = new byte[currentPacket.PacketSize];

            using (FileStream PacketIn = File.OpenRead(PacketFileName))
            {
                PacketIn.Read(Data, 0, (int)currentPacket.PacketSize);
                PacketIn.Close();
            }

            bool HashVerified = FrameworkConstants.VerifyHash(
                currentPacket.HashValue, Data);
            if (HashVerified == false)
            {
                throw new DownloadedPacketHasInvalidHashCodeException();
            }

            fileOut.Write(Data,0,Data.Length);
        }

        #region Downloading support

        /// <summary>
        /// Starts from the packets the store already holds, so a resumed run continues where it
        /// stopped. Progress is rounded down, so 199 of 200 gives 99 and the loop goes on.
        /// </summary>
        private static void DownloadAllPackets(
            ThreadDownloadArguments arguments,
            Downloader downloader, int totalNumberOfPackets)
        {
            int PacketsReceived = downloader.GetNumberOfPacketsCompleted(
                arguments.Update);

            int Progress = Convert.ToInt32(Math.Floor(((double)PacketsReceived
                / (double)totalNumberOfPackets) * 100));

            arguments.Worker.ReportProgress(Progress);

            string TextDescription = String.Empty;

            // The loop also ends when DownloadNextAvailablePacket reports nothing left, which
            // forces Progress to 100. Progress is rounded down, so it reaches 100 only when every
            // packet is in.
            while ((Progress < 100) 
                    //Will stop downloading when cancelled
                    && (arguments.Worker.CancellationPending == false)) 
            {
                PacketsReceived = downloader.GetNumberOfPacketsCompleted(
                    arguments.Update);

                // One packet per pass, so cancellation is checked between packets.
                bool IsPacketDownloaded = downloader.DownloadNextAvailablePacket(
                     arguments.Update);

                if (!IsPacketDownloaded)
                {
                    Progress = 100;
                    TextDescription = Resources.UserControlMessageDownloadingComplete;
                }
                else
                {
                    PacketsReceived = downloader.GetNumberOfPacketsCompleted(
                        arguments.Update);

                    Progress = Convert.ToInt32(Math.Floor(((double)PacketsReceived
                        / (double)totalNumberOfPackets) * 100));

                    TextDescription = String.Format(CultureInfo.CurrentCulture,
                                                    Resources.UserControlMessageDownloadingPackets,
                                                    PacketsReceived,
                                                    totalNumberOfPackets);
                }

                arguments.Worker.ReportProgress(Progress, TextDescription);
            }
        }

        #endregion


        #region Public members

        /// <summary>
        /// Returns quietly while the worker is busy, since RunWorkerAsync would throw then. Every
        /// struct field has to be assigned before Arguments can be passed.
        /// </summary>
        public void DownloadUpdate(FrameworkController controller, UpdateDefinition update)
        {
            if (this.IsCurrentlyDownloading)
            {
                return;
            }

            m_LabelDownloadStatus.ForeColor = Color.FromKnownColor(KnownColor.ControlText);

            ThreadDownloadArguments Arguments;
            Arguments.Controller = controller;
            Arguments.Update = update;
            Arguments.Worker = m_ThreadDownloader;
            this.m_Paused = false;

            m_ThreadDownloader.RunWorkerAsync(Arguments);

            // Saved only for Resume; the running worker uses its own copy in Arguments.
            this.m_CurrentUpdate = update;
            this.m_CurrentController = controller;

            m_ButtonCancel.Enabled = true;
            m_ButtonPause.Enabled = true;
            m_ButtonResume.Enabled = false;
        }

        public bool IsCurrentlyDownloading
        {
            get
            {
                return m_ThreadDownloader.IsBusy;
            }
        }

        #endregion

        private void m_ButtonCancel_Click(object sender, EventArgs e)
        {
            // Unlike Pause this leaves m_Paused alone, so completion disables every button. After
            // a pause the worker has already stopped, so only the buttons change here.
            m_ThreadDownloader.CancelAsync();

            m_ButtonCancel.Enabled = false;
            m_ButtonPause.Enabled = false;
            m_ButtonResume.Enabled = false;
        }
    }
}
