// Stand-in for PowerPoint's part in running the add-in, as PowerPoint is not here. It builds a
// presentation from a file, starts the add-in, takes its ribbon XML and calls Ribbon_Load, then
// presses the controls it is told to: it calls the callback the XML names for the control, with
// the control's id and tag, and prints the slide (selection, tags, visibility) and any menu XML.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using Privolix.PowerPoint.AddIn;

namespace PowerPointHost
{
    /// <summary>A ribbon control as the add-in's callbacks see it.</summary>
    internal sealed class RibbonControl : IRibbonControl
    {
        internal RibbonControl(XElement element)
        {
            this.Id = (string)element.Attribute("id") ?? (string)element.Attribute("idMso");
            this.Tag = (string)element.Attribute("tag");
        }

        public string Id { get; private set; }

        public string Tag { get; private set; }
    }

    /// <summary>Runs the add-in on a presentation.</summary>
    public sealed class Host : IRibbonUI
    {
        private static readonly XNamespace m_CustomUI = "http://schemas.microsoft.com/office/2006/01/customui";
        private readonly object m_Ribbon;
        private readonly XElement m_RibbonXml;
        private readonly Dictionary<string, bool> m_Toggles = new Dictionary<string, bool>();
        private XElement m_Menu;

        /// <summary>Opens the presentation, starts the add-in and loads its ribbon.</summary>
        public Host(string presentationFile, TextWriter output)
        {
            this.Application = new Application(ReadPresentation(presentationFile));
            this.Output = output;
            ThisAddIn addIn = new ThisAddIn(this.Application);
            IRibbonExtensibility ribbon = addIn.CreateRibbonExtensibilityObject();
            this.m_Ribbon = ribbon;
            this.m_RibbonXml = XElement.Parse(ribbon.GetCustomUI("Microsoft.PowerPoint.Presentation"));
            this.Call((string)this.m_RibbonXml.Attribute("onLoad"), this);
        }

        public Application Application { get; private set; }

        /// <summary>What the host printed.</summary>
        public TextWriter Output { get; private set; }

        /// <summary>
        /// Presses a control by id: a button or a menu's button runs its onAction, a toggle button
        /// flips and runs it, a dynamic menu opens with getContent. "select:NAME" clicks a shape on
        /// the slide. Hidden controls can't be pressed.
        /// </summary>
        public void Press(string id)
        {
            this.Output.WriteLine("> " + id);
            if (id.StartsWith("select:", StringComparison.Ordinal))
            {
                this.FindShape(id.Substring(7)).Select(MsoTriState.msoTrue);
            }
            else
            {
                XElement element = this.Find(id);
                if (element == null)
                {
                    this.Output.WriteLine("no control " + id);
                    return;
                }
                if (!this.IsVisible(element))
                {
                    this.Output.WriteLine(id + " is hidden");
                    return;
                }
                RibbonControl control = new RibbonControl(element);
                string name = element.Name.LocalName;
                if (name == "dynamicMenu")
                {
                    string content = (string)this.Call((string)element.Attribute("getContent"), control);
                    this.m_Menu = string.IsNullOrEmpty(content) ? null : XElement.Parse(content);
                    this.PrintMenu();
                }
                else if (name == "toggleButton")
                {
                    bool pressed;
                    // The pressed state lives only in this dictionary and starts false; the
                    // toggle's getPressed callback is never asked, while PowerPoint takes the
                    // state from it.
                    this.m_Toggles.TryGetValue(id, out pressed);
                    this.m_Toggles[id] = !pressed;
                    this.Call((string)element.Attribute("onAction"), control, !pressed);
                }
                else if (name == "command")
                {
                    // A repurposed command's own action runs too, unless its callback sets the
                    // cancelDefault it is handed by reference.
                    object[] arguments = { control, false };
                    this.Call((string)element.Attribute("onAction"), arguments);
                    // Only Paste gets a built-in action here; for any other repurposed command
                    // nothing follows the callback, whereas PowerPoint runs that command's own
                    // action unless cancelDefault is set.
                    if (!(bool)arguments[1] && control.Id == "Paste")
                    {
                        try
                        {
                            this.Application.ActiveWindow.View.Paste();
                        }
                        catch (InvalidOperationException exception)
                        {
                            this.Output.WriteLine(control.Id + " failed: " + exception.Message);
                        }
                    }
                }
                else
                {
                    this.Call((string)element.Attribute("onAction"), control);
                }
            }
            this.PrintState();
        }

        /// <summary>
        /// Like InvalidateControl, this only prints a line: PowerPoint would call the get callbacks
        /// again, but here they are asked only when a control is pressed or the state is printed.
        /// </summary>
        public void Invalidate()
        {
            this.Output.WriteLine("ribbon invalidated");
        }

        public void InvalidateControl(string ControlID)
        {
            this.Output.WriteLine("invalidated " + ControlID);
        }

