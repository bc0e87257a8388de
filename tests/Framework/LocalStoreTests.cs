/*
 * Exercises the local store through LocalStoreWrapper and FrameworkController. Each test starts a
 * controller with TestStore.NewController, which leaves a visible store file and a hidden copy at
 * FrameworkConstants.StoreBackupLocation. The test then writes rows, damages one or both stores
 * with raw SQL through TestStore.Execute, and checks what reads back. The behaviours covered are
 * restoring from the hidden copy, fallback of users and settings, pruning of duplicate licences,
 * message queues by direction, packet reservation per process id, and the completion flags of
 * packets, files and downloads.
 */
using System;
using System.IO;
using System.Linq;
using Privolix.Framework;
using Xunit;

namespace Privolix.Tests.Framework
{
    public class LocalStoreTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test and calls this after it, so TestStore.Cleanup
        /// follows every test, even one whose assertion failed.
        /// </summary>
        public void Dispose()
        {
            TestStore.Cleanup();
        }

        [Fact]
        public void ControllerWritesBothStoresAndWhatIsSavedReadsBackFromTheHiddenOne()
        {
            // Creating the controller must already put both the visible store and its hidden copy
            // on disk; the restore at the end of this test depends on that copy existing.
            FrameworkController controller = TestStore.NewController();
            Assert.True(File.Exists(TestStore.VisibleStorePath));
            Assert.True(File.Exists(FrameworkConstants.StoreBackupLocation));

            Guid product = Guid.NewGuid();
            // The packet check below expects 2 + 1 = 3 packets across the first two files, which
            // matches the two trailing counts given here.
            UpdateDefinition update = TestStore.NewUpdate(product, new Version(2, 1), 2, 1);
            LocalStoreWrapper.EnsureProductExistsInStore(product, "/opt/product", true, new Version(2, 0), "product.msi");
            LocalStoreWrapper.EnsureUpdateDefinitionExistsInLocalStore(update);
            UserLicense license = new UserLicense();
            license.RegisteredUserName = "Ann";
            license.NumberOfLaunchesRemaining = 4;
            // The licence is saved under the controller's own user id, which the restart below
            // must keep for the licence to be found again.
            LocalStoreWrapper.SaveLicenseForUser(controller.UserContext.UserId, product, DateTime.Today, license);

            string folder;
            bool installed;
            string msi;
            Version version;
            // Two GetProductInformation overloads are checked: this one returns the folder with an
            // install flag and msi name, and the next returns the folder with the stored version.
            Assert.True(controller.GetProductInformation(product, out folder, out installed, out msi));
            Assert.Equal("/opt/product", folder);
            Assert.True(controller.GetProductInformation(product, out folder, out version));
            Assert.Equal(new Version(2, 0), version);
            UpdateDefinition stored = LocalStoreWrapper.GetUpdateFromStoreByGuid(update.UpdateGuid);
            Assert.Equal(update.ProductVersion, stored.ProductVersion);
            Assert.Equal(3, stored.UpdateFiles[0].Packets.Length + stored.UpdateFiles[1].Packets.Length);
            // Storing the definition adds its packets as not yet downloaded, so none count as
            // completed.
            Assert.Equal(0, LocalStoreWrapper.GetNumberOfCompletedPacketsForDownload(update.UpdateGuid));
            Assert.Equal("Ann", LocalStoreWrapper.GetLicenseForUser(controller.UserContext.UserId, product).RegisteredUserName);

            // The visible store is lost: the framework restores it from the hidden copy.
            Guid userId = controller.UserContext.UserId;
            // Both ids are read before the visible file is deleted, so they can be compared with
            // what the new controller finds.
            Guid instance = controller.Settings.FrameworkInstanceGuid;
            File.Delete(TestStore.VisibleStorePath);
            // A new controller stands in for a restart. With the visible file missing it must
            // rebuild it from the hidden copy, so the user id, the instance guid, version 2.0 and
            // the licence's launch count of 4 all come back.
            FrameworkController restarted = new FrameworkController();
            Assert.Equal(userId, restarted.UserContext.UserId);
            Assert.Equal(instance, restarted.Settings.FrameworkInstanceGuid);
            Assert.True(restarted.GetProductInformation(product, out folder, out version));
            Assert.Equal(new Version(2, 0), version);
            Assert.Equal(4, LocalStoreWrapper.GetLicenseForUser(userId, product).NumberOfLaunchesRemaining);
        }

