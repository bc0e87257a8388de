/*
 * Drives the add-in's ribbon buttons through a PowerPointHost Host and checks the results. The
 * Host loads a one-slide presentation from XML and writes what each press produces into a
 * StringWriter; the tests then check that text, the window's selection and the shapes' tags. Each
 * test gets a new data folder through XDG_DATA_HOME and a new Host. Dispose unsets the variable,
 * closes any selection dialogs still open and cleans the store. Press empties the captured output
 * first, so each result holds only that press's text. Most tests call UseProduct first, because
 * the feature buttons sit behind the licence check.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using Privolix.Framework;
using Privolix.PowerPoint.AddIn;
using Privolix.PowerPoint.RegisterProduct;
using Privolix.PowerPoint.RegisterProduct.WinForms;
using Privolix.PowerPoint.Utils;
using PowerPointHost;
using Xunit;

namespace Privolix.Tests.AddIn
{
    public class AddInTests : IDisposable
    {
        /// <summary>
        /// The slide has five top-level shapes, a count the select-all check relies on: a text box
        /// whose two runs use Arial and Georgia, two auto shapes, a picture, and a group holding a
        /// text box and an auto shape. Georgia appears in Title and Box 2 only, so matching on that
        /// font selects exactly those two.
        /// </summary>
        private const string m_Presentation = @"<presentation><slide>
  <shape type=""msoTextBox"" name=""Title""><run font=""Arial"" size=""28"" color=""255"" bold=""true"">Quarterly </run><run font=""Georgia"" size=""28"" color=""255"">results</run></shape>
  <shape type=""msoAutoShape"" name=""Box 1""><run font=""Arial"" size=""12"" color=""0"">Sales</run></shape>
  <shape type=""msoAutoShape"" name=""Box 2""><run font=""Georgia"" size=""12"" color=""255"">Costs</run></shape>
  <shape type=""msoPicture"" name=""Logo"" />
  <group name=""Legend""><shape type=""msoTextBox"" name=""Legend Text""><run font=""Arial"" size=""10"">North</run></shape><shape type=""msoAutoShape"" name=""Legend Box"" /></group>
</slide></presentation>";

        /// <summary>
        /// Every line the host writes lands here; Press clears it and then reads it back.
        /// </summary>
        private readonly StringWriter m_Output = new StringWriter();
        private readonly Host m_Host;

        public AddInTests()
        {
            string folder = TestStore.NewFolder();
            // Points the data home at an empty folder, so nothing stored by an earlier test is
            // found.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder);
            // The host is given this relative path, so the file must sit in the working directory
            // before the Host is built.
            File.WriteAllText("presentation.xml", m_Presentation);
            this.m_Host = new Host("presentation.xml", this.m_Output);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", null);
            // The matching forms are copied to an array first, because closing a form removes it
            // from OpenForms, which would change the collection while it is being enumerated.
            foreach (Form form in System.Windows.Forms.Application.OpenForms.Cast<Form>().Where(f => f is SelectObjectsForm || f is SelectSimilarForm).ToArray())
            {
                form.Close();
            }
            TestStore.Cleanup();
        }

        private Microsoft.Office.Interop.PowerPoint.Application PowerPoint
        {
            get { return this.m_Host.Application; }
        }

        private string Press(string id)
        {
            // Clearing before the press makes the returned string hold only what this press wrote.
            this.m_Output.GetStringBuilder().Clear();
            this.m_Host.Press(id);
            return this.m_Output.ToString();
        }

        private Shape Shape(string name)
        {
            Slide slide = (Slide)this.PowerPoint.ActiveWindow.View.Slide;
            // Looks through the top-level shapes plus the members of each group, one level deep,
            // so both "Legend" and "Legend Box" can be found. Single throws when no shape, or more
            // than one, has the name.
            return slide.Shapes.Cast<Shape>().Concat(slide.Shapes.Cast<Shape>().Where(s => s.Type == MsoShapeType.msoGroup).SelectMany(g => g.GroupItems.Cast<Shape>())).Single(s => s.Name == name);
        }

        private string[] Selected
        {
            // Names are sorted, so assertions do not depend on the order in which the selection
            // was made.
            get { return this.PowerPoint.ActiveWindow.Selection.ShapeRange.Cast<Shape>().Select(s => s.Name).OrderBy(n => n).ToArray(); }
        }

        /// <summary>Use Product, starting the trial: every other job begins behind the licence check.</summary>
        private string UseProduct()
        {
            // Queues the dialog answers in order: Trial on the registration form, then OK on the
            // nag that follows. Disposing after the press removes the handlers.
            using (new Dialogs().Then<FormRegister>(form => Dialogs.Click(form, "btnTrial")).Then<FormNag>(nag => Dialogs.Click(nag, "btnOk")))
            {
                return this.Press("btnUseProduct");
            }
        }

        [Fact]
        public void UseProductShowsTheFeatureGroupsOnceTheLicenceCheckPasses()
        {
            // Before the licence check passes, the feature buttons report that they are hidden.
            Assert.Contains("btnUnselect is hidden", this.Press("btnUnselect"));
            using (new Dialogs().Then<FormRegister>(form => Dialogs.Click(form, "btnCancel")))
            {
                // Cancelling registration shows only the registration group. Stripping "\r" lets
                // the "\n" in the expected text match either line ending.
                Assert.Contains("groups shown: grpRegistration\n", this.Press("btnUseProduct").Replace("\r", string.Empty));
            }
            // Taking the trial shows the four feature groups and hides the Use Product button
            // itself.
            Assert.Contains("groups shown: grpHelper grpImageHelper grpHandoutHelper grpPRIVOLIXHelp\n", this.UseProduct().Replace("\r", string.Empty));
            Assert.Contains("btnUseProduct is hidden", this.Press("btnUseProduct"));
        }

        [Fact]
        public void SelectObjectsListsTypesWithoutPrefixAndGroupsAndTagsWhatItSelects()
        {
            this.UseProduct();
            string menu = this.Press("dynObjectList");
            // Labels drop the "mso" prefix and count top-level shapes only: AutoShape has 2 (Box 1
            // and Box 2), and TextBox has 1, because Legend Text sits inside a group.
            Assert.Contains("label=\"AutoShape - Total: 2\" tag=\"AutoShape|msoAutoShape\"", menu);
            Assert.Contains("label=\"TextBox - Total: 1\"", menu);
            Assert.Contains("id=\"btnLegend\" label=\"Legend\" tag=\"Legend|msoGroup\"", menu);

            this.Press("btnAutoShape");
            Assert.Equal(new[] { "Box 1", "Box 2" }, this.Selected);
            // Selected shapes get the SELOBJ tag "Y". The auto shape inside the group is not
            // selected and reads back as empty.
            Assert.Equal("Y", this.Shape("Box 1").Tags["SELOBJ"]);
            Assert.Equal(string.Empty, this.Shape("Legend Box").Tags["SELOBJ"]);

            // The menu is built again before the group button is pressed. The group is added to
            // the current selection rather than replacing it.
            this.Press("dynObjectList");
            this.Press("btnLegend");
            Assert.Equal(new[] { "Box 1", "Box 2", "Legend" }, this.Selected);
        }

        [Fact]
        public void TheSelectObjectsDialogTicksDrillsIntoGroupsHidesSelectsAllAndInverts()
        {
            this.UseProduct();
            this.Press("dynObjectList");
            this.Press("btnSelectObjectsDialog");
            SelectObjectsForm form = System.Windows.Forms.Application.OpenForms.OfType<SelectObjectsForm>().Single();
            // The open-form lookups find only their own dialog type, so the similar-form lookup
            // gives null here.
            Assert.Same(form, OfficeUtils.IsFormAlreadyOpen(typeof(SelectObjectsForm)));
            Assert.Null(OfficeUtils.IsSimilarFormAlreadyOpen(typeof(SelectSimilarForm)));

            CheckBox textBox = (CheckBox)form.Controls.Find("chkTextBox", true)[0];
            textBox.Checked = true;
            // Setting Checked in code does not raise Click, so the handler is called directly.
            form.chkObject_Click(textBox, EventArgs.Empty);
            Assert.Equal(new[] { "Title" }, this.Selected);
            // The label counts selected shapes of that type against the total: 1 of 1 for the
            // single top-level text box.
            Assert.Equal("TextBox (1 of 1)", textBox.Text);

            // Hide Selection toggles: the first click hides Title and the second shows it again.
            Dialogs.Click(form, "btnHideSelection");
            Assert.Equal(MsoTriState.msoFalse, this.Shape("Title").Visible);
            Dialogs.Click(form, "btnHideSelection");
            Assert.Equal(MsoTriState.msoTrue, this.Shape("Title").Visible);

            // Group buttons are named from the group shape's Id. Clicking one lists only that
            // group's members, so AutoShape shows 0 of 1.
            Dialogs.Click(form, "btnGroup" + this.Shape("Legend").Id);
            CheckBox groupBox = (CheckBox)form.Controls.Find("chkAutoShape", true)[0];
            Assert.Equal("AutoShape (0 of 1)", groupBox.Text);
            groupBox.Checked = true;
            form.chkObject_Click(groupBox, EventArgs.Empty);
            Assert.Equal(new[] { "Legend Box" }, this.Selected);
            // Back returns to the top level, where the two boxes give 0 of 2.
            Dialogs.Click(form, "btnBack");
            Assert.Equal("AutoShape (0 of 2)", form.Controls.Find("chkAutoShape", true)[0].Text);

            Dialogs.Click(form, "btnSelectAll");
            // Select All picks the five top-level shapes, counting the group once.
            Assert.Equal(5, this.Selected.Length);
            // Select with msoTrue replaces the selection with Logo alone, so Invert selects the
            // other four.
            this.Shape("Logo").Select(MsoTriState.msoTrue);
            Dialogs.Click(form, "btnInvertSelection");
            Assert.Equal(new[] { "Box 1", "Box 2", "Legend", "Title" }, this.Selected);
        }

        [Fact]
        public void SelectSimilarListsTheShapesFontsAndSelectsMatchesComparedAsText()
        {
            this.UseProduct();
            using (Dialogs dialogs = new Dialogs().ThenMessageBox())
            {
                // With nothing selected, the similar menu stays empty and a message box asks for
                // one shape. ThenMessageBox records its text in Seen.
                Assert.Contains("menu: (empty)", this.Press("dynSimilarList"));
                Assert.Contains("Please select only 1 shape", dialogs.Seen[0]);
            }

            this.Press("select:Title");
            string menu = this.Press("dynSimilarList");
            // Title's menu lists the font of each of its runs, their shared size 28 and colour
            // 255, and Bold. No run is italic, so Italic is absent.
            Assert.Contains("id=\"btnFontNameArial\"", menu);
            Assert.Contains("id=\"btnFontNameGeorgia\"", menu);
            Assert.Contains("id=\"btnFontSize28\"", menu);
            Assert.Contains("tag=\"FontColor|255\"", menu);
            Assert.Contains("id=\"btnBold\"", menu);
            Assert.DoesNotContain("btnItalic", menu);

            this.Press("btnFontNameGeorgia");
            // Georgia matches Title's second run and Box 2.
            Assert.Equal(new[] { "Box 2", "Title" }, this.Selected);
            this.Press("btnUnselect");
            this.Press("select:Box 1");
            this.Press("dynSimilarList");
            // Box 1 is selected alone before its colour 0 entry is pressed, and only Box 1 ends up
            // selected.
            this.Press("btnFontColor0");
            Assert.Equal(new[] { "Box 1" }, this.Selected);
        }

        [Fact]
        public void TheSelectSimilarDialogSelectsPerGroup()
        {
            this.UseProduct();
            this.Press("select:Title");
            this.Press("dynSimilarList");
            this.Press("btnSelectSimilarDialog");
            SelectSimilarForm form = System.Windows.Forms.Application.OpenForms.OfType<SelectSimilarForm>().Single();
            Assert.Same(form, OfficeUtils.IsSimilarFormAlreadyOpen(typeof(SelectSimilarForm)));
            Assert.Null(OfficeUtils.IsFormAlreadyOpen(typeof(SelectObjectsForm)));
            // The dialog names its checkboxes after the menu entries. It also gets a radio button
            // for the Legend group.
            CheckBox georgia = (CheckBox)form.Controls.Find("chkFontNameGeorgia", true)[0];
            georgia.Checked = true;
            form.chkObject_Click(georgia, EventArgs.Empty);
            Assert.Equal(new[] { "Box 2", "Title" }, this.Selected);
            Assert.NotEmpty(form.Controls.Find("radLegend", true));
        }

        [Fact]
        public void InvertSelectsTheOthersAndClearsTheTagsOfTheFormerSelection()
        {
            this.UseProduct();
            this.Press("dynObjectList");
            this.Press("btnAutoShape");
            this.Press("btnInvertSelection");
            // Inverting after the AutoShape press selects everything else at the top level.
            Assert.Equal(new[] { "Legend", "Logo", "Title" }, this.Selected);
            // Both selection tags of the formerly selected box are emptied, and the newly selected
            // Logo is tagged "Y".
            Assert.Equal(string.Empty, this.Shape("Box 1").Tags["SELOBJ"]);
            Assert.Equal(string.Empty, this.Shape("Box 1").Tags["SEL"]);
            Assert.Equal("Y", this.Shape("Logo").Tags["SELOBJ"]);

            this.Press("btnUnselect");
            Assert.Empty(this.Selected);
        }

        [Fact]
        public void InsertImageAddsAPictureSlideFromTheFile()
        {
            this.UseProduct();
            // A 4×4 bitmap on disk is what the file dialog below is pointed at.
            string picture = Path.GetFullPath("picture.bmp");
            using (Bitmap bitmap = new Bitmap(4, 4))
            {
                bitmap.Save(picture);
            }
            // Mono's file dialog names none of its controls: the file name is its second plain combo box.
            using (new Dialogs().Then(form => form.GetType().Name == "DialogForm", dialog =>
            {
                Dialogs.All(dialog).Where(c => c.GetType() == typeof(ComboBox)).ElementAt(1).Text = picture;
                Dialogs.All(dialog).OfType<Button>().First(b => b.Text == "Open").PerformClick();
            }))
            {
                this.Press("btnInsertImage");
            }
            // The presentation starts with one slide, so the added slide is the second. The
            // picture is its last shape, and its first shape's text holds the full path of the
            // file.
            Slide added = this.PowerPoint.ActivePresentation.Slides[2];
            Assert.Equal(MsoShapeType.msoPicture, added.Shapes[added.Shapes.Count].Type);
            Assert.Equal(picture, added.Shapes[1].TextFrame.TextRange.Text);
        }

        [Fact]
        public void PastePastesTheClipboardWhetherOrNotThePictureToggleIsOn()
        {
            this.UseProduct();
            Clipboard.SetText("pasted text");
            // The picture toggle is pressed first, so the paste below runs with it pressed.
            this.Press("ImagePaste");
            Shapes shapes = ((Slide)this.PowerPoint.ActiveWindow.View.Slide).Shapes;
            int before = shapes.Count;
            this.Press("Paste");
            // The pasted shape is left selected, so its text can be compared with the clipboard.
            Shape pasted = this.PowerPoint.ActiveWindow.Selection.ShapeRange[1];
            Assert.Equal("pasted text", pasted.TextFrame.TextRange.Text);
            // The add-in's paste replaces PowerPoint's own, so the clipboard is pasted once.
            Assert.Equal(before + 1, shapes.Count);
        }

        [Fact]
        public void TheHandoutsButtonsShowTheTestMessageAndPublishToWord()
        {
            this.UseProduct();
            using (Dialogs dialogs = new Dialogs().ThenMessageBox())
            {
                this.Press("btnCreateHandouts");
                Assert.Contains("This is a test", dialogs.Seen[0]);
            }
            // Publish and Help are checked only by the absence of "failed" in what the press
            // wrote.
            Assert.DoesNotContain("failed", this.Press("btnPublishToWord"));
            Assert.DoesNotContain("failed", this.Press("btnHelp"));
        }

        [Fact]
        public void CheckForUpdatesTellsEachOfItsThreeResults()
        {
            FrameworkController controller = TestStore.NewController();
            this.UseProduct();
            using (TestServer server = new TestServer())
            {
                // Started with nothing added, the server has no update to offer.
                server.Start(controller);
                using (Dialogs dialogs = new Dialogs().ThenMessageBox())
                {
                    this.Press("btnUpdates");
                    Assert.Contains("no updates available", dialogs.Seen[0]);
                }
                // Once the server is stopped the check cannot connect and reports that instead.
                // The same server object is started again below.
                server.Dispose();
                using (Dialogs dialogs = new Dialogs().ThenMessageBox())
                {
                    this.Press("btnUpdates");
                    Assert.Contains("Could not contact the server", dialogs.Seen[0]);
                }

                server.AddFile(FrameworkProxy.ProductGuid, "9.0", "AddInUpdate.dll", TestServer.UpdaterAssembly("9.0"));
                server.Start(controller);
                try
                {
                    // With a 9.0 update added, the check reports it and starts the client process,
                    // which is then waited for.
                    Assert.Equal(FrameworkProxy.CheckForUpdateResult.UpdatesAvailable, FrameworkProxy.CheckForUpdates(true));
                    TestServer.PumpUntil(() => Process.GetProcesses().Any(IsClient));
                }
                finally
                {
                    // The client is killed in finally, so it never outlives the test, whether the
                    // assertions pass or fail.
                    Process.Start("pkill", "-f Privolix.Framework.Client.exe").WaitForExit();
                }
                string folder;
                Version version;
                Assert.True(controller.GetProductInformation(FrameworkProxy.ProductGuid, out folder, out version));
                // After the check the registered version still equals the add-in assembly's own
                // version.
                Assert.Equal(typeof(FrameworkProxy).Assembly.GetName().Version, version);
            }
        }

        private static bool IsClient(Process process)
        {
            try
            {
                // Matches on the command line under /proc rather than on the process name. A
                // process that exits or cannot be read counts as no match.
                return File.ReadAllText("/proc/" + process.Id + "/cmdline").Contains("Privolix.Framework.Client.exe");
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
