using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Privolix.Framework.LocalStore;
using Privolix.Framework.Updates;

namespace Privolix.Framework.UserControls
{
    /// <summary>
    /// A user control which shows the status of the installed products and allows you to download and install updates
    /// </summary>
    public partial class UserControlProductStatus : UserControl
    {
        /// <summary>
        /// Create a new instance of UserControlProductStatus
        /// </summary>
        public UserControlProductStatus()
        {
            InitializeComponent();

            // BackgroundWorker raises RunWorkerCompleted on the thread that called RunWorkerAsync,
            // so the handler can edit the list views directly when FillInProductStatus is called
            // from the UI thread.
            m_ThreadCheckForUpdates.RunWorkerCompleted += ThreadCheckForUpdates_RunWorkerCompleted;
            m_ListViewProducts.ItemSelectionChanged += ListViewProducts_ItemSelectionChanged;
        }

        /// <summary>
        /// Event raised when the download button is clicked for a given available update
        /// </summary>
        public event EventHandler<EventArgs> DownloadButtonClicked;

        /// <summary>
        /// Gets the currently selected update definition
        /// </summary>
        public UpdateDefinition SelectedUpdate
        {
            get
            {
                // only one update can be selected at a time
                if( m_ListViewProductUpdates.SelectedItems.Count == 1 )
                {
                    // Tag holds the download guid set when the updates list is filled, not a
                    // product guid.
                    Guid guidToSearchFor = (Guid)m_ListViewProductUpdates.SelectedItems[0].Tag;
                    return LocalStoreWrapper.GetUpdateFromStoreByGuid( guidToSearchFor );
                }

                return null;
            }
        }

        /// <summary>
        /// Gets the currently selected available update definition ( i.e. ONLINE update )
        /// </summary>
         public UpdateDefinition CurrentSelectedUpdate
        {
            get
            {
                // Null until FillInProductStatus runs for the first time.
                if( m_UpdatesAvailable == null )
                {
                    return null;
                }

                // Only one product can be selected at a time
                if( m_ListViewProducts.SelectedItems.Count != 1 )
                {
                    return null;
                }

                // Tag is the product Guid stored when the products list is filled.
                Guid productGuid = (Guid)m_ListViewProducts.SelectedItems[0].Tag;
                // The Hashtable indexer returns null for a missing key, so a product with no
                // server update gives null.
                return m_UpdatesAvailable[productGuid] as UpdateDefinition;
            }
        }

        /// <summary>
        /// When someone changes the selected product update, enable the install button if they have selected something
        /// </summary>
        private void ListViewProductUpdates_ItemSelectionChanged( object sender, ListViewItemSelectionChangedEventArgs e )
        {
            UpdateDefinition selected = SelectedUpdate;
            m_ButtonInstall.Enabled = ( selected != null );
        }

        /// <summary>
        /// When someone changes the selected product, disable the download button since we don't know if they can download yet
        /// Use the queue tables for this product to show
        /// </summary>
        private void ListViewProducts_ItemSelectionChanged( object sender, ListViewItemSelectionChangedEventArgs e )
        {
            // ItemSelectionChanged fires for the deselected item as well as the selected one. With
            // MultiSelect off, only the event that leaves exactly one row selected rebuilds the
            // updates list.
            if( m_ListViewProducts.SelectedItems.Count == 1 )
            {
                // Stays disabled while the server check is still running, because
                // m_UpdatesAvailable is empty until it completes.
                m_ButtonDownload.Enabled = ( CurrentSelectedUpdate != null );
                m_ListViewProductUpdates.Items.Clear();
                // The table is disposed once its rows have been copied into list items.
                using( LocalStoreDataSet.DownloadsDataTable updatesTable = LocalStoreWrapper.GetUpdatesForProduct( (Guid)m_ListViewProducts.SelectedItems[0].Tag ) )
                {
                    foreach( LocalStoreDataSet.DownloadsRow row in updatesTable.Rows )
                    {
                        // Sub-items must follow the column order: update version, downloaded,
                        // installed.
                        ListViewItem newRow = m_ListViewProductUpdates.Items.Add( row.VersionNumber );
                        newRow.Tag = new Guid( row.DownloadGuid );
                        if( row.Complete )
                        {
                            newRow.SubItems.Add( "Yes" );
                        }
                        else
                        {
                            newRow.SubItems.Add( string.Empty );
                        }

                        if( row.Installed )
                        {
                            newRow.SubItems.Add( "Yes" );
                        }
                        else
                        {
                            newRow.SubItems.Add( string.Empty );
                        }
                    }
                }

                AutoSizeEachListViewColumn( m_ListViewProductUpdates );
            }
        }

