namespace Privolix.Framework.UserControls
{
    partial class UserControlDownloader
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.m_ProgressBarDownload = new System.Windows.Forms.ProgressBar();
            this.m_ButtonCancel = new System.Windows.Forms.Button();
            this.m_ButtonPause = new System.Windows.Forms.Button();
            this.m_ButtonResume = new System.Windows.Forms.Button();
            this.m_LabelDownloadStatus = new System.Windows.Forms.Label();
            this.m_ThreadDownloader = new System.ComponentModel.BackgroundWorker();
            this.SuspendLayout();
            // 
            // m_ProgressBarDownload
            // 
            this.m_ProgressBarDownload.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_ProgressBarDownload.Location = new System.Drawing.Point(3, 31);
            this.m_ProgressBarDownload.Name = "m_ProgressBarDownload";
            this.m_ProgressBarDownload.Size = new System.Drawing.Size(235, 23);
            this.m_ProgressBarDownload.TabIndex = 0;
            // 
            // m_ButtonCancel
            // 
            this.m_ButtonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.m_ButtonCancel.Location = new System.Drawing.Point(163, 59);
            this.m_ButtonCancel.Name = "m_ButtonCancel";
            this.m_ButtonCancel.Size = new System.Drawing.Size(75, 23);
            this.m_ButtonCancel.TabIndex = 1;
            this.m_ButtonCancel.Text = "&Cancel";
            this.m_ButtonCancel.UseVisualStyleBackColor = true;
            this.m_ButtonCancel.Click += new System.EventHandler(this.m_ButtonCancel_Click);
            // 
            // m_ButtonPause
            // 
            this.m_ButtonPause.Enabled = false;
            this.m_ButtonPause.Location = new System.Drawing.Point(84, 59);
            this.m_ButtonPause.Name = "m_ButtonPause";
            this.m_ButtonPause.Size = new System.Drawing.Size(75, 23);
            this.m_ButtonPause.TabIndex = 2;
            this.m_ButtonPause.Text = "&Pause";
            this.m_ButtonPause.UseVisualStyleBackColor = true;
            // 
            // m_ButtonResume
            // 
            this.m_ButtonResume.Enabled = false;
            this.m_ButtonResume.Location = new System.Drawing.Point(3, 59);
            this.m_ButtonResume.Name = "m_ButtonResume";
            this.m_ButtonResume.Size = new System.Drawing.Size(75, 23);
            this.m_ButtonResume.TabIndex = 3;
            this.m_ButtonResume.Text = "&Resume";
            this.m_ButtonResume.UseVisualStyleBackColor = true;
            // 
            // m_LabelDownloadStatus
            // 
            this.m_LabelDownloadStatus.Location = new System.Drawing.Point(4, 4);
            this.m_LabelDownloadStatus.Name = "m_LabelDownloadStatus";
            this.m_LabelDownloadStatus.Size = new System.Drawing.Size(234, 23);
            this.m_LabelDownloadStatus.TabIndex = 4;
            this.m_LabelDownloadStatus.Text = "Downloading File...";
            // 
            // m_ThreadDownloader
            // 
            this.m_ThreadDownloader.WorkerReportsProgress = true;
            this.m_ThreadDownloader.WorkerSupportsCancellation = true;
            // 
            // UserControlDownloader
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_LabelDownloadStatus);
            this.Controls.Add(this.m_ButtonResume);
            this.Controls.Add(this.m_ButtonPause);
            this.Controls.Add(this.m_ButtonCancel);
            this.Controls.Add(this.m_ProgressBarDownload);
            this.MaximumSize = new System.Drawing.Size(0, 86);
            this.MinimumSize = new System.Drawing.Size(241, 86);
            this.Name = "UserControlDownloader";
            this.Size = new System.Drawing.Size(241, 86);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.ProgressBar m_ProgressBarDownload;
        private System.Windows.Forms.Button m_ButtonCancel;
        private System.Windows.Forms.Button m_ButtonPause;
        private System.Windows.Forms.Button m_ButtonResume;
        private System.Windows.Forms.Label m_LabelDownloadStatus;
        private System.ComponentModel.BackgroundWorker m_ThreadDownloader;
    }
}
