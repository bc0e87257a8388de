using System.Collections.Generic;
using Microsoft.Office.Interop.PowerPoint;

namespace Privolix.PowerPoint.Utils
{
    /// <summary>
    /// Lists the slide's shapes as checkboxes in pnlTop. A group row also gets an arrow button that
    /// switches the list to the group's members, and btnBack returns to the full list. Whether
    /// btnBack is visible, and the text of lblGroupId, tell the other handlers which list is shown.
    /// </summary>
    public class SelectObjectsForm : System.Windows.Forms.Form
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectObjectsForm));
            this.btnClose = new System.Windows.Forms.Button();
            this.btnInvertSelection = new System.Windows.Forms.Button();
            this.btnHideSelection = new System.Windows.Forms.Button();
            this.btnSelectAll = new System.Windows.Forms.Button();
            this.pnlTop = new System.Windows.Forms.Panel();
            this.lblHidden = new System.Windows.Forms.Label();
            this.btnBack = new System.Windows.Forms.Button();
            this.lblHeader = new System.Windows.Forms.Label();
            this.lblGroupId = new System.Windows.Forms.Label();
            this.lblTotalShapes = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // btnClose
            // 
            this.btnClose.Location = new System.Drawing.Point(151, 360);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(125, 26);
            this.btnClose.TabIndex = 0;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // btnInvertSelection
            // 
            this.btnInvertSelection.Location = new System.Drawing.Point(12, 328);
            this.btnInvertSelection.Name = "btnInvertSelection";
            this.btnInvertSelection.Size = new System.Drawing.Size(125, 26);
            this.btnInvertSelection.TabIndex = 1;
            this.btnInvertSelection.Text = "Invert Selection";
            this.btnInvertSelection.UseVisualStyleBackColor = true;
            this.btnInvertSelection.Click += new System.EventHandler(this.btnInvertSelection_Click);
            // 
            // btnHideSelection
            // 
            this.btnHideSelection.Location = new System.Drawing.Point(151, 328);
            this.btnHideSelection.Name = "btnHideSelection";
            this.btnHideSelection.Size = new System.Drawing.Size(125, 26);
            this.btnHideSelection.TabIndex = 2;
            this.btnHideSelection.Text = "Hide Selection";
            this.btnHideSelection.UseVisualStyleBackColor = true;
            this.btnHideSelection.Click += new System.EventHandler(this.btnHideSelection_Click);
            // 
            // btnSelectAll
            // 
            this.btnSelectAll.Location = new System.Drawing.Point(12, 360);
            this.btnSelectAll.Name = "btnSelectAll";
            this.btnSelectAll.Size = new System.Drawing.Size(125, 26);
            this.btnSelectAll.TabIndex = 3;
            this.btnSelectAll.Text = "Select All";
            this.btnSelectAll.UseVisualStyleBackColor = true;
            this.btnSelectAll.Click += new System.EventHandler(this.btnSelectAll_Click);
            // 
            // pnlTop
            // 
            this.pnlTop.AutoScroll = true;
            this.pnlTop.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlTop.Location = new System.Drawing.Point(12, 27);
            this.pnlTop.Name = "pnlTop";
            this.pnlTop.Size = new System.Drawing.Size(264, 290);
            this.pnlTop.TabIndex = 4;
            // 
            // lblHidden
            // 
            this.lblHidden.AutoSize = true;
            this.lblHidden.Location = new System.Drawing.Point(109, 312);
            this.lblHidden.Name = "lblHidden";
            this.lblHidden.Size = new System.Drawing.Size(57, 13);
            this.lblHidden.TabIndex = 5;
            this.lblHidden.Text = "NOTHING";
            this.lblHidden.Visible = false;
            // 
            // btnBack
            // 
            this.btnBack.Image = ((System.Drawing.Image)(resources.GetObject("btnBack.Image")));
            this.btnBack.Location = new System.Drawing.Point(13, 0);
            this.btnBack.Name = "btnBack";
            this.btnBack.Size = new System.Drawing.Size(25, 23);
            this.btnBack.TabIndex = 6;
            this.btnBack.UseVisualStyleBackColor = true;
            this.btnBack.Visible = false;
            this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
            // 
            // lblHeader
            // 
            this.lblHeader.AutoSize = true;
            this.lblHeader.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblHeader.Location = new System.Drawing.Point(49, 3);
            this.lblHeader.Name = "lblHeader";
            this.lblHeader.Size = new System.Drawing.Size(146, 15);
            this.lblHeader.TabIndex = 7;
            this.lblHeader.Text = "Select Objects Below:";
            // 
            // lblGroupId
            // 
            this.lblGroupId.AutoSize = true;
            this.lblGroupId.Location = new System.Drawing.Point(215, 312);
            this.lblGroupId.Name = "lblGroupId";
            this.lblGroupId.Size = new System.Drawing.Size(13, 13);
            this.lblGroupId.TabIndex = 8;
            this.lblGroupId.Text = "0";
            this.lblGroupId.Visible = false;
            // 
            // lblTotalShapes
            // 
            this.lblTotalShapes.AutoSize = true;
            this.lblTotalShapes.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTotalShapes.Location = new System.Drawing.Point(239, 3);
            this.lblTotalShapes.Name = "lblTotalShapes";
            this.lblTotalShapes.Size = new System.Drawing.Size(22, 15);
            this.lblTotalShapes.TabIndex = 9;
            this.lblTotalShapes.Text = "(0)";
            // 
            // SelectObjectsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(285, 394);
            this.Controls.Add(this.lblTotalShapes);
            this.Controls.Add(this.lblGroupId);
            this.Controls.Add(this.lblHeader);
            this.Controls.Add(this.btnBack);
            this.Controls.Add(this.lblHidden);
            this.Controls.Add(this.pnlTop);
            this.Controls.Add(this.btnSelectAll);
            this.Controls.Add(this.btnHideSelection);
            this.Controls.Add(this.btnInvertSelection);
            this.Controls.Add(this.btnClose);
            this.Name = "SelectObjectsForm";
            this.ShowIcon = false;
            this.Text = "Select Objects";
            this.TopMost = true;
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.Button btnInvertSelection;
        private System.Windows.Forms.Button btnHideSelection;
        private System.Windows.Forms.Button btnSelectAll;
        private System.Windows.Forms.Panel pnlTop;
        private System.Windows.Forms.Label lblHidden;
        private System.Windows.Forms.Button btnBack;
        private System.Windows.Forms.Label lblHeader;
        private System.Windows.Forms.Label lblGroupId;
        private System.Windows.Forms.Label lblTotalShapes;
        private Microsoft.Office.Interop.PowerPoint.Application application;
        private List<ShapeObject> shapeList;
        private List<ShapeObject> groupShapesList;

        public SelectObjectsForm(Microsoft.Office.Interop.PowerPoint.Application powerpointApp, List<ShapeObject> shapeObjList, List<ShapeObject> groupObjList)
        {
            this.application = powerpointApp;
            this.shapeList = shapeObjList;
            this.groupShapesList = groupObjList;
            // LoadControls fills pnlTop, so it must come after InitializeComponent. The total
            // counts every shape on the shown slide, not the entries of shapeObjList.
            this.InitializeComponent();
            this.btnBack.Visible = false;
            this.lblHeader.Text = "Select Objects Below:";
            this.lblTotalShapes.Text = "(" + this.application.ActiveWindow.Selection.SlideRange.Shapes.Count + ")";
            this.LoadControls(this.shapeList);
        }

        /// <summary>
        /// Row i sits at y = i * 20, so the third row is at 40. A group row shows only its name.
        /// Any other row shows "name (n of m)", for example "Box (1 of 3)", where n comes from
        /// OfficeUtils.IsChecked.
        /// </summary>
        private void LoadControls(List<ShapeObject> list)
        {
            for (int i = 0; i < list.Count; i++)
            {
                ShapeObject shapeObject = list[i];
                int numberChecked;
                bool isChecked = OfficeUtils.IsChecked(this.application, shapeObject, out numberChecked, shapeObject.GroupShape);
                string checkBoxText;
                if (shapeObject.ShapeType == "msoGroup")
                {
                    checkBoxText = shapeObject.ShapeName;
                }
                else
                {
                    checkBoxText = shapeObject.ShapeName + " (" + numberChecked + " of " + shapeObject.ShapeCount + ")";
                }
                this.AddControl(shapeObject, i, isChecked, checkBoxText);
                if (shapeObject.ShapeType == "msoGroup")
                {
                    this.AddGroupButton(shapeObject, i);
                }
            }
        }

        public void chkObject_Click(object sender, System.EventArgs e)
        {
            bool Group = false;
            System.Windows.Forms.CheckBox checkBox = (System.Windows.Forms.CheckBox)sender;
            // Strips the "chk" prefix that AddControl put on the name, which leaves the shape name
            // without spaces.
            string objectName = checkBox.Name.Substring(3);
            object slide = OfficeUtils.GetActiveSlide(this.application, OfficeUtils.GetViewType(this.application));
            if (this.btnBack.Visible)
            {
                Group = true;
            }
            System.Windows.Forms.Label label = (System.Windows.Forms.Label)this.Controls["lblHidden"];
            label.Text = "FLAG";
            // lblGroupId reads "0" until a group is opened, and btnGroup_Click only ever sets it
            // from a numeric Tag.
            int groupId = int.Parse(this.lblGroupId.Text);
            if (checkBox.Checked)
            {
                OfficeUtils.AssignTags(slide, checkBox.Name.Substring(3), true, Group, groupId);
                // Checking for a length under 5 first keeps Substring from throwing on short
                // names. Rows named "Group..." keep their text; the others show "(t of t)" when
                // checked and "(0 of t)" when cleared, where t is the Tag set in AddControl.
                if (objectName.Length < 5 || objectName.Substring(0, 5) != "Group")
                {
                    objectName = objectName + " (" + checkBox.Tag + " of " + checkBox.Tag + ")";
                }
            }
            else
            {
                OfficeUtils.AssignTags(slide, checkBox.Name.Substring(3), false, Group, groupId);
                // The selection is refreshed only when a box is cleared, and the call says whether
                // a group list is shown.
                if (Group)
                {
                    OfficeUtils.RefreshSelection(this.application, true, groupId);
                }
                else
                {
                    OfficeUtils.RefreshSelection(this.application, false, groupId);
                }
                if (objectName.Length < 5 || objectName.Substring(0, 5) != "Group")
                {
                    objectName = objectName + " (0 of " + checkBox.Tag + ")";
                }
            }
            if (objectName.Length < 5 || objectName.Substring(0, 5) != "Group")
            {
                checkBox.Text = objectName;
            }
            this.Focus();
        }

        public void AddControl(ShapeObject obj, int i, bool isChecked, string checkBoxText)
        {
            System.Windows.Forms.CheckBox checkBox = new System.Windows.Forms.CheckBox();
            checkBox.Text = checkBoxText;
            if (obj.GroupShape)
            {
                // Both branches give "chk" plus the name with spaces removed; chkObject_Click
                // relies on this 3-character prefix. Tag holds the group id for a group row and
                // the shape count otherwise.
                string controlName = "chk" + obj.ShapeName;
                checkBox.Name = controlName.Replace(" ", "");
            }
            else
            {
                checkBox.Name = "chk" + obj.ShapeName.Replace(" ", "");
            }
            if (obj.ShapeType == "msoGroup")
            {
                checkBox.Tag = obj.GroupId;
            }
            else
            {
                checkBox.Tag = obj.ShapeCount;
            }
            checkBox.Location = new System.Drawing.Point(22, i * 20);
            checkBox.Width = 230;
            checkBox.Checked = isChecked;
            checkBox.Click += this.chkObject_Click;
            this.pnlTop.Controls.Add(checkBox);
        }

        public void AddGroupButton(ShapeObject obj, int i)
        {
            System.Windows.Forms.Button btnGroup = new System.Windows.Forms.Button();
            btnGroup.Text = string.Empty;
            btnGroup.Width = 19;
            btnGroup.Height = 17;
            btnGroup.Image = Properties.Resources.DataContainer_MoveNextHS;
            btnGroup.Name = "btnGroup" + obj.GroupId.ToString();
            // The button sits at x 0, left of the checkbox at x 22, and 2 pixels lower than the
            // row so the two line up.
            btnGroup.Location = new System.Drawing.Point(0, (i * 20) + 2);
            btnGroup.Visible = true;
            btnGroup.Enabled = true;
            btnGroup.Tag = obj.GroupId;
            btnGroup.Click += this.btnGroup_Click;
            this.pnlTop.Controls.Add(btnGroup);
        }

        private void btnInvertSelection_Click(object sender, System.EventArgs e)
        {
            if (this.application.ActiveWindow.Selection.Type != PpSelectionType.ppSelectionShapes)
            {
                System.Windows.Forms.MessageBox.Show("Please select one or more shapes on the current slide, then try again.");
                return;
            }
            OfficeUtils.InvertSelection(this.application);
        }

        /// <summary>
        /// Disposing a control also removes it, so no view change leaves the old ones behind.
        /// </summary>
        private void ClearPanel()
        {
            // Disposing a control removes it and shifts the rest down, so index 0 always holds the
            // next control until the panel is empty.
            while (this.pnlTop.Controls.Count > 0)
            {
                this.pnlTop.Controls[0].Dispose();
            }
        }

        private void btnGroup_Click(object sender, System.EventArgs e)
        {
            // Any exception from reading or clearing the selection is ignored, so the view still
            // switches.
            try
            {
                if (this.application.ActiveWindow.Selection.ShapeRange.Count > 0)
                {
                    this.application.ActiveWindow.Selection.Unselect();
                }
            }
            catch (System.Exception)
            {
            }
            this.btnBack.Visible = true;
            this.ClearPanel();
            this.lblHeader.Text = "Return to main objects list";
            System.Windows.Forms.Button button = (System.Windows.Forms.Button)sender;

            int groupId = int.Parse(button.Tag.ToString());
            List<ShapeObject> myList = this.groupShapesList.FindAll(t => t.GroupId == groupId);
            this.lblTotalShapes.Text = "(" + myList.Count.ToString() + ")";
            this.lblGroupId.Text = button.Tag.ToString();
            this.LoadControls(myList);
            // These three buttons act on the whole slide and stay hidden until btnBack_Click shows
            // them again.
            this.btnHideSelection.Visible = false;
            this.btnInvertSelection.Visible = false;
            this.btnSelectAll.Visible = false;
            this.Focus();
        }

        private void btnClose_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

        private void btnHideSelection_Click(object sender, System.EventArgs e)
        {
            System.Windows.Forms.Button button = (System.Windows.Forms.Button)sender;
            // The button's text is its state. Changing "Hide Selection" here or in the designer
            // breaks the toggle. Showing again needs no selection.
            if (button.Text == "Hide Selection")
            {
                if (this.application.ActiveWindow.Selection.Type != PpSelectionType.ppSelectionShapes)
                {
                    System.Windows.Forms.MessageBox.Show("Please select one or more shapes on the current slide, then try again.");
                    return;
                }
                OfficeUtils.HideSelection(this.application, true);
                button.Text = "Show Selection";
            }
            else
            {
                OfficeUtils.HideSelection(this.application, false);
                button.Text = "Hide Selection";
            }
        }

        private void btnSelectAll_Click(object sender, System.EventArgs e)
        {
            OfficeUtils.SelectAllShapes(this.application);
        }

        private void btnBack_Click(object sender, System.EventArgs e)
        {
            System.Windows.Forms.Button button = (System.Windows.Forms.Button)sender;
            button.Visible = false;
            this.btnHideSelection.Visible = true;
            this.btnInvertSelection.Visible = true;
            this.btnSelectAll.Visible = true;
            this.lblHeader.Text = "Select Objects Below:";
            this.lblTotalShapes.Text = "(" + this.application.ActiveWindow.Selection.SlideRange.Shapes.Count + ")";
            // lblGroupId keeps the last group's id. chkObject_Click still passes it here, but with
            // Group set to false.
            try
            {
                if (this.application.ActiveWindow.Selection.ShapeRange.Count > 0)
                {
                    this.application.ActiveWindow.Selection.Unselect();
                }
            }
            catch (System.Exception)
            {
            }
            this.ClearPanel();
            this.LoadControls(this.shapeList);
        }
    }
}