        /// <summary>
        /// When the worker thread is completed, perform any post-work actions
        /// </summary>
        private void ThreadCheckForUpdates_RunWorkerCompleted( object sender, RunWorkerCompletedEventArgs e )
        {
            // Cleared before the null check, so a failed check leaves no entries from an earlier
            // run.
            m_UpdatesAvailable.Clear();
            UpdateDefinition[] updates = (UpdateDefinition[])e.Result;
            // DoWork swallows its exceptions, so a failed server call arrives here, on the UI
            // thread, as a null Result: the user is told, and every product row is marked NA.
            if( updates == null )
            {
                MessageBox.Show( this.ParentForm, "Couldn't contact the server to check for product updates.", this.ParentForm.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning );
                updates = new UpdateDefinition[0];
            }

            // Hash table the products we show so we don't have to do so many lookups
            Hashtable productGuidToListViewItemMap = new Hashtable();
            foreach( ListViewItem item in m_ListViewProducts.Items )
            {
                // Tags are boxed Guids, and Guid overrides Equals and GetHashCode, so lookups by
                // update.ProductGuid find them. A product listed twice makes Add throw
                // ArgumentException.
                productGuidToListViewItemMap.Add( item.Tag, item );
            }

            // Loop through all the updates available and add the new version number to the product row
            foreach( UpdateDefinition update in updates )
            {
                // Updates for products not in the list are still recorded in m_UpdatesAvailable
                // below.
                ListViewItem matchingProductRow = productGuidToListViewItemMap[update.ProductGuid] as ListViewItem;
                if( matchingProductRow != null )
                {
                    // Index 2 is the "Latest Version" column. Index 0 is the product name and 1 is
                    // the installed version.
                    matchingProductRow.SubItems[2].Text = update.ProductVersion.ToString();
                    matchingProductRow.SubItems[2].ForeColor = Color.Blue;
                }
                
                // Remove this update from the list of available updates to mark the NA cases
                productGuidToListViewItemMap.Remove( update.ProductGuid );

                // Add it to the list of members that the parent will ask about
                m_UpdatesAvailable.Add( update.ProductGuid, update );
            }

            // All other items should be marked as not applicable
            foreach( ListViewItem naItem in productGuidToListViewItemMap.Values )
            {
                // Covers installed products with no newer version and products never sent to the
                // server ("Not Installed" or "NA" rows).
                naItem.SubItems[2].Text = "NA";
            }
        }

        /// <summary>
        /// When the worker thread is kicked off, go ahead and check for any updates
        /// </summary>
        private void ThreadCheckForUpdates_DoWork( object sender, DoWorkEventArgs e )
        {
            try
            {
                GetUpdatesThreadArgument argument = (GetUpdatesThreadArgument)e.Argument;
                UpdateDefinition[] updates = argument.Controller.CheckForUpdates( argument.updatesParameter );
                // Read back as UpdateDefinition[] in RunWorkerCompleted.
                e.Result = updates;
            }
            catch( Exception ex )
            {
                // Result stays null; the completed handler tells the user.
                FrameworkController.Logging.LogException( "Error checking for updates.", ex );
            }
        }