        [Fact]
        public void UserKeepsHisIdWhenEitherStoreLosesIt()
        {
            FrameworkController controller = TestStore.NewController();
            Guid userId = controller.UserContext.UserId;

            // Losing the user row from the visible store alone must not change the id, because the
            // new controller recovers it from the hidden copy.
            TestStore.Execute(TestStore.VisibleStorePath, "DELETE FROM Users");
            Assert.Equal(userId, new FrameworkController().UserContext.UserId);

            // This step passes only if the previous controller wrote the user back into the
            // visible store, because the hidden table is now empty.
            TestStore.Execute(FrameworkConstants.StoreBackupLocation, "DELETE FROM Users");
            Assert.Equal(userId, new FrameworkController().UserContext.UserId);

            // With both tables emptied there is nothing to recover, and the controller ends up
            // with a different id.
            TestStore.Execute(TestStore.VisibleStorePath, "DELETE FROM Users");
            TestStore.Execute(FrameworkConstants.StoreBackupLocation, "DELETE FROM Users");
            Assert.NotEqual(userId, new FrameworkController().UserContext.UserId);
        }

        [Fact]
        public void SettingsFallBackToTheHiddenCopyThenToDefaults()
        {
            FrameworkController controller = TestStore.NewController();
            Guid instance = controller.Settings.FrameworkInstanceGuid;
            // A fresh store carries the server URL from the framework's resources.
            Assert.Equal(Privolix.Framework.Properties.Resources.DefaultServiceUrl, controller.Settings.ServerUrl);

            TestStore.Execute(TestStore.VisibleStorePath, "DELETE FROM Settings");
            // With the visible Settings table empty, LoadSettings must fall back to the hidden
            // copy and return the original instance guid.
            Assert.Equal(instance, LocalStoreWrapper.LoadSettings().FrameworkInstanceGuid);

            TestStore.Execute(FrameworkConstants.StoreBackupLocation, "DELETE FROM Settings");
            // With neither table holding settings, defaults come back with a new instance guid.
            // The repeated load must return that same guid, so the defaults made by the first load
            // stay in effect.
            FrameworkSettings defaults = LocalStoreWrapper.LoadSettings();
            Assert.NotEqual(instance, defaults.FrameworkInstanceGuid);
            Assert.Equal(defaults.FrameworkInstanceGuid, LocalStoreWrapper.LoadSettings().FrameworkInstanceGuid);
        }

        [Fact]
        public void DuplicateLicencesKeepTheFirstAndTheLastUnlimitedOne()
        {
            FrameworkController controller = TestStore.NewController();
            Guid user = controller.UserContext.UserId;
            Guid product = Guid.NewGuid();
            // Four rows for one user and product are inserted with raw SQL, which bypasses the
            // wrapper; -1 is the unlimited licence the test's name refers to.
            int[] launches = { 5, 2, -1, 3 };
            foreach (int launch in launches)
            {
                UserLicense license = new UserLicense();
                license.NumberOfLaunchesRemaining = launch;
                // The licence column holds the UserLicense serialized and encrypted, as the
                // wrapper would write it.
                TestStore.Execute(TestStore.VisibleStorePath,
                    "INSERT INTO UserLicenses (UserGuid, ProductGuid, LicenseFile, Expires) VALUES (@p0, @p1, @p2, '2030-01-01')",
                    FrameworkConstants.ConvertGuidToString(user), FrameworkConstants.ConvertGuidToString(product),
                    FrameworkConstants.SerializeAndEncryptClassToString(license));
            }

            // Reading returns the first inserted row, which has 5 launches.
            Assert.Equal(launches[0], LocalStoreWrapper.GetLicenseForUser(user, product).NumberOfLaunchesRemaining);
            // Only GetLicenseForUser has run since the inserts. The two rows left, 5 and then -1,
            // therefore show that this read pruned the other two duplicates.
            using (var adapter = new Privolix.Framework.LocalStore.LocalStoreDataSetTableAdapters.UserLicensesTableAdapter())
            {
                // The connection string points the adapter at the visible store file.
                adapter.Connection.ConnectionString = "Data Source=" + TestStore.VisibleStorePath;
                var rows = adapter.GetDataByUserAndProduct(FrameworkConstants.ConvertGuidToString(user), FrameworkConstants.ConvertGuidToString(product));
                Assert.Equal(2, rows.Count);
                // Decrypting and then deserializing reverses SerializeAndEncryptClassToString.
                UserLicense kept = (UserLicense)FrameworkConstants.DeserializeClass(FrameworkConstants.DecryptString(rows[1].LicenseFile), typeof(UserLicense));
                Assert.Equal(-1, kept.NumberOfLaunchesRemaining);
            }
        }

        [Fact]
        public void MessagesAreKeptByDirection()
        {
            TestStore.NewController();
            UserMessage outgoing = new UserMessage();
            UserMessage incoming = new UserMessage();
            // The boolean picks the direction, and each query and delete below sees only messages
            // of the direction it is given.
            LocalStoreWrapper.InsertMessage(outgoing, true);
            LocalStoreWrapper.InsertMessage(incoming, false);

            Assert.Equal(incoming.MessageId, LocalStoreWrapper.GetEnqueudMessages(false).Single().MessageId);
            Assert.Equal(1, LocalStoreWrapper.GetCountOfMessages(false));
            LocalStoreWrapper.DeleteMessagesByDirection(false);
            Assert.Empty(LocalStoreWrapper.GetEnqueudMessages(false));
            Assert.Equal(outgoing.MessageId, LocalStoreWrapper.GetEnqueudMessages(true).Single().MessageId);
        }

