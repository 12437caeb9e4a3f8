/*
 * Drives the combo-box list region end to end inside a Sheet. Each test builds a sheet from math
 * lines and region XML and takes the region with Combo(). It then acts on the region either
 * directly, through properties and CallEvaluation, or through simulated clicks, keys, wheel
 * notches and waits. Results are read from the region's items, selection and error text, and from
 * the text Sheet.Shown() returns. Several tests depend on timing: pauses use Sheet.Wait and
 * SystemInformation.DoubleClickTime, and some selection changes only reach the worksheet once such
 * a pause has passed.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using SMath.Manager;
using Xunit;

namespace ComboBoxListRegion.Tests
{
    /// <summary>
    /// One test a job, through the region in a worksheet.
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// Eight numbers in one column; the trailing 8, 1 give the rows and columns, the same
        /// pattern RuleTests builds in its Canvas helper.
        /// </summary>
        private const string M8 = "M := mat(1, 2, 3, 4, 5, 6, 7, 8, 8, 1)";
        /// <summary>
        /// Four text items in one column, two of which start with b, so a repeated b has two
        /// matches to cycle between.
        /// </summary>
        private const string Fruits = "T := mat(\"S:apple\", \"S:banana\", \"S:blueberry\", \"S:cherry\", 4, 1)";

        /// <summary>
        /// Turns each list value to text with TermsConverter.ToString and joins them with single
        /// spaces, so a whole item list compares as one string such as "1 3 5".
        /// </summary>
        internal static string Items(ComboBoxListRegion region)
        {
            return string.Join(" ", region.ListValues.Select(TermsConverter.ToString));
        }

        /// <summary>
        /// All three cases select item 2 from input column 2 and differ only in the output choice.
        /// The assertions expect 2 for Default, the whole second row mat(3, 4, 1, 2) for Row, and 4
        /// for Element.
        /// </summary>
        [Theory]
        [InlineData("output='Default'", "x = 2")]
        [InlineData("output='Row'", "x = mat(3, 4, 1, 2)")]
        [InlineData("output='Element'", "x = 4")]
        public void Evaluation_DefinesTheVariableFromTheChosenItem(string output, string shown)
        {
            Sheet sheet = Sheet.Of(Sheet.Math(Sheet.M3x2), Sheet.RegionXml("x", "inputColumn='2' " + output), Sheet.Math("x ="));
            ComboBoxListRegion region = sheet.Combo();
            // The selection is set before CallEvaluation, so the same evaluation that builds the
            // items also defines x from item 2.
            region.ElementSelected = 2;
            region.CallEvaluation();
            // M is the only matrix defined above the region, so it is the only source offered.
            Assert.Equal(new[] { "M" }, region.AvailableItems);
            Assert.Equal("2 4 6", Items(region));
            Assert.Equal(shown, sheet.Shown());
        }

        [Fact]
        public void Evaluation_InputColumnPastTheWidthFallsBackToColumnOne()
        {
            // Column 5 is past the width, and the expected items equal those the cancel test shows
            // for column 1.
            Sheet sheet = Sheet.Of(Sheet.Math(Sheet.M3x2), Sheet.RegionXml("x", "inputColumn='5'"));
            Assert.Equal("1 3 5", Items(sheet.Combo()));
        }

        /// <summary>
        /// The cases give a name that does not parse, an expression instead of a name, and an
        /// output column past the width; each message is read from ErrorText.
        /// </summary>
        [Theory]
        [InlineData("#", "", "Syntax error.")]
        [InlineData("2+x", "", "This expression is not supported.")]
        [InlineData("x", "output='Element' outputColumn='3'", "Column 3 not found.")]
        public void Evaluation_ReportsErrors(string name, string attributes, string error)
        {
            Sheet sheet = Sheet.Of(Sheet.Math(Sheet.M3x2), Sheet.RegionXml(name, attributes));
            Assert.Equal(error, sheet.Combo().ErrorText);
        }

        [Fact]
        public void Insert_AddsAPlaceholderRegionThatWorksOnceNamed()
        {
            // The first entry of the first menu inserts a region. Before it has a name, its only
            // item is "#" and it reports a syntax error.
            Sheet sheet = Sheet.Of(Sheet.Math(Sheet.M3x2));
            ((ToolStripMenuItem)sheet.Menu.Items[0]).DropDownItems[0].PerformClick();
            ComboBoxListRegion region = sheet.Combo();
            Assert.Equal("#", Items(region));
            Assert.Equal("Syntax error.", region.ErrorText);
            // The x = line is added and the regions laid out before the click, so ClickAt works on
            // current positions.
            sheet.AddMathLine("x =");
            sheet.LayoutRegions();
            // A click near the top-right corner followed by typing x names the region. The error
            // then clears, and with no selection yet x shows 0.
            sheet.ClickAt(region, new Point(region.Size.Width - 4, 6));
            sheet.Type("x");
            Assert.Null(region.ErrorText);
            Assert.Equal("x = 0", sheet.Shown());
        }

        [Fact]
        public void DropDown_OpensOnClickAndSelectsTheClickedItem()
        {
            // items='3' limits the open list to three rows of the eight, so later items need
            // scrolling.
            Sheet sheet = Sheet.Of(Sheet.Math(M8), Sheet.RegionXml("x", "items='3'"), Sheet.Math("x ="));
            ComboBoxListRegion region = sheet.Combo();
            ComboBoxListCanvas canvas = region.GetCanvas();
            // A single click on the header does not open the list at once. It opens only after the
            // double-click time has passed, because a second click within that time makes a
            // double-click instead.
            sheet.ClickAt(region, Sheet.Middle(canvas.RectHeader));
            Assert.False(canvas.ShowDropDownMenu);
            Sheet.Wait(SystemInformation.DoubleClickTime + 300);
            Assert.True(canvas.ShowDropDownMenu);
            // With FirstItem 0, visible row 1 is item 2 in ElementOver's one-based count.
            sheet.MoveTo(region, Sheet.Item(canvas, 1));
            Assert.Equal(2, canvas.ElementOver);
            // One notch of -120 moves the list down by one item.
            sheet.Wheel(-120);
            Assert.Equal(1, canvas.FirstItem);
            // With FirstItem now 1, visible row 2 is item 4. Clicking it selects and commits that
            // item and closes the list.
            sheet.ClickAt(region, Sheet.Item(canvas, 2));
            Assert.Equal(4, region.ElementSelected);
            Assert.False(canvas.ShowDropDownMenu);
            Assert.Equal("x = 4", sheet.Shown());
        }

        [Fact]
        public void ListBox_ScrollBarButtonsRepeatWhileHeldAndTheThumbDrags()
        {
            // The ListBox layout shows its list and scroll bar without opening a drop-down.
            Sheet sheet = Sheet.Of(Sheet.Math(M8), Sheet.RegionXml("x", "layout='ListBox' items='3'"));
            ComboBoxListRegion region = sheet.Combo();
            ComboBoxListCanvas canvas = region.GetCanvas();
            Rectangle bar = canvas.RectScrollBar;
            // A point two pixels inside the lower end of the scroll bar, where its down button is.
            Point down = new Point(bar.X + 2, bar.Bottom - 2);
            // The press steps once straight away. Holding it for 1.3 s repeats the step until
            // FirstItem reaches 5, which is 8 - 3, the last start that still fills three rows.
            sheet.Press(region, down);
            Assert.Equal(1, canvas.FirstItem);
            Sheet.Wait(1300);
            Assert.Equal(5, canvas.FirstItem);
            sheet.Release(region, down);
            // Just above the down button is the thumb, which is now at the bottom. Dragging it to
            // the bar's top scrolls back to FirstItem 0.
            sheet.Press(region, new Point(bar.X + 2, bar.Bottom - canvas.ScrollBarButtonHeight - 2));
            sheet.MoveTo(region, new Point(bar.X + 2, bar.Top));
            Assert.Equal(0, canvas.FirstItem);
        }

        [Fact]
        public void DropDown_ClosesWhenClickingElsewhere()
        {
            Sheet sheet = Sheet.Of(Sheet.Math(M8), Sheet.RegionXml("x"), Sheet.Math("x ="));
            ComboBoxListRegion region = sheet.Combo();
            // Typing + right after the header click leaves the list open without waiting for the
            // double-click time.
            sheet.ClickAt(region, Sheet.Middle(region.GetCanvas().RectHeader));
            sheet.Type("+");
            Assert.True(region.GetCanvas().ShowDropDownMenu);
            // The list's closed state is only asserted after a click on another region and one
            // paint pass.
            sheet.ClickAt(sheet.Regions[2], new Point(2, 2));
            sheet.PaintOnce();
            Assert.False(region.GetCanvas().ShowDropDownMenu);
        }

        [Fact]
        public void ListBox_WheelCommitsAfterAPause()
        {
            Sheet sheet = Sheet.Of(Sheet.Math(M8), Sheet.RegionXml("x", "layout='ListBox' items='3'"), Sheet.Math("x ="));
            ComboBoxListRegion region = sheet.Combo();
            // In ListBox layout, a click on visible row 2 selects and commits item 3 at once.
            sheet.ClickAt(region, Sheet.Item(region.GetCanvas(), 2));
            Assert.Equal("x = 3", sheet.Shown());
            // Two wheel notches move only the highlight, to item 5; the selection stays at 3 until
            // the pause ends.
            sheet.Wheel(-120);
            sheet.Wheel(-120);
            Assert.Equal(5, region.ElementOver);
            Assert.Equal(3, region.ElementSelected);
            // The pause's commit waits for the window's own thread: a sleep that pumps nothing
            // changes nothing.
            System.Threading.Thread.Sleep(900);
            Assert.Equal(3, region.ElementSelected);
            // Sheet.Wait lets the pending commit run, after which x shows the highlighted item 5.
            Sheet.Wait(900);
            Assert.Equal("x = 5", sheet.Shown());
        }

        [Fact]
        public void Keys_StepSearchAndCommit()
        {
            // input='T' takes the four fruit names as items.
            Sheet sheet = Sheet.Of(Sheet.Math(Fruits), Sheet.RegionXml("x", "input='T'"), Sheet.Math("x ="));
            ComboBoxListRegion region = sheet.Combo();
            sheet.ClickAt(region, Sheet.Middle(region.GetCanvas().RectHeader));
            // + steps the highlight down and - steps it up, so two steps down and one back leave
            // it on item 2.
            sheet.Type("++-");
            Assert.Equal(2, region.ElementOver);
            // After a 0.6 s pause, c starts a search and lands on cherry, item 4.
            Sheet.Wait(600);
            sheet.Type("c");
            Assert.Equal(4, region.ElementOver);
            // h typed at once extends the search text to ch, which still matches cherry.
            sheet.Type("h");
            Assert.Equal(4, region.ElementOver);
            // A 1.3 s pause ends that search, so b starts anew and finds banana, item 2.
            Sheet.Wait(1300);
            sheet.Type("b");
            Assert.Equal(2, region.ElementOver);
            // Repeating the same letter cycles through the items that start with it: blueberry,
            // then back to banana.
            sheet.Type("b");
            Assert.Equal(3, region.ElementOver);
            sheet.Type("b");
            Assert.Equal(2, region.ElementOver);
            // Enter commits the highlighted item and closes the list.
            sheet.Key(Keys.Enter);
            Assert.Equal("x = 2", sheet.Shown());
            Assert.False(region.GetCanvas().ShowDropDownMenu);
            // After a pause, a fresh b search lands on banana again rather than moving on to the
            // next b item.
            Sheet.Wait(1300);
            sheet.Type("b");
            Assert.Equal(2, region.ElementOver);
        }

        /// <summary>
        /// Double-clicks the header and, inside the modal dialog, runs the given action.
        /// </summary>
        internal static void WithSettings(Sheet sheet, Action<FormSettings> action)
        {
            ComboBoxListRegion region = sheet.Combo();
            // The dialog is modal, so the second click below blocks until the dialog closes. A
            // timer on the window's thread polls every 100 ms for the open FormSettings and runs
            // the action from inside that modal loop.
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (sender, e) =>
            {
                FormSettings form = Application.OpenForms.OfType<FormSettings>().FirstOrDefault();
                if (form != null)
                {
                    // Stopped before the action, so the action runs only once even while the form
                    // stays open.
                    timer.Stop();
                    action(form);
                }
            };
            timer.Start();
            Point header = Sheet.Middle(region.GetCanvas().RectHeader);
            // Two quick clicks on the header make a double-click, which opens the dialog.
            sheet.ClickAt(region, header);
            sheet.ClickAt(region, header);
            // Reached only after the dialog has closed and the second ClickAt has returned.
            timer.Dispose();
        }

        internal static T Find<T>(Form form, string name) where T : Control
        {
            // Searches all nested controls and requires exactly one match; Single throws on none
            // or on several.
            return (T)form.Controls.Find(name, true).Single();
        }

        [Fact]
        public void Settings_CancelPutsEverythingBack()
        {
            Sheet sheet = Sheet.Of(Sheet.Math(Sheet.M3x2), Sheet.RegionXml("x"), Sheet.Math("x ="));
            string preview = null;
            WithSettings(sheet, form =>
            {
                // Changes made in the dialog already show in the worksheet, so preview captures x
                // while the dialog is still open.
                Find<ComboBox>(form, "comboBox102").SelectedIndex = 1;
                Find<NumericUpDown>(form, "numericUpDown101").Value = 2;
                Find<ComboBox>(form, "comboBox201").SelectedIndex = 1;
                preview = sheet.Shown();
                Find<Button>(form, "button2").PerformClick();
            });
            // After button2, the output, input column, layout, definition and items all return to
            // their starting values.
            Assert.Equal("x = mat(1, 2, 1, 2)", preview);
            ComboBoxListRegion region = sheet.Combo();
            Assert.Equal(ComboBoxListRegion.OutputChoiches.Default, region.Output);
            Assert.Equal(1, region.InputColumn);
            Assert.Equal(ComboBoxListCanvas.MenuType.ComboBox, region.Layout);
            Assert.Equal("x = 1", sheet.Shown());
            Assert.Equal("1 3 5", Items(region));
        }

        [Fact]
        public void Settings_OkKeepsTheChangesAsOneUndoStep()
        {
            // A value with many digits, so the format change through numericUpDown303 shows as
            // 3.14 in the items.
            Sheet sheet = Sheet.Of(Sheet.Math("M := mat(3.14159, 2, 2, 1)"), Sheet.RegionXml("x"), Sheet.Math("x ="));
            // The undo count before the dialog, used to check that the dialog adds exactly one
            // step.
            int steps = sheet.History.UndoCount;
            WithSettings(sheet, form =>
            {
                Find<NumericUpDown>(form, "numericUpDown303").Value = 3;
                Find<NumericUpDown>(form, "numericUpDown201").Value = 7;
                Find<Button>(form, "button1").PerformClick();
            });
            ComboBoxListRegion region = sheet.Combo();
            Assert.Equal("3.14 2", Items(region));
            Assert.Equal(7, region.ListBoxVisibleItems);
            Assert.Equal(steps + 1, sheet.History.UndoCount);
            // A single Ctrl+Z reverts both the formatting and the visible-item count, back to 5.
            sheet.Key(Keys.Control | Keys.Z);
            Assert.Equal("3.14159 2", Items(region));
            Assert.Equal(5, region.ListBoxVisibleItems);
        }

        [Fact]
        public void SaveAndLoad_KeepItemsSelectionLayoutAndSettings()
        {
            // Non-default layout, item count and number formats give the save and load round trip
            // settings it could lose.
            Sheet sheet = Sheet.Of(Sheet.Math(M8), Sheet.RegionXml("x", "layout='ListBox' items='3' significantFigures='2' decimalPlaces='3' fractions='auto'"), Sheet.Math("x ="));
            ComboBoxListRegion region = sheet.Combo();
            // Scroll position, selection and font are set directly and applied by CallEvaluation
            // before saving.
            region.FirstItem = 3;
            region.ElementSelected = 5;
            region.TextFont = new Font(FontFamily.GenericSerif, 13.33333f, FontStyle.Bold, GraphicsUnit.Pixel);
            region.CallEvaluation();
            StringWriter text = new StringWriter();
            sheet.Save(new XmlTextWriter(text));
            // A fresh sheet opens the saved XML, and its regions are laid out before the region is
            // read back.
            Sheet loaded = Sheet.Of();
            loaded.Open(new XmlTextReader(new StringReader(text.ToString())));
            loaded.LayoutRegions();
            ComboBoxListRegion copy = loaded.Combo();
            Assert.Equal(Items(region), Items(copy));
            // History steps are compared by value, so equal steps mean the copy has the same
            // captured state.
            Assert.Equal(region.GetHistoryStep(), copy.GetHistoryStep());
            Assert.Equal(3, copy.FirstItem);
            Assert.Equal("x = 5", loaded.Shown());
        }

        [Fact]
        public void UndoAndRedo_BringBackTheSelection()
        {
            Sheet sheet = Sheet.Of(Sheet.Math(M8), Sheet.RegionXml("x", "layout='ListBox'"), Sheet.Math("x ="));
            ComboBoxListRegion region = sheet.Combo();
            sheet.ClickAt(region, Sheet.Item(region.GetCanvas(), 2));
            Assert.Equal("x = 3", sheet.Shown());
            // Ctrl+Z returns x to item 1, the selection before the click, and Ctrl+Y brings item 3
            // back.
            sheet.Key(Keys.Control | Keys.Z);
            Assert.Equal("x = 1", sheet.Shown());
            sheet.Key(Keys.Control | Keys.Y);
            Assert.Equal("x = 3", sheet.Shown());
        }

        [Fact]
        public void CopyAndPaste_MakesARegionThatEvaluatesOnItsOwn()
        {
            Sheet sheet = Sheet.Of(Sheet.Math(Sheet.M3x2), Sheet.RegionXml("x", "layout='ListBox' output='Row' significantFigures='2'"), Sheet.Math("x ="));
            ComboBoxListRegion region = sheet.Combo();
            sheet.ClickAt(region, Sheet.Item(region.GetCanvas(), 1));
            // Copying and pasting the selected region adds a second region, Combo(1), with the
            // same history step and items.
            sheet.Key(Keys.Control | Keys.C);
            sheet.Key(Keys.Control | Keys.V);
            ComboBoxListRegion copy = sheet.Combo(1);
            Assert.Equal(region.GetHistoryStep(), copy.GetHistoryStep());
            Assert.Equal(Items(region), Items(copy));
            sheet.LayoutRegions();
            // Picking row 2 in the copy selects item 3, mat(5, 6, 1, 2). The original keeps its
            // own selection of 2.
            sheet.ClickAt(copy, Sheet.Item(copy.GetCanvas(), 2));
            Assert.Equal("x = mat(5, 6, 1, 2)", sheet.Shown());
            Assert.Equal(2, region.ElementSelected);
        }

        [Theory]
        [InlineData("ComboBox")]
        [InlineData("ListBox")]
        public void Viewer_PickingAnItemChangesTheDefinition(string layout)
        {
            // Output is Default here, as in the first test, where item 2 gave x = 2.
            Sheet sheet = Sheet.Of(Sheet.Math(Fruits), Sheet.RegionXml("x", "input='T' layout='" + layout + "'"), Sheet.Math("x ="));
            Panel panel = new Panel { Width = 400 };
            bool showOrdinal = false;
            // Fills the panel with a label carrying the name and exactly one list control.
            sheet.Combo().CreateControlContent(panel, ref showOrdinal);
            ListControl list = panel.Controls.OfType<ListControl>().Single();
            Assert.Equal("x", panel.Controls.OfType<Label>().Single().Text);
            // Setting index 2 on that control redefines x as 3, and the control keeps the index
            // afterwards.
            list.SelectedIndex = 2;
            Assert.Equal("x = 3", sheet.Shown());
            Assert.Equal(2, list.SelectedIndex);
        }
    }
}
