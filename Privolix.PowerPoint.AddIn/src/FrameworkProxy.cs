using System;
using System.Diagnostics;
using System.IO;
using Privolix.Framework;
using Privolix.Framework.Products;

namespace Privolix.PowerPoint.AddIn
{
    /// <summary>
    /// The add-in's way to the update framework: records the add-in in the framework's store,
    /// asks the update server for a newer version, and starts the tray client when one waits.
    /// </summary>
    internal static class FrameworkProxy
    {
        /// <summary>
        /// What a check for updates found.
        /// </summary>
        internal enum CheckForUpdateResult
        {
            NoServerCommunication,
            NoUpdatesAvailable,
            UpdatesAvailable
        }

        /// <summary>The add-in's product guid and name in the framework.</summary>
        internal static readonly Guid ProductGuid = new Guid("{6E4F3C2A-8B1D-4F7E-9A5C-2D3B4E5F6A7B}");
        private const string m_ProductName = "PowerPoint Helper";
        private const string m_ClientFileName = "Privolix.Framework.Client.exe";

        /// <summary>
        /// Checks for a newer version of the add-in; when one waits, the tray client is started
        /// to download and install it, telling its result when the user asked.
        /// </summary>
        /// <param name="userInitiated">True when the user asked for the check</param>
        internal static CheckForUpdateResult CheckForUpdates(bool userInitiated)
        {
            Version version = typeof(FrameworkProxy).Assembly.GetName().Version;
            string userName = string.Format(FrameworkConstants.UserNameStringFormat, Environment.UserDomainName, Environment.UserName);
            ProductsAndUpdatesDataSet updates;
            try
            {
                new FrameworkController().RegisterProduct(m_ProductName, ProductGuid, GlobalFunctions.PowerPointHelperInstallationFolder, true, version, string.Empty);
                ProductHandler product = new ProductHandler();
                product.InitializeProductFramework(ProductGuid, userName, m_ProductName);
                if (!product.LogOnToServer())
                {
                    return CheckForUpdateResult.NoServerCommunication;
                }
                ProductsAndUpdatesDataSet products = new ProductsAndUpdatesDataSet();
                ProductsAndUpdatesDataSet.UpdatesRow row = products.Updates.NewUpdatesRow();
                row.UpdateUid = Guid.NewGuid();
                row.ProductUid = ProductGuid;
                row.Version = version.ToString();
                row.RegistrationKey = Guid.Empty;
                products.Updates.AddUpdatesRow(row);
                Privolix.Framework.Products.FrameworkServerUpdates.UpdatesHandler.FillInAdditionalUpdateInfo(products);
                updates = ServerProxy.CheckForUpdates(products);
            }
            catch (Exception exception)
            {
                Privolix.Framework.Logging.PrivolixLogging.LogException("Couldn't check for updates.", exception);
                return CheckForUpdateResult.NoServerCommunication;
            }
            if (updates.Updates.Count == 0)
            {
                return CheckForUpdateResult.NoUpdatesAvailable;
            }

            string arguments = string.Format("/CHECKFORUPDATES /MP \"{0}|{1}|{2}|{3}\" /CloseAfterPid {4}", ProductGuid, version, m_ProductName, Guid.NewGuid(), Process.GetCurrentProcess().Id);
            Process.Start(Path.Combine(GlobalFunctions.PowerPointHelperInstallationFolder, m_ClientFileName), userInitiated ? arguments + " /CheckUpdNotify" : arguments);
            return CheckForUpdateResult.UpdatesAvailable;
        }
    }
}
