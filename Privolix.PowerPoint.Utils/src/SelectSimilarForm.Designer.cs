namespace Privolix.PowerPoint.Utils
{
    partial class SelectSimilarForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.Button btnInvertSelection;
        private System.Windows.Forms.Button btnHideSelection;
        private System.Windows.Forms.Button btnSelectAll;
        private System.Windows.Forms.Panel pnlFont;
        private System.Windows.Forms.Label lblFont;
        private System.Windows.Forms.Label lblSize;
        private System.Windows.Forms.Panel pnlSize;
        private System.Windows.Forms.Label lblColor;
        private System.Windows.Forms.Panel pnlColor;
        private System.Windows.Forms.Label lblAttributes;
        private System.Windows.Forms.Panel pnlAttributes;
        private System.Windows.Forms.Label lblGroup;
        private System.Windows.Forms.Panel pnlGroup;
        private System.Windows.Forms.Label lblGroupId;
        private System.Windows.Forms.Label lblTotalShapes;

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
            this.btnClose = new System.Windows.Forms.Button();
            this.btnInvertSelection = new System.Windows.Forms.Button();
            this.btnHideSelection = new System.Windows.Forms.Button();
            this.btnSelectAll = new System.Windows.Forms.Button();
            this.pnlFont = new System.Windows.Forms.Panel();
            this.lblFont = new System.Windows.Forms.Label();
            this.lblSize = new System.Windows.Forms.Label();
            this.pnlSize = new System.Windows.Forms.Panel();
            this.lblColor = new System.Windows.Forms.Label();
            this.pnlColor = new System.Windows.Forms.Panel();
            this.lblAttributes = new System.Windows.Forms.Label();
            this.pnlAttributes = new System.Windows.Forms.Panel();
            this.lblGroup = new System.Windows.Forms.Label();
            this.pnlGroup = new System.Windows.Forms.Panel();
            this.lblGroupId = new System.Windows.Forms.Label();
            this.lblTotalShapes = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // btnClose
            // 
            this.btnClose.Location = new System.Drawing.Point(114, 496);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(94, 26);
            this.btnClose.TabIndex = 0;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // btnInvertSelection
            // 
            this.btnInvertSelection.Location = new System.Drawing.Point(10, 463);
            this.btnInvertSelection.Name = "btnInvertSelection";
            this.btnInvertSelection.Size = new System.Drawing.Size(94, 26);
            this.btnInvertSelection.TabIndex = 1;
            this.btnInvertSelection.Text = "Invert Selection";
            this.btnInvertSelection.UseVisualStyleBackColor = true;
            this.btnInvertSelection.Click += new System.EventHandler(this.btnInvertSelection_Click);
            // 
            // btnHideSelection
            // 
            this.btnHideSelection.Location = new System.Drawing.Point(114, 464);
            this.btnHideSelection.Name = "btnHideSelection";
            this.btnHideSelection.Size = new System.Drawing.Size(94, 26);
            this.btnHideSelection.TabIndex = 2;
            this.btnHideSelection.Text = "Hide Selection";
            this.btnHideSelection.UseVisualStyleBackColor = true;
            this.btnHideSelection.Click += new System.EventHandler(this.btnHideSelection_Click);
            // 
            // btnSelectAll
            // 
            this.btnSelectAll.Location = new System.Drawing.Point(10, 495);
            this.btnSelectAll.Name = "btnSelectAll";
            this.btnSelectAll.Size = new System.Drawing.Size(94, 26);
            this.btnSelectAll.TabIndex = 3;
            this.btnSelectAll.Text = "Select All";
            this.btnSelectAll.UseVisualStyleBackColor = true;
            this.btnSelectAll.Click += new System.EventHandler(this.btnSelectAll_Click);
            // 
            // pnlFont
            // 
            this.pnlFont.AutoScroll = true;
            this.pnlFont.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlFont.Location = new System.Drawing.Point(10, 32);
            this.pnlFont.Name = "pnlFont";
            this.pnlFont.Size = new System.Drawing.Size(199, 60);
            this.pnlFont.TabIndex = 4;
            // 
            // lblFont
            // 
            this.lblFont.AutoSize = true;
            this.lblFont.BackColor = System.Drawing.Color.Silver;
            this.lblFont.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblFont.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblFont.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblFont.Location = new System.Drawing.Point(8, 10);
            this.lblFont.Name = "lblFont";
            this.lblFont.Size = new System.Drawing.Size(53, 17);
            this.lblFont.TabIndex = 5;
            this.lblFont.Text = "  Font  ";
            // 
            // lblSize
            // 
            this.lblSize.AutoSize = true;
            this.lblSize.BackColor = System.Drawing.Color.Silver;
            this.lblSize.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblSize.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblSize.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblSize.Location = new System.Drawing.Point(10, 98);
            this.lblSize.Name = "lblSize";
            this.lblSize.Size = new System.Drawing.Size(53, 17);
            this.lblSize.TabIndex = 7;
            this.lblSize.Text = "  Size  ";
            // 
            // pnlSize
            // 
            this.pnlSize.AutoScroll = true;
            this.pnlSize.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlSize.Location = new System.Drawing.Point(12, 120);
            this.pnlSize.Name = "pnlSize";
            this.pnlSize.Size = new System.Drawing.Size(199, 58);
            this.pnlSize.TabIndex = 6;
            // 
            // lblColor
            // 
            this.lblColor.AutoSize = true;
            this.lblColor.BackColor = System.Drawing.Color.Silver;
            this.lblColor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblColor.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblColor.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblColor.Location = new System.Drawing.Point(9, 185);
            this.lblColor.Name = "lblColor";
            this.lblColor.Size = new System.Drawing.Size(59, 17);
            this.lblColor.TabIndex = 9;
            this.lblColor.Text = "  Color  ";
            // 
            // pnlColor
            // 
            this.pnlColor.AutoScroll = true;
            this.pnlColor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlColor.Location = new System.Drawing.Point(11, 207);
            this.pnlColor.Name = "pnlColor";
            this.pnlColor.Size = new System.Drawing.Size(199, 57);
            this.pnlColor.TabIndex = 8;
            // 
            // lblAttributes
            // 
            this.lblAttributes.AutoSize = true;
            this.lblAttributes.BackColor = System.Drawing.Color.Silver;
            this.lblAttributes.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblAttributes.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblAttributes.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblAttributes.Location = new System.Drawing.Point(9, 271);
            this.lblAttributes.Name = "lblAttributes";
            this.lblAttributes.Size = new System.Drawing.Size(85, 17);
            this.lblAttributes.TabIndex = 11;
            this.lblAttributes.Text = "  Attributes  ";
            // 
            // pnlAttributes
            // 
            this.pnlAttributes.AutoScroll = true;
            this.pnlAttributes.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlAttributes.Location = new System.Drawing.Point(11, 293);
            this.pnlAttributes.Name = "pnlAttributes";
            this.pnlAttributes.Size = new System.Drawing.Size(199, 81);
            this.pnlAttributes.TabIndex = 10;
            // 
            // lblGroup
            // 
            this.lblGroup.AutoSize = true;
            this.lblGroup.BackColor = System.Drawing.Color.Silver;
            this.lblGroup.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblGroup.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblGroup.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblGroup.Location = new System.Drawing.Point(7, 381);
            this.lblGroup.Name = "lblGroup";
            this.lblGroup.Size = new System.Drawing.Size(124, 17);
            this.lblGroup.TabIndex = 13;
            this.lblGroup.Text = "  Select in Group  ";
            // 
            // pnlGroup
            // 
            this.pnlGroup.AutoScroll = true;
            this.pnlGroup.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlGroup.Location = new System.Drawing.Point(9, 403);
            this.pnlGroup.Name = "pnlGroup";
            this.pnlGroup.Size = new System.Drawing.Size(199, 53);
            this.pnlGroup.TabIndex = 12;
            // 
            // lblGroupId
            // 
            this.lblGroupId.AutoSize = true;
            this.lblGroupId.Location = new System.Drawing.Point(4, 479);
            this.lblGroupId.Name = "lblGroupId";
            this.lblGroupId.Size = new System.Drawing.Size(13, 13);
            this.lblGroupId.TabIndex = 14;
            this.lblGroupId.Text = "0";
            this.lblGroupId.Visible = false;
            // 
            // lblTotalShapes
            // 
            this.lblTotalShapes.AutoSize = true;
            this.lblTotalShapes.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTotalShapes.Location = new System.Drawing.Point(184, 9);
            this.lblTotalShapes.Name = "lblTotalShapes";
            this.lblTotalShapes.Size = new System.Drawing.Size(22, 15);
            this.lblTotalShapes.TabIndex = 15;
            this.lblTotalShapes.Text = "(0)";
            // 
            // SelectSimilarForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(218, 527);
            this.Controls.Add(this.lblTotalShapes);
            this.Controls.Add(this.lblGroupId);
            this.Controls.Add(this.lblGroup);
            this.Controls.Add(this.pnlGroup);
            this.Controls.Add(this.lblAttributes);
            this.Controls.Add(this.pnlAttributes);
            this.Controls.Add(this.lblColor);
            this.Controls.Add(this.pnlColor);
            this.Controls.Add(this.lblSize);
            this.Controls.Add(this.pnlSize);
            this.Controls.Add(this.lblFont);
            this.Controls.Add(this.pnlFont);
            this.Controls.Add(this.btnSelectAll);
            this.Controls.Add(this.btnHideSelection);
            this.Controls.Add(this.btnInvertSelection);
            this.Controls.Add(this.btnClose);
            this.Name = "SelectSimilarForm";
            this.ShowIcon = false;
            this.Text = "Select Similar";
            this.TopMost = true;
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
