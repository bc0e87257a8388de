/*
 * Main registers an assembly resolver and then hands the arguments to Run. Run reads NAME=value
 * arguments. When the command is the update command, it runs FormAutoUpdater with the listed
 * updates, loaded from the store, and with the process to wait for. Otherwise it builds a manager
 * window: a product status view filling the form, with the downloader below it, and the download
 * button wired to the downloader.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Privolix.Framework.UserControls;
using Privolix.Framework.WinForms;

namespace Privolix.Framework.Manager
{
    /// <summary>
    /// The Framework Manager. With COMMAND=UPDATE it waits for the process PID and installs the
    /// updates UGUID from the store; otherwise it shows the products and their updates.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static int Main(string[] arguments)
        {
            // The handler must be attached before Run is compiled, because Run references
            // framework types that may need this resolver to load.
            AppDomain.CurrentDomain.AssemblyResolve += ResolveFromFrameworkFolder;
            return Run(arguments);
        }

        /// <summary>
        /// UpdateInstaller.LaunchUpdater runs a copy of the manager from the framework's Backup
        /// folder; that copy loads the framework from the folder above it.
        /// </summary>
        private static Assembly ResolveFromFrameworkFolder(object sender, ResolveEventArgs args)
        {
            // Takes the executable's folder and then its parent, so a copy at X\Backup\Manager.exe
            // loads its DLLs from X.
            string folder = Path.GetDirectoryName(Path.GetDirectoryName(Path.GetFullPath(typeof(Program).Assembly.Location)));
            string path = Path.Combine(folder, new AssemblyName(args.Name).Name + ".dll");
            // Returning null leaves the load to fail as it would without this handler.
            return File.Exists(path) ? Assembly.LoadFrom(path) : null;
        }

        /// <summary>
        /// Keeping Run out of Main stops its framework types from being resolved before the handler
        /// is registered.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int Run(string[] arguments)
        {
            Application.EnableVisualStyles();
            FrameworkController controller = new FrameworkController();
            string command = string.Empty;
            int processId = 0;
            List<UpdateDefinition> updates = new List<UpdateDefinition>();
            foreach (string argument in arguments)
            {
                // With a limit of 2, any later '=' stays in the value, so A="p=q" gives the value
                // p=q. An argument with no '=' gets an empty value.
                string[] parts = argument.Split(new char[] { '=' }, 2);
                string value = parts.Length == 2 ? parts[1].Trim('"') : string.Empty;
                if (parts[0] == FrameworkConstants.FrameworkManagerCommandArgument)
                {
                    command = value;
                }
                else if (parts[0] == FrameworkConstants.FrameworkManagerWaitForProcessArgument)
                {
                    // When this argument is absent, processId stays 0. An empty or non-numeric
                    // value makes int.Parse throw.
                    processId = int.Parse(value);
                }
                else if (parts[0] == FrameworkConstants.FrameworkManagerUpdateGuid)
                {
                    // Each guid argument adds one update, kept in argument order.
                    updates.Add(LocalStoreWrapper.GetUpdateFromStoreByGuid(new Guid(value)));
                }
            }

            if (command == FrameworkConstants.FrameworkManagerUpdateCommand)
            {
                Application.Run(new FormAutoUpdater(controller, updates.ToArray(), new int[] { processId }));
                return 0;
            }

            Form form = new Form();
            form.Text = FrameworkConstants.FrameworkProductName + " Manager";
            form.ClientSize = new Size(640, 420);
            UserControlProductStatus productStatus = new UserControlProductStatus();
            productStatus.Dock = DockStyle.Fill;
            UserControlDownloader downloader = new UserControlDownloader();
            downloader.Dock = DockStyle.Bottom;
            productStatus.DownloadButtonClicked += delegate { downloader.DownloadUpdate(controller, productStatus.CurrentSelectedUpdate); };
            form.Controls.Add(productStatus);
            form.Controls.Add(downloader);
            form.Load += delegate { productStatus.FillInProductStatus(controller); };
            Application.Run(form);
            return 0;
        }
    }
}
