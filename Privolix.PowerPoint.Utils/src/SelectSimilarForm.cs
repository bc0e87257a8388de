/*
 * Shows an always-on-top panel that lists the font names, sizes, colors and attributes found in a
 * PowerPoint selection, each as a checkbox with a count of matching shapes, plus optional radio
 * buttons that limit the work to one shape group. The caller builds the lists; the constructor
 * stores them, builds the designer controls, fetches the shapes collection through OfficeUtils and
 * then fills the panels. Checking a box asks OfficeUtils to select similar shapes, while
 * unchecking a box or switching group rebuilds the whole selection from every box still checked.
 * The hidden lblGroupId label carries the current group id as text, with "0" meaning outside any
 * group, and every count and select call reads it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Drawing = System.Drawing;

using Microsoft.Office.Core;
using POWERPOINT = Microsoft.Office.Interop.PowerPoint;

namespace Privolix.PowerPoint.Utils
{
    public partial class SelectSimilarForm : Form
    {
        private POWERPOINT.Application application;
        private List<AttributeObject> fontNameList = new List<AttributeObject>();
        private List<AttributeObject> fontSizeList = new List<AttributeObject>();
        private List<AttributeObject> fontColorList = new List<AttributeObject>();
        private List<AttributeObject> fontAttributesList = new List<AttributeObject>();
        /// <summary>
        /// Group entries, one radio button each; fontGroupShapesList holds member shapes that are
        /// matched to these entries by GroupId.
        /// </summary>
        private List<ShapeObject> fontGroupsList = new List<ShapeObject>();
        private List<ShapeObject> fontGroupShapesList = new List<ShapeObject>();
        /// <summary>
        /// Shapes collection from OfficeUtils.GetShapes. When it is null, counts stay 0 and clicks
        /// update the labels without changing the selection.
        /// </summary>
        private POWERPOINT.Shapes shapes;

        public SelectSimilarForm(POWERPOINT.Application powerpointApp, List<AttributeObject> nameList, List<AttributeObject> sizeList, List<AttributeObject> colorList, List<AttributeObject> attributeList, List<ShapeObject> groupsList, List<ShapeObject> groupShapesList)
        {
            this.application = powerpointApp;
            // The lists are kept by reference, so the sorting in LoadControls reorders the
            // caller's lists too. The empty lists from the field initializers are replaced here.
            this.fontNameList = nameList;
            this.fontSizeList = sizeList;
            this.fontColorList = colorList;
            this.fontAttributesList = attributeList;
            this.fontGroupsList = groupsList;
            this.fontGroupShapesList = groupShapesList;

            // Must run before the lines below, which write lblTotalShapes and, through
            // LoadControls, read lblGroupId.
            InitializeComponent();

            // Fetched before LoadControls because every checkbox built there asks OfficeUtils for
            // its count against this collection.
            shapes = OfficeUtils.GetShapes(this.application);
            // Starts with the shape count of the selection's slide range, which is the same figure
            // the default radio button restores.
            lblTotalShapes.Text = "(" + this.application.ActiveWindow.Selection.SlideRange.Shapes.Count.ToString() + ")";

            LoadControls();
        }

        /// <summary>
        /// Fills the four checkbox panels and the group panel from the stored lists, sorting each
        /// list first. The index i sets each control's row, 20 pixels apart, and restarts at 0 for
        /// each panel.
        /// </summary>
        private void LoadControls()
        {
            //============================
            // FONT NAMES
            //============================
            fontNameList.Sort((p1, p2) => p1.AttributeType.CompareTo(p2.AttributeType));

            int i = 0;
            CheckBox chk;

            foreach (var item in fontNameList)
            {
                chk = AddCheckBoxControl(item, i, false);
                pnlFont.Controls.Add(chk);
                i++;
            }
                        
            //============================
            // FONT SIZES
            //============================
            fontSizeList.Sort((p1, p2) => p1.AttributeType.CompareTo(p2.AttributeType));

            i = 0;
             
            foreach (var item in fontSizeList)
            {
                chk = AddCheckBoxControl(item, i, false);
                pnlSize.Controls.Add(chk);
                i++;
            }

            //============================
            // FONT COLORS
            //============================
            fontColorList.Sort((p1, p2) => p1.AttributeType.CompareTo(p2.AttributeType));

            i = 0;

            foreach (var item in fontColorList)
            {
                chk = AddCheckBoxControl(item, i, true);
                pnlColor.Controls.Add(chk);
                i++;
            }

            //============================
            // FONT ATTRIBUTES
            //============================
            fontAttributesList.Sort((p1, p2) => p1.AttributeType.CompareTo(p2.AttributeType));

            i = 0;

            foreach (var item in fontAttributesList)
            {
                chk = AddCheckBoxControl(item, i, false);
                pnlAttributes.Controls.Add(chk);
                i++;
            }


            //============================
            // FORMATTING OBJECTS
            //============================
            if (fontGroupsList.Count > 0)
            {
                fontGroupsList.Sort((p1, p2) => p1.ShapeName.CompareTo(p2.ShapeName));

                // Starts at 1 because row 0 belongs to the default radio button, so group entries
                // sit at y = 20, 40 and so on.
                i = 1;
                RadioButton rad;

                // IF THERE ARE GROUPS
                // PUT DEFAULT ITEM IN THE LIST
                rad = AddDefaultRadioButtonControl();
                pnlGroup.Controls.Add(rad);
                
                foreach (var item in fontGroupsList)
                {
                    rad = AddRadioButtonControl(item, i);
                    pnlGroup.Controls.Add(rad);
                    i++;
                }
            }
            else
            {
                lblGroup.Visible = false;
                pnlGroup.Visible = false;
            }

        }
        
        /// <summary>
        /// Builds one checkbox for an attribute entry, placed at y = i * 20. Its Tag packs the
        /// name, the value and the count found at build time as "name|value|count". The click
        /// handlers split the Tag on '|', so the value text must not contain '|' for that split to
        /// hold.
        /// </summary>
        private CheckBox AddCheckBoxControl(AttributeObject obj, int i, bool forecolor)
        {
            CheckBox chk = new CheckBox();
            // Spaces are stripped from the value, so name FontSize and value 12 give
            // chkFontSize12.
            chk.Name = "chk" + obj.AttributeName + obj.AttributeType.Replace(" ", "");
            chk.Location = new Drawing.Point(10, (i * 20));

            // GET TOTAL SIMILAR SHAPES FOR THE CURRENT SELECTION
            int shapeCount = 0; 
            
            if (shapes != null)
            {
                 // The count uses the group id in lblGroupId at build time, which is still the
                 // designer's "0" during LoadControls.
                 shapeCount = OfficeUtils.GetSimilarShapesTotal(shapes, obj.AttributeName, obj.AttributeType, int.Parse(lblGroupId.Text));
            }

            chk.Tag = obj.AttributeName + "|" + obj.AttributeType + "|" + shapeCount.ToString();
            
            chk.Text = obj.AttributeType + " (" + shapeCount + ")";

            if (forecolor == true)
            {
                // Color rows show only spaces and the count; the leading spaces leave room for the
                // swatch drawn at the left.
                chk.Text = "     (" + shapeCount + ")";

                // MAKE A NEW IMAGE OF FONT COLOR
                Drawing.Bitmap bmp = new Drawing.Bitmap(1, 1);
                Drawing.Font font = new Drawing.Font("Arial", 24);

                Drawing.Graphics graphics = Drawing.Graphics.FromImage(bmp);

                // A 1x1 bitmap supplies a Graphics to measure with. The swatch is as wide as three
                // spaces and as tall as two spaces in 24-point Arial.
                Drawing.SizeF textSize = graphics.MeasureString("   ", font);
                
                int textWidth = (int)textSize.Width;
                int textHeight = (int)graphics.MeasureString("  ", font).Height;
                
                // The measuring font, Graphics and 1x1 bitmap are released; the swatch stays with
                // the checkbox.
                graphics.Dispose();
                font.Dispose();
                Drawing.Bitmap measuringBitmap = bmp;
                // The Bitmap(Image, Size) constructor makes a new bitmap of the measured size, so
                // the 1x1 original can be disposed.
                bmp = new Drawing.Bitmap(measuringBitmap, new Drawing.Size(textWidth, textHeight));
                measuringBitmap.Dispose();

                graphics = Drawing.Graphics.FromImage(bmp);

                // The value text must parse as an integer OLE color, which FromOle turns into the
                // fill color; a non-numeric value throws FormatException here.
                Drawing.Color color = Drawing.ColorTranslator.FromOle(int.Parse(obj.AttributeType));
                graphics.Clear(color);
                graphics.Flush();
                graphics.Dispose();

                chk.Image = bmp;
                chk.ImageAlign = Drawing.ContentAlignment.MiddleLeft;
            }

            chk.Width = 170;
            chk.Checked = false;
            chk.Click += new EventHandler(chkObject_Click);

            return chk;
        }

        private RadioButton AddRadioButtonControl(ShapeObject obj, int i)
        {
            RadioButton radio = new RadioButton();

            radio.Text = obj.ShapeName;
            radio.Name = "rad" + obj.ShapeName.Replace(" ", "");
            radio.TabIndex = i;
            radio.Tag = obj.GroupId;
            radio.Location = new Drawing.Point(10, (i * 20));
            radio.Width = 170;
            radio.Checked = false;
            radio.Click += new EventHandler(radObject_Click);

            return radio;
        }

        private RadioButton AddDefaultRadioButtonControl()
        {
            RadioButton radio = new RadioButton();

            radio.Text = "Select outside of groups";
            radio.Name = "radNoGroups";
            radio.TabIndex = 0;
            radio.Location = new Drawing.Point(10, 0);
            radio.Width = 170;
            radio.Checked = true;
            radio.Click += new EventHandler(radObject_Click);

            return radio;
        }

        /// <summary>
        /// Inverts the selection on the selection's slide range. It tags each selected shape
        /// FONTSEL=Y, clears the selection, then adds every untagged shape with Select(msoFalse) so
        /// earlier picks are kept, and removes the tag from the rest. The tag is what carries the
        /// old selection across the Unselect call.
        /// </summary>
        private void RemoveSelection(bool groupSelection)
        {
            foreach (POWERPOINT.Shape shape in application.ActiveWindow.Selection.ShapeRange)
            {
                shape.Tags.Add("FONTSEL", "Y");
            }
            
            application.ActiveWindow.Selection.Unselect();

            foreach (POWERPOINT.Shape shape in application.ActiveWindow.Selection.SlideRange.Shapes)
            {
                if (shape.Tags["FONTSEL"] != "Y")
                {
                    shape.Select(MsoTriState.msoFalse);
                }
                else
                {
                    shape.Tags.Delete("FONTSEL");
                }
            }
        }

        /// <summary>
        /// Checking a box hands that one attribute and the current group id to
        /// OfficeUtils.SelectSimilarShapes. Unchecking a box instead rebuilds the whole selection
        /// from the boxes still checked. Focus is then pulled back to this form.
        /// </summary>
        public void chkObject_Click(object sender, EventArgs e)
        {
            CheckBox chk = (CheckBox)sender;
            string[] tagSplit = chk.Tag.ToString().Split('|');
            string attributeName = tagSplit[0];
            string attributeType = tagSplit[1];

            if (shapes != null)
            {
                if (chk.Checked == true)
                {
                    OfficeUtils.SelectSimilarShapes(shapes, attributeName, attributeType, int.Parse(lblGroupId.Text));
                }
                else
                {
                    // RESELECT THE SHAPES FOR THE ITEMS THAT ARE STILL CHECKED
                    SelectShapesBasedOnCheckedItems();
                }
            }

            this.Focus();
        }

        /// <summary>
        /// Clears the selection, then walks every panel on the form, refreshing each checkbox label
        /// and calling SelectSimilarShapes for each checked box in panel order. With a group
        /// chosen, counts are recomputed for that group. With "0", the count cached in the Tag at
        /// build time is shown again and no count call is made.
        /// </summary>
        private void SelectShapesBasedOnCheckedItems()
        {
            // DESELECT CURRENT SELECTION
            try
            {
                // Any exception from reading or clearing the current selection is swallowed so the
                // rebuild still runs.
                if (application.ActiveWindow.Selection.ShapeRange.Count > 0)
                {
                    application.ActiveWindow.Selection.Unselect();
                }
            }
            catch (Exception)
            {
                // DO NOTHING
            }

            bool forecolor = false;

            foreach (Control item in this.Controls)
            {
                
                if (item is Panel)
                {
                    // Only the color panel keeps its swatch-only label text. Radio buttons in
                    // pnlGroup fail the CheckBox test below and are skipped.
                    if (item.Name == "pnlColor")
                    {
                        forecolor = true;
                    }
                    else
                    {
                        forecolor = false;
                    }

                    foreach (Control control in item.Controls)
                    {
                        if (control is CheckBox)
                        {
                            CheckBox chk = (CheckBox)control;

                            string[] tagSplit = chk.Tag.ToString().Split('|');
                            string attributeName = tagSplit[0];
                            string attributeType = tagSplit[1];
                            string totalShapes = tagSplit[2];

                            // UPDATE FORM TOTALS FOR THE SHAPE GROUPING BEING USED
                            if (lblGroupId.Text != "0")
                            {
                                int shapeCount = 0;

                                if (shapes != null)
                                {
                                    shapeCount = OfficeUtils.GetSimilarShapesTotal(shapes, attributeName, attributeType, int.Parse(lblGroupId.Text));
                                }

                                if (forecolor == true)
                                {
                                    chk.Text = "     (" + shapeCount.ToString() + ")";
                                }
                                else
                                {
                                    chk.Text = attributeType + " (" + shapeCount.ToString() + ")";
                                }
                            }
                            else
                            {
                                if (forecolor == true)
                                {
                                    chk.Text = "     (" + totalShapes + ")";
                                }
                                else
                                {
                                    chk.Text = attributeType + " (" + totalShapes + ")";
                                }
                            }

                            // ADD SIMILAR SHAPES
                            if (chk.Checked == true)
                            {
                                OfficeUtils.SelectSimilarShapes(shapes, attributeName, attributeType, int.Parse(lblGroupId.Text));
                            }
                        }
                    }
                }
            }
        }

        #region EVENTS

        /// <summary>
        /// OfficeUtils.InvertSelection runs only when shapes are selected; otherwise the user is
        /// asked to select some.
        /// </summary>
        private void btnInvertSelection_Click(object sender, EventArgs e)
        {
            if (application.ActiveWindow.Selection.Type == POWERPOINT.PpSelectionType.ppSelectionShapes)
            {
                OfficeUtils.InvertSelection(this.application);
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("Please select one or more shapes on the current slide, then try again.");
            }
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void btnHideSelection_Click(object sender, EventArgs e)
        {
            Button btn = (Button)sender;

            // The button text is the toggle state. "Hide Selection" hides the selected shapes and
            // flips the text; any other text shows them again and flips it back, with no selection
            // check on the show path.
            if (btn.Text == "Hide Selection")
            {
                if (application.ActiveWindow.Selection.Type == POWERPOINT.PpSelectionType.ppSelectionShapes)
                {
                    OfficeUtils.HideSelection(application, true);
                    btn.Text = "Show Selection";
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show("Please select one or more shapes on the current slide, then try again.");
                }
            }
            else
            {
                OfficeUtils.HideSelection(application, false);
                btn.Text = "Hide Selection";
            }
        }

        private void btnSelectAll_Click(object sender, EventArgs e)
        {
            OfficeUtils.SelectAllShapes(application);
        }

        /// <summary>
        /// Sets lblGroupId from the clicked radio button. The default button restores "0" and the
        /// slide range total. A group button uses its Tag as the id and shows how many member
        /// entries in fontGroupShapesList carry that GroupId; for example, 3 members with GroupId 2
        /// show "(3)". The selection is then rebuilt for the new group.
        /// </summary>
        private void radObject_Click(object sender, EventArgs e)
        {
            RadioButton radGroup = (RadioButton)sender;
            string groupName = radGroup.Name;

            switch (groupName)
            {
                case "radNoGroups":
                    lblGroupId.Text = "0";
                    lblTotalShapes.Text = "(" + this.application.ActiveWindow.Selection.SlideRange.Shapes.Count.ToString() + ")";
                    break;
                default:
                    var groupShapes = fontGroupShapesList.FindAll(t => t.GroupId == int.Parse(radGroup.Tag.ToString()));
                    lblTotalShapes.Text = "(" + groupShapes.Count.ToString() + ")";
                    lblGroupId.Text = radGroup.Tag.ToString();
                    break;
            }

            // UPDATE THE SELECTION
            if (shapes != null)
            {
                SelectShapesBasedOnCheckedItems();
            }
        }

        #endregion
    }

}
