#region Using Directives

using Office = Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using Microsoft.Office.Tools.Ribbon;
using System;
using System.IO;
using System.Drawing;
using System.Text;
using System.Diagnostics;
using Privolix.PowerPoint.Utils;
using Privolix.PowerPoint.ServerCore;

#endregion

namespace Privolix.PowerPoint.AddIn
{
    
    [System.Runtime.InteropServices.ComVisible(true)]
    public class Ribbon : Office.IRibbonExtensibility
    {
        #region Constructors

        // Constructor for the Ribbon.
        public Ribbon()
        {
            // Created here so ToggleOnAction and OnPaste can read and write Checked before any
            // ribbon event occurs.
            this.pasteToggleButton = new RibbonToggleButton();
        }

        #endregion Constructors

        #region Member Variables

        // The ribbon class variable. Holds the XML that defines the Ribbon UI.
        private Office.IRibbonUI ribbon;

        // Declaring the custom toggle button
        private RibbonToggleButton pasteToggleButton;

        // PowerPoint application object
        private Microsoft.Office.Interop.PowerPoint.Application Application;

        // True if the user has clicked the Get button before the similar menu item is visible, otherwise false.
        public bool menuGetSimilarVisible;

        // Indicates that the user is registered and they are ready to run all of the other functionality
        public bool getVisible;

        #endregion Member Variables

        #region Ribbon Callbacks
        
        // Get the ribbon definition in XML
        public string GetCustomUI(string ribbonID)
        {
            // Load the XML from the embedded resource Ribbon.xml.
            return GetResourceText("Privolix.PowerPoint.AddIn.Ribbon.xml");
        }

        // Ribbon_Load event - occurs when the Ribbon XML is loaded. 
        public void Ribbon_Load(Office.IRibbonUI ribbonUI)
        {
            // Every RefreshRibbon call depends on this field. An invalidate before Ribbon_Load
            // runs would throw a NullReferenceException.
            this.ribbon = ribbonUI;
            // The similar menu starts disabled on each load, until a later action sets the flag.
            this.menuGetSimilarVisible = false;
        }

        // Define the toggle action of the custom button
        public void ToggleOnAction(Office.IRibbonControl control, bool pressed)
        {
            //Determine which control was pressed
            switch (control.Id)
            {
                case "ImagePaste":
                    //Sets the button state based on the pressed parameter
                    pasteToggleButton.Checked = pressed;
                    break;
            }
        }

        /// <summary>
        /// Open the file open dialog when image insert button clicked
        /// </summary>
        public void OnImageInsert_Click(Office.IRibbonControl control)
        {
            // The application reference is read on each click rather than cached from
            // construction.
            Application = Globals.ThisAddIn.Application;
            System.Windows.Forms.OpenFileDialog theDialog = new System.Windows.Forms.OpenFileDialog();

            theDialog.Filter = "All pictures (*.jpg,*.jpeg,*.bmp,*.gif,*.tif)|*.jpg;*.jpeg;*.bmp;*.gif;*.tif|All files (*.*)|*.*";
            // The dialog rejects names of files that do not exist, so AddPicture only receives
            // existing paths.
            theDialog.CheckFileExists = true;

            //if ok button was pressed, pass the file name and active presentation to OfficeUtils to add the picture
            if (theDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                OfficeUtils.AddPicture(theDialog.FileName, Application.ActivePresentation);
            }
        }


        #region Ribbon Top Row Callback Methods