        /// <summary>
        /// RunWorkerAsync takes a single object, so the controller and the request are bundled
        /// here. The struct is boxed when passed.
        /// </summary>
        private struct GetUpdatesThreadArgument
        {
            public CheckForUpdatesParameter updatesParameter;
            public FrameworkController Controller;
        }

        /// <summary>
        /// Load the products for each version in the store and fill in the extra data from the server
        /// </summary>
        /// <param name="controller">FrameworkController instance to use</param>
        public void FillInProductStatus( FrameworkController controller )
        {
            // RunWorkerAsync throws InvalidOperationException while busy, so a refresh during a
            // running check is ignored.
            if( m_ThreadCheckForUpdates.IsBusy )
            {
                return;
            }

            // Kept so Refresh and Install can reuse the same controller.
            m_Controller = controller;
            m_ListViewProducts.Items.Clear();

            LocalStoreDataSet.ProductsDataTable productsTable = LocalStoreWrapper.GetProducts();
            CheckForUpdatesParameter updateParameter = new CheckForUpdatesParameter();
            // Fill in the products we have in our updates store, then PopulateProductsListWithInitialData
            // informs the CheckUpdateParameter file of the version numbers
            PopulateProductsListWithInitialData( productsTable, updateParameter );
            AutoSizeEachListViewColumn( m_ListViewProducts );
            // Kick off the thread to get the new versions that are available
            GetUpdatesThreadArgument arg;
            arg.Controller = m_Controller;
            arg.updatesParameter = updateParameter;
            // Created before the worker starts, so the completed handler and CurrentSelectedUpdate
            // always find a table.
            m_UpdatesAvailable = new Hashtable();
            m_ThreadCheckForUpdates.RunWorkerAsync( arg );
        }

        /// <summary>
        /// Loop through all columns in a listbox, then auto size them so they will fit whatever is in there.
        /// </summary>
        private static void AutoSizeEachListViewColumn( ListView listToSize )
        {
            foreach( ColumnHeader header in listToSize.Columns )
            {
                // Sizes each column to its header text, not to the item contents.
                header.AutoResize( ColumnHeaderAutoResizeStyle.HeaderSize );
            }
        }

        /// <summary>
        /// Add one list view item for each product guid we have in the list
        /// </summary>
        private void PopulateProductsListWithInitialData( LocalStoreDataSet.ProductsDataTable products, CheckForUpdatesParameter parameter )
        {
            foreach( LocalStoreDataSet.ProductsRow row in products )
            {
                // Rows without a product guid are skipped. A malformed guid makes the Guid
                // constructor throw FormatException.
                if( !string.IsNullOrEmpty( row.ProductGuid ) )
                {
                    Guid rowGuid = new Guid( row.ProductGuid );
                    string productName = GetProductFriendlyName( rowGuid );
                    // Arguments are the item key (the guid string), the display text, and image
                    // index 0.
                    ListViewItem newRow = m_ListViewProducts.Items.Add( FrameworkConstants.ConvertGuidToString( rowGuid ), productName, 0 );
                    newRow.Tag = rowGuid;

                    string installState;
                    // Only installed products with a version are added to the server request.
                    if( !row.Installed )
                    {
                        // We have an update, but the program isn't installed
                        installState = "Not Installed";
                    }
                    else if( ( row.IsVersionNull() ) || ( string.IsNullOrEmpty( row.Version ) ) )
                    {
                        // We have the update, but the product didn't have a version number sent back with
                        // the download. Note this as not applicable.
                        installState = "NA";
                    }
                    else
                    {
                        string versionNumber = row.Version;
                        installState = versionNumber;
                        parameter.AddProduct( rowGuid, new Version( versionNumber ) );
                    }

                    newRow.SubItems.Add( installState );
                    // Replaced by the completed handler with the newer version or "NA".
                    newRow.SubItems.Add( "Checking Server..." );
                }
            }
        }

