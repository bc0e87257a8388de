using System;
using System.IO;
using System.Reflection;
using Privolix.Framework.Logging;
using Privolix.Framework.Properties;

namespace Privolix.Framework
{
    #region class FrameworkController

    /// <summary>
    /// Starts the framework for the current user: writes the local store and its hidden copy
    /// when absent, points the store at both, records the framework in it as a product, loads
    /// the settings and talks to the update server.
    /// </summary>
    public sealed class FrameworkController
    {
        #region class definition
        /// <summary>
        /// Connection string of a store; the resource LocalStoreConnectionStringReplace marks
        /// where the file's path goes.
        /// </summary>
        private const string m_StoreConnectionString = "Data Source=\"%s\"";

        /// <summary>
        /// Folder under the framework folder that holds the products' MSI files.
        /// </summary>
        private const string m_MsiFolderName = "MSI";

        /// <summary>
        /// Settings loaded from the store.
        /// </summary>
        private FrameworkSettings m_Settings;

        /// <summary>
        /// The current user's context.
        /// </summary>
        private UserProductContext m_UserContext;

        /// <summary>
        /// Session with the update server.
        /// </summary>
        private WebServiceHandler m_WebServiceHandler;
        #endregion class definition

        #region constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="FrameworkController"/> class.
        /// </summary>
        public FrameworkController()
        {
            new FrameworkInstaller().InstallFrameworkOnMachine();
            string storePath = Path.GetFullPath(Path.Combine(FrameworkInstaller.LocalStoreLocation, FrameworkConstants.DatabaseFileName));
            LocalStoreWrapper.SetLocalStoreConnectionString(GenerateConnectionString(storePath), GenerateConnectionString(FrameworkConstants.StoreBackupLocation));
            LocalStoreWrapper.EnsureProductExistsInStore(FrameworkConstants.FrameworkProductGuid, GetFrameworkFolder(), true, FrameworkVersion, string.Empty);
            this.m_Settings = LocalStoreWrapper.LoadSettings();
            this.m_WebServiceHandler = new WebServiceHandler(new WebServiceProxy(this.m_Settings));

            this.m_UserContext = new UserProductContext();
            this.m_UserContext.UserName = string.Format(FrameworkConstants.UserNameStringFormat, Environment.UserDomainName, Environment.UserName);
            this.m_UserContext.ProductId = FrameworkConstants.FrameworkProductGuid;
            this.m_UserContext.CurrentVersion = FrameworkVersion;
            LocalStoreWrapper.GetUserInformation(this.m_UserContext);
            Logging.LogMessage(string.Format(Resources.LoggingMessageFrameworkStarted, GetFrameworkFolder()));
        }
        #endregion constructors

        #region class properties
        /// <summary>
        /// Gets the version of the framework.
        /// </summary>
        public static Version FrameworkVersion
        {
            get { return typeof(FrameworkController).Assembly.GetName().Version; }
        }

        /// <summary>
        /// Gets the settings the framework runs with.
        /// </summary>
        internal FrameworkSettings Settings
        {
            get { return this.m_Settings; }
        }

        /// <summary>
        /// Gets the current user's context.
        /// </summary>
        internal UserProductContext UserContext
        {
            get { return this.m_UserContext; }
        }

        /// <summary>
        /// Gets the session with the update server.
        /// </summary>
        internal WebServiceHandler WebServiceHandler
        {
            get { return this.m_WebServiceHandler; }
        }
        #endregion class properties

        #region class Logging
        /// <summary>
        /// The framework's log; its calls go to <see cref="PrivolixLogging"/>.
        /// </summary>
        public static class Logging
        {
            public static void LogMessage(string message)
            {
                PrivolixLogging.LogMessage(message);
            }

            public static void LogMessage(string message, LoggingDetail detail)
            {
                PrivolixLogging.LogMessage(message, detail);
            }

            public static void LogException(string message, Exception exception)
            {
                PrivolixLogging.LogException(message, exception);
            }
        }
        #endregion class Logging

        #region static methods
        /// <summary>
        /// Gets the folder the framework keeps its store, updates and backups in.
        /// </summary>
        /// <returns>Framework folder</returns>
        public static string GetFrameworkFolder()
        {
            return Path.GetFullPath(FrameworkInstaller.LocalStoreLocation);
        }

