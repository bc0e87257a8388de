/*
 * Runs checking, downloading and installing of updates end to end against a TestServer. Each test
 * starts a controller on its store, adds files to the server per product and version, starts the
 * server for that controller and asks CheckForUpdates for definitions. Downloads run through a
 * UserControlDownloader on a shown Form, pumped with TestServer.PumpUntil until the downloader
 * stops; results are then read from the local store and the download folder. Installs go through
 * UpdateInstaller, FormAutoUpdater or UserControlProductStatus, and the message boxes they raise
 * are answered by a Dialogs queue whose Seen texts are asserted. Some tests start sleep, chmod and
 * pkill, so they need a Unix-like host.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Privolix.Framework;
using Privolix.Framework.UserControls;
using Privolix.Framework.Updates;
using Privolix.Framework.WinForms;
using Xunit;

namespace Privolix.Tests.Framework
{
    public class UpdateJobTests : IDisposable
    {
        /// <summary>
        /// xUnit calls this after every test in the class, so TestStore.Cleanup runs even after a
        /// failed test.
        /// </summary>
        public void Dispose()
        {
            TestStore.Cleanup();
        }

        /// <summary>
        /// This field is static, so every test in the class works with the same product guid.
        /// </summary>
        private static readonly Guid m_Product = Guid.NewGuid();

        /// <summary>
        /// Searches the control tree by name at any depth and casts the first match. A missing name
        /// makes the [0] index throw, and a control of another type makes the cast throw.
        /// </summary>
        private static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true)[0];
        }

        [Fact]
        public void CheckForUpdatesReturnsTheLatestNewerVersionOfEachProductAskedAbout()
        {
            FrameworkController controller = TestStore.NewController();
            Guid other = Guid.NewGuid();
            using (TestServer server = new TestServer())
            {
                // The server holds versions 1.5 and 2.0 of the product and 1.0 of the other one.
                // Both are asked about from 1.0, so only the product has anything newer, and only
                // its latest version, 2.0, is returned, carrying the update guid the server
                // assigned.
                server.AddFile(m_Product, "1.5", "a.txt", TestServer.Content(10, true));
                server.AddFile(m_Product, "2.0", "a.txt", TestServer.Content(10, true));
                server.AddFile(other, "1.0", "b.txt", TestServer.Content(10, true));
                server.Start(controller);

                CheckForUpdatesParameter parameter = new CheckForUpdatesParameter();
                parameter.AddProduct(m_Product, new Version(1, 0));
                parameter.AddProduct(other, new Version(1, 0));
                UpdateDefinition[] updates = controller.CheckForUpdates(parameter);

                Assert.Single(updates);
                Assert.Equal(m_Product, updates[0].ProductGuid);
                Assert.Equal(new Version(2, 0), updates[0].ProductVersion);
                Assert.Equal(server.Server.Updates.Single(u => u.ProductVersion == new Version(2, 0)).UpdateGuid, updates[0].UpdateGuid);
            }
        }

        [Fact]
        public void RefusedCallsRaiseTheServersReason()
        {
            FrameworkController controller = TestStore.NewController();
            using (TestServer server = new TestServer())
            {
                server.Start(controller);
                CheckForUpdatesParameter parameter = new CheckForUpdatesParameter();
                parameter.AddProduct(m_Product, new Version(1, 0));
                controller.CheckForUpdates(parameter);
                // The first check set up an interaction key with the server. Disposing the server
                // and starting it again for the same controller drops the server's side of that
                // key.
                server.Dispose();

                // A restarted server doesn't know the interaction key the client still holds.
                server.Start(controller);
                RequestForServerInteractionRefusedException refused = Assert.Throws<RequestForServerInteractionRefusedException>(() => controller.CheckForUpdates(parameter));
                Assert.Equal(InteractionDeclined.InvalidInteractionKey, refused.Reason);

                // A handshake not encrypted with the server's public key is refused.
                byte[] reply = controller.WebServiceHandler.WebServiceProxy.GetInteractionKey(new byte[256], new byte[16]);
                // Calling the proxy directly with zero-filled buffers skips the client's own
                // handshake, and the reply is a single byte carrying InvalidRequest instead of a
                // key.
                Assert.Equal(new byte[] { (byte)InteractionDeclined.InvalidRequest }, reply);
            }
        }

        /// <summary>
        /// Serves data.bin with the given content and text.txt at one packet plus 100 bytes, which
        /// makes text.txt two packets, then checks from 1.0 and returns the first definition. Tests
        /// count data.bin's packets on top of these two; for example, 199 full packets plus 5 bytes
        /// give 200 + 2 = 202.
        /// </summary>
        private static UpdateDefinition ServeAndCheck(FrameworkController controller, TestServer server, byte[] content)
        {
            server.AddFile(m_Product, "2.0", "data.bin", content);
            server.AddFile(m_Product, "2.0", "text.txt", TestServer.Content(UpdateServer.UpdateServer.PacketSize + 100, true));
            server.Start(controller);
            CheckForUpdatesParameter parameter = new CheckForUpdatesParameter();
            parameter.AddProduct(m_Product, new Version(1, 0));
            return controller.CheckForUpdates(parameter)[0];
        }

        /// <summary>
        /// Places the downloader on a shown form, starts the download and pumps the message loop
        /// until the downloader stops. One more DoEvents handles messages posted as the run ended,
        /// before the caller reads the controls.
        /// </summary>
        private static UserControlDownloader Download(Form form, FrameworkController controller, UpdateDefinition update)
        {
            UserControlDownloader downloader = new UserControlDownloader();
            form.Controls.Add(downloader);
            form.Show();
            downloader.DownloadUpdate(controller, update);
            TestServer.PumpUntil(() => !downloader.IsCurrentlyDownloading);
            Application.DoEvents();
            return downloader;
        }

        [Fact]
        public void DownloadFetchesEveryPacketAndMergesTheFiles()
        {
            FrameworkController controller = TestStore.NewController();
            // 202 packets in all: 201 of 202 is 99.5 %, which must not end the download early.
            byte[] content = TestServer.Content(UpdateServer.UpdateServer.PacketSize * 199 + 5, false);
            using (TestServer server = new TestServer())
            using (Form form = new Form())
            {
                UpdateDefinition update = ServeAndCheck(controller, server, content);
                // The served update must hold both compressed and uncompressed packets, and a
                // compressed packet's hash must reach the client's definition unchanged, so both
                // kinds of packet go through the downloader.
                Assert.Contains(update.UpdateFiles.SelectMany(f => f.Packets), p => p.Compressed);
                Assert.Contains(update.UpdateFiles.SelectMany(f => f.Packets), p => !p.Compressed);
                UpdatePacket served = server.Server.Updates.Single().UpdateFiles.SelectMany(f => f.Packets).First(p => p.Compressed);
                Assert.Equal(served.CompressedHashValue, update.GetPacket(served.PacketGuid).CompressedHashValue);

                UserControlDownloader downloader = Download(form, controller, update);

                // After the run, the status label, the store's completion flag and the merged file
                // must all agree.
                Assert.Equal("Completed.", Find<Label>(downloader, "m_LabelDownloadStatus").Text);
                Assert.True(LocalStoreWrapper.IsDownloadComplete(update.UpdateGuid));
                string folder = controller.GetUpdateDownloadFolder(m_Product, update.UpdateGuid);
                UpdateFile data = update.UpdateFiles.Single(f => f.FileName == "data.bin");
                // Each merged file is named by its file guid string, not its file name, and
                // data.bin must equal the served bytes. The folder must hold exactly as many files
                // as the update has.
                Assert.Equal(content, File.ReadAllBytes(Path.Combine(folder, FrameworkConstants.ConvertGuidToString(data.FileGuid))));
                Assert.Equal(update.UpdateFiles.Length, Directory.GetFiles(folder).Length);
            }
        }

        [Fact]
        public void PausedDownloadResumesWhereItStopped()
        {
            FrameworkController controller = TestStore.NewController();
            using (TestServer server = new TestServer())
            using (Form form = new Form())
            {
                // Six full packets of data.bin plus text.txt's two make eight packets to fetch.
                UpdateDefinition update = ServeAndCheck(controller, server, TestServer.Content(UpdateServer.UpdateServer.PacketSize * 6, false));
                UserControlDownloader downloader = new UserControlDownloader();
                form.Controls.Add(downloader);
                form.Show();
                downloader.DownloadUpdate(controller, update);
                // Pause is clicked straight after the run starts.
                Find<Button>(downloader, "m_ButtonPause").PerformClick();
                // Resume can't be clicked before the paused run has stopped.
                Find<Button>(downloader, "m_ButtonResume").PerformClick();
                TestServer.PumpUntil(() => !downloader.IsCurrentlyDownloading);
                Application.DoEvents();

                // Once the paused run has stopped, Resume is enabled and only some packets are
                // complete, so the download is not marked done.
                Assert.True(Find<Button>(downloader, "m_ButtonResume").Enabled);
                Assert.True(LocalStoreWrapper.GetNumberOfCompletedPacketsForDownload(update.UpdateGuid) < Downloader.GetTotalNumberOfPackets(update));
                Assert.False(LocalStoreWrapper.IsDownloadComplete(update.UpdateGuid));

                // The second Resume click starts a run that fetches the rest, ending with every
                // packet complete.
                Find<Button>(downloader, "m_ButtonResume").PerformClick();
                TestServer.PumpUntil(() => !downloader.IsCurrentlyDownloading);
                Assert.True(LocalStoreWrapper.IsDownloadComplete(update.UpdateGuid));
                Assert.Equal(Downloader.GetTotalNumberOfPackets(update), LocalStoreWrapper.GetNumberOfCompletedPacketsForDownload(update.UpdateGuid));
            }
        }

        [Fact]
        public void PacketFailingItsHashIsFetchedAgainAlone()
        {
            FrameworkController controller = TestStore.NewController();
            using (TestServer server = new TestServer())
            using (Form form = new Form())
            {
                // Zeroing one packet's expected hash in the client's copy of the definition makes
                // only that packet fail its check.
                UpdateDefinition update = ServeAndCheck(controller, server, TestServer.Content(UpdateServer.UpdateServer.PacketSize * 3, false));
                UpdatePacket packet = update.UpdateFiles[0].Packets[1];
                byte[] hash = packet.HashValue;
                packet.HashValue = new byte[hash.Length];

                UserControlDownloader downloader = Download(form, controller, update);
                // The run ends with an error status and every packet but that one complete. With
                // the hash restored, a new run has only that packet left, and it completes the
                // download.
                Assert.Equal("An error occurred while downloading update packets.", Find<Label>(downloader, "m_LabelDownloadStatus").Text);
                Assert.Equal(Downloader.GetTotalNumberOfPackets(update) - 1, LocalStoreWrapper.GetNumberOfCompletedPacketsForDownload(update.UpdateGuid));

                packet.HashValue = hash;
                downloader.DownloadUpdate(controller, update);
                TestServer.PumpUntil(() => !downloader.IsCurrentlyDownloading);
                Assert.True(LocalStoreWrapper.IsDownloadComplete(update.UpdateGuid));
            }
        }

        [Fact]
        public void FileFailingItsHashHasAllItsPacketsFetchedAgain()
        {
            FrameworkController controller = TestStore.NewController();
            using (TestServer server = new TestServer())
            using (Form form = new Form())
            {
                // Zeroing the first file's expected hash lets its packets download but makes the
                // merged file fail its check.
                UpdateDefinition update = ServeAndCheck(controller, server, TestServer.Content(UpdateServer.UpdateServer.PacketSize * 3, false));
                UpdateFile file = update.UpdateFiles[0];
                byte[] hash = file.HashCode;
                file.HashCode = new byte[hash.Length];

                Download(form, controller, update);
                // None of that file's packets stay counted as complete and the file isn't marked
                // complete, so the next run fetches them all again; with the hash restored, that
                // run completes the download.
                Assert.Equal(Downloader.GetTotalNumberOfPackets(update) - file.Packets.Length, LocalStoreWrapper.GetNumberOfCompletedPacketsForDownload(update.UpdateGuid));
                Assert.False(LocalStoreWrapper.IsFileDownloadMarkedAsComplete(file.FileGuid));

                file.HashCode = hash;
                UserControlDownloader downloader = Download(form, controller, update);
                Assert.True(LocalStoreWrapper.IsDownloadComplete(update.UpdateGuid));
            }
        }

        [Fact]
        public void DownloadSharedWithAnotherProcessIsCompleteOnlyOnceEveryFileIs()
        {
            FrameworkController controller = TestStore.NewController();
            using (TestServer server = new TestServer())
            using (Form form = new Form())
            {
                UpdateDefinition update = ServeAndCheck(controller, server, TestServer.Content(UpdateServer.UpdateServer.PacketSize * 3, false));
                // Reserving a packet by SQL needs the update's rows to be in the store, so the
                // definition is stored first.
                LocalStoreWrapper.EnsureUpdateDefinitionExistsInLocalStore(update);
                // sleep 60 gives a live process id that holds the reservation for the whole first
                // download.
                using (Process other = Process.Start("sleep", "60"))
                {
                    // Another running process has reserved a packet of the first file.
                    TestStore.Execute(TestStore.VisibleStorePath, "UPDATE DownloadPackets SET StartedByProcess = @p0 WHERE PacketGuid = @p1",
                        other.Id, FrameworkConstants.ConvertGuidToString(update.UpdateFiles[0].Packets[0].PacketGuid));
                    // The first run merges the files it can fetch, including the last one, but the
                    // reserved packet keeps the download incomplete. Killing the process and
                    // waiting for it leaves the reservation with an owner that has exited.
                    Download(form, controller, update);
                    Assert.True(LocalStoreWrapper.IsFileDownloadMarkedAsComplete(update.UpdateFiles.Last().FileGuid));
                    Assert.False(LocalStoreWrapper.IsDownloadComplete(update.UpdateGuid));
                    other.Kill();
                    other.WaitForExit();
                }

                // The packet it held is freed and fetched; the file merged before stays complete.
                Download(form, controller, update);
                Assert.True(LocalStoreWrapper.IsDownloadComplete(update.UpdateGuid));
            }
        }

        /// <summary>
        /// Creates the product folder with a version.txt of 1.0, then registers the product at 1.0
        /// with an empty msi name before serving its updater.
        /// </summary>
        private static UpdateDefinition DownloadUpdater(FrameworkController controller, TestServer server, string productFolder)
        {
            Directory.CreateDirectory(productFolder);
            File.WriteAllText(Path.Combine(productFolder, "version.txt"), "1.0");
            controller.RegisterProduct("Sample", m_Product, productFolder, true, new Version(1, 0), string.Empty);
            return ServeAndDownloadUpdater(controller, server, m_Product, new Version(1, 0), new Version(2, 0));
        }

        /// <summary>Serves an updater of the product's newer version, checks for it and downloads it.</summary>
        private static UpdateDefinition ServeAndDownloadUpdater(FrameworkController controller, TestServer server, Guid product, Version current, Version newer)
        {
            // The updater assembly is built for the newer version string. Checking from the
            // current version then yields its definition, which is downloaded on a form of its own
            // that is disposed afterwards.
            server.AddFile(product, newer.ToString(), "SampleUpdate.dll", TestServer.UpdaterAssembly(newer.ToString()));
            server.Start(controller);
            CheckForUpdatesParameter parameter = new CheckForUpdatesParameter();
            parameter.AddProduct(product, current);
            UpdateDefinition update = controller.CheckForUpdates(parameter)[0];
            using (Form form = new Form())
            {
                Download(form, controller, update);
            }
            return update;
        }

        [Fact]
        public void InstallRunsTheUpdaterWithBackupAndMovesTheVersionOn()
        {
            FrameworkController controller = TestStore.NewController();
            string productFolder = Path.GetFullPath("Product");
            using (TestServer server = new TestServer())
            {
                UpdateDefinition update = DownloadUpdater(controller, server, productFolder);
                // Installing runs the updater. Afterwards version.txt must read 2.0, the 1.0 copy
                // must sit under Backup in the framework folder by product guid and old version,
                // the store must record 2.0, and no downloaded update may be left waiting to
                // install.
                UpdateInstaller.InstallUpdate(controller, update);

                Assert.Equal("2.0", File.ReadAllText(Path.Combine(productFolder, "version.txt")));
                string backup = Path.Combine(FrameworkController.GetFrameworkFolder(), "Backup", FrameworkConstants.ConvertGuidToString(m_Product), "1.0", "version.txt");
                Assert.Equal("1.0", File.ReadAllText(backup));
                string folder;
                Version version;
                controller.GetProductInformation(m_Product, out folder, out version);
                Assert.Equal(new Version(2, 0), version);
                Assert.Empty(LocalStoreWrapper.GetDownloadsThatHaveCompletedAndNotInstalled());
            }
        }

        [Fact]
        public void InstallsThatFailAreNotMarkedInstalled()
        {
            FrameworkController controller = TestStore.NewController();
            Guid unverified = Guid.NewGuid();
            using (TestServer server = new TestServer())
            using (Form form = new Form())
            {
                // setup.msi is a shell script that exits with 67, and its install must fail with a
                // message naming that exit code.
                int exitCode = 67;
                server.AddFile(m_Product, "2.0", "setup.msi", Encoding.ASCII.GetBytes("#!/bin/sh\nexit " + exitCode + "\n"));
                // The second product's updater is built with VerifyUpdate answering false.
                server.AddFile(unverified, "2.0", "SampleUpdate.dll", File.ReadAllBytes(TestServer.UpdaterAssemblyFile("2.0", false)));
                server.Start(controller);
                CheckForUpdatesParameter parameter = new CheckForUpdatesParameter();
                parameter.AddProduct(m_Product, new Version(1, 0));
                parameter.AddProduct(unverified, new Version(1, 0));
                UpdateDefinition[] updates = controller.CheckForUpdates(parameter);
                UpdateDefinition msi = updates.Single(u => u.ProductGuid == m_Product);
                Download(form, controller, msi);
                Download(form, controller, updates.Single(u => u.ProductGuid == unverified));
                // Windows runs an MSI through its file type; here the script runs itself.
                string downloaded = Path.Combine(controller.GetUpdateDownloadFolder(m_Product, msi.UpdateGuid), FrameworkConstants.ConvertGuidToString(msi.UpdateFiles[0].FileGuid));
                Process.Start("chmod", "+x \"" + downloaded + "\"").WaitForExit();

                Exception failed = Assert.ThrowsAny<Exception>(() => UpdateInstaller.InstallUpdate(controller, msi));
                Assert.Contains("exit code " + exitCode, failed.Message);
                // An updater whose VerifyUpdate answers false fails its install too.
                Assert.ThrowsAny<Exception>(() => UpdateInstaller.InstallUpdate(controller, updates.Single(u => u.ProductGuid == unverified)));
                // Both failed installs leave their updates listed as completed but not installed.
                Assert.Equal(updates.Length, LocalStoreWrapper.GetDownloadsThatHaveCompletedAndNotInstalled().Length);
            }
        }

        [Fact]
        public void UpdateThatFailsToInstallIsReportedAsFailed()
        {
            FrameworkController controller = TestStore.NewController();
            // Its files were never downloaded.
            UpdateDefinition update = TestStore.NewUpdate(m_Product, new Version(2, 0), 1);
            // Dialogs answers the one expected message box, and disposing it throws if that box
            // never appeared. The pump ends once the form is no longer visible.
            using (Dialogs dialogs = new Dialogs().ThenMessageBox())
            using (FormAutoUpdater form = new FormAutoUpdater(controller, new UpdateDefinition[] { update }, null))
            {
                form.Show();
                TestServer.PumpUntil(() => !form.Visible);
                Assert.Contains("Error running update", dialogs.Seen.Single());
            }
        }

        private static UserControlProductStatus ShowProductStatus(Form form, FrameworkController controller)
        {
            UserControlProductStatus status = new UserControlProductStatus();
            form.Controls.Add(status);
            form.Show();
            status.FillInProductStatus(controller);
            return status;
        }

        [Fact]
        public void ProductStatusMarksTheProductsWhenTheServerCantBeContacted()
        {
            FrameworkController controller = TestStore.NewController();
            using (TestServer server = new TestServer())
            using (Form form = new Form())
            using (Dialogs dialogs = new Dialogs().ThenMessageBox())
            {
                // Start's result is disposed at once, so the controller points at a server that no
                // longer answers.
                server.Start(controller).Dispose();
                UserControlProductStatus status = ShowProductStatus(form, controller);
                // The first row is read until its server column leaves "Checking Server..."; it
                // must then show NA, with exactly one message box seen.
                ListViewItem framework = Find<ListView>(status, "m_ListViewProducts").Items[0];
                TestServer.PumpUntil(() => framework.SubItems[2].Text != "Checking Server...");

                Assert.Equal("NA", framework.SubItems[2].Text);
                Assert.Contains("Couldn't contact the server", dialogs.Seen.Single());
            }
        }

        [Fact]
        public void ProductStatusShowsTheStoresProductsAndTheServersLatestVersion()
        {
            FrameworkController controller = TestStore.NewController();
            using (TestServer server = new TestServer())
            using (Form form = new Form())
            {
                // Rows are keyed by guid string. Column 1 holds the stored version and column 2
                // the server's latest version.
                UpdateDefinition update = DownloadUpdater(controller, server, Path.GetFullPath("Product"));
                UserControlProductStatus status = ShowProductStatus(form, controller);
                ListView products = Find<ListView>(status, "m_ListViewProducts");
                ListViewItem product = products.Items[FrameworkConstants.ConvertGuidToString(m_Product)];
                TestServer.PumpUntil(() => product.SubItems[2].Text != "Checking Server...");

                Assert.Equal("1.0", product.SubItems[1].Text);
                Assert.Equal("2.0", product.SubItems[2].Text);
                ListViewItem framework = products.Items[FrameworkConstants.ConvertGuidToString(FrameworkConstants.FrameworkProductGuid)];
                Assert.Equal(FrameworkController.FrameworkVersion.ToString(), framework.SubItems[1].Text);
                // Selecting the product fills the updates list with the downloaded 2.0 update and
                // enables Download.
                product.Selected = true;
                Application.DoEvents();
                Assert.Equal(update.UpdateGuid, status.CurrentSelectedUpdate.UpdateGuid);
                Assert.True(Find<Button>(status, "m_ButtonDownload").Enabled);
                ListView updates = Find<ListView>(status, "m_ListViewProductUpdates");
                Assert.Equal("2.0", updates.Items[0].Text);
                Assert.Equal("Yes", updates.Items[0].SubItems[1].Text);
                Assert.Equal(string.Empty, updates.Items[0].SubItems[2].Text);

                // Picking another product empties the updates list; Install then does nothing.
                updates.Items[0].Selected = true;
                Application.DoEvents();
                Button install = Find<Button>(status, "m_ButtonInstall");
                Assert.True(install.Enabled);
                framework.Selected = true;
                Application.DoEvents();
                Assert.Empty(updates.Items);
                // Dialogs expects only one message box. The Install click with no update selected
                // must show none, so the single box seen comes from the second click and must read
                // "Update complete."
                using (Dialogs dialogs = new Dialogs().ThenMessageBox())
                {
                    install.PerformClick();
                    product.Selected = true;
                    Application.DoEvents();
                    updates.Items[0].Selected = true;
                    Application.DoEvents();
                    install.PerformClick();
                    Assert.EndsWith("Update complete.", dialogs.Seen.Single());
                }
            }
        }

        [Fact]
        public void TheFrameworkIsInItsStoreAndTheManagerItLaunchesInstallsItsUpdate()
        {
            FrameworkController controller = TestStore.NewController();
            Guid framework = FrameworkConstants.FrameworkProductGuid;
            string folder;
            Version version;
            Assert.True(controller.GetProductInformation(framework, out folder, out version));
            Assert.Equal(FrameworkController.GetFrameworkFolder(), folder);
            Assert.Equal(FrameworkController.FrameworkVersion, version);
            // The newer version is one minor step up, and version.txt in the framework folder
            // starts at the current version for the updater to move on.
            Version newer = new Version(version.Major, version.Minor + 1);
            File.WriteAllText(Path.Combine(folder, "version.txt"), version.ToString());
            using (TestServer server = new TestServer())
            {
                UpdateDefinition update = ServeAndDownloadUpdater(controller, server, framework, version, newer);
                string here = AppDomain.CurrentDomain.BaseDirectory;
                // Copies this test's .dll and .exe files into the framework folder before the
                // manager is launched. File.Copy without overwrite throws if a file of that name
                // is already there.
                foreach (string file in Directory.GetFiles(here, "*.dll").Concat(Directory.GetFiles(here, "*.exe")))
                {
                    File.Copy(file, Path.Combine(FrameworkController.GetFrameworkFolder(), Path.GetFileName(file)));
                }

                // Mono returns at once from waiting for a process that isn't its child, so the
                // manager doesn't wait for this one here.
                using (Process waitFor = Process.Start("sleep", "1"))
                {
                    // LaunchUpdater is given the sleep process's id as the process to wait for.
                    UpdateInstaller.LaunchUpdater(new UpdateDefinition[] { update }, waitFor.Id);
                }
                try
                {
                    // The manager runs in another process, so the store is polled until it records
                    // the framework at the newer version, and version.txt must then match.
                    TestServer.PumpUntil(() => controller.GetProductInformation(framework, out folder, out version) && version == newer);
                    Assert.Equal(newer.ToString(), File.ReadAllText(Path.Combine(folder, "version.txt")));
                }
                finally
                {
                    // The manager's closing message box waits for a click.
                    Process.Start("pkill", "-f \"" + FrameworkController.GetFrameworkFolder() + "\"").WaitForExit();
                }
            }
        }
    }
}
