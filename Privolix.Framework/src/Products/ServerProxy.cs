using System;

namespace Privolix.Framework.Products
{
    #region class ServerProxy

    /// <summary>
    /// The client's session with the update server, for the product last initialized.
    /// </summary>
    public static class ServerProxy
    {
        #region class definition
        /// <summary>
        /// Page of an update's information on the server.
        /// </summary>
        private const string m_UpdateInformationPage = "UpdateInformation?Update={0}";

        private static ProductHandler m_CurrentProduct;
        private static bool m_IsLoggedOn;
        private static string m_LoginToken;
        #endregion class definition

        #region class properties
        /// <summary>
        /// Gets whether the client is logged on to the server.
        /// </summary>
        public static bool IsLoggedOn
        {
            get { return m_IsLoggedOn; }
        }

        /// <summary>
        /// Gets the ticket the server's pages know the logged on user by.
        /// </summary>
        public static string LoginToken
        {
            get { return m_LoginToken; }
        }

        /// <summary>
        /// Gets the address of the update server.
        /// </summary>
        public static string ServerUrl
        {
            get { return CurrentProduct.Controller.Settings.ServerUrl; }
        }

        internal static ProductHandler CurrentProduct
        {
            get
            {
                // Without a product from the command line, the session is the framework's own.
                if (m_CurrentProduct == null)
                {
                    new ProductHandler().InitializeProductFramework(FrameworkConstants.FrameworkProductGuid, string.Format(FrameworkConstants.UserNameStringFormat, Environment.UserDomainName, Environment.UserName), string.Empty);
                }
                return m_CurrentProduct;
            }
            set
            {
                m_CurrentProduct = value;
                m_IsLoggedOn = false;
                m_LoginToken = null;
            }
        }
        #endregion class properties

        #region static methods
        /// <summary>
        /// Gets an interaction key from the server for the current product.
        /// </summary>
        public static void LogOnToServer()
        {
            WebServiceHandler handler = CurrentProduct.Controller.WebServiceHandler;
            handler.GetInteractionKeyFromServer(InteractionRequestType.CheckForUpdates, CurrentProduct.Context);
            m_LoginToken = Uri.EscapeDataString(Convert.ToBase64String(handler.EncryptedInteractionKey));
            m_IsLoggedOn = true;
        }

        /// <summary>
        /// Asks the server for newer versions of the products in the table. Each update offered is
        /// recorded in the store, so it can be downloaded and installed by its guid.
        /// </summary>
        /// <param name="products">Products and their installed versions</param>
        /// <returns>The updates offered, one row each</returns>
        public static ProductsAndUpdatesDataSet CheckForUpdates(ProductsAndUpdatesDataSet products)
        {
            CheckForUpdatesParameter parameter = new CheckForUpdatesParameter();
            foreach (ProductsAndUpdatesDataSet.UpdatesRow product in products.Updates)
            {
                parameter.AddProduct(product.ProductUid, new Version(product.Version));
            }

            ProductsAndUpdatesDataSet updates = new ProductsAndUpdatesDataSet();
            foreach (UpdateDefinition update in CurrentProduct.Controller.CheckForUpdates(parameter))
            {
                LocalStoreWrapper.EnsureUpdateDefinitionExistsInLocalStore(update);
                ProductsAndUpdatesDataSet.UpdatesRow product = FindProduct(products, update.ProductGuid);
                ProductsAndUpdatesDataSet.UpdatesRow row = updates.Updates.NewUpdatesRow();
                row.UpdateUid = update.UpdateGuid;
                row.ProductUid = update.ProductGuid;
                row.Version = update.ProductVersion.ToString();
                row.RegistrationKey = product.RegistrationKey;
                row.FriendlyName = product.FriendlyName;
                row.InformationUrl = new Uri(new Uri(ServerUrl), string.Format(m_UpdateInformationPage, update.UpdateGuid)).ToString();
                row.HashCode = update.UpdateFiles[0].HashCode;
                updates.Updates.AddUpdatesRow(row);
            }
            return updates;
        }

        private static ProductsAndUpdatesDataSet.UpdatesRow FindProduct(ProductsAndUpdatesDataSet products, Guid productUid)
        {
            foreach (ProductsAndUpdatesDataSet.UpdatesRow product in products.Updates)
            {
                if (product.ProductUid == productUid)
                {
                    return product;
                }
            }
            return null;
        }
        #endregion static methods
    }

    #endregion class ServerProxy
}
