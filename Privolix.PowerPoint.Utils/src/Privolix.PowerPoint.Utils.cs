/*
 * Inventories the shapes or text formatting on PowerPoint's current slide or master, turns that
 * inventory into ribbon menu XML or selection dialogs, and selects, counts, tags, hides or inverts
 * shapes on request. GetViewType feeds GetActiveSlide, which yields a Slide or Master that later
 * calls tell apart by type and cast back. LoadShapeObjects and AddShapeObject fold shapes into
 * ShapeObject counts, while LoadSimilarAttributesLists and AddObject fold characters into
 * AttributeObject counts. Each generated button's tag joins a name and a type with '|'. Selection
 * state survives between calls only in shape Tags named SELOBJ, SEL and HIDE.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using Microsoft.Office.Interop.PowerPoint;
using Microsoft.Office.Core;
using System.Drawing;
using Application = Microsoft.Office.Interop.PowerPoint.Application;

namespace Privolix.PowerPoint.Utils
{
    /// <summary>
    /// Holds no fields. What the methods share between calls is the PowerPoint object model itself,
    /// mainly the active window's selection and the Tags stored on shapes.
    /// </summary>
    public static class OfficeUtils
    {
        /// <summary>
        /// Returns an XML fragment of menu items: an optional dialog button, a separator, then one
        /// button per shape entry sorted by ShapeName. Only ArgumentException is caught; it is
        /// shown in a message box and turned into an empty string. Any other exception, such as a
        /// failed cast inside LoadShapeObjects, reaches the caller.
        /// </summary>
        public static string BuildOpenObjectList(object slideRange)
        {
            string XMLBTNObjects;
            string XMLBTNObjectsGrp;
            List<ShapeObject> shapeList;

            try
            {
                // Flat mode: each top-level shape is one entry. Non-group shapes merge by type
                // name and each group is keyed by its own Name, so group members are not listed
                // separately.
                shapeList = LoadShapeObjects(slideRange, false, false);
                XMLBTNObjects = string.Empty;
                XMLBTNObjectsGrp = string.Empty;

                // The dialog button is offered only when the target is a Slide. A Master gets just
                // the separator and the shape buttons.
                if (slideRange is Slide)
                {
                    XMLBTNObjects = "<button " + BuildAttribute("id", "btnSelectObjectsDialog") + " " +
                                        BuildAttribute("label", "Select Objects Dialog") + " " +
                                        BuildAttribute("onAction", "OnSelectObjectsDialog") + " " +
                                        BuildAttribute("imageMso", "ReviewShowMarkupMenu") + "/>";
                }

                // The separator is appended even when the list is empty, so a successful call
                // never returns an empty fragment.
                XMLBTNObjects = XMLBTNObjects + ("<menuSeparator  " + (BuildAttribute("id", "spSelectObjects") + (" " + (BuildAttribute("title", "Select Objects") + " />"))));

                //Sort shape list...
                shapeList.Sort(delegate(ShapeObject p1, ShapeObject p2) { return p1.ShapeName.CompareTo(p2.ShapeName); });

                // String.CompareTo orders names culture-sensitively, so type entries like
                // 'AutoShape', 'Picture' and 'TextBox' appear alphabetically, with groups sorted
                // in among them by their own names.
                foreach (ShapeObject obj in shapeList)
                {
                    // Groups show only their name because each group is its own entry. Other
                    // entries append their merged count, so a ShapeName of 'Picture' with
                    // ShapeCount 3 gives the label 'Picture - Total: 3'.
                    if (obj.ShapeType == "msoGroup")
                    {
                        XMLBTNObjectsGrp = obj.ShapeName;
                    }
                    else
                    {
                        XMLBTNObjectsGrp = obj.ShapeName + " - Total: " + obj.ShapeCount.ToString();
                    }

                    // The id is 'btn' plus the name with spaces removed, so a group named 'Logo
                    // Block' gets 'btnLogoBlock'. The tag keeps the raw name and ShapeType on
                    // either side of a '|' so the OnSelectObjects handler can recover both.
                    // BuildAttribute escapes every value, so names containing quotes or ampersands
                    // stay valid XML.
                    XMLBTNObjects = XMLBTNObjects + ("<button " + (BuildAttribute("id", "btn" + obj.ShapeName.Replace(" ", "")) + (" " + (BuildAttribute("label", XMLBTNObjectsGrp) + (" " + (BuildAttribute("tag", (obj.ShapeName + ("|" + obj.ShapeType))) + (" " + (BuildAttribute("onAction", "OnSelectObjects") + (" " + (BuildAttribute("imageMso", obj.ImageName) + "/>"))))))))));
                }

                return XMLBTNObjects;

            }
            catch (ArgumentException ae)
            {
                MessageBox.Show(ae.Message);
                return string.Empty;
            }
        }

        /// <summary>
        /// Opens the modeless object dialog with two lists: the flat list of top-level entries,
        /// sorted by name, and the unsorted list of group members keyed by their group. Show
        /// returns at once, so the form outlives this call. An ArgumentException while loading is
        /// reported and no form appears.
        /// </summary>
        public static void OpenSelectObjectsForm(object slideRange, Application application)
        {
            try
            {
                List<ShapeObject> shapeList = LoadShapeObjects(slideRange, false, false);
                List<ShapeObject> GroupedShapeList = LoadShapeObjects(slideRange, true, false);

                //Sort shape list...
                shapeList.Sort(delegate(ShapeObject p1, ShapeObject p2) { return p1.ShapeName.CompareTo(p2.ShapeName); });
                //Open form...
                SelectObjectsForm form = new SelectObjectsForm(application, shapeList, GroupedShapeList);
                form.Show();
            }
            catch (ArgumentException ae)
            {
                MessageBox.Show(ae.Message);
            }
        }

        /// <summary>
        /// Reads the shapes of a Slide, or otherwise of a Master, so any other object fails at the
        /// cast. There are three modes. loadFromSimilar lists only groups. loadGroupObjects alone
        /// lists only the members of each group, tagged with that group's Id. With both false,
        /// every top-level shape is listed. Non-group shapes are dropped in both group modes.
        /// </summary>
        static private List<ShapeObject> LoadShapeObjects(object slideRange, bool loadGroupObjects, bool loadFromSimilar)
        {
            Shapes shapes;
            Slide slide;
            Master master;

            if (slideRange is Slide)
            {
                slide = (Slide)slideRange;
                shapes = slide.Shapes;
            }
            else
            {
                master = (Master)slideRange;
                shapes = master.Shapes;
            }

            List<ShapeObject> list = new List<ShapeObject>();

            //List that will contain all shape types...
            foreach (Shape shape in shapes)
            {
                // loadFromSimilar is tested first, so it overrides loadGroupObjects.
                // OpenSelectSimilarForm passes both as true and gets groups only.
                if (loadFromSimilar)
                {
                    if (shape.Type == MsoShapeType.msoGroup)
                    {
                        // Passing groupShape false makes AddShapeObject match groups by name
                        // alone, so two groups sharing a name share one entry.
                        AddShapeObject(list, shape, false, shape.Id);
                    }
                    continue;
                }

                if (loadGroupObjects && shape.Type == MsoShapeType.msoGroup)
                {
                    int groupId = shape.Id;

                    //Suppot for groups...
                    GroupShapes groupShapes = shape.GroupItems;
                    foreach (Shape groupShape in groupShapes)
                    {
                        // Members are keyed by type name and group Id, so pictures in two
                        // different groups become two separate entries.
                        AddShapeObject(list, groupShape, true, groupId);
                    }
                    continue;
                }

                // Reached for non-groups in either mode. The condition keeps group mode from also
                // adding ungrouped top-level shapes, while flat mode adds every shape, groups
                // included.
                if (!loadGroupObjects) //Include grouped objects
                {
                    AddShapeObject(list, shape, false, 0);
                }
            }
            return list;
        }

        /// <summary>
        /// Adds one shape to the running tally. It looks for an entry with the same key and bumps
        /// its ShapeCount; if none matches or the list is empty, it appends a new ShapeObject.
        /// </summary>
        static void AddShapeObject(List<ShapeObject> shapeList, Shape shape, bool groupShape, int groupId)
        {
            ShapeObject shapeObject = null;

            string shapeName = string.Empty;

            // A group is keyed by its Name, and its own Id replaces whatever groupId was passed
            // in.
            if (shape.Type == MsoShapeType.msoGroup)
            {
                groupId = shape.Id;
                shapeName = shape.Name;
            }
            else
            {
                // Other shapes key on the enum name with its first three characters cut off, so
                // msoPicture becomes 'Picture' and msoAutoShape becomes 'AutoShape'. AssignTags
                // and GetShapeTotal strip the same prefix to match these keys.
                shapeName = shape.Type.ToString().Substring(3);
            }

            if (shapeList.Count > 0)
            {
                if (groupShape)
                { 
                    // Group members must also match groupId, so the same type inside separate
                    // groups stays apart.
                    shapeObject = shapeList.Find(t => t.ShapeName == shapeName && t.GroupId == groupId);
                }
                else
                {
                    // Top-level shapes match on name only, so every autoshape on the slide merges
                    // under 'AutoShape'.
                    shapeObject = shapeList.Find(t => t.ShapeName == shapeName);
                }
            }

            if (shapeList.Count == 0 || shapeObject == null)
            {
                // A new entry records the key, the raw MsoShapeType, whether the shape came from
                // inside a group, and the group Id, which is 0 for top-level non-groups.
                ShapeObject so = new ShapeObject(shapeName, shape.Type, groupShape, groupId);
                shapeList.Add(so);
            }
            else
            {
                shapeObject.ShapeCount += 1;
            }
        }

        /// <summary>
        /// Produces name="value" with the value's XML characters escaped. For example, ("label",
        /// "Q&A") gives label="Q&amp;A".
        /// </summary>
        static string BuildAttribute(string strName, string strValue)
        {
            return (strName + ("=" + ('\"'.ToString() + (System.Security.SecurityElement.Escape(strValue) + '\"'.ToString()))));
        }

        /// <summary>
        /// In normal view the window reports ppViewNormal for itself, so the second pane is asked
        /// for its own view type instead. Every other view type is returned as the window reports
        /// it. The result feeds GetActiveSlide.
        /// </summary>
        public static PpViewType GetViewType(Application application)
        {
            if (application.ActiveWindow.View.Type == PpViewType.ppViewNormal)
            {
                return application.ActiveWindow.Panes[2].ViewType;
            }
            else
            {
                return application.ActiveWindow.View.Type;
            }
        }

        /// <summary>
        /// Returns the slide or master being edited, or null when the presentation has no slides or
        /// the view gives no single target. The first switch turns the view into an index, using
        /// negative markers that cannot clash with real SlideIndex values, which start at 1. The
        /// second switch turns that index into the result. The return type is object because the
        /// master branch returns whatever View.Slide holds in that view, and callers cast anything
        /// that is not a Slide to Master.
        /// </summary>
        public static object GetActiveSlide(Application ppWindow, PpViewType viewType)
        {
            int index = 0;

            Presentation presentation = ppWindow.ActivePresentation;

            // An empty presentation returns null before the view is consulted, even in master
            // views.
            if (presentation.Slides.Count > 0)        //if there is a slide in the presentation
            {
                switch (viewType)
                {
                    case PpViewType.ppViewSlideMaster:
                    case PpViewType.ppViewHandoutMaster:
                    case PpViewType.ppViewNotesMaster:
                    case PpViewType.ppViewTitleMaster:
                        {
                            //Master view open
                            index = -1;
                            break;
                        }
                    case PpViewType.ppViewThumbnails:
                        {
                            //Thumbnails...
                            index = -5;
                            break;
                        }
                    case PpViewType.ppViewSlideSorter:
                        {
                            //Slide sorter...
                            index = -2;
                            break;
                        }
                    default:
                        {
                            // Any other view, including normal and slide view, reads the
                            // selection's SlideIndex from the first document window. That number
                            // only decides between the 0 case and the default below.
                            index = ppWindow.Windows[1].Selection.SlideRange.SlideIndex;
                            break;
                        }
                }

                switch (index)
                {
                    case -1:
                        {
                            return ppWindow.ActiveWindow.View.Slide;
                        }
                    case -2:
                        {
                            return null;    //Can't process slide sorter view.
                        }
                    case -5:        //Thumbnails...
                        {
                            // In thumbnail view only the first slide of the selected range is
                            // returned, however many thumbnails are selected.
                            return ppWindow.Windows[1].Selection.SlideRange[1];     //Get first slide info
                        }
                    // Reached only if SlideIndex itself reports 0, which is treated as no active
                    // slide.
                    case 0:    //no slide activated
                        {
                            return null;
                        }
                    default:
                        {
                            // Returns the slide shown in the window's view rather than looking it
                            // up by the index just read.
                            return ppWindow.ActiveWindow.View.Slide;  //normal view
                        }
                }
            }

            return null;
        }

        /// <summary>
        /// Add the picture file (bmp, gif, jpg, png, tif) as a slide to the presentation.  
        /// The slide layout is set to the "Picture with Caption" layout.
        /// </summary>
        public static void AddPicture(string pictureFileName, Presentation presentation)
        {
            Slide slide;
            Shape pic;
            Shape sizeShape;

            try
            {
                if (presentation != null)
                {
                    // The new slide is appended after the last one. The code relies on this layout
                    // giving at least two shapes: Shapes[2] supplies the picture's bounds and
                    // Shapes[1] receives the file path as its text.
                    slide = presentation.Slides.Add(presentation.Slides.Count + 1, PpSlideLayout.ppLayoutPictureWithCaption);
                    sizeShape = slide.Shapes[2];    //Place holder shape...
                    // The picture is embedded rather than linked (link false, save with document
                    // true) and stretched to the placeholder's exact left, top, width and height.
                    // The placeholder stays on the slide beneath it.
                    pic = slide.Shapes.AddPicture(pictureFileName, MsoTriState.msoFalse, MsoTriState.msoTrue, sizeShape.Left, sizeShape.Top, sizeShape.Width, sizeShape.Height);
                    slide.Shapes[1].TextFrame.TextRange.Text = pictureFileName;
                    slide.Select();
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as a missing file, is shown to the user and swallowed. A slide
                // appended before the failure stays in the presentation.
                MessageBox.Show("Unable to insert selected picture: " + ex.Message);
                return;
            }
        }

        /// <summary>
        /// Format picture to standard size.
        /// </summary>
        public static void FormatPictureOnSlide(Application application)
        {
            try
            {
                // Work happens only when the clipboard holds a bitmap or metafile picture;
                // otherwise the call does nothing. This method does not paste: it expects the
                // picture to be the last shape of the target already.
                if (Clipboard.GetDataObject().GetDataPresent(DataFormats.Bitmap) || Clipboard.GetDataObject().GetDataPresent(DataFormats.MetafilePict))
                {
                    object slideObj = GetActiveSlide(application, GetViewType(application));

                    if (slideObj != null)
                    {
                        Shapes shapes;

                        if (slideObj is Slide)
                        {
                            Slide slide = (Slide)slideObj;
                            shapes = slide.Shapes;
                        }
                        else
                        {
                            Master master = (Master)slideObj;
                            shapes = master.Shapes;
                        }

                        // GetDefaultDimensions both measures the placeholder and resizes the last
                        // shape in this collection.
                        GetDefaultDimensions(application, shapes);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are reported with the same wording as AddPicture and are not rethrown.
                MessageBox.Show("Unable to insert selected picture: " + ex.Message);
                return;
            }
        }

        /// <summary>
        /// Measures the Picture with Caption placeholder by building a throwaway slide at the end
        /// of the presentation. It then applies that box to the last shape in the given collection
        /// and adds that shape to the selection.
        /// </summary>
        private static void GetDefaultDimensions(Application application, Shapes shapes)
        {
            Slide slide = application.ActivePresentation.Slides.Add(application.ActivePresentation.Slides.Count + 1, PpSlideLayout.ppLayoutPictureWithCaption);

            // Uses the same layout and shape index as AddPicture, so resized pictures get the same
            // target box as inserted ones, apart from the aspect lock below.
            Shape sizeShape = slide.Shapes[2];    //Place holder shape...

            // The geometry is copied into locals before the slide is deleted, since the
            // placeholder shape goes away with the slide.
            float width = sizeShape.Width;
            float height = sizeShape.Height;
            float top = sizeShape.Top;
            float left = sizeShape.Left;

            //Delete slide...
            slide.Delete();

            // shapes[shapes.Count] is the top of the z-order, normally the most recently added
            // shape. It belongs to the caller's slide or master, not to the deleted slide.
            Shape newPhoto = shapes[shapes.Count];

            // With the aspect ratio locked, setting Width rescales the height, and setting Height
            // afterwards rescales the width, so the height wins. For example, a 400 by 200 picture
            // given 300 by 250 ends up 500 wide and 250 high.
            newPhoto.LockAspectRatio = MsoTriState.msoTrue;
            newPhoto.Width = width;
            newPhoto.Height = height;
            newPhoto.Top = top;
            newPhoto.Left = left;
            // msoFalse adds the shape to the current selection instead of replacing it.
            newPhoto.Select(MsoTriState.msoFalse);
        }

        /// <summary>
        /// Returns ribbon menu XML for the text formatting found in textRange. It starts with a
        /// dialog button, followed by Font, Size, Color and Attributes sections, each led by a
        /// separator and filled from the lists LoadSimilarAttributesLists builds. Only
        /// ArgumentException is caught; it is shown and an empty string is returned.
        /// </summary>
        public static string BuildSimilarObjectList(TextRange textRange)
        {
            try
            {
                List<AttributeObject> fontAttributesList = new List<AttributeObject>();
                List<AttributeObject> fontNameList = new List<AttributeObject>();
                List<AttributeObject> fontSizeList = new List<AttributeObject>();
                List<AttributeObject> fontColorList = new List<AttributeObject>();
                string XMLBTNObjects = string.Empty;

                LoadSimilarAttributesLists(textRange, fontNameList, fontSizeList, fontColorList, fontAttributesList);

                XMLBTNObjects = "<button " + BuildAttribute("id", "btnSelectSimilarDialog") + " " +
                                    BuildAttribute("label", "Select Similar Dialog") + " " +
                                    BuildAttribute("onAction", "OnSelectSimilarDialog") + " " +
                                    BuildAttribute("imageMso", "ReviewShowMarkupMenu") + " />";

                XMLBTNObjects = XMLBTNObjects + ("<menuSeparator  " + (BuildAttribute("id", "spFonts") + (" " + (BuildAttribute("title", "Font") + "/>"))));

                //Sort fonts attribute list...
                fontNameList.Sort(delegate(AttributeObject p1, AttributeObject p2) { return p1.AttributeType.CompareTo(p2.AttributeType); });

                // Each id is 'btn' plus the enum name and the value with spaces removed; for
                // example, FontName with 'Times New Roman' gives 'btnFontNameTimesNewRoman'. The
                // tag 'FontName|Times New Roman' is what SelectAttributeObjects later splits.
                foreach (AttributeObject obj in fontNameList)
                {
                    XMLBTNObjects = XMLBTNObjects + ("<button " + (BuildAttribute("id", "btn" + obj.AttributeName + obj.AttributeType.Replace(" ", ""))
                        + (" " + (BuildAttribute("label", obj.AttributeType)
                        + (" " + (
                        
                        BuildAttribute("tag", (obj.AttributeName + ("|" + obj.AttributeType))) + (" " +
                        (BuildAttribute("onAction", "OnSelectAttributeObjects") + (" " + (BuildAttribute("imageMso", obj.ImageName) + "/>"))))))))));

                }

                XMLBTNObjects = XMLBTNObjects + ("<menuSeparator  " + (BuildAttribute("id", "spSize") + (" " + (BuildAttribute("title", "Size") + "/>"))));

                //Sort font size attribute list...
                fontSizeList.Sort(delegate(AttributeObject p1, AttributeObject p2) { return p1.AttributeType.CompareTo(p2.AttributeType); });

                // Sizes are sorted as text, not as numbers, so '10' is placed before '8'.
                foreach (AttributeObject obj in fontSizeList)
                {
                    XMLBTNObjects = XMLBTNObjects + ("<button " + (BuildAttribute("id", "btn" + obj.AttributeName + obj.AttributeType.Replace(" ", ""))
                        + (" " + (BuildAttribute("label", obj.AttributeType)
                        + (" " + (BuildAttribute("tag", (obj.AttributeName + ("|" + obj.AttributeType))) + (" " +
                        (BuildAttribute("onAction", "OnSelectAttributeObjects") + (" " + (BuildAttribute("imageMso", obj.ImageName) + "/>"))))))))));

                }

                XMLBTNObjects = XMLBTNObjects + ("<menuSeparator  " + (BuildAttribute("id", "spColor") + (" " + (BuildAttribute("title", "Color") + "/>"))));

                //Sort font color attribute list...
                fontColorList.Sort(delegate(AttributeObject p1, AttributeObject p2) { return p1.AttributeType.CompareTo(p2.AttributeType); });

                // Color values are the decimal RGB integer as text, so pure red (RGB 255) is
                // '255', and these also sort as text. Every color button is labelled 'Color' and
                // takes its image from the OnGetImage callback instead of an imageMso, so the
                // buttons differ by that image and by their id and tag.
                foreach (AttributeObject obj in fontColorList)
                {
                    XMLBTNObjects = XMLBTNObjects + ("<button " + (BuildAttribute("id", "btn" + obj.AttributeName + obj.AttributeType.Replace(" ", ""))
                        + (" " + (BuildAttribute("label", "Color")
                        + (" " + (BuildAttribute("tag", (obj.AttributeName + ("|" + obj.AttributeType))) + (" " +
                        (BuildAttribute("onAction", "OnSelectAttributeObjects") + (" " + (BuildAttribute("getImage", "OnGetImage") + "/>"))))))))));

                }

                XMLBTNObjects = XMLBTNObjects + ("<menuSeparator  " + (BuildAttribute("id", "spAttributes") + (" " + (BuildAttribute("title", "Attributes") + "/>"))));

                //Sort fonts attribute list...
                fontAttributesList.Sort(delegate(AttributeObject p1, AttributeObject p2) { return p1.AttributeName.CompareTo(p2.AttributeName); });
                  
                // Style flags sort by AttributeName and repeat the name on both sides of the tag,
                // as in 'Bold|Bold', so the handler can split every tag the same way. Their id has
                // no value part, as in 'btnBold'.
                foreach (AttributeObject obj in fontAttributesList)
                {
                    XMLBTNObjects = XMLBTNObjects + ("<button " + (BuildAttribute("id", "btn" + obj.AttributeName.Replace(" ", "")) + (" " + (BuildAttribute("label", obj.AttributeName) + (" " 
                        + (BuildAttribute("tag", (obj.AttributeName + ("|" + obj.AttributeName))) + (" " + (BuildAttribute("onAction", "OnSelectAttributeObjects") + (" " + (BuildAttribute("imageMso", obj.ImageName) + "/>"))))))))));
                }

                return XMLBTNObjects;
            }
            catch (ArgumentException ae)
            {
                MessageBox.Show(ae.Message);
                return string.Empty;
            }
        }

        /// <summary>
        /// Walks textRange one character at a time and records the distinct font names, sizes and
        /// RGB colors as strings, plus one entry per style flag that any character has. Characters
        /// is 1-based, hence i + 1. A flag counts only when it is exactly msoTrue, so false and
        /// mixed states add nothing. An empty range leaves all four lists untouched.
        /// </summary>
        private static void LoadSimilarAttributesLists(TextRange textRange, List<AttributeObject> fontNameList, List<AttributeObject> fontSizeList,
            List<AttributeObject> fontColorList, List<AttributeObject> fontAttributesList)
        {
            for (int i = 0; i < textRange.Length; i++)
            {
                TextRange character = textRange.Characters(i + 1, 1);
                
                // For 'Hi' set in Arial 18 with only 'H' bold, the name and size lists each get
                // one entry, matched twice, and the attribute list gets a single Bold entry.
                AddObject(FontAttributes.FontName, fontNameList, false, character.Font.Name);
                AddObject(FontAttributes.FontSize, fontSizeList, false, character.Font.Size.ToString());
                AddObject(FontAttributes.FontColor, fontColorList, false, character.Font.Color.RGB.ToString());

                if (character.Font.Bold == Microsoft.Office.Core.MsoTriState.msoTrue)
                {
                    AddObject(FontAttributes.Bold, fontAttributesList, true, FontAttributes.Bold.ToString());
                }

                if (character.Font.Italic == Microsoft.Office.Core.MsoTriState.msoTrue)
                {
                    AddObject(FontAttributes.Italic, fontAttributesList, true, FontAttributes.Italic.ToString());
                }

                if (character.Font.Shadow == Microsoft.Office.Core.MsoTriState.msoTrue)
                {
                    AddObject(FontAttributes.Shadow, fontAttributesList, true, FontAttributes.Shadow.ToString());
                }

                if (character.Font.Subscript == Microsoft.Office.Core.MsoTriState.msoTrue)
                {
                    AddObject(FontAttributes.Subscript, fontAttributesList, true, FontAttributes.Subscript.ToString());
                }

                if (character.Font.Superscript == Microsoft.Office.Core.MsoTriState.msoTrue)
                {
                    AddObject(FontAttributes.Superscript, fontAttributesList, true, FontAttributes.Superscript.ToString());
                }
                
                if (character.Font.Underline == Microsoft.Office.Core.MsoTriState.msoTrue)
                {
                    AddObject(FontAttributes.Underline, fontAttributesList, true, FontAttributes.Underline.ToString());
                }

                if (character.Font.Emboss == Microsoft.Office.Core.MsoTriState.msoTrue)
                {
                    AddObject(FontAttributes.Emboss, fontAttributesList, true, FontAttributes.Emboss.ToString());
                }
            }
        }

        /// <summary>
        /// Folds one value into a list. With findName true it matches on AttributeName, which the
        /// style flags use with findString set to the enum name. With findName false it matches on
        /// AttributeType, the stored value. A match bumps AttributeCount; otherwise a new
        /// AttributeObject holding the enum name and findString is appended.
        /// </summary>
        internal static void AddObject(FontAttributes fontAttribute, List<AttributeObject> fontAttributesList, bool findName, string findString)
        {
            AttributeObject attributeObject = null;

            if (fontAttributesList.Count > 0)
            {
                if (findName)
                {
                    attributeObject = fontAttributesList.Find(t => t.AttributeName == findString);
                }
                else
                {
                    attributeObject = fontAttributesList.Find(t => t.AttributeType == findString);
                }
            }

            if (fontAttributesList.Count == 0 || attributeObject == null)
            {
                AttributeObject so = new AttributeObject(fontAttribute.ToString(), findString);
                fontAttributesList.Add(so);
            }
            else
            {
                attributeObject.AttributeCount += 1;
            }
        }

        /// <summary>
        /// Runs a button's action: it takes the shapes of the Slide or Master, splits the control's
        /// Tag at '|' into attribute name and value, and adds every matching top-level shape to the
        /// selection. A tag with no '|' throws IndexOutOfRangeException, which the
        /// ArgumentException handler does not catch.
        /// </summary>
        public static void SelectAttributeObjects(object slideRange, IRibbonControl control)
        {
            try
            {
                Shapes shapes;
                Slide slide;
                Master master;

                if (slideRange is Slide)
                {
                    slide = (Slide)slideRange;
                    shapes = slide.Shapes;
                }
                else
                {
                    master = (Master)slideRange;
                    shapes = master.Shapes;
                }

                string tag = control.Tag;
                string attrName = tag.Split('|')[0];
                string attrType = tag.Split('|')[1];

                SelectSimilarShapes(shapes, attrName, attrType, 0);
            }
            catch (ArgumentException ae)
            {
                MessageBox.Show(ae.Message);
            }
        }

        /// <summary>
        /// With groupId 0, every top-level shape is checked. Any other value checks only the
        /// members of the group with that Id, and all other shapes are ignored. Matches are added
        /// to the selection, never removed from it.
        /// </summary>
        public static void SelectSimilarShapes(Shapes shapes, string attrName, string attrType, int groupId)
        {
            foreach (Shape shape in shapes)
            {
                if (groupId == 0)
                {
                    SelectMatchingShapes(attrName, attrType, shape);
                }
                else
                {
                    if (shape.Type == MsoShapeType.msoGroup && shape.Id == groupId)
                    {
                        GroupShapes groupShapes = shape.GroupItems;
                        foreach (Shape groupShape in groupShapes)
                        {
                            SelectMatchingShapes(attrName, attrType, groupShape);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds shape to the selection as soon as one character has the requested attribute, then
        /// stops scanning. attrName picks which test runs, and an unknown name matches nothing.
        /// Shapes without a text frame or without text are skipped.
        /// </summary>
        static void SelectMatchingShapes(string attrName, string attrType, Shape shape)
        {
            if (shape.HasTextFrame == MsoTriState.msoTrue)
            {
                if (shape.TextFrame.HasText == MsoTriState.msoTrue)
                {
                    for (int i = 0; i < shape.TextFrame.TextRange.Length; i++)
                    {
                        TextRange character = shape.TextFrame.TextRange.Characters(i + 1, 1);

                        // Values are compared as the same strings LoadSimilarAttributesLists
                        // stored: size through the float's ToString and color through the RGB
                        // integer's ToString. Both sides must be produced the same way for a
                        // match.
                        if (attrName == FontAttributes.FontName.ToString() && character.Font.Name == attrType)
                        {
                            shape.Select(MsoTriState.msoFalse);
                            break;
                        }

                        if (attrName == FontAttributes.FontSize.ToString())
                        {
                            if (character.Font.Size.ToString() == attrType)
                            {
                                shape.Select(MsoTriState.msoFalse);
                                break;
                            }
                        }

                        if (attrName == FontAttributes.FontColor.ToString())
                        {
                            if (character.Font.Color.RGB.ToString() == attrType)
                            {
                                shape.Select(MsoTriState.msoFalse);
                                break;
                            }
                        }

                        // Style flags ignore attrType and need the character's state to be exactly
                        // msoTrue.
                        if (attrName == FontAttributes.Bold.ToString())
                        {
                            if (character.Font.Bold == MsoTriState.msoTrue)
                            {
                                shape.Select(MsoTriState.msoFalse);
                                break;
                            }
                        }

                        if (attrName == FontAttributes.Emboss.ToString())
                        {
                            if (character.Font.Emboss == MsoTriState.msoTrue)
                            {
                                shape.Select(MsoTriState.msoFalse);
                                break;
                            }
                        }

                        if (attrName == FontAttributes.Italic.ToString())
                        {
                            if (character.Font.Italic == MsoTriState.msoTrue)
                            {
                                shape.Select(MsoTriState.msoFalse);
                                break;
                            }
                        }

                        if (attrName == FontAttributes.Shadow.ToString())
                        {
                            if (character.Font.Shadow == MsoTriState.msoTrue)
                            {
                                shape.Select(MsoTriState.msoFalse);
                                break;
                            }
                        }

                        if (attrName == FontAttributes.Subscript.ToString())
                        {
                            if (character.Font.Subscript == MsoTriState.msoTrue)
                            {
                                shape.Select(MsoTriState.msoFalse);
                                break;
                            }
                        }

                        if (attrName == FontAttributes.Superscript.ToString())
                        {
                            if (character.Font.Superscript == MsoTriState.msoTrue)
                            {
                                shape.Select(MsoTriState.msoFalse);
                                break;
                            }
                        }

                        if (attrName == FontAttributes.Underline.ToString())
                        {
                            if (character.Font.Underline == MsoTriState.msoTrue)
                            {
                                shape.Select(MsoTriState.msoFalse);
                                break;
                            }
                        }
                    }
                }
            }     
        }

        /// <summary>
        /// Resolves the current Slide or Master through GetViewType and GetActiveSlide and returns
        /// its Shapes. It returns null whenever GetActiveSlide gives null, such as in slide sorter
        /// view or an empty presentation.
        /// </summary>
        public static Shapes GetShapes(Application application)
        {
            object slideObj = OfficeUtils.GetActiveSlide(application, OfficeUtils.GetViewType(application));

            if (slideObj != null)
            {
                Shapes shapes;

                if (slideObj is Slide)
                {
                    Slide slide = (Slide)slideObj;
                    shapes = slide.Shapes;
                }
                else
                {
                    Master master = (Master)slideObj;
                    shapes = master.Shapes;
                }
                return shapes;
            }

            return null;
        }

        /// <summary>
        /// Counts the shapes SelectSimilarShapes would select for the same arguments, using the
        /// same groupId rule. Each shape adds at most 1 because TotalSimilarShapes stops at its
        /// first matching character.
        /// </summary>
        public static int GetSimilarShapesTotal(Shapes shapes, string attrName, string attrType, int groupId)
        {
            int total = 0;

            foreach (Shape shape in shapes)
            {
                if (groupId == 0)
                {
                    total += TotalSimilarShapes(attrName, attrType, shape);
                }
                else
                {
                    if (shape.Type == MsoShapeType.msoGroup && shape.Id == groupId)
                    {
                        GroupShapes groupShapes = shape.GroupItems;
                        foreach (Shape groupShape in groupShapes)
                        {
                            total += TotalSimilarShapes(attrName, attrType, groupShape);
                        }
                    }
                }
            }

            return total;

        }

        /// <summary>
        /// Returns 1 if any character of the shape's text has the requested attribute, and 0
        /// otherwise. Its tests mirror SelectMatchingShapes, so the two must change together for
        /// counts to agree with selections. For example, three text boxes, two containing a bold
        /// word, give a total of 2 for 'Bold'.
        /// </summary>
        static int TotalSimilarShapes(string attrName, string attrType, Shape shape)
        {
            int total = 0;
            
            if (shape.HasTextFrame == MsoTriState.msoTrue)
            {
                if (shape.TextFrame.HasText == MsoTriState.msoTrue)
                {
                    for (int i = 0; i < shape.TextFrame.TextRange.Length; i++)
                    {
                        TextRange character = shape.TextFrame.TextRange.Characters(i + 1, 1);

                        if (attrName == FontAttributes.FontName.ToString() && character.Font.Name == attrType)
                        {
                            total++;
                            break;
                        }

                        if (attrName == FontAttributes.FontSize.ToString())
                        {
                            if (character.Font.Size.ToString() == attrType)
                            {
                                total++;
                                break;
                            }
                        }

                        if (attrName == FontAttributes.FontColor.ToString())
                        {
                            if (character.Font.Color.RGB.ToString() == attrType)
                            {
                                total++;
                                break;
                            }
                        }

                        if (attrName == FontAttributes.Bold.ToString())
                        {
                            if (character.Font.Bold == MsoTriState.msoTrue)
                            {
                                total++;
                                break;
                            }
                        }

                        if (attrName == FontAttributes.Emboss.ToString())
                        {
                            if (character.Font.Emboss == MsoTriState.msoTrue)
                            {
                                total++;
                                break;
                            }
                        }

                        if (attrName == FontAttributes.Italic.ToString())
                        {
                            if (character.Font.Italic == MsoTriState.msoTrue)
                            {
                                total++;
                                break;
                            }
                        }

                        if (attrName == FontAttributes.Shadow.ToString())
                        {
                            if (character.Font.Shadow == MsoTriState.msoTrue)
                            {
                                total++;
                                break;
                            }
                        }

                        if (attrName == FontAttributes.Subscript.ToString())
                        {
                            if (character.Font.Subscript == MsoTriState.msoTrue)
                            {
                                total++;
                                break;
                            }
                        }

                        if (attrName == FontAttributes.Superscript.ToString())
                        {
                            if (character.Font.Superscript == MsoTriState.msoTrue)
                            {
                                total++;
                                break;
                            }
                        }

                        if (attrName == FontAttributes.Underline.ToString())
                        {
                            if (character.Font.Underline == MsoTriState.msoTrue)
                            {
                                total++;
                                break;
                            }
                        }
                    }
                }
            }

            return total;
        }

        /// <summary>
        /// Marks or unmarks shapes of one kind with the tag SELOBJ=Y, adding each marked shape to
        /// the selection so RefreshSelection can rebuild it later. With allGroupShapes, it matches
        /// members of group groupId by their prefix-stripped type name. Otherwise a top-level group
        /// matches when its Name equals shapeType ignoring spaces, and any other shape matches by
        /// its prefix-stripped type name.
        /// </summary>
        public static void AssignTags(object slideRange, string shapeType, bool addTags, bool allGroupShapes, int groupId)
        {
            try
            {
                Shapes shapes;
                Slide slide;
                Master master;

                if (slideRange is Slide)
                {
                    slide = (Slide)slideRange;
                    shapes = slide.Shapes;
                }
                else
                {
                    master = (Master)slideRange;
                    shapes = master.Shapes;
                }

                foreach (Shape shape in shapes)
                {
                    if (allGroupShapes)
                    {
                        if (shape.Type == MsoShapeType.msoGroup &&
                            shape.Id == groupId)
                        {
                            GroupShapes groupShapes = shape.GroupItems;
                            foreach (Shape groupShape in groupShapes)
                            {
                                // Substring(3) drops the 'mso' prefix, so shapeType 'Picture'
                                // matches msoPicture, the same key AddShapeObject builds.
                                if (groupShape.Type.ToString().Substring(3) == shapeType)
                                {
                                    if (addTags)
                                    {
                                        groupShape.Tags.Add("SELOBJ", "Y");
                                        groupShape.Select(MsoTriState.msoFalse);
                                    }
                                    else
                                    {
                                        groupShape.Tags.Delete("SELOBJ");
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        if (shape.Type.ToString() == "msoGroup")
                        {
                            String shapeId = shape.Id.ToString();
                            // Spaces are removed on both sides, so shapeType 'LogoBlock' matches a
                            // group named 'Logo Block'.
                            if (shape.Name.Replace(" ", "") == shapeType.Replace(" ", ""))
                            {
                                if (addTags)
                                {
                                    shape.Tags.Add("SELOBJ", "Y");
                                    shape.Select(MsoTriState.msoFalse);
                                }
                                else
                                {
                                    shape.Tags.Delete("SELOBJ");
                                }
                            }
                        }
                        else
                        {
                            if (shape.Type.ToString().Substring(3) == shapeType)
                            {
                                if (addTags)
                                {
                                    shape.Tags.Add("SELOBJ", "Y");
                                    shape.Select(MsoTriState.msoFalse);
                                }
                                else
                                {
                                    shape.Tags.Delete("SELOBJ");
                                }
                            }
                        }
                    }
                }
            }
            catch (ArgumentException ae)
            {
                MessageBox.Show(ae.Message);
            }
        }

        /// <summary>
        /// Clears the selection, then reselects every shape whose SELOBJ tag is 'Y': top-level
        /// shapes normally, or only members of group groupId when groupsOnly is set. Any exception
        /// is shown in a message box and swallowed, leaving whatever was selected up to that point.
        /// </summary>
        internal static void RefreshSelection(Application application, bool groupsOnly, int groupId)
        {
            try
            {
                // Unselecting first makes the tags the only source of the new selection.
                application.ActiveWindow.Selection.Unselect();

                int i = 0;
                foreach (Shape shape in application.ActiveWindow.Selection.SlideRange.Shapes)
                {
                    i++;
                    if (!groupsOnly)
                    {
                        if ((string)shape.Tags["SELOBJ"] == "Y")
                        {
                            shape.Select(MsoTriState.msoFalse);
                        }
                    }
                    else
                    {
                        if (shape.Type == MsoShapeType.msoGroup)
                        {
                            if (shape.Id == groupId)
                            {
                                GroupShapes groupShapes = shape.GroupItems;
                                foreach (Shape groupShape in groupShapes)
                                {
                                    if ((string)groupShape.Tags["SELOBJ"] == "Y")
                                    {
                                        groupShape.Select(MsoTriState.msoFalse);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Selects every shape on the slide that was not selected before. The current shapes are
        /// marked SEL=Y first because the selection is lost at Unselect. Unmarked shapes then get
        /// SELOBJ=Y and are selected, while marked shapes lose both SEL and SELOBJ. For example,
        /// with A selected among A, B and C, B and C end up selected and tagged, and A's tags are
        /// cleared.
        /// </summary>
        public static void InvertSelection(Application application)
        {
            foreach (Shape shape in application.ActiveWindow.Selection.ShapeRange)
            {
                shape.Tags.Add("SEL", "Y");
            }
            
            application.ActiveWindow.Selection.Unselect();

            foreach (Shape shape in application.ActiveWindow.Selection.SlideRange.Shapes)
            {
                if ((string)shape.Tags["SEL"] != "Y")
                {
                    shape.Tags.Add("SELOBJ", "Y");
                    shape.Select(MsoTriState.msoFalse);
                }
                else
                {
                    shape.Tags.Delete("SEL");
                    shape.Tags.Delete("SELOBJ");
                }
            }
        }

        /// <summary>
        /// Returns the first open form whose runtime type equals FormType, or null. Forms of other
        /// types are passed over.
        /// </summary>
        public static SelectObjectsForm IsFormAlreadyOpen(Type FormType)
        {
            foreach (Form f in System.Windows.Forms.Application.OpenForms)
            {
                if (f.GetType() == FormType)
                    return f as SelectObjectsForm;
            }
            return null;
        }

        /// <summary>
        /// Uses the same scan as IsFormAlreadyOpen, returning the first open form of exactly
        /// FormType cast to SelectSimilarForm. If FormType is some other form type, the cast yields
        /// null even when such a form is open.
        /// </summary>
        public static SelectSimilarForm IsSimilarFormAlreadyOpen(Type FormType)
        {
            foreach (Form f in System.Windows.Forms.Application.OpenForms)
            {
                if (f.GetType() == FormType)
                    return f as SelectSimilarForm;
            }
            return null;
        }

        /// <summary>
        /// With hideSelection true, each selected shape is hidden and tagged HIDE=Y. With false,
        /// every shape on the slide tagged HIDE is made visible again, added to the selection,
        /// tagged SELOBJ=Y so RefreshSelection keeps it, and loses its HIDE tag. Only tagged shapes
        /// are restored, so shapes hidden by other means stay hidden.
        /// </summary>
        internal static void HideSelection(Application application, bool hideSelection)
        {
            if (hideSelection)
            {
                foreach (Shape shape in application.ActiveWindow.Selection.ShapeRange)
                {
                    if (hideSelection)
                    {
                        shape.Visible = MsoTriState.msoFalse;
                        shape.Tags.Add("HIDE", "Y");
                    }
                }
            }
            else
            {
                foreach (Shape shape in application.ActiveWindow.Selection.SlideRange.Shapes)
                {
                    if ((string)shape.Tags["HIDE"] == "Y")
                    {
                        shape.Visible = MsoTriState.msoTrue;
                        shape.Select(MsoTriState.msoFalse);
                        shape.Tags.Add("SELOBJ", "Y");
                        shape.Tags.Delete("HIDE");
                    }
                }
            }
        }

        /// <summary>
        /// Adds each shape on the selection's slide to the current selection without setting any
        /// tag.
        /// </summary>
        internal static void SelectAllShapes(Application application)
        {
            foreach (Shape shape in application.ActiveWindow.Selection.SlideRange.Shapes)
            {
                shape.Select(MsoTriState.msoFalse);
            }
        }

        /// <summary>
        /// Reports whether the selection holds shapes of obj's kind and, through numberSelected,
        /// how many. Only shape or text selections are examined; anything else returns false with
        /// 0. obj.ShapeType is compared with the full enum name such as 'msoPicture', unlike the
        /// prefix-stripped keys used by AddShapeObject.
        /// </summary>
        public static bool IsChecked(Application application, ShapeObject obj, out int numberSelected, bool group)
        {
            bool boolSelected = false;
            numberSelected = 0;

            if (application.ActiveWindow.Selection.Type == PpSelectionType.ppSelectionShapes
                || application.ActiveWindow.Selection.Type == PpSelectionType.ppSelectionText)
            {
                foreach (Shape shape in application.ActiveWindow.Selection.ShapeRange)
                {
                    // With group false, a selected group counts only if its Id equals obj.GroupId,
                    // while any other shape of the right type always counts. For example, two
                    // selected pictures against an 'msoPicture' entry give true and 2.
                    if (shape.Type.ToString() == obj.ShapeType && group == false)
                    {
                        if (shape.Type == MsoShapeType.msoGroup && shape.Id == obj.GroupId
                            || shape.Type != MsoShapeType.msoGroup)
                        {
                            boolSelected = true;
                            numberSelected = numberSelected + 1;
                        }
                    }
                    else
                    {
                        if (shape.Type == MsoShapeType.msoGroup)
                        {
                            // With group true, a selected group whose Id equals obj.GroupId
                            // contributes every member of the matching type, whether or not that
                            // member was selected on its own.
                            if (group && shape.Id == obj.GroupId)
                            {
                                GroupShapes groupShapes = shape.GroupItems;
                                foreach (Shape groupShape in groupShapes)
                                {
                                    if (groupShape.Type.ToString() == obj.ShapeType)
                                    {
                                        boolSelected = true;
                                        numberSelected = numberSelected + 1;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return boolSelected;
        }

        /// <summary>
        /// Counts shapes of one prefix-stripped type on the slide of the selection. With groupShape
        /// true, only members of group groupId are counted. Otherwise top-level shapes of that type
        /// are counted, and a group, whose key is 'Group', counts only when its Id equals groupId.
        /// For example, three top-level pictures with shapeName 'Picture' give 3.
        /// </summary>
        public static int GetShapeTotal(Application application, string shapeName, bool groupShape, int groupId)
        {        
            //Get the total number of shapes in the current selected slide
            int totalShapes = 0;

            foreach (Shape shape in application.ActiveWindow.Selection.SlideRange.Shapes)
            {
                if (groupShape)
                {
                    if (shape.Type == MsoShapeType.msoGroup && shape.Id == groupId)
                    {
                        GroupShapes groupShapes = shape.GroupItems;
                        foreach (Shape groupItem in groupShapes)
                        {
                            if (groupItem.Type.ToString().Substring(3) == shapeName)
                            {
                                totalShapes = totalShapes + 1;
                            }
                        }
                    }
                }
                else
                {
                    if (shape.Type.ToString().Substring(3) == shapeName)
                    {
                        if (shape.Type == MsoShapeType.msoGroup && shape.Id == groupId)
                        {
                            totalShapes = totalShapes + 1;
                        }

                        if (shape.Type != MsoShapeType.msoGroup)
                        {
                            totalShapes = totalShapes + 1;
                        }
                    }
                    else
                    {
                        if (shape.Type == MsoShapeType.msoGroup)
                        {
                            if (groupShape)
                            {
                                GroupShapes groupShapes = shape.GroupItems;
                                foreach (Shape groupItem in groupShapes)
                                {
                                    if (groupItem.Type.ToString().Substring(3) == shapeName)
                                    {
                                        totalShapes = totalShapes + 1;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return totalShapes;
        }

        /// <summary>
        /// Opens the modeless similar-format dialog for the first selected shape. Its whole text is
        /// scanned into font name, size, color and style lists, and the current slide's groups and
        /// group members are loaded alongside. No exceptions are caught here, so a selection
        /// without shapes or a shape without a text frame throws to the caller.
        /// </summary>
        public static void OpenSelectSimilarForm(Application application)
        {
            Shape shape = application.ActiveWindow.Selection.ShapeRange[1];

            // Get the text in the Shape and convert it to a TextRange object.
            TextRange character = shape.TextFrame.TextRange;

            List<AttributeObject> fontAttributesList = new List<AttributeObject>();
            List<AttributeObject> fontNameList = new List<AttributeObject>();
            List<AttributeObject> fontSizeList = new List<AttributeObject>();
            List<AttributeObject> fontColorList = new List<AttributeObject>();
   
            LoadSimilarAttributesLists(character, fontNameList, fontSizeList,
            fontColorList, fontAttributesList);

            object slideObj = OfficeUtils.GetActiveSlide(application, OfficeUtils.GetViewType(application));
            // loadFromSimilar makes this list hold only groups, keyed by name. The next list holds
            // the members of every group, keyed by type and group Id.
            List<ShapeObject> shapeList = LoadShapeObjects(slideObj, true, true);
            List<ShapeObject> GroupedShapeList = LoadShapeObjects(slideObj, true, false);
            
            //Open form...
            SelectSimilarForm form = new SelectSimilarForm(application, fontNameList, fontSizeList, fontColorList, fontAttributesList, shapeList, GroupedShapeList);
            form.Show();
        }

        /// <summary>
        /// Registeres this product or uses the trial period...
        /// </summary>
        /// <returns>true if successful</returns>
        public static bool RegisteredProduct()
        {
            return Privolix.PowerPoint.RegisterProduct.FormRegister.ShowRegistrationForm();
        }

        /// <summary>
        /// Displays the Nag form...
        /// </summary>
        /// <param name="numberOfDaysRemaining">The number of days remaining in your trial period.</param>
        /// <returns>Returns true if the OK button is pressed...</returns>
        public static bool ShowNagForm(int numberOfDaysRemaining)
        {
            return Privolix.PowerPoint.RegisterProduct.WinForms.FormNag.ShowNag(numberOfDaysRemaining);
        }

        /// <summary>
        /// Displays a default message about your time being expired
        /// </summary>
        /// <returns>true if the form is confirmed by the user</returns>
        public static bool ShowExpiredNag()
        {
            return Privolix.PowerPoint.RegisterProduct.WinForms.FormNag.ShowExpiredNag();
        }

        /// <summary>
        /// Displays a default message about your no uses remaining.
        /// </summary>
        /// <returns>true if the form is confirmed by the user</returns>
        public static bool ShowNoUsesNag()
        {
            return Privolix.PowerPoint.RegisterProduct.WinForms.FormNag.ShowNoUsesRemainingNag();
        }

        /// <summary>
        /// Starts a new, visible Word instance with a blank document and walks the presentation's
        /// slides, copying each one to the clipboard. Missing.Value fills Word's optional
        /// by-reference parameters. The Word instance is left running for the user, and Activate
        /// brings the document forward at the end.
        /// </summary>
        public static void PublishToWord(Application application)
        {
            object oMissing = System.Reflection.Missing.Value;
            Microsoft.Office.Interop.Word.ApplicationClass oWord = new Microsoft.Office.Interop.Word.ApplicationClass();

            oWord.Visible = true;

            Microsoft.Office.Interop.Word.Document oDoc = oWord.Documents.Add(ref oMissing, ref oMissing, ref oMissing, ref oMissing);

            foreach (Slide slide in application.ActivePresentation.Slides)
            {
                slide.Copy();

                // This step runs only when the copy put a bitmap on the clipboard. Each time, a
                // two-row, three-column table is added at the empty range at the document's start.
                if (Clipboard.GetDataObject().GetDataPresent(DataFormats.Bitmap))
                {
                    object start = 0;
                    object end = 0;

                    Microsoft.Office.Interop.Word.Range oRng = oDoc.Range(ref start, ref end);
                    oDoc.Tables.Add(oRng, 2, 3, ref oMissing, ref oMissing);
                    oDoc.Tables[1].Cell(1, 2);
                }
            }
            oDoc.Activate();
        }

    }
}
