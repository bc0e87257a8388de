using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace Privolix.Framework.Products
{
    #region class CrossProcessCommunication

    /// <summary>
    /// Lets a client that starts tell the clients already running to hide their notifications.
    /// A signal is a file, named after the sending process, in a folder every client watches.
    /// </summary>
    public static class CrossProcessCommunication
    {
        #region class definition
        /// <summary>
        /// Client type and method a signal calls in each receiving client.
        /// </summary>
        private const string m_ClientProgramType = "Privolix.Framework.Client.Program, Privolix.Framework.Client";
        private const string m_HideNotificationsMethod = "HideNotifications";

        private static FileSystemWatcher m_Watcher;

        /// <summary>
        /// Control on the starting thread that signals are handed to, as they touch the tray.
        /// </summary>
        private static Control m_Invoker;
        #endregion class definition

        #region static methods
        private static string SignalFolder
        {
            get
            {
                string folder = Path.Combine(Path.GetTempPath(), "Privolix.Framework.Client");
                Directory.CreateDirectory(folder);
                return folder;
            }
        }

        /// <summary>
        /// Tells the clients already running to hide their notifications.
        /// </summary>
        public static void SignalOtherProcessesToHideNotifications()
        {
            int processId = Process.GetCurrentProcess().Id;
            string signal = Path.Combine(SignalFolder, processId.ToString(CultureInfo.InvariantCulture) + "." + Guid.NewGuid().ToString("N"));
            File.WriteAllText(signal, string.Empty);
            File.Delete(signal);
        }

        /// <summary>
        /// Starts listening for other clients' signals; a second call keeps the first listener.
        /// </summary>
        public static void Startup()
        {
            if (m_Watcher != null)
            {
                return;
            }
            m_Invoker = new Control();
            m_Invoker.CreateControl();
            IntPtr handle = m_Invoker.Handle;
            m_Watcher = new FileSystemWatcher(SignalFolder);
            m_Watcher.SynchronizingObject = m_Invoker;
            m_Watcher.Created += Signal_Created;
            m_Watcher.EnableRaisingEvents = true;
        }

        /// <summary>
        /// Stops listening; a later Startup listens again.
        /// </summary>
        public static void Shutdown()
        {
            if (m_Watcher == null)
            {
                return;
            }
            m_Watcher.Dispose();
            m_Watcher = null;
            m_Invoker.Dispose();
            m_Invoker = null;
        }

        private static void Signal_Created(object sender, FileSystemEventArgs e)
        {
            string senderId = e.Name.Split('.')[0];
            if (senderId == Process.GetCurrentProcess().Id.ToString(CultureInfo.InvariantCulture))
            {
                return;
            }
            Type program = Type.GetType(m_ClientProgramType);
            if (program != null)
            {
                program.GetMethod(m_HideNotificationsMethod, BindingFlags.Public | BindingFlags.Static).Invoke(null, null);
            }
        }
        #endregion static methods
    }

    #endregion class CrossProcessCommunication
}
