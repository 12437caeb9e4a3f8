/*
 * Checks the region's lower-level rules by calling members directly instead of simulating user
 * actions. These cover how number settings format items, how a source with a new item count resets
 * selection and scroll, and how history steps are captured and applied. They also cover the
 * canvas's rectangles, hit testing, scroll limits and the leading-text search. Most tests build a
 * one-region sheet, set state such as ElementOver or FirstItem by hand, and then call the member
 * under test.
 */
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace ComboBoxListRegion.Tests
{
    /// <summary>
    /// The rules that the jobs rest on: the items' formatting, the history step, the canvas's
    /// geometry, scrolling and hit tests, and the search.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// Each case pairs a matrix with format attributes and the items expected. Significant
        /// figures win over decimal places unless overrideDP='false' cuts 3.14 to 3.1. Text items
        /// keep their quotes, and symbolic optimization leaves 3.14159 unrounded.
        /// </summary>
        [Theory]
        [InlineData("mat(\"S:abc\", \"S:\", 2, 1)", "", "abc #")]
        [InlineData("mat(3.14159, 0, 2, 1)", "significantFigures='3' decimalPlaces='1' trailingZeros='true'", "3.14 0")]
        [InlineData("mat(3.14159, 0, 2, 1)", "significantFigures='3' overrideDP='false' decimalPlaces='1'", "3.1 0")]
        [InlineData("mat(3.14159, 2.5, 2, 1)", "decimalPlaces='2' trailingZeros='true'", "3.14 2.50")]
        [InlineData("mat(3.14159, \"text\", 2, 1)", "optimization='symbolic' decimalPlaces='2'", "3.14159 \"text\"")]
        [InlineData("mat(3.14159, \"text\", 2, 1)", "decimalPlaces='2'", "3.14 \"text\"")]
        public void SetData_FormatsTheItems(string matrix, string settings, string items)
        {
            Sheet sheet = Sheet.Of(Sheet.Math("M := " + matrix), Sheet.RegionXml("x", settings));
            Assert.Equal(items, JobTests.Items(sheet.Combo()));
        }

        [Fact]
        public void SetData_ANewItemCountResetsSelectionAndScroll()
        {
            // Selection 6 and FirstItem 3 survive a re-evaluation of the same six items. Switching
            // to N, which has four items, resets the selection to 1 and the scroll to 0.
            Sheet sheet = Sheet.Of(Sheet.Math("M := mat(1, 2, 3, 4, 5, 6, 6, 1)"), Sheet.Math("N := mat(1, 2, 3, 4, 4, 1)"), Sheet.RegionXml("x", "layout='ListBox' items='3'"));
            ComboBoxListRegion region = sheet.Combo();
            region.ElementSelected = 6;
            region.FirstItem = 3;
            region.CallEvaluation();
            Assert.Equal(6, region.ElementSelected);
            region.SelectedItemName = "N";
            region.CallEvaluation();
            Assert.Equal(1, region.ElementSelected);
            Assert.Equal(0, region.FirstItem);
        }

        [Fact]
        public void Settings_CancelAfterASourceChangeKeepsTheSelection()
        {
            // After N is chosen in comboBox101 and button2 is clicked, x and the highlight are
            // both back on item 3 of M.
            Sheet sheet = Sheet.Of(Sheet.Math("M := mat(1, 2, 3, 4, 5, 6, 6, 1)"), Sheet.Math("N := mat(1, 2, 3, 3, 1)"), Sheet.RegionXml("x"), Sheet.Math("x ="));
            ComboBoxListRegion region = sheet.Combo();
            region.ElementSelected = 3;
            region.ElementOver = 3;
            region.CallEvaluation();
            JobTests.WithSettings(sheet, form =>
            {
                JobTests.Find<ComboBox>(form, "comboBox101").SelectedItem = "N";
                JobTests.Find<Button>(form, "button2").PerformClick();
            });
            Assert.Equal("x = 3", sheet.Shown());
            Assert.Equal(3, region.ElementOver);
        }

        [Fact]
        public void HistoryStep_ApplyRestoresTheSelectionAndItsHighlightAndClearsThePointerState()
        {
            Sheet sheet = Sheet.Of(Sheet.Math(Sheet.M3x2), Sheet.RegionXml("x", "layout='ListBox'"));
            ComboBoxListRegion region = sheet.Combo();
            // The step taken before the change differs from the step taken after it, so the
            // selection is part of a step.
            ComboBoxHistoryStep before = (ComboBoxHistoryStep)region.GetHistoryStep();
            region.ElementSelected = 3;
            region.ElementOver = 3;
            Assert.NotEqual(before, region.GetHistoryStep());
            // Pointer state is set by hand to show that Apply clears it.
            region.GetCanvas().ButtonOver = ComboBoxListCanvas.Buttons.Down;
            region.GetCanvas().ControlEvent = ComboBoxListCanvas.ComboBoxEvent.Slider;
            // Apply restores selection 1, moves the highlight with it, and resets the button and
            // event state to None.
            before.Apply(region);
            Assert.Equal(before, region.GetHistoryStep());
            Assert.Equal(1, region.ElementOver);
            Assert.Equal(ComboBoxListCanvas.Buttons.None, region.GetCanvas().ButtonOver);
            Assert.Equal(ComboBoxListCanvas.ComboBoxEvent.None, region.GetCanvas().ControlEvent);
        }

        private static ComboBoxListCanvas Canvas(int items, ComboBoxListCanvas.MenuType layout)
        {
            // Builds an n-row column; for example, n = 3 gives mat(1, 2, 3, 3, 1).
            string values = string.Join(", ", System.Linq.Enumerable.Range(1, items)) + ", " + items + ", 1";
            Sheet sheet = Sheet.Of(Sheet.Math("M := mat(" + values + ")"), Sheet.RegionXml("x", "items='3' layout='" + layout + "'"));
            return sheet.Combo().GetCanvas();
        }

        [Fact]
        public void Canvas_SizeFollowsLayoutAndDropDownState()
        {
            // Closed, the combo box is only its header. Open, a list three item heights tall sits
            // directly under the header, with the scroll bar to its right. The height then ends
            // one pixel above the list's bottom, and the bar's last pixel stays inside the area
            // that starts at (1, 1).
            ComboBoxListCanvas canvas = Canvas(8, ComboBoxListCanvas.MenuType.ComboBox);
            Assert.Equal(canvas.RectHeader.Bottom - 1, canvas.Size.Height);
            canvas.ShowDropDownMenu = true;
            canvas.SetControlSize();
            Assert.Equal(canvas.RectHeader.Bottom, canvas.RectListBox.Top);
            Assert.Equal(3 * canvas.ItemsHeight, canvas.RectListBox.Height);
            Assert.Equal(canvas.RectListBox.Right, canvas.RectScrollBar.Left);
            Assert.Equal(canvas.RectListBox.Bottom - 1, canvas.Size.Height);
            Assert.True(new Rectangle(new Point(1, 1), canvas.Size).Contains(canvas.RectScrollBar.Right - 1, canvas.RectScrollBar.Bottom - 1));

            // Two items fit within three rows, so the scroll bar is off and the ListBox list
            // starts at y = 1, two item heights tall.
            ComboBoxListCanvas short_ = Canvas(2, ComboBoxListCanvas.MenuType.ListBox);
            Assert.False(short_.ScrollBarEnabled);
            Assert.Equal(1, short_.RectListBox.Top);
            Assert.Equal(2 * short_.ItemsHeight, short_.RectListBox.Height);
            Assert.Equal(short_.RectListBox.Bottom - 1, short_.Size.Height);
        }

        [Fact]
        public void Canvas_CheckOverItemHitsTheItemUnderThePointerOnly()
        {
            // A pointer over the scroll bar rather than over an item leaves ElementOver at 4.
            ComboBoxListCanvas canvas = Canvas(8, ComboBoxListCanvas.MenuType.ListBox);
            canvas.ElementOver = 4;
            canvas.CheckOverItem(new MouseEventArgs(MouseButtons.None, 0, canvas.RectScrollBar.X + 2, canvas.RectListBox.Top + 2, 0));
            Assert.Equal(4, canvas.ElementOver);

            // With the combo box closed, a point in the list rectangle hits nothing, so
            // ElementOver stays at 1.
            ComboBoxListCanvas closed = Canvas(8, ComboBoxListCanvas.MenuType.ComboBox);
            closed.ElementOver = 1;
            closed.CheckOverItem(new MouseEventArgs(MouseButtons.None, 0, 5, closed.RectListBox.Top + 2, 0));
            Assert.Equal(1, closed.ElementOver);
        }

        [Fact]
        public void Canvas_ScrollingStaysInsideTheList()
        {
            ComboBoxListCanvas canvas = Canvas(8, ComboBoxListCanvas.MenuType.ListBox);
            // With 8 items and 3 rows, ScrollToItem(7) stops at FirstItem 5. ScrolledHeight is
            // FirstItem times ItemsHeight.
            canvas.ScrollToItem(7);
            Assert.Equal(5, canvas.FirstItem);
            Assert.Equal(1, canvas.SliderFactor);
            Assert.Equal(5 * canvas.ItemsHeight, canvas.ScrolledHeight);
            // The argument is zero-based while ElementOver is one-based: scrolling to 0 highlights
            // item 1.
            canvas.ScrollToAndHighlight(0);
            Assert.Equal(0, canvas.FirstItem);
            Assert.Equal(1, canvas.ElementOver);
            // Item 5 is brought into view as the last of three rows, which puts FirstItem at 5 - 3
            // = 2.
            canvas.ElementSelected = 5;
            canvas.ScrollToSelected();
            Assert.Equal(2, canvas.FirstItem);
            // Dragging the thumb to the bar's bottom gives the last start, 5.
            canvas.ScrollByThumb(new Point(canvas.RectScrollBar.X, canvas.RectScrollBar.Bottom));
            Assert.Equal(5, canvas.FirstItem);
            // +240 is two notches up, so FirstItem goes from 5 to 3.
            canvas.UpdateOnMouseWheel(240);
            Assert.Equal(3, canvas.FirstItem);
            // With 7 rows the last start is 8 - 7 = 1, and ScrollUpdate pulls FirstItem 3 back to
            // it.
            canvas.ListBoxVisibleItems = 7;
            canvas.ScrollUpdate();
            Assert.Equal(1, canvas.FirstItem);
        }

        [Fact]
        public void Search_IgnoresCaseAndQuotes()
        {
            Sheet sheet = Sheet.Of(Sheet.Math("T := mat(\"S:Apple\", \"text\", 2, 1)"), Sheet.RegionXml("x", "input='T'"));
            ComboBoxListRegion region = sheet.Combo();
            // The search takes a start index and returns a zero-based item index. a finds Apple
            // regardless of case, and t finds the quoted text item.
            Assert.Equal(0, region.SearchByLeading(0, "a"));
            Assert.Equal(1, region.SearchByLeading(0, "t"));
        }

        [Fact]
        public void Keys_EnterInTheMathAreaAndALetterOnANewRegionDoNotFail()
        {
            Sheet sheet = Sheet.Of(Sheet.Math(Sheet.M3x2));
            ((ToolStripMenuItem)sheet.Menu.Items[0]).DropDownItems[0].PerformClick();
            ComboBoxListRegion region = sheet.Combo();
            // A new unnamed region is named z and then gets Enter in its math area; neither step
            // leaves an error or an open list.
            sheet.ClickAt(region, new Point(region.Size.Width - 4, 6));
            sheet.Type("z");
            sheet.Key(Keys.Enter);
            Assert.Null(region.ErrorText);
            Assert.False(region.GetCanvas().ShowDropDownMenu);
            sheet.ClickAt(region, Sheet.Middle(region.GetCanvas().RectHeader));
            // A letter typed on that region leaves ElementOver at 0 instead of failing.
            sheet.Type("a");
            Assert.Equal(0, region.ElementOver);
        }
    }
}