        [Fact]
        public void PacketsAreReservedForOneProcessAndFreedAgain()
        {
            TestStore.NewController();
            UpdateDefinition update = TestStore.NewUpdate(Guid.NewGuid(), new Version(1, 1), 2);
            LocalStoreWrapper.EnsureUpdateDefinitionExistsInLocalStore(update);

            // Each call reserves a free packet for the given process id. With two packets, a third
            // caller gets Guid.Empty and two processes are listed as downloading.
            Guid first = LocalStoreWrapper.GetAPacketAvailableForDownloadAndMarkAsDownloadStart(update.UpdateGuid, 111);
            Guid second = LocalStoreWrapper.GetAPacketAvailableForDownloadAndMarkAsDownloadStart(update.UpdateGuid, 222);
            Assert.NotEqual(Guid.Empty, first);
            Assert.NotEqual(Guid.Empty, second);
            Assert.NotEqual(first, second);
            Assert.Equal(Guid.Empty, LocalStoreWrapper.GetAPacketAvailableForDownloadAndMarkAsDownloadStart(update.UpdateGuid, 333));
            Assert.Equal(2, LocalStoreWrapper.GetCurrentDownloadProcesses().Count);

            // Freeing process 111's reservation makes its packet the only free one, so process 333
            // now gets exactly that packet.
            LocalStoreWrapper.MarkPacketDownloadsAsNotStarted(111);
            Assert.Equal(first, LocalStoreWrapper.GetAPacketAvailableForDownloadAndMarkAsDownloadStart(update.UpdateGuid, 333));
        }

        [Fact]
        public void CompletionFlagsOfPacketsFilesAndDownloads()
        {
            TestStore.NewController();
            UpdateDefinition update = TestStore.NewUpdate(Guid.NewGuid(), new Version(1, 1), 2, 1);
            LocalStoreWrapper.EnsureUpdateDefinitionExistsInLocalStore(update);
            UpdateFile file = update.UpdateFiles[0];

            // Completing the packets one by one lowers the file's incomplete count from 2 to 0.
            // The download's completed count is 2 because the second file's packet is untouched.
            // Resetting the file then marks both packets incomplete again.
            LocalStoreWrapper.SetPacketDownloadComplete(file.Packets[0].PacketGuid);
            Assert.Equal(1, LocalStoreWrapper.GetNumberOfIncompletePackets(file.FileGuid));
            LocalStoreWrapper.SetPacketDownloadComplete(file.Packets[1].PacketGuid);
            Assert.Equal(0, LocalStoreWrapper.GetNumberOfIncompletePackets(file.FileGuid));
            Assert.Equal(2, LocalStoreWrapper.GetNumberOfCompletedPacketsForDownload(update.UpdateGuid));
            LocalStoreWrapper.SetPacketDownloadCompleteForFile(file.FileGuid, false);
            Assert.Equal(2, LocalStoreWrapper.GetNumberOfIncompletePackets(file.FileGuid));

            // The file flag is kept apart from the packet flags. SetFileDownloadAsComplete sets it
            // even though the packets were just reset, and sets it for that file only.
            Assert.False(LocalStoreWrapper.IsFileDownloadMarkedAsComplete(file.FileGuid));
            LocalStoreWrapper.SetFileDownloadAsComplete(file.FileGuid);
            Assert.True(LocalStoreWrapper.IsFileDownloadMarkedAsComplete(file.FileGuid));
            Assert.False(LocalStoreWrapper.IsFileDownloadMarkedAsComplete(update.UpdateFiles[1].FileGuid));

            // An update appears among completed-but-not-installed downloads only between
            // SetUpdateDownloadAsCompleted and SetDownloadAsInstalled.
            Assert.False(LocalStoreWrapper.IsDownloadComplete(update.UpdateGuid));
            Assert.Empty(LocalStoreWrapper.GetDownloadsThatHaveCompletedAndNotInstalled());
            LocalStoreWrapper.SetUpdateDownloadAsCompleted(update.UpdateGuid, true);
            Assert.True(LocalStoreWrapper.IsDownloadComplete(update.UpdateGuid));
            Assert.Equal(update.UpdateGuid, LocalStoreWrapper.GetDownloadsThatHaveCompletedAndNotInstalled()[0].UpdateGuid);
            LocalStoreWrapper.SetDownloadAsInstalled(update.UpdateGuid, true);
            Assert.Empty(LocalStoreWrapper.GetDownloadsThatHaveCompletedAndNotInstalled());
        }
    }
}
