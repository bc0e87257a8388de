/*
 * Runs the update client's Program.Main inside the test process against a TestServer. The
 * controller holds one product, "Sample", registered at 1.0, and the server offers a 2.0 update
 * for it. The tray icon, its context menu and the balloons are read through reflection on
 * Program's private static fields. RunClient starts the server and disposes old balloons. It then
 * runs Main with a WinForms timer whose ticks fire inside Main's message pump: the test's action
 * runs there, after which Close is clicked. RunMain resets the statics a new process would start
 * with. The constructor empties isolated storage, and Dispose stops the server and cleans the
 * store.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Privolix.Framework;
using Privolix.Framework.Client;
using Privolix.Framework.Products;
using Xunit;

namespace Privolix.Tests.Client
{
    public class ClientTests : IDisposable
    {
        /// <summary>
        /// Static, so every test in the class uses the same product and sub-product ids.
        /// </summary>
        private static readonly Guid m_Product = Guid.NewGuid();
        private static readonly Guid m_SubProduct = Guid.NewGuid();
        private readonly FrameworkController m_Controller;
        private readonly TestServer m_Server = new TestServer();
        private readonly string m_ProductFolder;

        public ClientTests()
        {
            this.m_Controller = TestStore.NewController();
            this.m_ProductFolder = Path.GetFullPath("Sample Product");
            Directory.CreateDirectory(this.m_ProductFolder);
            File.WriteAllText(Path.Combine(this.m_ProductFolder, "version.txt"), "1.0");
            // The product folder's version.txt starts at "1.0". The install test expects the
            // served 2.0 updater to rewrite it to "2.0".
            this.m_Controller.RegisterProduct("Sample", m_Product, this.m_ProductFolder, true, new Version(1, 0), string.Empty);
            this.m_Server.AddFile(m_Product, "2.0", "SampleUpdate.dll", TestServer.UpdaterAssembly("2.0"));
            // Removes downloads left in isolated storage by earlier tests.
            ClientFrameworkStorage.DeleteAllIsolatedStorage();
        }

        public void Dispose()
        {
            this.m_Server.Dispose();
            TestStore.Cleanup();
        }

        private static string Product(Guid product, string version)
        {
            // Builds a four-field product argument: id|version|secret|a fresh guid. A three-field
            // value, or a first field that is not a guid, makes the check return 1.
            return product + "|" + version + "|secret|" + Guid.NewGuid();
        }

        private static T Field<T>(string name)
        {
            // GetField returns null for an unknown name, so a misspelt field throws here. T must
            // match the field's type or the cast fails.
            return (T)typeof(Program).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        }

        private static NotifyIcon Icon
        {
            get { return Field<NotifyIcon>("m_UpdateNotificationIcon"); }
        }

        /// <summary>The title of the balloon the tray shows last (Mono draws it as a form).</summary>
        private static string BalloonTitle
        {
            get
            {
                // Last throws when no balloon is open. Title is read through reflection, including
                // non-public members.
                Form balloon = Application.OpenForms.Cast<Form>().Last(form => form.GetType().Name == "BalloonWindow");
                return (string)balloon.GetType().GetProperty("Title", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(balloon);
            }
        }

        /// <summary>The text of the balloon the tray shows last.</summary>
        private static string BalloonText
        {
            get { return Application.OpenForms.Cast<Form>().Last(form => form.GetType().Name == "BalloonWindow").Text; }
        }

        private static MenuItem MenuItem(string text)
        {
            // Returns null when no item has that text, which lets tests assert that an item is
            // present.
            return Field<ContextMenu>("m_UpdateContextMenu").MenuItems.Cast<MenuItem>().FirstOrDefault(item => item.Text == text);
        }

        /// <summary>
        /// Runs the client's Main; once its message pump runs, the action works the tray, then
        /// the client's Close item ends it unless it has ended already.
        /// </summary>
        private int RunClient(Action whileRunning, params string[] arguments)
        {
            this.m_Server.Start(this.m_Controller);
            // Balloons left from earlier runs are disposed, so the Balloon properties see only
            // this run's.
            foreach (Form balloon in Application.OpenForms.Cast<Form>().Where(form => form.GetType().Name == "BalloonWindow").ToArray())
            {
                balloon.Dispose();
            }
            Exception failure = null;
            // A WinForms timer ticks on the thread's message loop, so nothing here runs until Main
            // pumps messages.
            Timer timer = new Timer();
            timer.Interval = 100;
            timer.Tick += delegate
            {
                // Downloads pump messages too; the action waits for the client's own pump.
                if (Field<bool>("m_SomethingIsProcessing"))
                {
                    return;
                }
                // The timer is stopped before the action runs, so a long action cannot be
                // re-entered by later ticks.
                timer.Stop();
                try
                {
                    whileRunning();
                }
                catch (Exception exception)
                {
                    // An exception thrown inside the pump is kept and rethrown once Main returns,
                    // wrapped with context.
                    failure = exception;
                }
                // A client that shows no icon has no menu, so there is nothing to close.
                MenuItem close = Icon == null ? null : MenuItem("&Close");
                if (close != null)
                {
                    close.PerformClick();
                }
            };
            timer.Start();
            // Blocks until the client's Main returns, which happens after Close is clicked or when
            // the client ends by itself.
            int result = RunMain(arguments);
            timer.Dispose();
            if (failure != null)
            {
                throw new Exception("While the client ran", failure);
            }
            return result;
        }

        private static int RunMain(params string[] arguments)
        {
            // Each run starts as a new client process would.
            typeof(Program).GetField("m_ProcessToFollowClose", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            typeof(Program).GetField("m_QuitRegistered", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            int result = Program.Main(arguments);
            // The client's exit leaves a quit message that would end the next run's pump at once.
            Application.DoEvents();
            return result;
        }

        /// <summary>The path in the storage of a product's downloaded update, or null.</summary>
        private static string DownloadedFile(Guid product, IsolatedStorageFile storage)
        {
            // Downloads are stored under the product's folder, one subfolder per update guid. The
            // first update whose downloaded file exists is returned.
            string productFolder = FrameworkConstants.ConvertGuidToString(product);
            foreach (string update in storage.GetDirectoryNames(Path.Combine(productFolder, "*")))
            {
                string file = ClientFrameworkStorage.GenerateDownloadedUpdatePath(Path.Combine(productFolder, update), new Guid(update));
                if (storage.FileExists(file))
                {
                    return file;
                }
            }
            return null;
        }

        [Fact]
        public void CheckForUpdatesOffersTheDownloadOrSaysThereIsNone()
        {
            string title = null;
            int result = this.RunClient(() =>
            {
                title = BalloonTitle;
                Assert.NotNull(MenuItem("&Download Update"));
                Assert.NotNull(MenuItem("Sample Product update information"));
            }, "/CHECKFORUPDATES", "/MP", Product(m_Product, "1.0"), "/CheckUpdNotify");
            Assert.Equal(0, result);
            // Against the 2.0 update on the server, version 1.0 gets a ready-to-download balloon
            // and the matching menu items.
            Assert.Equal("Sample Product 2.0 is ready to download", title);

            // Reporting 2.0 gets the no-updates balloon.
            this.RunClient(() => title = BalloonTitle, "/CHECKFORUPDATES", "/MP", Product(m_Product, "2.0"), "/CheckUpdNotify");
            Assert.Equal("No updates are available at this time", title);

            // With nothing to download, auto-download shows no icon, so the client ends at once.
            Assert.Equal(1, this.RunClient(() => { }, "/CHECKFORUPDATES", "/MP", Product(m_Product, "2.0"), "/AutoDownload"));
        }

        [Fact]
        public void MalformedMasterProductChecksNothing()
        {
            // Without the balloon flag, a malformed product ends the check at once with 1.
            Assert.Equal(1, RunMain("/CHECKFORUPDATES", "/MP", m_Product + "|1.0|secret"));
            Assert.Equal(1, RunMain("/CHECKFORUPDATES", "/MP", "not-a-guid|1.0|secret|" + Guid.NewGuid()));
            // With /CheckUpdNotify, the same three-field product still shows the "Checking for
            // updates..." balloon and waits to be closed, returning 0.
            Assert.Equal(0, this.RunClient(() => Assert.Equal("Checking for updates...", BalloonTitle), "/CHECKFORUPDATES", "/MP", m_Product + "|1.0|secret", "/CheckUpdNotify"));
        }

        [Fact]
        public void AutoDownloadKeepsTheVerifiedUpdateAndInstallInstallsIt()
        {
            string title = null;
            string text = null;
            this.RunClient(() =>
            {
                title = BalloonTitle;
                // Auto-download has already fetched the update, so Install is offered straight
                // away.
                MenuItem("&Install Update").PerformClick();
                text = BalloonText;
            }, "/CHECKFORUPDATES", "/MP", Product(m_Product, "1.0"), "/AutoDownload");

            Assert.Equal("Sample Product 2.0 is ready to install", title);
            Assert.Contains("Version 2.0", text);
            // The updater ran: version.txt now holds "2.0", and no completed download is left
            // waiting.
            Assert.Equal("2.0", File.ReadAllText(Path.Combine(this.m_ProductFolder, "version.txt")));
            Assert.Empty(LocalStoreWrapper.GetDownloadsThatHaveCompletedAndNotInstalled());
        }

        [Fact]
        public void ADownloadFailingItsHashIsDeletedAndOfferedAgain()
        {
            this.RunClient(() => { }, "/CHECKFORUPDATES", "/MP", Product(m_Product, "1.0"), "/AutoDownload");
            using (IsolatedStorageFile storage = ClientFrameworkStorage.GetIsolatedStorage())
            {
                string file = DownloadedFile(m_Product, storage);
                // Opening for write starts at offset 0, so writing one byte changes the file's
                // first byte and leaves its length as it was.
                using (IsolatedStorageFileStream stream = new IsolatedStorageFileStream(file, FileMode.Open, FileAccess.Write, storage))
                {
                    stream.WriteByte(0);
                }

                string title = null;
                // A plain check finds the altered file, deletes it and offers the download again.
                this.RunClient(() => title = BalloonTitle, "/CHECKFORUPDATES", "/MP", Product(m_Product, "1.0"));
                Assert.Equal("Sample Product 2.0 is ready to download", title);
                Assert.False(storage.FileExists(file));
            }
        }

        [Fact]
        public void TheDownloadItemRelaunchesTheClientToDownload()
        {
            // Clicking Download launches another client that does the download. The test waits for
            // its file and its completed record.
            this.RunClient(() => MenuItem("&Download Update").PerformClick(), "/CHECKFORUPDATES", "/MP", Product(m_Product, "1.0"));
            try
            {
                using (IsolatedStorageFile storage = ClientFrameworkStorage.GetIsolatedStorage())
                {
                    TestServer.PumpUntil(() => DownloadedFile(m_Product, storage) != null && LocalStoreWrapper.GetDownloadsThatHaveCompletedAndNotInstalled().Length == 1);
                }
            }
            finally
            {
                // The launched client is killed in finally, whether or not the wait succeeded.
                Process.Start("pkill", "-f Privolix.Framework.Client.Vista.exe").WaitForExit();
            }
        }

        [Fact]
        public void TheFirstFailingInstallStopsTheRun()
        {
            // The sub-product's folder is never created, and it gets its own 1.1 update.
            this.m_Controller.RegisterProduct("Sub", m_SubProduct, Path.GetFullPath("Sub Product"), true, new Version(1, 0), string.Empty);
            this.m_Server.AddFile(m_SubProduct, "1.1", "SampleUpdate.dll", TestServer.UpdaterAssembly("1.1"));
            string title = null;
            this.RunClient(() =>
            {
                using (IsolatedStorageFile storage = ClientFrameworkStorage.GetIsolatedStorage())
                {
                    // Deleting Sample's downloaded file makes its install fail before the
                    // sub-product's is tried.
                    storage.DeleteFile(DownloadedFile(m_Product, storage));
                }
                MenuItem("&Install Update").PerformClick();
                title = BalloonTitle;
            }, "/CHECKFORUPDATES", "/MP", Product(m_Product, "1.0"), "/SP", Product(m_SubProduct, "1.0"), "/AutoDownload");

            // After the failure the sub-product's update is not written, and both downloads remain
            // counted as not installed.
            Assert.Equal("Error performing update", title);
            Assert.False(File.Exists(Path.Combine("Sub Product", "version.txt")));
            Assert.Equal(2, LocalStoreWrapper.GetDownloadsThatHaveCompletedAndNotInstalled().Length);
        }

        [Fact]
        public void InformationAndCommunityPagesOpenTheServersPages()
        {
            string information = null;
            string community = null;
            this.RunClient(() =>
            {
                MenuItem("Sample Product update information").PerformClick();
                MenuItem("Community &Pages").PerformClick();
                // Each page opens a window into m_WindowForms in click order: information first,
                // then community.
                Form[] forms = Field<System.Collections.Generic.List<Form>>("m_WindowForms").ToArray();
                information = forms[0].Controls.Find("m_TextBoxAddress", true)[0].Text;
                community = forms[1].Controls.Find("m_TextBoxAddress", true)[0].Text;
            }, "/CHECKFORUPDATES", "/MP", Product(m_Product, "1.0"));

            UpdateDefinition update = this.m_Server.Server.Updates[0];
            // The information address carries the guid of the server's first update. The community
            // address carries the current login token as its ticket.
            Assert.Equal("http://127.0.0.1:" + this.m_Server.Port + "/UpdateInformation?Update=" + update.UpdateGuid, information);
            Assert.StartsWith("http://127.0.0.1:" + this.m_Server.Port + "/CommunityPages?Ticket=", community);
            Assert.Equal(ServerProxy.LoginToken, community.Substring(community.IndexOf("=") + 1));
        }

        [Fact]
        public void CloseWatchersEndTheClient()
        {
            using (Process waitFor = Process.Start("sleep", "1"))
            {
                // /CloseAfterPid ends the client with 0 once the watched sleep process has exited.
                Assert.Equal(0, this.RunClient(() => { }, "/COMMUNITYPAGES", "/CloseAfterPid", waitFor.Id.ToString()));
                Assert.True(waitFor.HasExited);
            }
            // COM is not here: no running object answers, so the client ends at the first tick.
            Assert.Equal(0, this.RunClient(() => { }, "/COMMUNITYPAGES", "/CloseWhenCantGetCom", "PowerPoint.Application"));
        }

        [Fact]
        public void CleanStorageEmptiesTheIsolatedStorage()
        {
            using (IsolatedStorageFile storage = ClientFrameworkStorage.GetIsolatedStorage())
            {
                // Creates an update folder, so there is something in storage to remove.
                ClientFrameworkStorage.GetOrCreateFolderForUpdate(m_Product, Guid.NewGuid(), storage);
            }
            // /CleanStorage returns 1 and leaves no directories in isolated storage.
            Assert.Equal(1, RunMain("/CleanStorage"));
            using (IsolatedStorageFile storage = ClientFrameworkStorage.GetIsolatedStorage())
            {
                Assert.Empty(storage.GetDirectoryNames("*"));
            }
        }

        [Fact]
        public void ASecondClientHidesTheFirstsIcon()
        {
            bool visibleBefore = false;
            this.RunClient(() =>
            {
                visibleBefore = Icon.Visible;
                // A second client, started as a separate mono process with no arguments, makes the
                // first one hide its tray icon. The test waits until that happens.
                using (Process second = Process.Start("mono", "\"" + typeof(Program).Assembly.Location + "\""))
                {
                    second.WaitForExit();
                }
                TestServer.PumpUntil(() => !Icon.Visible);
            }, "/CHECKFORUPDATES", "/MP", Product(m_Product, "1.0"));
            Assert.True(visibleBefore);
            // The client's exit stops it listening for other clients.
            Assert.Null(typeof(CrossProcessCommunication).GetField("m_Watcher", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null));
        }
    }
}
