/*
 * Runs a tray-based update client. Command-line switches decide whether it checks a server for
 * product updates, opens a community-pages window, clears isolated storage, or stays alive only
 * while another process or an active COM object exists. Main reads the switches, builds a request
 * table from the master product and any sub-products, and asks the server proxy for updates. It
 * then shows one notify icon whose context menu and balloon offer download, install, information
 * pages and close. Static fields hold the shared state: the icon and menu, the server's update
 * list, the product handler, the open forms and a busy flag. A Windows Forms timer polls the quit
 * conditions, and ExitApplication releases the timer, icon, menu and forms before ending the
 * message loop, which only runs when an icon or form exists.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Diagnostics;
using System.Reflection;
using System.Text;
using System.Runtime.InteropServices;

using Privolix.Framework.Products;
using Privolix.Framework.Products.FrameworkServerUpdates;
using Privolix.Framework.Logging;
using Privolix.Framework.Client.Properties;

namespace Privolix.Framework.Client
{
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    public static class Program
    {
        #region "Constants"
        [Obfuscation(Exclude = true)]
        public const string STR_ArgumentAutoDownload = "/AutoDownload";
        /// <summary>
        /// Source name given to the logging helper in Main, so entries written later through
        /// LogException are filed under it.
        /// </summary>
        private const string STR_EventLogSource = "TelriMex WBS Director Update";
        private const string STR_CommandLaunchCommunityPages = "/COMMUNITYPAGES";
        private const string STR_CommandCheckForUpdates = "/CHECKFORUPDATES";
        /// <summary>
        /// /MP is followed by a single pipe-separated product definition, while /SP may appear
        /// several times, each followed by one definition.
        /// </summary>
        private const string STR_ArgumentMasterProduct = "/MP";
        private const string STR_ArgumentSubProduct = "/SP";
        /// <summary>
        /// Followed by a COM class name; the quit timer ends the program once no active object can
        /// be obtained for that name.
        /// </summary>
        private const string STR_ArgumentWatchForComObjectToClose = "/CloseWhenCantGetCom";
        /// <summary>
        /// Followed by a process id; the program exits once that process has exited.
        /// </summary>
        private const string STR_ArgumentCloseAfterProcessCloses = "/CloseAfterPid";
        private const string STR_ArgumentDeleteIsolatedStorage = "/CleanStorage";
        /// <summary>
        /// Asks for a "checking" balloon while the check runs, honoured only when automatic
        /// download is off.
        /// </summary>
        private const string STR_ArgumentNotifyOfCheckForUpdates = "/CheckUpdNotify";
        private const string STR_NewLineCharacters = "\r\n";
        private const string STR_UserNameFormat = @"{0}\{1}";
        private const string STR_MenuTextDownloadUpdate = "&Download Update";
        private const string STR_MenuTextInstallUpdate = "&Install Update";
        /// <summary>
        /// Separates the four fields of a product definition: uid, version, store password and
        /// registration key.
        /// </summary>
        private const char STR_SplitDelimeter = '|';
        /// <summary>
        /// Timeout in milliseconds passed to every ShowBalloonTip call in this class.
        /// </summary>
        internal const int INT_BallonTipDelay = 1000;
        #endregion
        #region "Fields"
        /// <summary>
        /// At most one quit timer exists at a time; ExitApplication stops, disposes and clears it.
        /// </summary>
        private static Timer m_CloseTimer;
        /// <summary>
        /// The single tray icon, null until CreateIcon first runs; whether it exists decides if
        /// Main starts the message loop.
        /// </summary>
        private static NotifyIcon m_UpdateNotificationIcon;
        /// <summary>
        /// The one handler currently wired to BalloonTipClicked, kept so it can be unhooked before
        /// another is attached or when the balloon closes.
        /// </summary>
        private static EventHandler m_UpdateNotificationBalloonClickEvent;
        private static ContextMenu m_UpdateContextMenu;
        /// <summary>
        /// True during startup and while a download or install runs; the quit timer defers exit
        /// while it is set and records m_QuitRegistered instead.
        /// </summary>
        private static bool m_SomethingIsProcessing = false;
        /// <summary>
        /// Set once a quit condition was seen during work; from then on each tick exits as soon as
        /// the busy flag clears.
        /// </summary>
        private static bool m_QuitRegistered = false;
     
        private static string m_MasterStorePassword;
        private static ProductHandler m_CurrentProduct;
        /// <summary>
        /// The server's answer to the update check, null until a check reaches the server; every
        /// menu and click handler reads its Updates table.
        /// </summary>
        private static ProductsAndUpdatesDataSet m_UpdatesToDownload;
        private static string m_CloseWhenCantGetComClassName;
        private static Process m_ProcessToFollowClose;
        /// <summary>
        /// Texts of per-update information menu items, all removed together once a download
        /// completes.
        /// </summary>
        private static List<string> m_MenusAddedToDeleteOnChange;
        /// <summary>
        /// Forms opened at startup or from the tray; a non-empty list keeps the message loop
        /// running, and exit disposes each one.
        /// </summary>
        private static List<Form> m_WindowForms;
        private static bool m_AutoDownloadEnabled;
        /// <summary>
        /// Original command line, forwarded re-quoted when a manual download is handed to a
        /// separate executable.
        /// </summary>
        private static string[] m_Arguments;
        private static string m_CachedUserName;
        #endregion
        #region "Main"
        /// <summary>
        /// Windows Forms and the COM lookup in the quit timer both need a single-threaded apartment
        /// on the main thread.
        /// </summary>
        [STAThread]
        [Obfuscation(Exclude = true)]
        public static int Main(string[] arguments)
        {
            try
            {
                // Kept for the relaunch in NotifyDownloadUpdate_Click, which needs the full
                // original argument list.
                m_Arguments = arguments;
                // Set first so any exception logged later during startup goes to this source.
                PrivolixLogging.SetEventLogSource(STR_EventLogSource);
                m_CachedUserName = string.Format(STR_UserNameFormat, Environment.UserDomainName, Environment.UserName);
                CrossProcessCommunication.SignalOtherProcessesToHideNotifications();
                CrossProcessCommunication.Startup();

                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);

                // Marks startup as busy; RunMessagePumpIfNotifyIconCreated clears the flag just
                // before the loop starts.
                m_SomethingIsProcessing = true;

                m_MenusAddedToDeleteOnChange = new List<string>();
                
                // Switches are handled in a fixed order: update check, community pages, quit
                // watching, then storage cleanup.
                if (arguments.Length > 0)
                {
                    if (Array.IndexOf(arguments, STR_CommandCheckForUpdates) > -1)
                    {
                    
                        // /AutoDownload only matters together with /CHECKFORUPDATES; it also
                        // suppresses the checking balloon and makes the download run inside this
                        // process.
                        m_AutoDownloadEnabled = Array.IndexOf(arguments, STR_ArgumentAutoDownload) > -1;
                        CheckForUpdates(arguments);
                        // Only a check that found updates has anything to download.
                        if (m_AutoDownloadEnabled && m_UpdatesToDownload != null && m_UpdatesToDownload.Updates.Count > 0)
                        {
                            // Calls the download handler as if the balloon were clicked; because
                            // auto-download is set it skips the relaunch and downloads here.
                            NotifyDownloadUpdate_Click(null,null);
                        }
                    }
                    if (Array.IndexOf(arguments, STR_CommandLaunchCommunityPages) > -1)
                    {
                        
                        LaunchCommunityPages();
                    }

                    // Only arms a timer; nothing is actually watched until the message loop runs.
                    CheckArgumentsForCloseAfterProcess(arguments);
                    
                    if (Array.IndexOf(arguments, STR_ArgumentDeleteIsolatedStorage) > -1)
                    {
                        // Runs after the update check, so a check in the same run still sees the
                        // stored downloads.
                        ClientFrameworkStorage.DeleteAllIsolatedStorage();
                    }
                }

                // Blocks until Application.Exit when an icon or form exists and then returns 0, or
                // returns 1 at once when nothing was shown.
                return RunMessagePumpIfNotifyIconCreated();
            }
            catch (Exception ex)
            {
                LogException("Error in main", ex);
                // -1 marks a startup failure; the finally block still releases everything.
                return -1;
            }
            finally
            {
                m_SomethingIsProcessing = false;
                // Runs on every path, whether the loop ran, was skipped or startup threw, so the
                // icon and forms are released before Main returns.
                ExitApplication();
            }
        }
        #endregion
        #region "Main methods"
        /// <summary>
        /// Example: /CHECKFORUPDATES finding no updates, without /CheckUpdNotify or
        /// /COMMUNITYPAGES, creates neither icon nor form, so this returns 1 and the program ends
        /// without a loop.
        /// </summary>
        private static int RunMessagePumpIfNotifyIconCreated()
        {
            m_SomethingIsProcessing = false;
            if (m_UpdateNotificationIcon != null || (m_WindowForms != null && m_WindowForms.Count > 0))
            {
                // Application.Run without a form keeps pumping messages until Application.Exit is
                // called, which ExitApplication does.
                Application.Run();
                return 0;
            }
            else
            {
                return 1;
            }
        }

        /// <summary>
        /// Arms at most one quit watch: a followed process takes precedence, and the COM watch is
        /// used only when no process could be bound.
        /// </summary>
        private static void CheckArgumentsForCloseAfterProcess(string[] arguments)
        {
            if (Array.IndexOf(arguments, STR_ArgumentCloseAfterProcessCloses) > -1)
            {
                string argument = string.Empty;
                if (PrivolixCommandLineApplicationTools.GetArgumentSuccedingIdentifier(arguments, STR_ArgumentCloseAfterProcessCloses, ref argument))
                {
                    try
                    {
                        // A non-numeric id, or an id with no running process, throws before the
                        // field is assigned, so it stays null and the COM watch below can take
                        // over.
                        m_ProcessToFollowClose = System.Diagnostics.Process.GetProcessById(Convert.ToInt32(argument));
                        if (m_ProcessToFollowClose != null)
                        {
                            // The timer also polls HasExited, so exit does not rely on this event
                            // alone.
                            m_ProcessToFollowClose.Exited += new EventHandler(ProcessToFollowClose_Exited);
                            StartTheQuitTimer(CloseTimerWhenCantGetCom_Tick);
                        }
                    }
                    catch { }//intentionally ignored
                }
            }
            if ((Array.IndexOf(arguments, STR_ArgumentWatchForComObjectToClose) > -1) && m_ProcessToFollowClose == null)
            {
                // The class name is written straight into the field that the timer reads on each
                // tick.
                if (PrivolixCommandLineApplicationTools.GetArgumentSuccedingIdentifier(arguments, STR_ArgumentWatchForComObjectToClose, ref m_CloseWhenCantGetComClassName))
                {
                    StartTheQuitTimer(CloseTimerWhenCantGetCom_Tick);
                }
            }
        }

        private static void ProcessToFollowClose_Exited(object sender, EventArgs e)
        {
            ExitApplication();
        }

        /// <summary>
        /// A Windows Forms timer ticks on the UI thread only while the message loop runs; with a 10
        /// ms interval it polls the quit conditions many times a second.
        /// </summary>
        private static void StartTheQuitTimer(EventHandler tickEvent)
        {
            m_CloseTimer = new Timer();
            m_CloseTimer.Interval = 10;
            m_CloseTimer.Tick += tickEvent;
            m_CloseTimer.Start();
        }

        /// <summary>
        /// Example: the followed process exits while an install is running, so this tick sets
        /// m_QuitRegistered, and the first tick after NotifyInstallUpdate_Click clears the busy
        /// flag calls ExitApplication.
        /// </summary>
        private static void CloseTimerWhenCantGetCom_Tick(object sender, EventArgs e)
        {
            if (m_QuitRegistered)
            {
                if (!m_SomethingIsProcessing)
                {
                    ExitApplication();
                }
            }
            else
            {
                if (m_ProcessToFollowClose != null)
                {
                    if (m_ProcessToFollowClose.HasExited)
                    {
                        if (m_SomethingIsProcessing)
                        {
                            m_QuitRegistered = true;
                        }
                        else
                        {
                            ExitApplication();
                        }
                    }
                }
                else  if (!string.IsNullOrEmpty(m_CloseWhenCantGetComClassName))
                {
                    object comObject = null;
                    try
                    {
                        // Looks up a running object registered under that class name; any failure,
                        // including none being registered, leaves comObject null and counts as the
                        // object being gone.
                        comObject = Marshal.GetActiveObject(m_CloseWhenCantGetComClassName);
                    }
                    catch
                    {
                        //intentionally left blank
                    }
                    if (comObject == null)
                    {
                        if (m_SomethingIsProcessing)
                        {
                            m_QuitRegistered = true;
                        }
                        else
                        {
                            ExitApplication();
                        }
                    }
                    else
                    {
                        // The reference is dropped at once, since only whether the lookup
                        // succeeded matters.
                        comObject = null;
                    }
                }
            }
        }

        /// <summary>
        /// Can run more than once, from the quit timer, the Close menu, the followed process
        /// exiting and Main's finally; the null checks keep later calls from touching objects
        /// already disposed.
        /// </summary>
        private static void ExitApplication()
        {
            if (m_CloseTimer != null)
            {
                m_CloseTimer.Stop();
                m_CloseTimer.Dispose();
                m_CloseTimer = null;
            }
            ClearNotificationIcons();
            DisposeAllOpenWindowForms();
            CrossProcessCommunication.Shutdown();
            Application.Exit();
        }

        private static void DisposeAllOpenWindowForms()
        {
            if(m_WindowForms != null)
            {
                // The head entry is removed even when Dispose throws, so the loop always ends
                // after one pass per form.
                while (m_WindowForms.Count > 0)
                {
                    try
                    {
                        m_WindowForms[0].Dispose();
                    }
                    catch
                    {
                    }//intentionally ignored
                    m_WindowForms.RemoveAt(0);
                }
            }
        }

        #region Check For Updates
        private static void CheckForUpdates(string[] arguments)
        {
            // The checking icon appears only on request and never during an automatic download.
            bool showCheckingForUpdates = Array.IndexOf(arguments, STR_ArgumentNotifyOfCheckForUpdates) > -1 && !m_AutoDownloadEnabled;
            Trace.WriteLine(Resources.CheckingForUpdatesMessage);

            if (showCheckingForUpdates)
            {
                CreateIcon(Resources.GenericIcon, Resources.CheckingForUpdatesMessage, " ", ToolTipIcon.Info);
                SetNotificationText(Resources.CheckingForUpdatesMessage);
            }


            Guid productUid = Guid.Empty;

            Version productVersion = null;
            ProductsAndUpdatesDataSet updates = null;

            // Fills the product handler, store password and request table; false means no usable
            // /MP definition or a failed log-on, and then nothing further is shown.
            if (GetCheckForUpdatesArgumentData(arguments, ref m_MasterStorePassword, ref productUid, ref productVersion, ref m_CurrentProduct, ref updates ))
            {
                if (ServerProxy.IsLoggedOn)
                {

                    // The server returns its own update table, which becomes the list that every
                    // menu and click handler works on.
                    m_UpdatesToDownload = ServerProxy.CheckForUpdates(updates);
                    if (m_UpdatesToDownload.Updates.Count > 0)
                    {
                        Trace.WriteLine("Updates are avialable. Attempting to download updates.");

                        using (System.IO.IsolatedStorage.IsolatedStorageFile storage = ClientFrameworkStorage.GetIsolatedStorage())
                        {
                            // Only the first update's state chooses the icon: with two updates
                            // where only the first is downloaded and verified, the install icon is
                            // shown.
                            if (SeeIfUpdateIsDownloadedAndReady(m_CurrentProduct, m_UpdatesToDownload.Updates[0], storage))
                            {
                                ShowInstallUpdateNotificationIcon();
                            }
                            else
                            {
                                ShowDownloadNotificationIcon();
                            }
                        }
                    }
                    else if (showCheckingForUpdates)
                    {
                        // The icon exists here because showCheckingForUpdates created it above.
                        m_UpdateNotificationIcon.ShowBalloonTip(INT_BallonTipDelay, "No updates are available at this time", "Please check back later.", System.Windows.Forms.ToolTipIcon.Info);
                    }
                }
                else if (showCheckingForUpdates)
                {
                    m_UpdateNotificationIcon.ShowBalloonTip(INT_BallonTipDelay, "No updates available at this time", "Please check back later.", System.Windows.Forms.ToolTipIcon.Info);
                }
            }
        }
        #endregion

        /// <summary>
        /// The menu is disposed before the icon, and the icon is hidden before disposal so it
        /// leaves the tray at once.
        /// </summary>
        private static void ClearNotificationIcons()
        {
            if (m_UpdateContextMenu != null)
            {
                m_UpdateContextMenu.Dispose();
                m_UpdateContextMenu = null;
            }

            if (m_UpdateNotificationIcon != null)
            {
                m_UpdateNotificationIcon.Visible = false;
                m_UpdateNotificationIcon.Dispose();
                m_UpdateNotificationIcon = null;
            }
        }

        /// <summary>
        /// The balloon text also becomes the tooltip; one information item is added per update that
        /// has a URL, then the download item, whose handler doubles as the balloon-click handler.
        /// </summary>
        private static void ShowDownloadNotificationIcon()
        {
            string balloonTitle;
            string balloonText;
            GenerateUpdateNotificationIconText(Resources.ActionDownload, out balloonTitle, out balloonText);
            CreateIcon(Resources.GenericIcon, balloonTitle, balloonText, ToolTipIcon.Info);
            SetNotificationText(balloonText);

            foreach (ProductsAndUpdatesDataSet.UpdatesRow currentUpdate in m_UpdatesToDownload.Updates)
            {
                AddShowUpdateInformationMenuItem(currentUpdate, m_UpdateContextMenu);
            }

            EventHandler downloadUpdateClick = new EventHandler(NotifyDownloadUpdate_Click);
            // Added last, so it sits at the top of the menu.
            AddMenuItemToNotifyIcon(STR_MenuTextDownloadUpdate, downloadUpdateClick, null, true);
        }

        

        /// <summary>
        /// Creates the context menu on first use and attaches it to the icon, so the icon must
        /// already exist. Items are inserted at index 0, so later items appear above earlier ones:
        /// after CreateIcon the menu reads separator, Community Pages, Close, and a download item
        /// added afterwards goes above the separator.
        /// </summary>
        private static void AddMenuItemToNotifyIcon(string menuText, EventHandler menuClick, object tag , bool attachToBalloonClick)
        {
            if (m_UpdateContextMenu == null)
            {
                m_UpdateContextMenu = new ContextMenu();
                m_UpdateNotificationIcon.ContextMenu = m_UpdateContextMenu;
            }
            MenuItem newMenuItem = new MenuItem(menuText);
            newMenuItem.Tag = tag;
            newMenuItem.Click += menuClick;

            if (attachToBalloonClick)
            {
                // Only one balloon-click handler is active at a time; the previous one is unhooked
                // first.
                RemoveExistingBallonTipEvent();
                m_UpdateNotificationBalloonClickEvent = menuClick;
                m_UpdateNotificationIcon.BalloonTipClicked += m_UpdateNotificationBalloonClickEvent;
            }

            // A text of "-" yields a separator line, and the null click handler passed for it adds
            // nothing to Click.
            m_UpdateContextMenu.MenuItems.Add(0, newMenuItem);
        }

        /// <summary>
        /// The field keeps its value after unhooking; removing a delegate that is no longer
        /// subscribed leaves the event unchanged.
        /// </summary>
        private static void RemoveExistingBallonTipEvent()
        {
            if (m_UpdateNotificationBalloonClickEvent != null)
            {
                m_UpdateNotificationIcon.BalloonTipClicked -= m_UpdateNotificationBalloonClickEvent;
            }
        }

        /// <summary>
        /// Removes only the first item whose text matches exactly, then stops, so the loop never
        /// continues over the collection it just changed.
        /// </summary>
        private static void RemoveMenuItemByText(string menuText)
        {
            if (m_UpdateContextMenu != null)
            {
                foreach (MenuItem currentChildMenuItem in m_UpdateContextMenu.MenuItems)
                {
                    if (currentChildMenuItem.Text == menuText)
                    {
                        m_UpdateContextMenu.MenuItems.Remove(currentChildMenuItem);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Updates without an information URL get no item. The URL travels in the item's Tag and is
        /// read back by ShowUpdateInformationPage_Click, and the text is recorded so the item can
        /// be removed after a download.
        /// </summary>
        private static void AddShowUpdateInformationMenuItem(ProductsAndUpdatesDataSet.UpdatesRow currentUpdate, ContextMenu menu)
        {
            if (!currentUpdate.IsInformationUrlNull() && !string.IsNullOrEmpty(currentUpdate.InformationUrl))
            {
                string menuText = string.Format(Resources.UpdateInformationMenuTitle, currentUpdate.FriendlyName);
                AddMenuItemToNotifyIcon(menuText, new EventHandler(ShowUpdateInformationPage_Click), currentUpdate.InformationUrl, false);
                m_MenusAddedToDeleteOnChange.Add(menuText);
            }
        }

        private static void ShowUpdateInformationPage_Click(object sender, EventArgs e)
        {
            try
            {
                // The sender must be a menu item built above; any other sender fails the cast and
                // the error is logged.
                string infoUrl = (string)((MenuItem)sender).Tag;

                var newForm = new FormCommunityPages(infoUrl);
                newForm.Show();

                // Tracking the form lets exit dispose it and keeps the message loop alive while
                // the form is tracked.
                AddRunningForm(newForm);
                
                
            }
            catch (Exception ex)
            {
                LogException("Error showing udpate information page", ex);
            }
        }


        /// <summary>
        /// Appends the server login token as a Ticket query parameter, choosing &amp; when the URL
        /// already has a query: page?id=3 becomes page?id=3&amp;Ticket=token, and page becomes
        /// page?Ticket=token.
        /// </summary>
        internal static string GenerateUrlWithLoginToken(string url)
        {
            if (!string.IsNullOrEmpty( ServerProxy.LoginToken))
            {
                return url + (url.Contains("?")?"&Ticket=":"?Ticket=") + ServerProxy.LoginToken;
            }
            // With no token, one log-on attempt is made; a failure is ignored and the URL comes
            // back unchanged.
            try
            {
                ServerProxy.LogOnToServer();
            }
            catch { }//intentionally ignored

            if (!string.IsNullOrEmpty(ServerProxy.LoginToken))
            {
                // Recurses only when a token now exists, so the first branch returns and the
                // recursion is one level deep.
                return GenerateUrlWithLoginToken(url);
            }
            else
            {
                return url;
            }
        }

        /// <summary>
        /// Unlike the download icon, the tooltip gets title and text joined by a line break, and
        /// the install item is not tied to balloon clicks, so installing is done from the menu.
        /// </summary>
        private static void ShowInstallUpdateNotificationIcon()
        {
            string balloonTitle;
            string balloonText;
            GenerateUpdateNotificationIconText("install", out balloonTitle, out balloonText);
            CreateIcon(Resources.GenericIcon, balloonTitle, balloonText, ToolTipIcon.Info);
            SetNotificationText(balloonTitle + STR_NewLineCharacters + balloonText);

            // Information items are added again here because a completed download removed them.
            foreach (ProductsAndUpdatesDataSet.UpdatesRow currentUpdate in m_UpdatesToDownload.Updates)
            {
                AddShowUpdateInformationMenuItem(currentUpdate, m_UpdateContextMenu);
            }

            AddMenuItemToNotifyIcon(STR_MenuTextInstallUpdate, new EventHandler(NotifyInstallUpdate_Click),null,false);
        }

        /// <summary>
        /// NotifyIcon tooltip text is limited to 63 characters; longer text is cut to 60 plus
        /// "...", so a 70-character message becomes exactly 63 characters, while a 63-character one
        /// stays whole.
        /// </summary>
        private static void SetNotificationText(string commbinedMessage)
        {
            if (commbinedMessage.Length > 63)
            {
                m_UpdateNotificationIcon.Text = commbinedMessage.Substring(0, 60) + "...";
            }
            else
            {
                m_UpdateNotificationIcon.Text = commbinedMessage;
            }
        }

        /// <summary>
        /// A single update gets a title naming it and its version; any other count, zero included,
        /// gets a generic title plus one line per update from a list format, followed by the
        /// right-click hint.
        /// </summary>
        private static void GenerateUpdateNotificationIconText(string currentActionText, out string balloonTitle, out string actionText)
        {
            balloonTitle = null;
            actionText = null;
            if (m_UpdatesToDownload.Updates.Count == 1)
            {
                balloonTitle = string.Format(Resources.UpdateIsReadyToAction, m_UpdatesToDownload.Updates[0].FriendlyName, m_UpdatesToDownload.Updates[0].Version.ToString(), currentActionText);
                actionText = string.Format(Resources.RightClickToActionMessage, currentActionText);
            }
            else
            {
                balloonTitle = string.Format(Resources.UpdatesAreReadyToAction, currentActionText);
                StringBuilder updatesText = new StringBuilder();
                foreach (ProductsAndUpdatesDataSet.UpdatesRow currentUpdate in m_UpdatesToDownload.Updates)
                {
                    // The line break is passed as a format argument, so the resource string
                    // decides where each line ends.
                    updatesText.AppendFormat(Resources.UpdatesAreReadyToActionInList, currentUpdate.FriendlyName, currentUpdate.Version.ToString(), STR_NewLineCharacters);
                }
                updatesText.AppendFormat(Resources.RightClickToActionMessage, currentActionText);
                actionText = updatesText.ToString();
            }
        }

        /// <summary>
        /// Reuses the existing icon if there is one and clears the tooltip, so a stale update
        /// message is not left beside the error.
        /// </summary>
        private static void ShowErrorNotificationIcon(string errorMessage, string errorDescription)
        {
            CreateIcon(Resources.GenericIcon, errorMessage, errorDescription, ToolTipIcon.Error);
            m_UpdateNotificationIcon.Text = string.Empty;
        }

        private static NotifyIcon CreateIcon(Icon icon, string balloonTitle, string balloonText)
        {
            return CreateIcon(icon, balloonTitle, balloonText, ToolTipIcon.None);
        }

        /// <summary>
        /// Shows the balloon immediately on the shared icon, whether it was just created or reused.
        /// </summary>
        private static NotifyIcon CreateIcon(Icon icon, string balloonTitle, string balloonText, ToolTipIcon balloonIcon)
        {
            NotifyIcon newIcon = CreateIcon(icon);
            newIcon.ShowBalloonTip(INT_BallonTipDelay, balloonTitle, balloonText, balloonIcon);
            return newIcon;
        }

        /// <summary>
        /// Returns the single shared icon, creating it on first use with the given image; a later
        /// call with another image keeps the first. The default Close, Community Pages and
        /// separator items are added only while no context menu exists, that is once per icon until
        /// ClearNotificationIcons runs.
        /// </summary>
        private static NotifyIcon CreateIcon(Icon icon)
        {
            if (m_UpdateNotificationIcon == null)
            {
                m_UpdateNotificationIcon = new NotifyIcon();
                m_UpdateNotificationIcon.Visible = true;
                m_UpdateNotificationIcon.Icon = icon;
                // Closing the balloon unhooks its click handler, so a later balloon, such as an
                // error, does not start a download when clicked.
                m_UpdateNotificationIcon.BalloonTipClosed += new EventHandler(UpdateNotificationIcon_BalloonTipClosed);
            }
            else if (!m_UpdateNotificationIcon.Visible)
            {
                m_UpdateNotificationIcon.Visible = true;
            }

            if (m_UpdateContextMenu == null)
            {
                AddMenuItemToNotifyIcon("&Close", new EventHandler(NotifyClose_Click), null, false);
                AddMenuItemToNotifyIcon("Community &Pages", new EventHandler(NotifyCommunityPages_Click), null, false);
                AddMenuItemToNotifyIcon("-", null, null, false);
            }
            return m_UpdateNotificationIcon;
        }
        private static void UpdateNotificationIcon_BalloonTipClosed(object sender, EventArgs e)
        {
            RemoveExistingBallonTipEvent();
        
        }
        private static void NotifyCommunityPages_Click(object sender, EventArgs e)
        {
            try{

                LaunchCommunityPages();
            }
            catch(Exception ex)
            {
                LogException("Error displaying community pages", ex);
                ShowErrorNotificationIcon("Error displaying community pages", ex.Message);
            }
        }

        /// <summary>
        /// Each call opens a new tracked form; at startup that alone is enough to keep the message
        /// loop running.
        /// </summary>
        private static void LaunchCommunityPages()
        {
            var newForm = new FormCommunityPages();
            newForm.Show();
            AddRunningForm(newForm);
        }

        private static void NotifyClose_Click(object sender, EventArgs e)
        {
            try
            {
                ExitApplication();
            }
            catch
            {
                // Falls back to ending the loop directly if cleanup throws.
                Application.Exit();
            }
        }

        /// <summary>
        /// Installs each downloaded update in list order from its isolated-storage path, collecting
        /// one result message per update. The first failure shows an error balloon and returns, so
        /// updates before it stay installed and those after it are not attempted.
        /// </summary>
        private static void NotifyInstallUpdate_Click(object sender, EventArgs e)
        {
          
            // The busy flag keeps the quit timer from exiting mid-install; the finally clears it
            // on every path, early return included.
            m_SomethingIsProcessing = true;
            try
            {
                // Removed before any work starts, so the item cannot be clicked a second time.
                RemoveMenuItemByText(STR_MenuTextInstallUpdate);
                m_UpdateNotificationIcon.Text = string.Empty;
                StringBuilder messages = new StringBuilder();
                string resultMessage;
                using (System.IO.IsolatedStorage.IsolatedStorageFile storage = ClientFrameworkStorage.GetIsolatedStorage())
                {
                    foreach (ProductsAndUpdatesDataSet.UpdatesRow currentUpdate in m_UpdatesToDownload.Updates)
                    {
                        string relativeUpdatePath = ClientFrameworkStorage.GetOrCreateFolderForUpdate(currentUpdate.ProductUid, currentUpdate.UpdateUid, storage);
                        string fullFilePath = ClientFrameworkStorage.GenerateDownloadedUpdatePath(relativeUpdatePath, currentUpdate.UpdateUid);
                        if (UpdatesHandler.InstallUpdate(fullFilePath, storage, out resultMessage))
                        {
                            messages.AppendFormat("{0}\r\n", resultMessage);
                        }
                        else
                        {
                            m_UpdateNotificationIcon.ShowBalloonTip(INT_BallonTipDelay, "Error performing update", resultMessage + "Please either contact your administrator to perform the update, or contact support@vendor.example for help.", System.Windows.Forms.ToolTipIcon.Error);
                            return;
                        }
                    }
                }

                // One result line per update, each ended by CRLF.
                m_UpdateNotificationIcon.ShowBalloonTip(INT_BallonTipDelay, "Update Installation Complete!", messages.ToString(), System.Windows.Forms.ToolTipIcon.Info);
            }
            catch (Exception ex)
            {
                LogException("Error installing update", ex);
                ShowErrorNotificationIcon("Error installing update", ex.Message);
            }
            finally
            {
                m_SomethingIsProcessing = false;
            }
        }

        /// <summary>
        /// Downloads every listed update, then checks each one again before offering installation;
        /// any failed check shows an error balloon and stops there.
        /// </summary>
        private static void NotifyDownloadUpdate_Click(object sender, EventArgs e)
        {
            m_SomethingIsProcessing = true;
            try
            {
                if (!m_AutoDownloadEnabled)
                {
                    // On OS major version 6 or later, a manual download is handed to a separate
                    // executable beside this assembly with the same arguments re-quoted, and this
                    // process exits; automatic downloads and older systems download here.
                    if (Environment.OSVersion.Version.Major >= 6)
                    {
                        ProcessStartInfo processInfo = new ProcessStartInfo(Path.Combine(Path.GetDirectoryName( typeof(Program).Assembly.Location), "Privolix.Framework.Client.Vista.exe"), JoinCommandLineArguments(m_Arguments));
                        processInfo.WindowStyle = ProcessWindowStyle.Hidden;
                        Process.Start(processInfo);
                        ExitApplication();
                        return;
                    }
                }
                UpdatesHandler.DownloadUpdates(m_UpdatesToDownload, m_CurrentProduct, m_MasterStorePassword, m_UpdateNotificationIcon);
                RemoveMenuItemByText(STR_MenuTextDownloadUpdate);

                // Information items are removed as well; ShowInstallUpdateNotificationIcon adds
                // them back.
                DeleteMenusSpecifiedToDelete();

                using (System.IO.IsolatedStorage.IsolatedStorageFile storage = ClientFrameworkStorage.GetIsolatedStorage())
                {

                    foreach (ProductsAndUpdatesDataSet.UpdatesRow currentUpdate in m_UpdatesToDownload.Updates)
                    {
                        // Each update must pass the same check as at startup, hash included; a
                        // file whose hash fails is deleted by that check.
                        if (!(SeeIfUpdateIsDownloadedAndReady(m_CurrentProduct, currentUpdate, storage)))
                        {
                            ShowErrorNotificationIcon("Update Download Failed.", "The update download could not be verified. Please try again later.");
                            return;
                        }
                    }
                }

                // Reached only when every update passed its check.
                ShowInstallUpdateNotificationIcon();
            }
            catch (Exception ex)
            {
                LogException("Error downloading update", ex);
                ShowErrorNotificationIcon("Error downloading update", ex.Message);
            }
            finally
            {
                m_SomethingIsProcessing = false;
            }
        }

        /// <summary>
        /// Quotes each argument and joins them with single spaces, so the receiving process splits
        /// the line back into the same array.
        /// </summary>
        private static string JoinCommandLineArguments(string[] arguments)
        {
            string[] quotedArguments = new string[arguments.Length];
            for (int argIndex = 0; argIndex < arguments.Length; argIndex++)
            {
                quotedArguments[argIndex] = QuoteCommandLineArgument(arguments[argIndex]);
            }
            return string.Join(" ", quotedArguments);
        }

        /// <summary>
        /// A non-empty argument with no space, tab or quote is kept as is; otherwise it is wrapped
        /// in quotes by the Windows argument rules. Example: say "hi" becomes "say \"hi\"", C:\a b\
        /// becomes "C:\a b\\", and null or empty becomes "".
        /// </summary>
        private static string QuoteCommandLineArgument(string argument)
        {
            if (!string.IsNullOrEmpty(argument) && argument.IndexOfAny(new char[] { ' ', '\t', '"' }) < 0)
            {
                return argument;
            }
            StringBuilder quoted = new StringBuilder("\"");
            int backslashCount = 0;
            foreach (char currentChar in argument ?? string.Empty)
            {
                if (currentChar == '\\')
                {
                    backslashCount++;
                    continue;
                }
                // Pending backslashes are written before the next character: 2n+1 before a quote
                // so the quote stays literal, n before anything else.
                quoted.Append('\\', currentChar == '"' ? backslashCount * 2 + 1 : backslashCount);
                backslashCount = 0;
                quoted.Append(currentChar);
            }
            // Trailing backslashes are doubled so the closing quote is not escaped.
            quoted.Append('\\', backslashCount * 2);
            quoted.Append('"');
            return quoted.ToString();
        }

        /// <summary>
        /// Each recorded text removes one matching item, so two updates with the same friendly name
        /// record two entries and both items are removed.
        /// </summary>
        private static void DeleteMenusSpecifiedToDelete()
        {
            foreach (string delItem in m_MenusAddedToDeleteOnChange)
            {
                RemoveMenuItemByText(delItem);
            }
            m_MenusAddedToDeleteOnChange.Clear();
        }

        /// <summary>
        /// An update is ready only when three checks pass in order: the product handler reports it
        /// downloaded, the file exists in isolated storage, and its bytes match the update's hash.
        /// A hash mismatch deletes the file, so the next check reports it missing.
        /// </summary>
        private static bool SeeIfUpdateIsDownloadedAndReady(ProductHandler currentProduct, ProductsAndUpdatesDataSet.UpdatesRow update, System.IO.IsolatedStorage.IsolatedStorageFile storage)
        {
            // Paths are resolved before any check, so this call runs even for an update that is
            // not downloaded.
            string relativeUpdatePath = ClientFrameworkStorage.GetOrCreateFolderForUpdate(update.ProductUid, update.UpdateUid, storage);
            string fullFilePath = ClientFrameworkStorage.GenerateDownloadedUpdatePath(relativeUpdatePath, update.UpdateUid);
            
            if (!currentProduct.IsUpdateDownloaded(update))
            {
                return false;
            }
            if (!ClientFrameworkStorage.DoesDownloadFileExist(fullFilePath, storage))
            {
                return false;
            }

            using (System.IO.IsolatedStorage.IsolatedStorageFileStream fileStreamToRead = new System.IO.IsolatedStorage.IsolatedStorageFileStream(fullFilePath, FileMode.Open, FileAccess.Read, FileShare.Read, storage))
            {
                // The whole file is read into memory so it can be hashed in one call.
                byte[] fileBytes = new byte[fileStreamToRead.Length];
                fileStreamToRead.Read(fileBytes, 0, (int)fileStreamToRead.Length);
                fileStreamToRead.Close();
                try
                {
                    if (!FrameworkConstants.VerifyHash(update.HashCode, fileBytes))
                    {
                        ClientFrameworkStorage.DeleteFile(fullFilePath, storage, false);
                        return false;
                    }
                }
                finally
                {
                    fileBytes = null;
                }
            }
            return true;
        }

        /// <summary>
        /// Builds the update request: the master product row first, then one row per /SP definition
        /// that parses, with bad definitions skipped and logged. Log-on happens before the table is
        /// built, so a failed log-on returns false with updates still null.
        /// </summary>
        private static bool GetCheckForUpdatesArgumentData(string[] arguments, ref string masterStorePassword, ref Guid masterProductUid, ref Version masterProductVersion, ref ProductHandler currentProduct, ref ProductsAndUpdatesDataSet updates)
        {
            Guid registrationKey = Guid.Empty;
            if (GetMasterProductDefinition(arguments, ref masterProductUid, ref masterProductVersion, ref masterStorePassword, ref registrationKey))
            {
                currentProduct = new ProductHandler();
                
                currentProduct.InitializeProductFramework(masterProductUid, m_CachedUserName, masterStorePassword);
                if (currentProduct.LogOnToServer())
                {

                    updates = new ProductsAndUpdatesDataSet();
                    AddUpdateRowToDataTable(masterProductUid, masterProductVersion, registrationKey, updates.Updates);
                    List<string> subProductArguments = GetSubProductArguments(arguments);
                    string secondaryStorePassword = string.Empty;
                    Guid productGuid = Guid.Empty;
                    // These locals are shared across iterations; a definition that fails partway
                    // can leave values it already set, but no row is added for it.
                    Version productVersion = null;



                    foreach (string currentArgument in subProductArguments)
                    {
                        if (ParseArgument(currentArgument, ref productGuid, ref productVersion, ref secondaryStorePassword, ref registrationKey))
                        {
                            AddUpdateRowToDataTable(productGuid, productVersion, registrationKey, updates.Updates);
                        }
                    }

                    UpdatesHandler.FillInAdditionalUpdateInfo(updates);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Every request row gets a fresh random UpdateUid, while product, version and registration
        /// key describe what is installed. The version must be non-null, which holds for any
        /// definition ParseArgument accepted.
        /// </summary>
        private static void AddUpdateRowToDataTable(Guid productUid, Version productVersion, Guid registrationKey, ProductsAndUpdatesDataSet.UpdatesDataTable updates)
        {
            ProductsAndUpdatesDataSet.UpdatesRow currentRow = updates.NewUpdatesRow();
            currentRow.UpdateUid = Guid.NewGuid();
            currentRow.ProductUid = productUid;
            currentRow.Version = productVersion.ToString();
            currentRow.RegistrationKey = registrationKey;
            updates.AddUpdatesRow(currentRow);
        }

        private static bool GetMasterProductDefinition(string[] arguments, ref Guid productGuid, ref Version productVersion, ref string storePassword, ref Guid registrationKey)
        {
            return GetProductDefinition(arguments, ref productGuid, ref productVersion, ref storePassword, STR_ArgumentMasterProduct, ref registrationKey);
        }

        private static List<string> GetSubProductArguments(string[] arguments)
        {
            string subProductArgumentIdentifier = STR_ArgumentSubProduct;
            return GetArugmentList(arguments, subProductArgumentIdentifier);
        }

        /// <summary>
        /// Collects the element after each occurrence of the identifier, scanning on from just past
        /// the previous match: /SP a /SP b yields a and b.
        /// </summary>
        private static List<string> GetArugmentList(string[] arguments, string argumentIdentifier)
        {
            List<string> arugs = new List<string>();
            for(int argIndex = Array.IndexOf(arguments, argumentIdentifier); argIndex > -1; argIndex =  Array.IndexOf(arguments, argumentIdentifier, argIndex+1))
            {
                arugs.Add(arguments[argIndex+1]);
            }
            return arugs;
        }

        /// <summary>
        /// Reads only the first /MP occurrence and the argument after it; later occurrences are not
        /// examined.
        /// </summary>
        private static bool GetProductDefinition(string[] arguments, ref Guid productGuid, ref Version productVersion, ref string storePassword, string productArgumentIdentifier, ref Guid registrationKey)
        {
            string productDefinition = string.Empty;
            if (PrivolixCommandLineApplicationTools.GetArgumentSuccedingIdentifier(arguments, STR_ArgumentMasterProduct, ref productDefinition))
            {
                if (ParseArgument(productDefinition, ref productGuid, ref productVersion, ref storePassword, ref registrationKey))
                {
                    return true;
                }
            }
            return false;
        }

        private static bool ParseArgument(string currentArgument, ref Guid productUid, ref Version productVersion, ref string storePassword, ref Guid registrationKey)
        {
            try
            {
                var splitArugments = currentArgument.Split(new char[1] { STR_SplitDelimeter }, StringSplitOptions.RemoveEmptyEntries);
                if (splitArugments.Length != 4)
                {
                    return false;
                }
                productUid = new Guid(splitArugments[0]);
                productVersion = new Version(splitArugments[1]);
                storePassword = splitArugments[2];
                registrationKey = new Guid(splitArugments[3]);
                return true;
            }
            catch (Exception ex)
            {
                LogException("Couldn't parse argument for product uid, product version, and store key.", ex);
                return false;
            }
        }

        internal static void LogException(string message, Exception ex)
        {
            PrivolixLogging.LogException(message, ex);
        }
        #endregion

        /// <summary>
        /// Creates the list on first use; forms leave it only during exit, even after they are
        /// closed.
        /// </summary>
        private static void AddRunningForm(Form newForm)
        {
            if (m_WindowForms == null)
            {
                m_WindowForms = new List<Form>();
            }
            m_WindowForms.Add(newForm);
        }

        /// <summary>
        /// Only hides the icon; it stays allocated, and CreateIcon makes it visible again the next
        /// time it runs.
        /// </summary>
        public static void HideNotifications()
        {
            if (m_UpdateNotificationIcon != null)
            {
                m_UpdateNotificationIcon.Visible = false;
            }
        }
    }

    /// <summary>
    /// Shared lookup for a switch followed by its value, used for /MP, /CloseAfterPid and
    /// /CloseWhenCantGetCom.
    /// </summary>
    internal static class PrivolixCommandLineApplicationTools
    {
        /// <summary>
        /// Finds the first exact, case-sensitive match and returns the element after it:
        /// /CloseAfterPid 1234 yields 1234. A missing identifier, or one in the last position,
        /// returns false and leaves outArgument unchanged.
        /// </summary>
        internal static bool GetArgumentSuccedingIdentifier(string[] arguments, string argumentIdentifier, ref string outArgument)
        {
            int indexOfIdentifier = Array.IndexOf(arguments, argumentIdentifier);
            if (indexOfIdentifier > -1)
            {
                if (indexOfIdentifier < (arguments.Length - 1))
                {
                    outArgument = arguments[indexOfIdentifier + 1];
                    return true;
                }
            }
            return false;
        }
    }
}