        private object Call(string callback, params object[] arguments)
        {
            MethodInfo method = this.m_Ribbon.GetType().GetMethod(callback);
            try
            {
                return method.Invoke(this.m_Ribbon, arguments);
            }
            catch (TargetInvocationException exception)
            {
                this.Output.WriteLine(callback + " failed: " + exception.InnerException.GetType().Name + ": " + exception.InnerException.Message);
                return null;
            }
        }

        private XElement Find(string id)
        {
            IEnumerable<XElement> elements = this.m_RibbonXml.Descendants();
            // The last menu opened stays findable until another dynamic menu replaces it, so its
            // items can be pressed again, while PowerPoint closes a menu once one of its items is
            // clicked.
            if (this.m_Menu != null)
            {
                elements = this.m_Menu.Descendants().Concat(elements);
            }
            return elements.FirstOrDefault(e => (string)e.Attribute("id") == id || (string)e.Attribute("idMso") == id);
        }

        /// <summary>A control shows when it and each group around it answer getVisible true.</summary>
        private bool IsVisible(XElement element)
        {
            // A static visible attribute is not read, and an element without an id is skipped even
            // if it has getVisible, whereas PowerPoint hides a control whose visible is false.
            for (XElement current = element; current != null; current = current.Parent)
            {
                string getVisible = (string)current.Attribute("getVisible");
                if (getVisible != null && current.Attribute("id") != null && !(bool)this.Call(getVisible, new RibbonControl(current)))
                {
                    return false;
                }
            }
            return true;
        }

        private void PrintMenu()
        {
            if (this.m_Menu == null)
            {
                this.Output.WriteLine("menu: (empty)");
                return;
            }
            this.Output.WriteLine("menu: " + this.m_Menu.ToString(SaveOptions.DisableFormatting));
            foreach (XElement button in this.m_Menu.Descendants().Where(e => e.Attribute("getImage") != null))
            {
                object image = this.Call((string)button.Attribute("getImage"), new RibbonControl(button));
                this.Output.WriteLine("image of " + (string)button.Attribute("id") + ": " + (image == null ? "none" : image.GetType().Name));
            }
        }

        internal void PrintState()
        {
            this.Output.WriteLine("groups shown: " + string.Join(" ", this.m_RibbonXml.Descendants(m_CustomUI + "group").Where(this.IsVisible).Select(g => (string)g.Attribute("id"))));
            DocumentWindow window = this.Application.ActiveWindow;
            this.Output.WriteLine("slide " + window.Selection.SlideRange.SlideIndex + " of " + this.Application.ActivePresentation.Slides.Count + ", selection: " + window.Selection.Type);
            object slide = window.View.Slide;
            if (slide is Slide)
            {
                this.PrintShapes(((Slide)slide).Shapes.Cast<Shape>(), "  ");
            }
        }

        private void PrintShapes(IEnumerable<Shape> shapes, string indent)
        {
            ShapeRange selected = this.Application.ActiveWindow.Selection.ShapeRange;
            foreach (Shape shape in shapes)
            {
                bool isSelected = selected.Cast<Shape>().Contains(shape);
                StringBuilder line = new StringBuilder(indent + (isSelected ? "* " : "- ") + shape.Name + " (" + shape.Type + ", id " + shape.Id + ")");
                if (shape.Visible == MsoTriState.msoFalse)
                {
                    line.Append(" hidden");
                }
                if (shape.Tags.Count > 0)
                {
                    line.Append(" tags " + shape.Tags);
                }
                if (shape.HasTextFrame == MsoTriState.msoTrue && shape.TextFrame.HasText == MsoTriState.msoTrue)
                {
                    line.Append(" \"" + shape.TextFrame.TextRange.Text + "\"");
                }
                this.Output.WriteLine(line.ToString());
                if (shape.Type == MsoShapeType.msoGroup)
                {
                    this.PrintShapes(shape.GroupItems.Cast<Shape>(), indent + "  ");
                }
            }
        }

        private Shape FindShape(string name)
        {
            Slide slide = (Slide)this.Application.ActiveWindow.View.Slide;
            foreach (Shape shape in slide.Shapes)
            {
                if (shape.Name == name)
                {
                    return shape;
                }
                if (shape.Type == MsoShapeType.msoGroup)
                {
                    foreach (Shape item in shape.GroupItems)
                    {
                        if (item.Name == name)
                        {
                            return item;
                        }
                    }
                }
            }
            throw new ArgumentException("No shape named " + name);
        }

