namespace Privolix.Framework.WinForms
{
    partial class FormAutoUpdater
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_StatusLabel = new System.Windows.Forms.Label();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.m_ButtonCancel = new System.Windows.Forms.Button();
            this.m_ThreadUpdater = new System.ComponentModel.BackgroundWorker();
            this.SuspendLayout();
            // 
            // m_StatusLabel
            // 
            this.m_StatusLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_StatusLabel.Location = new System.Drawing.Point(12, 9);
            this.m_StatusLabel.Name = "m_StatusLabel";
            this.m_StatusLabel.Size = new System.Drawing.Size(290, 33);
            this.m_StatusLabel.TabIndex = 2;
            this.m_StatusLabel.Text = "Waiting for Application to Close...";
            // 
            // progressBar1
            // 
            this.progressBar1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.progressBar1.Location = new System.Drawing.Point(13, 35);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(289, 23);
            this.progressBar1.TabIndex = 5;
            // 
            // m_ButtonCancel
            // 
            this.m_ButtonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_ButtonCancel.Enabled = false;
            this.m_ButtonCancel.Location = new System.Drawing.Point(12, 64);
            this.m_ButtonCancel.Name = "m_ButtonCancel";
            this.m_ButtonCancel.Size = new System.Drawing.Size(290, 23);
            this.m_ButtonCancel.TabIndex = 4;
            this.m_ButtonCancel.Text = "Cancel";
            this.m_ButtonCancel.UseVisualStyleBackColor = true;
            this.m_ButtonCancel.Click += new System.EventHandler(this.m_ButtonCancel_Click);
            // 
            // m_ThreadUpdater
            // 
            this.m_ThreadUpdater.WorkerReportsProgress = true;
            this.m_ThreadUpdater.WorkerSupportsCancellation = true;
            this.m_ThreadUpdater.DoWork += new System.ComponentModel.DoWorkEventHandler(this.m_ThreadUpdater_DoWork);
            this.m_ThreadUpdater.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.m_ThreadUpdater_RunWorkerCompleted);
            this.m_ThreadUpdater.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.m_ThreadUpdater_ProgressChanged);
            // 
            // FormAutoUpdater
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(314, 99);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.m_ButtonCancel);
            this.Controls.Add(this.m_StatusLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "FormAutoUpdater";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "PRIVOLIX Framework Updater";
            this.Shown += new System.EventHandler(this.FormAutoUpdater_Shown);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormAutoUpdater_FormClosing);
            this.Load += new System.EventHandler(this.FormAutoUpdater_Load);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Label m_StatusLabel;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.Button m_ButtonCancel;
        /// <summary>
        /// ReportProgress and CancelAsync need WorkerReportsProgress and
        /// WorkerSupportsCancellation, both set in InitializeComponent; otherwise they throw
        /// InvalidOperationException.
        /// </summary>
        private System.ComponentModel.BackgroundWorker m_ThreadUpdater;
    }
}
