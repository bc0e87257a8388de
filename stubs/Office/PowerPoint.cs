// Stand-in for PowerPoint's object model (Microsoft.Office.Interop.PowerPoint), which is not
// here: an in-memory presentation with slides and a master, shapes with types, names, ids,
// groups, tags, visibility and text with a font per character, and one window with its
// selection, view and panes. Only the members the add-in calls, plus the few a host needs to
// build a presentation.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.PowerPoint
{
    public enum PpViewType
    {
        ppViewSlide = 1,
        ppViewSlideMaster = 2,
        ppViewNotesPage = 3,
        ppViewHandoutMaster = 4,
        ppViewNotesMaster = 5,
        ppViewOutline = 6,
        ppViewSlideSorter = 7,
        ppViewTitleMaster = 8,
        ppViewNormal = 9,
        ppViewThumbnails = 11
    }

    public enum PpSelectionType
    {
        ppSelectionNone = 0,
        ppSelectionSlides = 1,
        ppSelectionShapes = 2,
        ppSelectionText = 3
    }

    public enum PpSlideLayout
    {
        ppLayoutText = 2,
        ppLayoutBlank = 12,
        ppLayoutPictureWithCaption = 30
    }

    /// <summary>The application: one presentation shown in one window.</summary>
    public class Application
    {
        private readonly DocumentWindows m_Windows = new DocumentWindows();

        public Application(Presentation presentation)
        {
            this.ActivePresentation = presentation;
            presentation.Window = new DocumentWindow(presentation);
            presentation.Window.SlideIndex = presentation.Slides.Count > 0 ? 1 : 0;
            this.m_Windows.Add(presentation.Window);
        }

        public Presentation ActivePresentation { get; private set; }

        public DocumentWindow ActiveWindow
        {
            get { return this.m_Windows[1]; }
        }

        public DocumentWindows Windows
        {
            get { return this.m_Windows; }
        }
    }

    /// <summary>Collections of the object model are numbered from 1.</summary>
    public class Collection<T> : IEnumerable
    {
        protected readonly List<T> Items = new List<T>();

        public int Count
        {
            get { return this.Items.Count; }
        }

        public T this[int index]
        {
            get { return this.Items[index - 1]; }
        }

        public IEnumerator GetEnumerator()
        {
            return this.Items.ToList().GetEnumerator();
        }

        internal void Add(T item)
        {
            this.Items.Add(item);
        }
    }

    public class DocumentWindows : Collection<DocumentWindow>
    {
    }

    public class DocumentWindow
    {
        private readonly Collection<Pane> m_Panes = new Collection<Pane>();

        internal DocumentWindow(Presentation presentation)
        {
            this.Presentation = presentation;
            this.Selection = new Selection(this);
            this.View = new View(this);
            this.m_Panes.Add(new Pane(PpViewType.ppViewThumbnails));
            this.m_Panes.Add(new Pane(PpViewType.ppViewSlide));
            this.m_Panes.Add(new Pane(PpViewType.ppViewNotesPage));
        }

        internal Presentation Presentation { get; private set; }

        public Selection Selection { get; private set; }

        public View View { get; private set; }

        public Collection<Pane> Panes
        {
            get { return this.m_Panes; }
        }

        /// <summary>The slide shown, numbered from 1; 0 when the presentation has none.</summary>
        internal int SlideIndex { get; set; }
    }

    public class Pane
    {
        internal Pane(PpViewType viewType)
        {
            this.ViewType = viewType;
        }

        public PpViewType ViewType { get; set; }
    }

    public class View
    {
        private readonly DocumentWindow m_Window;

        internal View(DocumentWindow window)
        {
            this.m_Window = window;
            this.Type = PpViewType.ppViewNormal;
        }

        public PpViewType Type { get; set; }

        /// <summary>The slide shown, or the master in a master view.</summary>
        public object Slide
        {
            get
            {
                if (this.Type == PpViewType.ppViewSlideMaster || this.Type == PpViewType.ppViewTitleMaster)
                {
                    return this.m_Window.Presentation.SlideMaster;
                }
                return this.m_Window.SlideIndex == 0 ? null : this.m_Window.Presentation.Slides[this.m_Window.SlideIndex];
            }
        }

        /// <summary>
        /// Pastes the clipboard onto the slide shown: a picture as a picture shape, text as a
        /// text box.
        /// </summary>
        public void Paste()
        {
            Shapes shapes = ((Slide)this.Slide).Shapes;
            Shape pasted;
            // Mono says another program's text is an image too, and then gives no image.
            Image image = Clipboard.ContainsImage() ? Clipboard.GetImage() : null;
            if (image != null)
            {
                pasted = shapes.Add(MsoShapeType.msoPicture, null, 0, 0, image.Width, image.Height);
            }
            else if (Clipboard.ContainsText())
            {
                pasted = shapes.Add(MsoShapeType.msoTextBox, null, 0, 0, 200, 50);
                pasted.TextFrame.TextRange.Text = Clipboard.GetText();
            }
            else
            {
                // An empty clipboard throws InvalidOperationException in this stub. PowerPoint
                // raises a COM error there instead. Either way, nothing is pasted and nothing is
                // selected.
                throw new InvalidOperationException("The clipboard is empty.");
            }
            pasted.Select(MsoTriState.msoTrue);
        }
    }

    /// <summary>The window's selection: the slide shown and the shapes selected on it.</summary>
    public class Selection
    {
        private readonly DocumentWindow m_Window;
        private readonly ShapeRange m_ShapeRange = new ShapeRange();

        internal Selection(DocumentWindow window)
        {
            this.m_Window = window;
        }

        public PpSelectionType Type
        {
            get
            {
                if (this.m_ShapeRange.Count > 0)
                {
                    return PpSelectionType.ppSelectionShapes;
                }
                return this.m_Window.SlideIndex > 0 ? PpSelectionType.ppSelectionSlides : PpSelectionType.ppSelectionNone;
            }
        }

        public ShapeRange ShapeRange
        {
            get { return this.m_ShapeRange; }
        }

        public SlideRange SlideRange
        {
            get { return new SlideRange(this.m_Window); }
        }

        public void Unselect()
        {
            this.m_ShapeRange.Clear();
        }

        internal void Select(Shape shape, bool replace)
        {
            if (replace)
            {
                this.m_ShapeRange.Clear();
            }
            if (!this.m_ShapeRange.Contains(shape))
            {
                this.m_ShapeRange.Add(shape);
            }
        }
    }

    public class ShapeRange : Collection<Shape>
    {
        internal void Clear()
        {
            this.Items.Clear();
        }

        internal bool Contains(Shape shape)
        {
            return this.Items.Contains(shape);
        }
    }

    /// <summary>The slide shown in the window.</summary>
    public class SlideRange
    {
        private readonly DocumentWindow m_Window;

        internal SlideRange(DocumentWindow window)
        {
            this.m_Window = window;
        }

        public int SlideIndex
        {
            get { return this.m_Window.SlideIndex; }
        }

        public Shapes Shapes
        {
            get { return this[1].Shapes; }
        }

        public Slide this[int index]
        {
            get { return this.m_Window.Presentation.Slides[this.m_Window.SlideIndex + index - 1]; }
        }
    }

    public class Presentation
    {
        private readonly Slides m_Slides;

        public Presentation()
        {
            this.m_Slides = new Slides(this);
            this.SlideMaster = new Master(this);
        }

        public Slides Slides
        {
            get { return this.m_Slides; }
        }

        public Master SlideMaster { get; private set; }

        /// <summary>The window showing the presentation, once an application has one.</summary>
        internal DocumentWindow Window { get; set; }

        private int m_LastShapeId;

        internal int NextShapeId()
        {
            return ++this.m_LastShapeId;
        }
    }

    public class Slides : Collection<Slide>
    {
        private readonly Presentation m_Presentation;

        internal Slides(Presentation presentation)
        {
            this.m_Presentation = presentation;
        }

        /// <summary>Adds a slide at the index with the layout's placeholders.</summary>
        public Slide Add(int Index, PpSlideLayout Layout)
        {
            Slide slide = new Slide(this.m_Presentation);
            this.Items.Insert(Index - 1, slide);
            if (Layout == PpSlideLayout.ppLayoutPictureWithCaption)
            {
                slide.Shapes.Add(MsoShapeType.msoPlaceholder, "Title", 60, 40, 600, 60);
                slide.Shapes.Add(MsoShapeType.msoPlaceholder, "Picture Placeholder", 60, 110, 600, 340);
                slide.Shapes.Add(MsoShapeType.msoPlaceholder, "Text Placeholder", 60, 460, 600, 60);
            }
            else if (Layout == PpSlideLayout.ppLayoutText)
            {
                slide.Shapes.Add(MsoShapeType.msoPlaceholder, "Title", 60, 40, 600, 60);
                slide.Shapes.Add(MsoShapeType.msoPlaceholder, "Text Placeholder", 60, 110, 600, 400);
            }
            return slide;
        }

        internal void Remove(Slide slide)
        {
            this.Items.Remove(slide);
        }

        internal int IndexOf(Slide slide)
        {
            return this.Items.IndexOf(slide) + 1;
        }
    }

    public class Slide
    {
        private readonly Presentation m_Presentation;

        internal Slide(Presentation presentation)
        {
            this.m_Presentation = presentation;
            this.Shapes = new Shapes(presentation, this);
        }

        public Shapes Shapes { get; private set; }

        public int SlideIndex
        {
            get { return this.m_Presentation.Slides.IndexOf(this); }
        }

        /// <summary>Shows the slide in the window.</summary>
        public void Select()
        {
            DocumentWindow window = this.m_Presentation.Window;
            window.Selection.Unselect();
            window.SlideIndex = this.SlideIndex;
        }

        public void Delete()
        {
            DocumentWindow window = this.m_Presentation.Window;
            int index = this.SlideIndex;
            this.m_Presentation.Slides.Remove(this);
            if (window != null && window.SlideIndex >= index)
            {
                window.SlideIndex = Math.Min(Math.Max(window.SlideIndex - 1, 1), this.m_Presentation.Slides.Count);
            }
        }

        /// <summary>Copies the slide to the clipboard as a picture of its size.</summary>
        public void Copy()
        {
            // This stub copies a blank 720 by 540 bitmap. PowerPoint's Slide.Copy puts the slide
            // itself on the clipboard, so it can be pasted as a slide as well as a picture.
            Clipboard.SetImage(new Bitmap(720, 540));
        }
    }

    public class Master
    {
        internal Master(Presentation presentation)
        {
            this.Shapes = new Shapes(presentation, null);
        }

        public Shapes Shapes { get; private set; }
    }

    public class Shapes : Collection<Shape>
    {
        private readonly Presentation m_Presentation;
        private readonly Slide m_Slide;

        internal Shapes(Presentation presentation, Slide slide)
        {
            this.m_Presentation = presentation;
            this.m_Slide = slide;
        }

        /// <summary>
        /// This stub ignores LinkToFile and SaveWithDocument. It uses Width and Height exactly as
        /// given. PowerPoint instead reads -1 for either of them as the picture's own size in that
        /// dimension.
        /// </summary>
        public Shape AddPicture(string FileName, MsoTriState LinkToFile, MsoTriState SaveWithDocument, float Left, float Top, float Width, float Height)
        {
            // The file is opened only so that a missing or unreadable image fails here, as it
            // would in PowerPoint. The loaded image is disposed straight away, and its pixels are
            // never kept on the shape.
            using (Image.FromFile(FileName))
            {
            }
            return this.Add(MsoShapeType.msoPicture, null, Left, Top, Width, Height);
        }

        /// <summary>
        /// Adds a shape of a type (for a host building a presentation); a shape without a name is
        /// named after its type and id, as PowerPoint names them.
        /// </summary>
        public Shape Add(MsoShapeType type, string name, float left, float top, float width, float height)
        {
            Shape shape = new Shape(this.m_Presentation, type, name, left, top, width, height);
            this.Items.Add(shape);
            return shape;
        }
    }

    public class GroupShapes : Collection<Shape>
    {
        internal new void Add(Shape shape)
        {
            this.Items.Add(shape);
        }
    }

    public class Shape
    {
        private readonly Presentation m_Presentation;
        private readonly GroupShapes m_GroupItems = new GroupShapes();
        private readonly Tags m_Tags = new Tags();
        private readonly TextFrame m_TextFrame = new TextFrame();

        internal Shape(Presentation presentation, MsoShapeType type, string name, float left, float top, float width, float height)
        {
            this.m_Presentation = presentation;
            this.Type = type;
            this.Id = presentation.NextShapeId();
            this.Name = name ?? type.ToString().Substring(3) + " " + this.Id;
            this.Left = left;
            this.Top = top;
            this.Width = width;
            this.Height = height;
            this.Visible = MsoTriState.msoTrue;
            this.LockAspectRatio = MsoTriState.msoFalse;
        }

        public MsoShapeType Type { get; private set; }

        public int Id { get; private set; }

        public string Name { get; set; }

        public float Left { get; set; }

        public float Top { get; set; }

        public float Width { get; set; }

        public float Height { get; set; }

        public MsoTriState Visible { get; set; }

        public MsoTriState LockAspectRatio { get; set; }

        public GroupShapes GroupItems
        {
            get
            {
                if (this.Type != MsoShapeType.msoGroup)
                {
                    // This stub throws InvalidOperationException for any shape that is not a
                    // group. PowerPoint raises a COM error with the same message.
                    throw new InvalidOperationException("This member can only be accessed for a group.");
                }
                return this.m_GroupItems;
            }
        }

        public Tags Tags
        {
            get { return this.m_Tags; }
        }

        public MsoTriState HasTextFrame
        {
            get { return this.Type == MsoShapeType.msoGroup || this.Type == MsoShapeType.msoPicture || this.Type == MsoShapeType.msoLine ? MsoTriState.msoFalse : MsoTriState.msoTrue; }
        }

        public TextFrame TextFrame
        {
            get { return this.m_TextFrame; }
        }

        /// <summary>Adds a shape to this group (for a host building a presentation).</summary>
        public Shape AddToGroup(MsoShapeType type, string name)
        {
            Shape shape = new Shape(this.m_Presentation, type, name, this.Left, this.Top, this.Width, this.Height);
            this.GroupItems.Add(shape);
            return shape;
        }

        /// <summary>Selects the shape, adding it to the selection unless Replace is true.</summary>
        public void Select(MsoTriState Replace)
        {
            this.m_Presentation.Window.Selection.Select(this, Replace == MsoTriState.msoTrue);
        }
    }

    /// <summary>A shape's tags; a missing tag reads as an empty string.</summary>
    public class Tags
    {
        private readonly Dictionary<string, string> m_Tags = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public string this[string Name]
        {
            get
            {
                string value;
                return this.m_Tags.TryGetValue(Name, out value) ? value : string.Empty;
            }
        }

        public int Count
        {
            get { return this.m_Tags.Count; }
        }

        public void Add(string Name, string Value)
        {
            // Names keep the case they were given here, and lookups ignore case. PowerPoint stores
            // tag names in upper case, so ToString shows a name as it was added rather than
            // upper-cased.
            this.m_Tags[Name] = Value;
        }

        public void Delete(string Name)
        {
            this.m_Tags.Remove(Name);
        }

        public override string ToString()
        {
            return string.Join(",", this.m_Tags.Select(tag => tag.Key + "=" + tag.Value));
        }
    }

    public class TextFrame
    {
        private readonly List<char> m_Characters = new List<char>();
        private readonly List<FontData> m_Fonts = new List<FontData>();

        public MsoTriState HasText
        {
            get { return this.m_Characters.Count > 0 ? MsoTriState.msoTrue : MsoTriState.msoFalse; }
        }

        public TextRange TextRange
        {
            get { return new TextRange(this, 0, this.m_Characters.Count); }
        }

        internal List<char> Characters
        {
            get { return this.m_Characters; }
        }

        internal List<FontData> Fonts
        {
            get { return this.m_Fonts; }
        }
    }

    /// <summary>One character's font.</summary>
    internal class FontData
    {
        internal string Name = "Calibri";
        internal float Size = 18;
        internal int Color;
        internal MsoTriState Bold;
        internal MsoTriState Italic;
        internal MsoTriState Shadow;
        internal MsoTriState Subscript;
        internal MsoTriState Superscript;
        internal MsoTriState Underline;
        internal MsoTriState Emboss;

        internal FontData Copy()
        {
            return (FontData)this.MemberwiseClone();
        }
    }

    /// <summary>A run of a shape's text; its font reads the first character's and sets all.</summary>
    public class TextRange
    {
        private readonly TextFrame m_Frame;
        private readonly int m_Start;
        private readonly int m_Length;

        internal TextRange(TextFrame frame, int start, int length)
        {
            this.m_Frame = frame;
            this.m_Start = start;
            this.m_Length = length;
        }

        public int Length
        {
            get { return this.m_Length; }
        }

        public string Text
        {
            get { return new string(this.m_Frame.Characters.GetRange(this.m_Start, this.m_Length).ToArray()); }
            set
            {
                FontData font = this.m_Start < this.m_Frame.Fonts.Count ? this.m_Frame.Fonts[this.m_Start] : new FontData();
                this.m_Frame.Characters.RemoveRange(this.m_Start, this.m_Length);
                this.m_Frame.Fonts.RemoveRange(this.m_Start, this.m_Length);
                this.m_Frame.Characters.InsertRange(this.m_Start, value);
                this.m_Frame.Fonts.InsertRange(this.m_Start, value.Select(c => font.Copy()));
            }
        }

        public Font Font
        {
            get { return new Font(this.m_Frame.Fonts.GetRange(this.m_Start, this.m_Length)); }
        }

        /// <summary>Characters from Start, numbered from 1.</summary>
        public TextRange Characters(int Start, int Length)
        {
            int start = Math.Max(Start, 1) - 1;
            return new TextRange(this.m_Frame, this.m_Start + start, Math.Min(Length, this.m_Length - start));
        }
    }

    public class Font
    {
        private readonly List<FontData> m_Fonts;

        internal Font(List<FontData> fonts)
        {
            this.m_Fonts = fonts;
        }

        private T Get<T>(Func<FontData, T> read)
        {
            // Reading a property gives the first character's value even when the run's characters
            // differ. PowerPoint gives msoTriStateMixed for such a run's on/off properties. For
            // example, if only the first letter of "Ab" is bold, Bold reads msoTrue here.
            return read(this.m_Fonts.Count > 0 ? this.m_Fonts[0] : new FontData());
        }

        private void Set(Action<FontData> write)
        {
            this.m_Fonts.ForEach(write);
        }

        public string Name { get { return this.Get(f => f.Name); } set { this.Set(f => f.Name = value); } }

        public float Size { get { return this.Get(f => f.Size); } set { this.Set(f => f.Size = value); } }

        public ColorFormat Color
        {
            get { return new ColorFormat(this.m_Fonts); }
        }

        public MsoTriState Bold { get { return this.Get(f => f.Bold); } set { this.Set(f => f.Bold = value); } }

        public MsoTriState Italic { get { return this.Get(f => f.Italic); } set { this.Set(f => f.Italic = value); } }

        public MsoTriState Shadow { get { return this.Get(f => f.Shadow); } set { this.Set(f => f.Shadow = value); } }

        public MsoTriState Subscript { get { return this.Get(f => f.Subscript); } set { this.Set(f => f.Subscript = value); } }

        public MsoTriState Superscript { get { return this.Get(f => f.Superscript); } set { this.Set(f => f.Superscript = value); } }

        public MsoTriState Underline { get { return this.Get(f => f.Underline); } set { this.Set(f => f.Underline = value); } }

        public MsoTriState Emboss { get { return this.Get(f => f.Emboss); } set { this.Set(f => f.Emboss = value); } }
    }

    public class ColorFormat
    {
        private readonly List<FontData> m_Fonts;

        internal ColorFormat(List<FontData> fonts)
        {
            this.m_Fonts = fonts;
        }

        public int RGB
        {
            // This stub reads only the first character's colour, or 0 for an empty run. PowerPoint
            // does not report one character's colour for a run whose characters differ.
            get { return this.m_Fonts.Count > 0 ? this.m_Fonts[0].Color : 0; }
            set { this.m_Fonts.ForEach(f => f.Color = value); }
        }
    }
}