        /// <summary>
        /// Reads a presentation: &lt;presentation&gt; holding &lt;slide&gt;s of &lt;shape type name
        /// left top width height&gt; and &lt;group name&gt;s of shapes; a shape's &lt;run&gt;s give
        /// its text, each with font, size, color (an RGB number) and bold, italic, underline,
        /// shadow, emboss, subscript, superscript set to true.
        /// </summary>
        public static Presentation ReadPresentation(string file)
        {
            Presentation presentation = new Presentation();
            foreach (XElement slideXml in XElement.Load(file).Elements("slide"))
            {
                Slide slide = presentation.Slides.Add(presentation.Slides.Count + 1, PpSlideLayout.ppLayoutBlank);
                foreach (XElement shapeXml in slideXml.Elements())
                {
                    if (shapeXml.Name == "group")
                    {
                        Shape group = slide.Shapes.Add(MsoShapeType.msoGroup, (string)shapeXml.Attribute("name"), 0, 0, 100, 100);
                        foreach (XElement itemXml in shapeXml.Elements("shape"))
                        {
                            AddText(group.AddToGroup(ShapeType(itemXml), (string)itemXml.Attribute("name")), itemXml);
                        }
                    }
                    else
                    {
                        AddText(slide.Shapes.Add(ShapeType(shapeXml), (string)shapeXml.Attribute("name"), Number(shapeXml, "left"), Number(shapeXml, "top"), Number(shapeXml, "width"), Number(shapeXml, "height")), shapeXml);
                    }
                }
            }
            return presentation;
        }

        private static MsoShapeType ShapeType(XElement shape)
        {
            return (MsoShapeType)Enum.Parse(typeof(MsoShapeType), (string)shape.Attribute("type") ?? "msoTextBox");
        }

        private static float Number(XElement element, string name)
        {
            return element.Attribute(name) == null ? 100 : float.Parse((string)element.Attribute(name), CultureInfo.InvariantCulture);
        }

        private static void AddText(Shape shape, XElement shapeXml)
        {
            foreach (XElement run in shapeXml.Elements("run"))
            {
                TextRange all = shape.TextFrame.TextRange;
                int start = all.Length + 1;
                all.Characters(start, 0).Text = run.Value;
                Microsoft.Office.Interop.PowerPoint.Font font = shape.TextFrame.TextRange.Characters(start, run.Value.Length).Font;
                font.Name = (string)run.Attribute("font") ?? font.Name;
                font.Size = run.Attribute("size") == null ? font.Size : Number(run, "size");
                font.Color.RGB = (int?)run.Attribute("color") ?? 0;
                font.Bold = Flag(run, "bold");
                font.Italic = Flag(run, "italic");
                font.Underline = Flag(run, "underline");
                font.Shadow = Flag(run, "shadow");
                font.Emboss = Flag(run, "emboss");
                font.Subscript = Flag(run, "subscript");
                font.Superscript = Flag(run, "superscript");
            }
        }

        private static MsoTriState Flag(XElement run, string name)
        {
            return (bool?)run.Attribute(name) == true ? MsoTriState.msoTrue : MsoTriState.msoFalse;
        }
    }

    public static class Program
    {
        /// <summary>
        /// PowerPointHost.exe presentation.xml [control id]... (ids from input when none are given).
        /// Like PowerPoint, it pumps window messages while it waits for its next id, and after the
        /// last one until the forms the add-in opened are closed; an empty input line prints the
        /// slide again.
        /// </summary>
        [STAThread]
        public static int Main(string[] arguments)
        {
            if (arguments.Length == 0)
            {
                Console.Error.WriteLine("usage: PowerPointHost.exe <presentation.xml> [control id]...");
                return 1;
            }
            System.Windows.Forms.Application.EnableVisualStyles();
            Console.Out.Flush();
            Host host = new Host(arguments[0], Console.Out);
            IEnumerable<string> ids = arguments.Length > 1 ? arguments.Skip(1) : ReadLines();
            System.Windows.Forms.Control uiThread = new System.Windows.Forms.Control();
            uiThread.CreateControl();
            System.Windows.Forms.Timer whenClosed = new System.Windows.Forms.Timer();
            whenClosed.Interval = 100;
            whenClosed.Tick += delegate
            {
                // PowerPoint keeps running with no forms open; this loop ends once the ids are
                // used up and every form the add-in opened is closed.
                if (System.Windows.Forms.Application.OpenForms.Count == 0)
                {
                    System.Windows.Forms.Application.ExitThread();
                }
            };
            Thread reader = new Thread(delegate()
            {
                foreach (string id in ids)
                {
                    uiThread.Invoke(new Action(delegate
                    {
                        if (id.Length == 0)
                        {
                            host.PrintState();
                        }
                        else
                        {
                            host.Press(id);
                        }
                    }));
                }
                uiThread.Invoke(new Action(whenClosed.Start));
            });
            reader.IsBackground = true;
            reader.Start();
            System.Windows.Forms.Application.Run();
            return 0;
        }

        private static IEnumerable<string> ReadLines()
        {
            for (string line = Console.ReadLine(); line != null; line = Console.ReadLine())
            {
                yield return line.Trim();
            }
        }
    }
}