        /// <summary>
        /// Display help file
        /// </summary>
        public void OnHelp_Click(Office.IRibbonControl control)
        {
            // A missing help file does nothing. Launch errors are swallowed, so a failure to open
            // the help never reaches PowerPoint.
            try
            {
                // Launch the help file
                string fileName = Path.Combine(GlobalFunctions.PowerPointHelperInstallationFolder, "PowerAid.chm");
                if (File.Exists(fileName))
                {
                    // The shell opens the .chm through its file association, so no viewer path is
                    // needed.
                    Process.Start(fileName);
                }
            }
            // Catch any errors
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Unselects items in the selection
        /// </summary>
        public void OnUnselect_Click(Office.IRibbonControl control)
        {
            // unselect items in the current selection
            Globals.ThisAddIn.Application.Windows[1].Selection.Unselect();

            // turn off the similar menu item
            menuGetSimilarVisible = false;

            // refresh the ribbon so the similar menu item is back to where it was
            RefreshRibbon("Similar");
        }
        /// <summary>
        /// When the user clicks the use product button this fires. If the product
        /// is registered, all of the other groups are shown.
        /// </summary>
        /// <param name="control">the use product button</param>
        public void OnRegister_Click(Office.IRibbonControl control)
        {
            // if the product is registered show all of the groups
            if (OfficeUtils.RegisteredProduct())
            {
                getVisible = true;
                this.RefreshRibbon("AllGroups");
            }
        }

        /// <summary>
        /// When the user clicks the email button this fires, launching the default 
        /// email application with the PRIVOLIX Help email address in the To: field on an 
        /// email to open a new conversation with customer support.
        /// </summary>
        /// <param name="control">the ribbon control that was clicked</param>
        public void OnEmail_Click(Office.IRibbonControl control)
        {
            // The mailto URI is started through the shell, which hands it to the default mail
            // client.
            using (Process p = new Process())
            {
                p.StartInfo.FileName = "mailto:support@helpdesk.example?subject=PowerAid Help";
                p.Start();
            }
        }

        /// <summary>
        /// When the user clicks the create handouts item this fires, creating handouts for
        /// the presentation
        /// </summary>
        /// <param name="control">the ribbon control that was used</param>
        public void OnPublishToWord_Click(Office.IRibbonControl control)
        {
            OfficeUtils.PublishToWord(Globals.ThisAddIn.Application);
        }

        /// <summary>
        /// When the user clicks the updates item this fires, collecting updates for
        /// the product
        /// </summary>
        /// <param name="control">the ribbon control that was used</param>
        public void OnUpdates_Click(Office.IRibbonControl control)
        {

            FrameworkProxy.CheckForUpdateResult result = FrameworkProxy.CheckForUpdates(true);
            switch (result)
            {
                case FrameworkProxy.CheckForUpdateResult.NoServerCommunication:
                    System.Windows.Forms.MessageBox.Show("Could not contact the server to check for updates. Please try again at a later time.", "PRIVOLIX Updates", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                    break;
                case FrameworkProxy.CheckForUpdateResult.NoUpdatesAvailable:
                    System.Windows.Forms.MessageBox.Show("There are no updates available at this time.", "PRIVOLIX Updates", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                    break;
                // UpdatesAvailable shows nothing here, so the only dialogs are for no server
                // contact and no updates.
                case FrameworkProxy.CheckForUpdateResult.UpdatesAvailable:
                    break;
            }
        }
        #endregion Ribbon Top Row Callback Methods

        #region Select/Tag Group Callback Methods

        /// <summary>
        /// When the user clicks the invert selection item this fires, inverting
        /// the current shape selection in the active window
        /// </summary>
        /// <param name="control">the ribbon control that was used</param>
        public void OnInvertSelection_Click(Office.IRibbonControl control)
        {
            OfficeUtils.InvertSelection(Globals.ThisAddIn.Application);
        }

        /// <summary>
        /// Refresh the ribbon with the latest information from the object selection
        /// </summary>
        /// <param name="tag">the ribbon group to refresh</param>
        public void RefreshRibbon(string tag)
        {
            switch (tag)
            {
                case "Similar":
                    // refresh the similar controls
                    this.ribbon.InvalidateControl("dynSimilarList");
                    this.ribbon.InvalidateControl("separator2");
                    break;
                // grpRegistration must be invalidated as well, so GetVisible runs again and hides
                // it once getVisible becomes true.
                case "AllGroups":
                    // refresh all of the groups
                    this.ribbon.InvalidateControl("grpHelper");
                    this.ribbon.InvalidateControl("grpImageHelper");
                    this.ribbon.InvalidateControl("grpHandoutHelper");
                    this.ribbon.InvalidateControl("grpRegistration");
                    this.ribbon.InvalidateControl("grpPRIVOLIXHelp");
                    break;
            }
        }
        #endregion Select/Tag Group Callback Methods

        #region Paste Button Callback Method

        /// <summary>
        /// Fired when the paste button is clicked. It runs the 
        /// callout formatting code as well.
        /// </summary>
        /// <param name="control"></param>
        public void OnPaste(Office.IRibbonControl control, ref bool cancelDefault)
        {
            // Paste must run before formatting, so that FormatPictureOnSlide acts on what was just
            // pasted.
            Globals.ThisAddIn.Application.ActiveWindow.View.Paste();
            // The toggle state comes from pasteToggleButton, which ToggleOnAction keeps in step
            // with the ImagePaste control. It is never shown itself; it only holds the checked
            // state.
            if(this.pasteToggleButton.Checked)
                OfficeUtils.FormatPictureOnSlide(Globals.ThisAddIn.Application);
            cancelDefault = true;
        }

        #endregion Paste Button Callback Method

        #region Create Handouts Buttons Callback Methods


        /// <summary>
        /// Shows a test message for creating handouts through word
        /// </summary>
        public void OnCreateHandoutsInWord(Office.IRibbonControl control)
        {
            string myText = "This is a test";

            System.Windows.Forms.MessageBox.Show(myText);
        }
        #endregion Create Handouts Buttons Callback Methods

        #region Action Buttons Callback Methods

        /// <summary>
        /// Fired when an action button is clicked. Gets the link from the tag property and launches 
        /// the web page in a new window.
        /// </summary>
        /// <param name="control"></param>
        public void OnAction(Office.IRibbonControl control)
        {
            
            string link = control.Tag;
            // The tag is handed to the shell as is, so a URL opens in the default browser. A
            // control with no tag throws.
            Process.Start(link);
        }

        /// <summary>
        /// Returns whether the similar menu item is visible
        /// </summary>
        public bool GetSimilarVisible(Office.IRibbonControl control)
        {
            return this.menuGetSimilarVisible;
        }

        /// <summary>
        /// Ribbon getVisible callback. The four feature groups listed below are shown only after
        /// registration succeeds. Every other control that uses this callback, such as
        /// grpRegistration, gets the inverse, so it hides once the features appear.
        /// </summary>
        public bool GetVisible(Office.IRibbonControl control)
        {
            if(control.Id == "grpHelper" || 
                control.Id == "grpImageHelper" || 
                control.Id == "grpHandoutHelper" ||
                control.Id == "grpPRIVOLIXHelp")
            {
                return getVisible;
            }
            return !getVisible;
        }

        /// <summary>
        /// Only dynSimilarList can ever be enabled, and only while menuGetSimilarVisible is true.
        /// Any other control wired to this callback is always disabled.
        /// </summary>
        public bool GetEnabled(Office.IRibbonControl control)
        {
            switch (control.Id)
            {
                case "dynSimilarList":
                    return this.menuGetSimilarVisible;
                default:
                    return false;
            }
        }

        public void OnSelectObjectsDialog(Office.IRibbonControl control)
        {
            // The active slide depends on the current view type, so the view is read first and
            // passed in.
            object activeSlide = OfficeUtils.GetActiveSlide(Globals.ThisAddIn.Application, OfficeUtils.GetViewType(Globals.ThisAddIn.Application));
            OfficeUtils.OpenSelectObjectsForm(activeSlide, Globals.ThisAddIn.Application);

        }
        public void OnSelectSimilarDialog(Office.IRibbonControl control)
        {
            // This guards ActiveWindow, which throws when PowerPoint has no open window. A
            // selection that is not exactly one shape with text does nothing.
            if (Globals.ThisAddIn.Application.Windows.Count > 0)
            {
                if (Globals.ThisAddIn.Application.ActiveWindow.Selection.Type == PpSelectionType.ppSelectionShapes ||
                    Globals.ThisAddIn.Application.ActiveWindow.Selection.Type == PpSelectionType.ppSelectionText)
                {
                    if (Globals.ThisAddIn.Application.ActiveWindow.Selection.ShapeRange.Count == 1)
                    {
                        // refresh the selection
                        Microsoft.Office.Interop.PowerPoint.Shape selectedShape = Globals.ThisAddIn.Application.ActiveWindow.Selection.ShapeRange[1];
                        if (selectedShape.HasTextFrame == Office.MsoTriState.msoTrue &&
                            selectedShape.TextFrame.HasText == Office.MsoTriState.msoTrue)
                        {
                            OfficeUtils.OpenSelectSimilarForm(Globals.ThisAddIn.Application);
                        }
                    }
                }
            }
        }

        public string OnGetObjectList(Office.IRibbonControl ctl)
        {
            try
            {
                StringBuilder subMenu = new StringBuilder();

                if (Globals.ThisAddIn.Application.Windows.Count > 0)
                {
                    object activeSlide = OfficeUtils.GetActiveSlide(Globals.ThisAddIn.Application, OfficeUtils.GetViewType(Globals.ThisAddIn.Application));
                    if (activeSlide != null)
                    {
                        // The same namespace rule applies to the object list. A null active slide
                        // yields an empty string, which leaves the menu without items.
                        subMenu.Append("<menu xmlns=\"http://schemas.microsoft.com/office/2006/01/customui\" >");
                        subMenu.Append(OfficeUtils.BuildOpenObjectList(activeSlide));
                        subMenu.Append("</menu>");
                        return subMenu.ToString();
                    }
                    else
                        return string.Empty;
                }
                else
                    return string.Empty;
            }
            catch (Exception e)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Take the tag property and parse out space and color to apply to button image
        /// </summary>
        /// <param name="ctl"></param>
        /// <returns></returns>
        public stdole.IPictureDisp OnGetImage(Office.IRibbonControl ctl)
        {
            // Builds a solid swatch for a ribbon button. The control tag must have the form
            // "spaces|color", where the part after the bar is a decimal OLE color. A tag with no
            // bar, or a non-numeric color, throws here, and the ribbon then shows no image.
            stdole.IPictureDisp img = null;
            Bitmap bmp = new Bitmap(1, 1);
            System.Drawing.Font f = new System.Drawing.Font("Arial", 24);
            Graphics g = Graphics.FromImage(bmp);

            // Two spaces in 24pt Arial give the swatch its size, so every swatch has the same
            // dimensions whatever color it uses. The 1x1 bitmap exists only so a Graphics object
            // is available for measuring.
            SizeF s = g.MeasureString("  ", f);
            int width = (int)s.Width;
            int height = (int)g.MeasureString("  ", f).Height;

            // The font, the measuring Graphics and the 1x1 bitmap are released once measured.
            g.Dispose();
            f.Dispose();
            Bitmap measuringBitmap = bmp;

            // Create the actual bitmap
            bmp = new Bitmap(measuringBitmap, new Size(width, height));
            measuringBitmap.Dispose();
            // The Graphics object must be recreated because the previous one drew on the
            // discarded 1x1 bitmap.
            g = Graphics.FromImage(bmp);

            // extract the tag attribute to get the parameter data
            string tag = ctl.Tag;

            // parse tag for space info and color info
            string[] strArray = tag.Split('|');
            string spaceNumberString = strArray[0];
            string colorString = strArray[1];

            // OLE colors store red in the low byte, so a tag of "0|255" yields pure red, and
            // "0|16711680" (0xFF0000) yields pure blue.
            Color c = System.Drawing.ColorTranslator.FromOle(Int32.Parse(colorString));

            g.Clear(c);
            g.Flush();

            img = ImageConverter.Convert(bmp);
            // The picture holds its own copy of the bitmap.
            g.Dispose();
            bmp.Dispose();

            return img;
        }

        /// <summary>
        /// Get the list of similar shape names from the ontology for dynamic menu
        /// </summary>
        /// <returns></returns>
        public string OnGetSimilarList(Office.IRibbonControl ctl)
        {
            try
            {
                if (Globals.ThisAddIn.Application.Windows.Count > 0)
                {
                    // ActiveWindow throws when no window is open, so Windows.Count is checked
                    // first. Text selections also qualify, because their ShapeRange is the shape
                    // that contains the text.
                    if (Globals.ThisAddIn.Application.ActiveWindow.Selection.Type == PpSelectionType.ppSelectionShapes ||
                        Globals.ThisAddIn.Application.ActiveWindow.Selection.Type == PpSelectionType.ppSelectionText)
                    {
                        if (Globals.ThisAddIn.Application.ActiveWindow.Selection.ShapeRange.Count == 1)
                        {
                            // refresh the selection
                            Microsoft.Office.Interop.PowerPoint.Shape selectedShape = Globals.ThisAddIn.Application.ActiveWindow.Selection.ShapeRange[1];
                            if (selectedShape.HasTextFrame == Office.MsoTriState.msoTrue &&
                                selectedShape.TextFrame.HasText == Office.MsoTriState.msoTrue)
                            {
                                StringBuilder subMenu = new StringBuilder();


                                // Dynamic menu content must be a menu element in the customUI
                                // namespace, or the ribbon rejects the returned XML.
                                subMenu.Append("<menu xmlns=\"http://schemas.microsoft.com/office/2006/01/customui\" >");
                                subMenu.Append(OfficeUtils.BuildSimilarObjectList(selectedShape.TextFrame.TextRange));
                                subMenu.Append("</menu>");
                                return subMenu.ToString();
                            }
                            // When there is a single shape without text, an empty menu is returned
                            // silently. The message below appears only when no window is open or
                            // the selection is not exactly one shape.
                            return string.Empty;
                        }
                    }
                }

                System.Windows.Forms.MessageBox.Show("Please select only 1 shape on the current slide with text in it, then try again.");
                return string.Empty;
            }
            catch (Exception e)
            {
                return string.Empty;
            }
        }

        public void OnSelectObjects(Office.IRibbonControl control)
        {
            object activeSlide = OfficeUtils.GetActiveSlide(Globals.ThisAddIn.Application, OfficeUtils.GetViewType(Globals.ThisAddIn.Application));

            // The first three characters of the control id are dropped, and the remainder is
            // passed as the tag name. An id shorter than three characters throws
            // ArgumentOutOfRangeException.
            OfficeUtils.AssignTags(activeSlide, control.Id.Substring(3), true, false, 0);
        }

        /// <summary>
        /// When the add attribute menu items are clicked, select the correct shapes
        /// </summary>
        /// <param name="control"></param>
        public void OnSelectAttributeObjects(Office.IRibbonControl control)
        {
            object activeSlide = OfficeUtils.GetActiveSlide(Globals.ThisAddIn.Application, OfficeUtils.GetViewType(Globals.ThisAddIn.Application));
            // The attribute selection is skipped when no active slide can be found for the current
            // view.
            if (activeSlide != null)
            {
                OfficeUtils.SelectAttributeObjects(activeSlide, control);
            }
        }
        #endregion Action Buttons Callback Methods

        #region Helpers

        /// <summary>
        /// Loads an embedded resource text data
        /// </summary>
        /// <param name="resourceName">The namespace and filename of the resource.</param>
        /// <returns>Resource text content</returns>
        /// <example>
        /// string ribbonMarkup = GetResourceText("Privolix.PowerPoint.AddIn.Ribbon.xml");
        /// </example>
        private static string GetResourceText(string resourceName)
        {
            System.Reflection.Assembly asm = System.Reflection.Assembly.GetExecutingAssembly();
            string[] resourceNames = asm.GetManifestResourceNames();
            for (int i = 0; i < resourceNames.Length; ++i)
            {
                // Manifest resource names are matched case-insensitively. When nothing matches,
                // null is returned, and GetCustomUI then supplies no ribbon XML.
                if (string.Compare(resourceName, resourceNames[i], StringComparison.OrdinalIgnoreCase) == 0)
                {
                    using (StreamReader resourceReader = new StreamReader(asm.GetManifestResourceStream(resourceNames[i])))
                    {
                        if (resourceReader != null)
                        {
                            return resourceReader.ReadToEnd();
                        }
                    }
                }
            }
            // Reached only when no resource name matches.
            return null;
        }

        #endregion Helpers

        #endregion Ribbon Callbacks

        /// <summary>
        /// AxHost is subclassed only to reach its protected static GetIPictureDispFromPicture,
        /// because ribbon image callbacks must return an OLE IPictureDisp rather than a .NET Image.
        /// The private constructor passes a null class id, and the class is never instantiated;
        /// only the static Convert is used.
        /// </summary>
        internal class ImageConverter : System.Windows.Forms.AxHost
        {
            private ImageConverter()
                : base(null)
            {
            }
            public static stdole.IPictureDisp Convert(System.Drawing.Image image)
            {
                return (stdole.IPictureDisp)System.Windows.Forms.AxHost.GetIPictureDispFromPicture(image);
            }
        }
    }

}