        /// <summary>
        /// Get a nice name for the product along with the GUID which we use when searching the database
        /// </summary>
        private string GetProductFriendlyName( Guid productGuid )
        {
            if( productGuid == FrameworkConstants.FrameworkProductGuid )
            {
                return "QPM Framework";
            }
            else if( productGuid == new Guid( "{D70EE68B-25E4-4940-9025-A3187F538C02}" ) )
            {
                return "Display Assemblies";
            }
            else if( productGuid == new Guid( "{35F02AD7-ECB6-4f96-AE78-8B8FC20620AE}" ) )
            {
                return "WBS Director";
            }
            else
            {
                // Products not named above are shown by their guid.
                return productGuid.ToString();
            }
        }

        private void m_ButtonRefreshList_Click( object sender, EventArgs e )
        {
            FillInProductStatus( m_Controller );
        }

        private void m_ButtonDownload_Click( object sender, EventArgs e )
        {
            if( DownloadButtonClicked != null )
            {
                DownloadButtonClicked( this, new EventArgs() );
            }
        }

        private void m_ButtonInstall_Click( object sender, EventArgs e )
        {
            try
            {
                // Check to see if this is a download
                UpdateDefinition selectedUpdate = SelectedUpdate;
                if( selectedUpdate == null )
                {
                    return;
                }

                string productName;
                Version currentVersion;
                m_Controller.GetProductInformation( selectedUpdate.ProductGuid, out productName, out currentVersion );
                
                // Version compares component by component, so 1.10 is greater than 1.9. Installing
                // a lower version needs confirmation, while an equal one installs without asking.
                // CompareTo(null) returns 1, so a null current version never prompts.
                if( ( selectedUpdate.ProductVersion.CompareTo( currentVersion ) < 0 )
                    && ( MessageBox.Show( "Warning. The version you are trying to install is less than the current installed version. Are you sure you want to install this version?"
                                        , this.ParentForm.Text
                                        , MessageBoxButtons.YesNo
                                        , MessageBoxIcon.Warning ) == DialogResult.No ) )
                {
                    return;
                }

                // If not a download, get the current update the user has selected and install that one.
                if( selectedUpdate != null )
                {
                    FrameworkController.Logging.LogMessage( "Installing update " + selectedUpdate.UpdateGuid.ToString() );
                    if( selectedUpdate.ProductGuid == FrameworkConstants.FrameworkProductGuid )
                    {
                        // Framework is special, so if it is to be installed, the manager needs to shut down and
                        // install
                        if( MessageBox.Show( "In order to update itself, the framework will need to shut the manager down. Would you like to continue?"
                                           , this.ParentForm.Text
                                           , MessageBoxButtons.OKCancel
                                           , MessageBoxIcon.Question ) == DialogResult.OK )
                        {
                            // For now, only support installing the update we currently have on board
                            UpdateDefinition[] update = new UpdateDefinition[1] { selectedUpdate };
                            // The updater gets this process's id and is started before
                            // Application.Exit closes this process's forms.
                            UpdateInstaller.LaunchUpdater( update, Process.GetCurrentProcess().Id );
                            Application.Exit();
                        }
                    }
                    else
                    {
                        // Not framework, so just run through the installer
                        UpdateInstaller.InstallUpdate( m_Controller, selectedUpdate );
                        MessageBox.Show( "Update complete."
                                       , this.ParentForm.Text
                                       , MessageBoxButtons.OK
                                       , MessageBoxIcon.Information );
                        // The refresh is ignored if a server check is still running.
                        m_ButtonRefreshList_Click( null, null );
                    }
                }
            }
            catch( Exception ex )
            {
                FrameworkController.Logging.LogException( "Error running update from Manager", ex );
                MessageBox.Show( "Error running update: " + ex.Message
                               , this.ParentForm.Text
                               , MessageBoxButtons.OK
                               , MessageBoxIcon.Error );
                // Rethrown with its original stack after logging and showing the message, so it
                // propagates out of the click handler.
                throw;
            }
        }
    }
}
