using System;
using Privolix.Framework.Logging;

namespace Privolix.Framework.Products
{
    #region class ProductHandler

    /// <summary>
    /// The framework as one product sees it: the store, the user and the server session that
    /// the client checks, downloads and installs that product's updates with.
    /// </summary>
    public sealed class ProductHandler
    {
        #region class definition
        private FrameworkController m_Controller;
        private UserProductContext m_Context;
        #endregion class definition

        #region class properties
        internal FrameworkController Controller
        {
            get { return this.m_Controller; }
        }

        internal UserProductContext Context
        {
            get { return this.m_Context; }
        }
        #endregion class properties

        #region instance methods
        /// <summary>
        /// Starts the framework for the product and the user, and makes it the product the
        /// server proxy talks for.
        /// </summary>
        /// <param name="productUid">Product guid</param>
        /// <param name="userName">User name, domain\user</param>
        /// <param name="storePassword">Password of the product's store</param>
        public void InitializeProductFramework(Guid productUid, string userName, string storePassword)
        {
            this.m_Controller = new FrameworkController();
            this.m_Context = new UserProductContext();
            this.m_Context.ProductId = productUid;
            this.m_Context.UserName = userName;
            LocalStoreWrapper.GetUserInformation(this.m_Context);
            ServerProxy.CurrentProduct = this;
        }

        /// <summary>
        /// Logs on to the update server.
        /// </summary>
        /// <returns>True when logged on</returns>
        public bool LogOnToServer()
        {
            try
            {
                ServerProxy.LogOnToServer();
            }
            catch (Exception exception)
            {
                PrivolixLogging.LogException("Couldn't log on to the update server.", exception);
            }
            return ServerProxy.IsLoggedOn;
        }

        /// <summary>
        /// Gets whether the framework has downloaded the update completely.
        /// </summary>
        public bool IsUpdateDownloaded(ProductsAndUpdatesDataSet.UpdatesRow update)
        {
            return LocalStoreWrapper.IsDownloadComplete(update.UpdateUid);
        }
        #endregion instance methods
    }

    #endregion class ProductHandler
}