        /// <summary>
        /// Generates the path the MSI of a product is kept at.
        /// </summary>
        /// <param name="productGuid">Product guid</param>
        /// <returns>Path of the product's MSI</returns>
        public static string GenerateMsiPathForProduct(Guid productGuid)
        {
            string msiFolder = Path.Combine(GetFrameworkFolder(), m_MsiFolderName);
            Directory.CreateDirectory(msiFolder);
            return Path.Combine(msiFolder, FrameworkConstants.ConvertGuidToString(productGuid) + FrameworkConstants.MsiExtensionText);
        }

        private static string GenerateConnectionString(string storePath)
        {
            return m_StoreConnectionString.Replace(Resources.LocalStoreConnectionStringReplace, "\"" + storePath + "\"");
        }
        #endregion static methods

        #region instance methods
        /// <summary>
        /// Gets the folder an update's files are downloaded to, creating it when absent.
        /// </summary>
        /// <param name="productGuid">Product of the update</param>
        /// <param name="updateGuid">Update guid</param>
        /// <returns>Download folder</returns>
        public string GetUpdateDownloadFolder(Guid productGuid, Guid updateGuid)
        {
            string folder = Path.Combine(Path.Combine(Path.Combine(GetFrameworkFolder(), FrameworkConstants.UpdateFolderName), FrameworkConstants.ConvertGuidToString(productGuid)), FrameworkConstants.ConvertGuidToString(updateGuid));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// Marks an update as installed and records its version as the product's.
        /// </summary>
        /// <param name="update">Installed update</param>
        public void MarkUpdateAsInstalled(UpdateDefinition update)
        {
            LocalStoreWrapper.SetDownloadAsInstalled(update.UpdateGuid, true);
            string folderPath;
            bool installed;
            string msiPath;
            if (LocalStoreWrapper.GetProductInformation(update.ProductGuid, out folderPath, out installed, out msiPath))
            {
                LocalStoreWrapper.EnsureProductExistsInStore(update.ProductGuid, folderPath, installed, update.ProductVersion, msiPath);
            }
        }

        /// <summary>
        /// Gets the folder and version of a product recorded in the store.
        /// </summary>
        /// <returns>False when the product is not in the store</returns>
        public bool GetProductInformation(Guid productGuid, out string folderPath, out Version currentVersion)
        {
            bool installed;
            string msiPath;
            return LocalStoreWrapper.GetProductInformation(productGuid, out folderPath, out installed, out msiPath, out currentVersion);
        }

        /// <summary>
        /// Gets the folder, install state and MSI path of a product recorded in the store.
        /// </summary>
        /// <returns>False when the product is not in the store</returns>
        public bool GetProductInformation(Guid productGuid, out string folderPath, out bool installed, out string msiPath)
        {
            return LocalStoreWrapper.GetProductInformation(productGuid, out folderPath, out installed, out msiPath);
        }

        /// <summary>
        /// Records a product in the store, so its updates can be checked and installed.
        /// </summary>
        /// <param name="productName">Name of the product, for the log</param>
        /// <param name="productGuid">Product guid</param>
        /// <param name="folderPath">Folder the product is installed in</param>
        /// <param name="installed">Whether the product is installed</param>
        /// <param name="version">Installed version</param>
        /// <param name="msiPath">Path of the product's MSI</param>
        public void RegisterProduct(string productName, Guid productGuid, string folderPath, bool installed, Version version, string msiPath)
        {
            Logging.LogMessage(string.Format(FrameworkConstants.RegisteringProductMessage, productName, msiPath, folderPath, installed));
            LocalStoreWrapper.EnsureProductExistsInStore(productGuid, folderPath, installed, version, msiPath);
        }

        /// <summary>
        /// Asks the server for newer versions of the products in the parameter.
        /// </summary>
        /// <param name="parameter">Products and their current versions</param>
        /// <returns>The newer updates the server holds</returns>
        public UpdateDefinition[] CheckForUpdates(CheckForUpdatesParameter parameter)
        {
            this.m_WebServiceHandler.GetInteractionKeyFromServer(InteractionRequestType.CheckForUpdates, this.m_UserContext);
            UpdateDefinition[] updates = this.m_WebServiceHandler.CheckForUpdates(parameter);
            foreach (UpdateDefinition update in updates)
            {
                Logging.LogMessage(string.Format(Resources.LoggingMessageUpdateAvailable, update.ProductGuid, update.ProductVersion));
            }
            return updates;
        }
        #endregion instance methods
    }

    #endregion class FrameworkController
}
