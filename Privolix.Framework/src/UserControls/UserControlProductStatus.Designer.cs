using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using Privolix.Framework.Updates;

namespace Privolix.Framework.UserControls
{
    partial class UserControlProductStatus
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.splitContainerMainVertical = new System.Windows.Forms.SplitContainer();
            this.m_ButtonRefreshList = new System.Windows.Forms.Button();
            this.m_ButtonDownload = new System.Windows.Forms.Button();
            this.m_ListViewProducts = new System.Windows.Forms.ListView();
            this.columnHeaderProductName = ( (System.Windows.Forms.ColumnHeader)( new System.Windows.Forms.ColumnHeader() ) );
            this.columnHeaderProductVersion = ( (System.Windows.Forms.ColumnHeader)( new System.Windows.Forms.ColumnHeader() ) );
            this.columnHeaderLatestUpdate = ( (System.Windows.Forms.ColumnHeader)( new System.Windows.Forms.ColumnHeader() ) );
            this.m_ButtonInstall = new System.Windows.Forms.Button();
            this.m_ListViewProductUpdates = new System.Windows.Forms.ListView();
            this.columnHeaderUpdateVersion = ( (System.Windows.Forms.ColumnHeader)( new System.Windows.Forms.ColumnHeader() ) );
            this.columnHeaderUpdateDownloaded = ( (System.Windows.Forms.ColumnHeader)( new System.Windows.Forms.ColumnHeader() ) );
            this.columnHeaderInstalled = ( (System.Windows.Forms.ColumnHeader)( new System.Windows.Forms.ColumnHeader() ) );
            this.m_ThreadCheckForUpdates = new System.ComponentModel.BackgroundWorker();
            this.splitContainerMainVertical.Panel1.SuspendLayout();
            this.splitContainerMainVertical.Panel2.SuspendLayout();
            this.splitContainerMainVertical.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainerMainVertical
            // 
            this.splitContainerMainVertical.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerMainVertical.Location = new System.Drawing.Point( 0, 0 );
            this.splitContainerMainVertical.Name = "splitContainerMainVertical";
            this.splitContainerMainVertical.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainerMainVertical.Panel1
            // 
            this.splitContainerMainVertical.Panel1.Controls.Add( this.m_ButtonRefreshList );
            this.splitContainerMainVertical.Panel1.Controls.Add( this.m_ButtonDownload );
            this.splitContainerMainVertical.Panel1.Controls.Add( this.m_ListViewProducts );
            // 
            // splitContainerMainVertical.Panel2
            // 
            this.splitContainerMainVertical.Panel2.Controls.Add( this.m_ButtonInstall );
            this.splitContainerMainVertical.Panel2.Controls.Add( this.m_ListViewProductUpdates );
            this.splitContainerMainVertical.Size = new System.Drawing.Size( 520, 284 );
            this.splitContainerMainVertical.SplitterDistance = 153;
            this.splitContainerMainVertical.TabIndex = 1;
            // 
            // m_ButtonRefreshList
            // 
            this.m_ButtonRefreshList.Anchor = ( (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) );
            this.m_ButtonRefreshList.Location = new System.Drawing.Point( 4, 127 );
            this.m_ButtonRefreshList.Name = "m_ButtonRefreshList";
            this.m_ButtonRefreshList.Size = new System.Drawing.Size( 75, 23 );
            this.m_ButtonRefreshList.TabIndex = 2;
            this.m_ButtonRefreshList.Text = "&Refresh";
            this.m_ButtonRefreshList.UseVisualStyleBackColor = true;
            this.m_ButtonRefreshList.Click += new System.EventHandler( this.m_ButtonRefreshList_Click );
            // 
            // m_ButtonDownload
            // 
            this.m_ButtonDownload.Anchor = ( (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) );
            this.m_ButtonDownload.Enabled = false;
            this.m_ButtonDownload.Location = new System.Drawing.Point( 85, 127 );
            this.m_ButtonDownload.Name = "m_ButtonDownload";
            this.m_ButtonDownload.Size = new System.Drawing.Size( 75, 23 );
            this.m_ButtonDownload.TabIndex = 1;
            this.m_ButtonDownload.Text = "&Download";
            this.m_ButtonDownload.UseVisualStyleBackColor = true;
            this.m_ButtonDownload.Click += new System.EventHandler( this.m_ButtonDownload_Click );
            // 
            // m_ListViewProducts
            // 
            this.m_ListViewProducts.Anchor = ( (( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom )
                        | System.Windows.Forms.AnchorStyles.Left )
                        | System.Windows.Forms.AnchorStyles.Right) );
            this.m_ListViewProducts.Columns.AddRange( new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderProductName,
            this.columnHeaderProductVersion,
            this.columnHeaderLatestUpdate} );
            this.m_ListViewProducts.FullRowSelect = true;
            this.m_ListViewProducts.HideSelection = false;
            this.m_ListViewProducts.Location = new System.Drawing.Point( 0, 0 );
            this.m_ListViewProducts.MultiSelect = false;
            this.m_ListViewProducts.Name = "m_ListViewProducts";
            this.m_ListViewProducts.Size = new System.Drawing.Size( 518, 121 );
            this.m_ListViewProducts.TabIndex = 1;
            this.m_ListViewProducts.UseCompatibleStateImageBehavior = false;
            this.m_ListViewProducts.View = System.Windows.Forms.View.Details;
            // 
            // columnHeaderProductName
            // 
            this.columnHeaderProductName.Text = "Product";
            this.columnHeaderProductName.Width = 109;
            // 
            // columnHeaderProductVersion
            // 
            this.columnHeaderProductVersion.Text = "Version";
            this.columnHeaderProductVersion.Width = 77;
            // 
            // columnHeaderLatestUpdate
            // 
            this.columnHeaderLatestUpdate.Text = "Latest Version";
            this.columnHeaderLatestUpdate.Width = 85;
            // 
            // m_ButtonInstall
            // 
            this.m_ButtonInstall.Anchor = ( (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) );
            this.m_ButtonInstall.Enabled = false;
            this.m_ButtonInstall.Location = new System.Drawing.Point( 3, 101 );
            this.m_ButtonInstall.Name = "m_ButtonInstall";
            this.m_ButtonInstall.Size = new System.Drawing.Size( 75, 23 );
            this.m_ButtonInstall.TabIndex = 2;
            this.m_ButtonInstall.Text = "&Install";
            this.m_ButtonInstall.UseVisualStyleBackColor = true;
            this.m_ButtonInstall.Click += new System.EventHandler( this.m_ButtonInstall_Click );
            // 
            // m_ListViewProductUpdates
            // 
            this.m_ListViewProductUpdates.Anchor = ( (( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom )
                        | System.Windows.Forms.AnchorStyles.Left )
                        | System.Windows.Forms.AnchorStyles.Right) );
            this.m_ListViewProductUpdates.Columns.AddRange( new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderUpdateVersion,
            this.columnHeaderUpdateDownloaded,
            this.columnHeaderInstalled} );
            this.m_ListViewProductUpdates.FullRowSelect = true;
            this.m_ListViewProductUpdates.HideSelection = false;
            this.m_ListViewProductUpdates.Location = new System.Drawing.Point( 0, 0 );
            this.m_ListViewProductUpdates.Name = "m_ListViewProductUpdates";
            this.m_ListViewProductUpdates.Size = new System.Drawing.Size( 520, 95 );
            this.m_ListViewProductUpdates.TabIndex = 0;
            this.m_ListViewProductUpdates.UseCompatibleStateImageBehavior = false;
            this.m_ListViewProductUpdates.View = System.Windows.Forms.View.Details;
            this.m_ListViewProductUpdates.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler( this.ListViewProductUpdates_ItemSelectionChanged );
            // 
            // columnHeaderUpdateVersion
            // 
            this.columnHeaderUpdateVersion.Text = "Update Version";
            this.columnHeaderUpdateVersion.Width = 85;
            // 
            // columnHeaderUpdateDownloaded
            // 
            this.columnHeaderUpdateDownloaded.Text = "Downloaded";
            this.columnHeaderUpdateDownloaded.Width = 75;
            // 
            // columnHeaderInstalled
            // 
            this.columnHeaderInstalled.Text = "Installed";
            this.columnHeaderInstalled.Width = 51;
            // 
            // m_ThreadCheckForUpdates
            // 
            this.m_ThreadCheckForUpdates.DoWork += new System.ComponentModel.DoWorkEventHandler( this.ThreadCheckForUpdates_DoWork );
            // 
            // UserControlProductStatus
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add( this.splitContainerMainVertical );
            this.Name = "UserControlProductStatus";
            this.Size = new System.Drawing.Size( 520, 284 );
            this.splitContainerMainVertical.Panel1.ResumeLayout( false );
            this.splitContainerMainVertical.Panel2.ResumeLayout( false );
            this.splitContainerMainVertical.ResumeLayout( false );
            this.ResumeLayout( false );

        }

        #endregion

        private System.Windows.Forms.SplitContainer splitContainerMainVertical;
        private System.Windows.Forms.ListView m_ListViewProducts;
        private System.Windows.Forms.ColumnHeader columnHeaderProductName;
        private System.Windows.Forms.ColumnHeader columnHeaderProductVersion;
        private System.Windows.Forms.ColumnHeader columnHeaderLatestUpdate;
        private System.ComponentModel.BackgroundWorker m_ThreadCheckForUpdates;
        private System.Windows.Forms.Button m_ButtonInstall;
        private FrameworkController m_Controller;
        private System.Windows.Forms.Button m_ButtonDownload;
        private System.Windows.Forms.ListView m_ListViewProductUpdates;
        private System.Windows.Forms.ColumnHeader columnHeaderUpdateVersion;
        private System.Windows.Forms.ColumnHeader columnHeaderUpdateDownloaded;
        private Hashtable m_UpdatesAvailable;
        private System.Windows.Forms.ColumnHeader columnHeaderInstalled;
        private System.Windows.Forms.Button m_ButtonRefreshList;
    }
}
