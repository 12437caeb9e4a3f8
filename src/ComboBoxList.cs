/*
 * Shows a column of a worksheet matrix as a drop-down or list box, lets the user pick an item, and
 * defines the region's variable from that pick when the region is evaluated. OnEvaluation gathers
 * the names of matrix-valued definitions from the store. It then loads the chosen matrix's input
 * column into ListValues through SetData, formatting numbers by the Num* settings, rebuilds the
 * lowercase search texts and re-measures the canvas, and finally defines the variable as the
 * one-based index, the row or one element. Mouse, wheel and key handlers drive the canvas state
 * (ControlEvent, ElementOver, ShowDropDownMenu) and three timers, which clear type-ahead, repeat
 * scroll steps and delay list-box evaluation. FromXml and ToXml persist settings and item texts,
 * and CreateControlContent mirrors the same data in Windows Forms controls, which
 * UpdateWinFormControls fills only after that call.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Xml;
using SMath.Control;
using SMath.Manager;
using SMath.Math;
using SMath.Math.Numeric;

namespace ComboBoxListRegion
{
    /// <summary>
    /// The list state (items, selection, highlight, scroll, font, layout) lives on the canvas held
    /// in canv, and the properties below forward to it; evaluation and number-format options are
    /// kept on the region itself.
    /// </summary>
    public class ComboBoxListRegion : RegionHolder<ComboBoxListCanvas>, IRegionForViewer
    {
        /// <summary>
        /// Set only by CreateControlContent; while it is false, UpdateWinFormControls returns at
        /// once, so the Windows Forms controls stay unbound inside the editor.
        /// </summary>
        private bool _IsViewerApplication = false;
        /// <summary>
        /// Restarted on every typed search character; its tick clears _SearchString and leaves
        /// search mode, so only characters typed less than a second apart build one prefix.
        /// </summary>
        private System.Windows.Forms.Timer _KeyPressedTimer = new System.Windows.Forms.Timer() { Interval = 1000 };
        /// <summary>
        /// Started when a scroll arrow is pressed. The first tick comes after 1000 ms and then the
        /// interval drops to 50 ms for fast repeat; mouse up or reaching an end of the slider sets
        /// it back to 1000.
        /// </summary>
        private System.Windows.Forms.Timer _ButtonPressedTimer = new System.Windows.Forms.Timer() { Interval = 1000 };
        /// <summary>
        /// Each wheel step or '+'/'-' key stops and restarts this timer, so the 500 ms tick commits
        /// the highlighted item only once movement pauses, and only in ListBox layout.
        /// </summary>
        private System.Windows.Forms.Timer _ListBoxEvaluationTimer = new System.Windows.Forms.Timer() { Interval = 500 };
        /// <summary>
        /// Lowercase prefix typed so far; compared against _SearchItems.
        /// </summary>
        private string _SearchString = string.Empty;
        /// <summary>
        /// Lowercase text of each ListValues item at the same zero-based index; rebuilt by
        /// UpdateSearchList on every evaluation so indices stay aligned with the list.
        /// </summary>
        private List<string> _SearchItems = new List<string>();

        /// <summary>
        /// Creates the region and initializes data.
        /// </summary>
        public ComboBoxListRegion(SessionProfile sessionProfile)
            : base(sessionProfile)
        {
            // New regions start with the description inside, input column 1, output column 2 and
            // Default output (the selected index). Numbers get 15 decimal places, exponential
            // threshold 15, no fractions, numeric optimization, and significant-figure rounding
            // off (0).
            this.DescriptionLocation = ElementPosition.Inside;
            this.FixedLayout = true;
            this.InputColumn = 1;
            this.Output = OutputChoiches.Default;
            this.OutputColumn = 2;
            this.NumDecimalPlaces = 15;
            this.NumExponentialThreshold = 15;
            this.NumFractions = FractionsType.Disable;
            this.NumOptimization = OptimizationType.Numeric;
            this.NumOverrideDP = true;
            this.NumSignificantFigures = 0;
            this.NumTrailingZeros = false;
            // Fills the single "#" placeholder item so the canvas has something to measure before
            // the first evaluation supplies real data.
            this.CleanData();
            // A click arms the dblclick timer and its tick toggles the drop-down; a second click
            // while the timer is still enabled opens the settings dialog instead. The other
            // handlers are the focus and timer handlers defined further down.
            this.dblclick.Tick += new EventHandler(ComboBoxList_dblclickTick);
            this.FocusChanged += new RegionEventHandler(ComboBoxList_FocusChanged);
            _KeyPressedTimer.Tick += new EventHandler(ComboBoxList_KeyPressedElapsed);
            _ButtonPressedTimer.Tick += new EventHandler(ComboBoxList_ButtonPressedElapsed);
            _ListBoxEvaluationTimer.Tick += new EventHandler(ComboBoxList_ListBoxEvaluationElapsed);
        }

        /// <summary>
        /// Clones the region.
        /// </summary>
        public ComboBoxListRegion(ComboBoxListRegion region)
            : base(region)
        {
            // Only the options stored on the region itself are copied here; the canvas-backed
            // properties are not set in this constructor.
            this.InputColumn = region.InputColumn;
            this.Output = region.Output;
            this.OutputColumn = region.OutputColumn;
            this.NumDecimalPlaces = region.NumDecimalPlaces;
            this.NumExponentialThreshold = region.NumExponentialThreshold;
            this.NumFractions = region.NumFractions;
            this.NumOptimization = region.NumOptimization;
            this.NumOverrideDP = region.NumOverrideDP;
            this.NumSignificantFigures = region.NumSignificantFigures;
            this.NumTrailingZeros = region.NumTrailingZeros;
            // Each instance owns its own timers, so the handlers must be attached again for the
            // clone just as in the other constructor.
            this.dblclick.Tick += new EventHandler(ComboBoxList_dblclickTick);
            this.FocusChanged += new RegionEventHandler(ComboBoxList_FocusChanged);
            _KeyPressedTimer.Tick += new EventHandler(ComboBoxList_KeyPressedElapsed);
            _ButtonPressedTimer.Tick += new EventHandler(ComboBoxList_ButtonPressedElapsed);
            _ListBoxEvaluationTimer.Tick += new EventHandler(ComboBoxList_ListBoxEvaluationElapsed);
            // Measures items and then the control so the clone has correct sizes before it is
            // first painted.
            this.canv.CalculateItemSizes();
            this.UpdateSize();
        }

        /// <summary>
        /// Gets or Sets the available items to choice the list.
        /// </summary>
        public List<string> AvailableItems
        {
            get { return canv.AvailableItems; }
            set { canv.AvailableItems = value; }
        }

        /// <summary>
        /// Gets or Sets the selected item name.
        /// </summary>
        public string SelectedItemName
        {
            get { return canv.SelectedItemName; }
            set { canv.SelectedItemName = value; }
        }

        /// <summary>
        /// Gets or Sets the list content.
        /// </summary>
        public List<Term[]> ListValues
        {
            get { return canv.ListValues; }
            set { canv.ListValues = value; }
        }

        /// <summary>
        /// Gets or Sets the selected element of the list.
        /// </summary>
        public int ElementSelected
        {
            // One-based index of the committed item: SetData resets it to 1, viewer controls store
            // SelectedIndex + 1, and Default output writes it as the variable's value.
            get { return canv.ElementSelected; }
            set { canv.ElementSelected = value; }
        }

        /// <summary>
        /// Gets or Sets the font used to draw the region's text.
        /// </summary>
        public Font TextFont
        {
            get { return canv.TextFont; }
            set { canv.TextFont = value; }
        }

        /// <summary>
        /// Gets or Sets the layout of the control (ComboBox or ListBox).
        /// </summary>
        public ComboBoxListCanvas.MenuType Layout
        {
            get { return canv.Layout; }
            set { canv.Layout = value; }
        }

        /// <summary>
        /// Gets or Sets the number of the visible items in the ListBox layout.
        /// </summary>
        public int ListBoxVisibleItems
        {
            get { return canv.ListBoxVisibleItems; }
            set { canv.ListBoxVisibleItems = value; }
        }

        /// <summary>
        /// Gets or Sets the index number of the first item visible in the ListBox layout.
        /// </summary>
        public int FirstItem
        {
            // Index of the first visible item in ListBox layout; SetData resets it to 0 when the
            // list length changes, and FromXml scrolls back to it.
            get { return canv.FirstItem; }
            set { canv.FirstItem = value; }
        }

        /// <summary>
        /// Gets or Sets the column number for search the selected item on the input matrix.
        /// </summary>
        public int InputColumn { get; set; }

        /// <summary>
        /// Gets or sets the output format.
        /// </summary>
        public OutputChoiches Output { get; set; }

        /// <summary>
        /// Gets or Sets the column number of the output element.
        /// </summary>
        public int OutputColumn { get; set; }

        /// <summary>
        /// Gets or Sets the number of digits to display beyond the decimal.
        /// </summary>
        public int NumDecimalPlaces { get; set; }

        /// <summary>
        /// Gets or Sets the threshold to display in exponential format.
        /// </summary>
        public int NumExponentialThreshold { get; set; }

        /// <summary>
        /// Gets or Sets the number of significant figures for decimal numbers (zero = disable).
        /// </summary>
        public int NumSignificantFigures { get; set; }

        /// <summary>
        /// Gets or Sets a value indicating whether to display the trailing zeros after the decimal point.
        /// </summary>
        public bool NumTrailingZeros { get; set; }

        /// <summary>
        /// Gets or Sets a value indicating whether the significant figures override the decimal places.
        /// </summary>
        public bool NumOverrideDP { get; set; }

        /// <summary>
        /// Gets or Sets a value indicating how will be the real numbers displayed.
        /// </summary>
        public OptimizationType NumOptimization { get; set; }

        /// <summary>
        /// Gets or Sets the way that fractions will be displayed.
        /// </summary>
        public FractionsType NumFractions { get; set; }

        /// <summary>
        /// Gets or Sets the highlighted element.
        /// </summary>
        public int ElementOver
        {
            get { return canv.ElementOver; }
            set { canv.ElementOver = value; }
        }

        /// <summary>
        /// Clone this region.
        /// </summary>
        public override RegionBase Clone()
        {
            return new ComboBoxListRegion(this);
        }

        /// <summary>
        /// Evaluates the region and calculates its result.
        /// </summary>
        public override void OnEvaluation(Store store)
        {
            // get errors list
            int errorPos = -1;
            // Looks for a bare "#" term with no arguments in the region's expression; the first
            // one found is kept so the syntax error can point at it.
            for (int i = 0; i < this.Terms.Length; i++)
            {
                if (this.Terms[i].ArgsCount == 0 && this.Terms[i].Text == "#")
                {
                    errorPos = i;
                    break;
                }
            }

            // Order matters: the available names must exist before UpdateFromList checks
            // SelectedItemName against them, the search texts must be rebuilt after ListValues
            // changes, and SetSizes last re-measures the new items.
            this.GetPossibleItemsList(store);
            this.UpdateFromList(this.AvailableItems, store);
            this.UpdateSearchList();
            this.SetSizes();

            // return error or set result
            if (errorPos != -1)
            {
                // The list has already been refreshed above, so an error here still leaves the
                // displayed items current.
                this.ShowError(new MathException(Errors.SyntaxError), this.Terms[errorPos]);
            }
            else if (this.Terms.Length == 1 && this.Terms[0].Type == TermType.Text
                && !this.Terms[0].Text.StartsWith("\"") && !Char.IsDigit(this.Terms[0].Text[0]))
            {
                // Reached only when the expression is one text term that does not start with a
                // quote or a digit, that is a name to define: "x" passes, while "\"a\"" or "2x"
                // falls through to ExpressionNotSupported. Terms are postfix, operands first and
                // then the function with its argument count, so this builds el(matrix,
                // ElementSelected, OutputColumn); item 3 with OutputColumn 2 defines x as el(M, 3,
                // 2).
                if (this.Output == OutputChoiches.Element)
                {
                    // Any exception from calculating or defining is reported as the output column
                    // being missing, and evaluation goes on.
                    try
                    {
                        List<Term> terms = new List<Term>();
                        terms.Add(new Term(this.SelectedItemName, TermType.Text));
                        terms.Add(new Term(this.ElementSelected.ToString(), TermType.Text));
                        terms.Add(new Term(this.OutputColumn.ToString(), TermType.Text));
                        terms.Add(new Term(Functions.El, TermType.Function, 3));
                        Term[] result = Decision.SymbolicCalculation(terms.ToArray(), ref store);
                        store.AddDefinition(this.Terms[0].Text, new Term[] { }, Entry.Create(result));
                    }
                    catch
                    {
                        this.ShowError(new Exception(string.Format("Column {0} not found.", this.OutputColumn)), Term.Empty);
                    }
                }
                else if (this.Output == OutputChoiches.Row)
                {
                    // Row output builds row(matrix, ElementSelected) with no catch, so a failure
                    // here leaves OnEvaluation as an exception.
                    List<Term> terms = new List<Term>();
                    terms.Add(new Term(this.SelectedItemName, TermType.Text));
                    terms.Add(new Term(this.ElementSelected.ToString(), TermType.Text));
                    terms.Add(new Term(Functions.Row, TermType.Function, 2));
                    Term[] result = Decision.SymbolicCalculation(terms.ToArray(), ref store);
                    store.AddDefinition(this.Terms[0].Text, new Term[] { }, Entry.Create(result));
                }
                else
                {
                    // Default output defines the name as the one-based selected index itself, such
                    // as 3 for the third item.
                    store.AddDefinition(this.Terms[0].Text, new Term[] { }, Entry.Create(new Term[] { new Term(this.ElementSelected.ToString(), TermType.Text) }));
                }
            }
            else
            {
                // Any other expression, such as several terms, a quoted string or a leading digit,
                // is rejected without defining anything.
                this.ShowError(new MathException(Errors.ExpressionNotSupported), Term.Empty);
            }
        }

        /// <summary>
        /// Draws the region, closing the drop-down menu when the region is not focused.
        /// </summary>
        /// <param name="e">The PaintEventArgs for this control.</param>
        public override void OnPaint(PaintEventArgs e)
        {
            // The text colour is copied to the canvas on each paint so colour changes on the
            // region show up on the next repaint.
            this.canv.TextColor = this.TextColor;
            // A drop-down left open when focus moves elsewhere is closed here; ListBox layout has
            // no drop-down. The control is resized, pre-painted and invalidated so it redraws at
            // its collapsed size.
            if (!this.Focused && this.canv.ShowDropDownMenu &&
                this.canv.Layout != ComboBoxListCanvas.MenuType.ListBox)
            {
                this.canv.ShowDropDownMenu = false;
                this.canv.SetControlSize();
                this.PrePainter();
                this.Invalidate();
            }

            base.OnPaint(e);
        }

        /// <summary>
        /// Performs the mouse down behaviors.
        /// </summary>
        public override void OnMouseDown(MouseEventArgs e)
        {
            // Hit rectangle is the canvas size offset by one pixel; clicks are ignored while the
            // worksheet status is EditRegion.
            Rectangle rect = new Rectangle(new Point(1, 1), this.canv.Size);
            if (((WorksheetControl)this.Parent).Status != WorksheetEditStatus.EditRegion && rect.Contains(e.Location))
            {
                // In ComboBox layout a header click counts toward the click/double-click logic and
                // returns early after base.OnMouseDown, so the base runs exactly once on this path
                // too.
                if (this.Layout != ComboBoxListCanvas.MenuType.ListBox && this.canv.RectHeader.Contains(e.Location))
                {
                    this.DoubleClickListener();
                    base.OnMouseDown(e);
                    return;
                }
                else if (this.canv.RectListBox.Contains(e.Location))
                {
                    // CheckOverItem sets ElementOver from the pointer. A positive ElementOver that
                    // differs from the selection is committed at once, and dblclick is disabled so
                    // a pending tick cannot toggle the menu that was just closed.
                    this.canv.CheckOverItem(e);
                    this.DoubleClickListener();
                    if (this.canv.ElementOver > 0 && this.ElementSelected != this.canv.ElementOver)
                    {
                        this.dblclick.Enabled = false;
                        this.ElementSelected = this.canv.ElementOver;
                        this.canv.ShowDropDownMenu = false;
                        this.canv.SetControlSize();
                        this.PrePainter();
                        this.Invalidate();
                        this.CallEvaluation();
                    }
                }
                else if (this.canv.ScrollBarEnabled && this.canv.RectScrollBar.Contains(e.Location))
                {
                    // The scroll bar is split into an Up strip of ScrollBarButtonHeight at the
                    // top, a Down strip at the bottom and the track between. With top 100 and a
                    // button height of 16, y 100–115 steps up, y at or beyond Bottom − 16 steps
                    // down, and anything else drags the thumb. Arrows step once now and repeat
                    // through the timer.
                    if (e.Location.Y < this.canv.RectScrollBar.Top + this.canv.ScrollBarButtonHeight)
                    {
                        this.canv.ControlEvent = ComboBoxListCanvas.ComboBoxEvent.Buttons;
                        this.canv.ButtonOver = ComboBoxListCanvas.Buttons.Up;
                        this.canv.UpdateOnSliderButton();
                        _ButtonPressedTimer.Start();
                    }
                    else if (e.Location.Y >= this.canv.RectScrollBar.Bottom - this.canv.ScrollBarButtonHeight)
                    {
                        this.canv.ControlEvent = ComboBoxListCanvas.ComboBoxEvent.Buttons;
                        this.canv.ButtonOver = ComboBoxListCanvas.Buttons.Down;
                        this.canv.UpdateOnSliderButton();
                        _ButtonPressedTimer.Start();
                    }
                    else
                    {
                        // Slider mode makes OnMouseMove keep following the pointer until OnMouseUp
                        // resets ControlEvent.
                        this.canv.ControlEvent = ComboBoxListCanvas.ComboBoxEvent.Slider;
                        this.canv.ScrollByThumb(e.Location);
                    }
                }
            }
            // Runs for every path except the header return above, which calls it itself.
            base.OnMouseDown(e);
        }

        /// <summary>
        /// Performs the mouse up behaviors.
        /// </summary>
        public override void OnMouseUp(MouseEventArgs e)
        {
            // Ends any arrow or thumb drag. The interval is set back to 1000 so the next press
            // waits a full second before repeating.
            this.canv.ControlEvent = ComboBoxListCanvas.ComboBoxEvent.None;
            if (_ButtonPressedTimer.Enabled)
            {
                _ButtonPressedTimer.Stop();
                _ButtonPressedTimer.Interval = 1000;
            }
            this.Invalidate();
            base.OnMouseUp(e);
        }

        /// <summary>
        /// Performs the mouse move behaviors.
        /// </summary>
        public override void OnMouseMove(MouseEventArgs e)
        {
            // While an arrow is held, moving onto the other arrow switches direction and restarts
            // repeating; moving onto the track or off the bar stops repeating but keeps Buttons
            // mode until mouse up, so coming back onto an arrow resumes.
            if (this.canv.ControlEvent == ComboBoxListCanvas.ComboBoxEvent.Buttons)
            {
                if (this.canv.RectScrollBar.Contains(e.Location))
                {
                    if (e.Location.Y < this.canv.RectScrollBar.Top + this.canv.ScrollBarButtonHeight)
                    {
                        this.canv.ButtonOver = ComboBoxListCanvas.Buttons.Up;
                        if (!_ButtonPressedTimer.Enabled)
                        {
                            _ButtonPressedTimer.Start();
                        }
                    }
                    else
                    {
                        if (e.Location.Y >= this.canv.RectScrollBar.Bottom - this.canv.ScrollBarButtonHeight)
                        {
                            this.canv.ButtonOver = ComboBoxListCanvas.Buttons.Down;
                            if (!_ButtonPressedTimer.Enabled)
                            {
                                _ButtonPressedTimer.Start();
                            }
                        }
                        else
                        {
                            this.canv.ButtonOver = ComboBoxListCanvas.Buttons.None;
                            _ButtonPressedTimer.Stop();
                            this.Invalidate();
                        }
                    }
                }
                else
                {
                    this.canv.ButtonOver = ComboBoxListCanvas.Buttons.None;
                    _ButtonPressedTimer.Stop();
                    this.Invalidate();
                }
            }
            else if (this.canv.ControlEvent == ComboBoxListCanvas.ComboBoxEvent.Slider)
            {
                // The X is pinned to the scroll bar so only the vertical position moves the thumb,
                // even when the pointer drifts sideways off the bar.
                this.canv.ScrollByThumb(new Point(this.canv.RectScrollBar.X, e.Location.Y));
            }
            else if (this.Layout != ComboBoxListCanvas.MenuType.ListBox)
            {
                // Hover highlighting follows the pointer only outside ListBox layout.
                this.canv.CheckOverItem(e);
            }
            base.OnMouseMove(e);
        }

        /// <summary>
        /// Performs the mouse wheel behaviors.
        /// </summary>
        public override bool OnMouseWheel(MouseEventArgs e, int delta)
        {
            // The wheel is consumed (returns true) only when the region is focused; otherwise the
            // base handles it.
            if (this.Focused)
            {
                this.canv.ControlEvent = ComboBoxListCanvas.ComboBoxEvent.MouseWheel;
                // In ComboBox layout the wheel only scrolls the view, and only when the scroll bar
                // is enabled; the selection does not change.
                if (this.canv.Layout != ComboBoxListCanvas.MenuType.ListBox)
                {
                    if (this.canv.ScrollBarEnabled)
                    {
                        this.canv.UpdateOnMouseWheel(delta);
                    }
                }
                else
                {
                    // In ListBox layout the wheel moves the highlight by one item, clamped to the
                    // ends: with ElementOver 1, wheel up gives Max(-1, 0) = 0, the first item;
                    // with 4 items and ElementOver 4, wheel down gives Min(4, 3) = 3, the last.
                    // Committing is left to the restarted evaluation timer.
                    _ListBoxEvaluationTimer.Stop();
                    if (delta > 0)
                    {
                        this.canv.ScrollToAndHighlight(Math.Max(this.canv.ElementOver - 2, 0));
                        this.Invalidate();
                    }
                    else
                    {
                        this.canv.ScrollToAndHighlight(Math.Min(this.canv.ElementOver, this.ListValues.Count - 1));
                        this.Invalidate();
                    }
                    _ListBoxEvaluationTimer.Start();
                }
                return true;
            }
            return base.OnMouseWheel(e, delta);
        }

        /// <summary>
        /// Raises the KeyDown event.
        /// </summary>
        public override void OnKeyDown(KeyEventArgs e)
        {
            // Keys drive the list only when neither the description editor nor the math editor has
            // focus.
            if (!this.ShowDescription || !this.Description.Focused)
            {
                if (!this.math.Focused)
                {
                    // Enter closes the menu and commits the highlighted item, evaluating only if
                    // it differs from the selection; SuppressKeyPress stops a KeyPress from
                    // following, so Enter is not appended to the search text.
                    if (e.KeyCode == Keys.Enter)
                    {
                        this.canv.ControlEvent = ComboBoxListCanvas.ComboBoxEvent.None;
                        this.canv.ShowDropDownMenu = false;
                        this.canv.SetControlSize();
                        this.PrePainter();
                        this.Invalidate();
                        if (this.ElementSelected != this.canv.ElementOver)
                        {
                            this.ElementSelected = this.canv.ElementOver;
                            this.CallEvaluation();
                        }
                        e.SuppressKeyPress = true;
                    }
                }
            }
            // Typing into the math editor cancels any key or search mode left on the canvas.
            if (this.math.Focused)
            {
                this.canv.ControlEvent = ComboBoxListCanvas.ComboBoxEvent.None;
            }
            base.OnKeyDown(e);
        }

        /// <summary>
        /// Raises the KeyPress event.
        /// </summary>
        public override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            if (!this.ShowDescription || !this.Description.Focused)
            {
                if (!this.math.Focused)
                {
                    // '-' and '+' step through items only outside search mode; while a search is
                    // running they are appended to the prefix like any other character.
                    bool hasSearchState = this.canv.ControlEvent == ComboBoxListCanvas.ComboBoxEvent.SearchItems;
                    // '-' opens a closed drop-down in ComboBox layout and moves the highlight back
                    // one item. With ElementOver 5 the argument is 3, the zero-based index of the
                    // fourth item. In ComboBox layout the evaluation tick only resets
                    // ControlEvent, so the choice still needs Enter or a click.
                    if (!hasSearchState && e.KeyChar == '-')
                    {
                        e.Handled = true;
                        _ListBoxEvaluationTimer.Stop();
                        this.canv.ControlEvent = ComboBoxListCanvas.ComboBoxEvent.Keys;
                        if (!this.canv.ShowDropDownMenu && this.canv.Layout != ComboBoxListCanvas.MenuType.ListBox)
                        {
                            this.canv.ShowDropDownMenu = true;
                            this.canv.SetControlSize();
                            this.PrePainter();
                            this.Invalidate();
                        }
                        this.canv.ScrollToAndHighlight(Math.Max(this.canv.ElementOver - 2, 0));
                        this.Invalidate();
                        _ListBoxEvaluationTimer.Start();
                    }
                    else if (!hasSearchState && e.KeyChar == '+')
                    {
                        // '+' moves the highlight forward one item: ElementOver 5 gives the
                        // zero-based index 5, the sixth item, clamped to the last index.
                        e.Handled = true;
                        _ListBoxEvaluationTimer.Stop();
                        this.canv.ControlEvent = ComboBoxListCanvas.ComboBoxEvent.Keys;
                        if (!this.canv.ShowDropDownMenu && this.canv.Layout != ComboBoxListCanvas.MenuType.ListBox)
                        {
                            this.canv.ShowDropDownMenu = true;
                            this.canv.SetControlSize();
                            this.PrePainter();
                            this.Invalidate();
                        }
                        this.canv.ScrollToAndHighlight(Math.Min(this.canv.ElementOver, this.ListValues.Count - 1));
                        this.Invalidate();
                        _ListBoxEvaluationTimer.Start();
                    }
                    else
                    {
                        // Any other character opens a closed drop-down, stops the search timeout
                        // and appends the lowercased character to the prefix.
                        if (!this.canv.ShowDropDownMenu && this.canv.Layout != ComboBoxListCanvas.MenuType.ListBox)
                        {
                            this.canv.ShowDropDownMenu = true;
                            this.canv.SetControlSize();
                            this.PrePainter();
                            this.Invalidate();
                        }
                        _KeyPressedTimer.Stop();
                        this.canv.ControlEvent = ComboBoxListCanvas.ComboBoxEvent.SearchItems;
                        _SearchString += e.KeyChar.ToString().ToLowerInvariant();
                        int SearchStringIndex = -1;
                        // Splitting on the first character yields one more part than its
                        // occurrences, so "aaa" gives 4 parts and a count of 3, while "ab" gives 2
                        // parts and a count of 1. When every typed character is the same letter,
                        // the search uses that single letter starting from ElementOver as a
                        // zero-based index, the item after the current one, so repeated presses
                        // cycle through items with that initial and wrap to the top.
                        int FirstCharCount = _SearchString.Split(new char[] { _SearchString[0] }).Length - 1;
                        if (FirstCharCount > 1 && FirstCharCount == _SearchString.Length)
                        {
                            string NewSearchString = _SearchString.Substring(0, 1);
                            SearchStringIndex = this.SearchByLeading(this.canv.ElementOver, NewSearchString);
                            if (SearchStringIndex == -1)
                            {
                                SearchStringIndex = this.SearchByLeading(0, NewSearchString);
                            }
                        }
                        else
                        {
                            // A longer prefix starts at the current item (ElementOver - 1), or at
                            // the first item when none is highlighted, so the current item stays
                            // highlighted while it still matches. Otherwise the search wraps to the
                            // top.
                            SearchStringIndex = this.SearchByLeading(Math.Max(this.canv.ElementOver - 1, 0), _SearchString);
                            if (SearchStringIndex == -1)
                            {
                                SearchStringIndex = this.SearchByLeading(0, _SearchString);
                            }
                        }
                        // With no match the highlight stays put, and the unmatched character stays
                        // in _SearchString until the timer clears it.
                        if (SearchStringIndex != -1)
                        {
                            this.canv.ScrollToAndHighlight(SearchStringIndex);
                            this.Invalidate();
                        }
                        // Restarted after every character so the one-second timeout counts from
                        // the last key.
                        _KeyPressedTimer.Start();
                    }
                }
            }
        }

        /// <summary>
        /// Loads the region from XML stream.
        /// </summary>
        /// <param name="reader">Xml text reader.</param>
        /// <param name="parsingContext">Parsing context.</param>
        public override void FromXml(XmlTextReader reader, FileParsingContext parsingContext)
        {
            // Every attribute must be present and well formed; GetAttribute gives null for a
            // missing one, and int.Parse, bool.Parse and Enum.Parse then throw. Enums are parsed
            // ignoring case, which matches the lowercase names ToXml writes for optimization and
            // fractions.
            this.SelectedItemName = reader.GetAttribute("input");
            this.ElementSelected = int.Parse(reader.GetAttribute("selected"));
            this.InputColumn = int.Parse(reader.GetAttribute("inputColumn"));
            this.Output = (OutputChoiches)Enum.Parse(typeof(OutputChoiches), reader.GetAttribute("output"), true);
            this.OutputColumn = int.Parse(reader.GetAttribute("outputColumn"));
            this.Layout = (ComboBoxListCanvas.MenuType)Enum.Parse(typeof(ComboBoxListCanvas.MenuType), reader.GetAttribute("layout"), true);
            this.ListBoxVisibleItems = int.Parse(reader.GetAttribute("items"));
            this.FirstItem = int.Parse(reader.GetAttribute("firstItem"));
            // The font round-trips through the same FontConverter invariant string form that ToXml
            // writes.
            FontConverter fc = new FontConverter();
            this.TextFont = (Font)fc.ConvertFromInvariantString(reader.GetAttribute("font"));
            this.NumOptimization = (OptimizationType)Enum.Parse(typeof(OptimizationType), reader.GetAttribute("optimization"), true);
            this.NumDecimalPlaces = int.Parse(reader.GetAttribute("decimalPlaces"));
            this.NumExponentialThreshold = int.Parse(reader.GetAttribute("exponentialThreshold"));
            this.NumSignificantFigures = int.Parse(reader.GetAttribute("significantFigures"));
            this.NumFractions = (FractionsType)Enum.Parse(typeof(FractionsType), reader.GetAttribute("fractions"), true);
            this.NumTrailingZeros = bool.Parse(reader.GetAttribute("trailingZeros"));
            this.NumOverrideDP = bool.Parse(reader.GetAttribute("overrideDP"));
            // Each li element's text is converted back to terms until the closing ul, which ends
            // the region's item list.
            this.ListValues = new List<Term[]>();
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element && reader.Name == "li")
                {
                    string content = reader.ReadElementContentAsString();
                    this.ListValues.Add(TermsConverter.ToTerms(content));
                }
                else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "ul")
                {
                    break;
                }
            }
            // Only the saved name is offered until the next evaluation rebuilds the list from the
            // store.
            this.AvailableItems = new List<string>();
            this.AvailableItems.Add(this.SelectedItemName);
            // The highlight is synced to the saved selection, and items and control are measured
            // before the scroll calls below.
            this.canv.ElementOver = this.ElementSelected;
            this.canv.CalculateItemSizes();
            this.canv.CalculateControlSizes();
            // ListBox layout restores the saved first visible item, while ComboBox layout scrolls
            // to the selection.
            if (this.Layout == ComboBoxListCanvas.MenuType.ListBox)
            {
                this.AdjustFirstItemLocation();
            }
            else
            {
                this.canv.ScrollToItem(this.ElementSelected);
            }
            this.canv.ScrollToSelected();
            this.canv.SetControlSize();
            // The base reads its own data after the region-specific attributes and item list.
            base.FromXml(reader, parsingContext);
        }

        /// <summary>
        /// Writes the region to XML stream.
        /// </summary>
        /// <param name="writer">Xml text writer.</param>
        /// <param name="parsingContext">Parsing context.</param>
        public override void ToXml(XmlTextWriter writer, FileParsingContext parsingContext)
        {
            // Attribute names must match those read in FromXml. All attributes are written before
            // the ul child element, as the XML writer requires attributes to come before content.
            writer.WriteAttributeString("input", this.SelectedItemName);
            writer.WriteAttributeString("inputColumn", this.InputColumn.ToString());
            writer.WriteAttributeString("selected", this.ElementSelected.ToString());
            writer.WriteAttributeString("output", this.Output.ToString());
            writer.WriteAttributeString("outputColumn", this.OutputColumn.ToString());
            writer.WriteAttributeString("layout", this.Layout.ToString());
            writer.WriteAttributeString("items", this.ListBoxVisibleItems.ToString());
            writer.WriteAttributeString("firstItem", this.FirstItem.ToString());
            FontConverter fc = new FontConverter();
            writer.WriteAttributeString("font", fc.ConvertToInvariantString(this.TextFont));
            writer.WriteAttributeString("optimization", this.NumOptimization.ToString().ToLowerInvariant());
            writer.WriteAttributeString("decimalPlaces", this.NumDecimalPlaces.ToString());
            writer.WriteAttributeString("exponentialThreshold", this.NumExponentialThreshold.ToString());
            writer.WriteAttributeString("significantFigures", this.NumSignificantFigures.ToString());
            writer.WriteAttributeString("fractions", this.NumFractions.ToString().ToLowerInvariant());
            writer.WriteAttributeString("trailingZeros", this.NumTrailingZeros.ToString().ToLowerInvariant());
            writer.WriteAttributeString("overrideDP", this.NumOverrideDP.ToString().ToLowerInvariant());
            writer.WriteStartElement("ul");
            // Each item is written as text through TermsConverter and converted back to terms by
            // FromXml.
            foreach (Term[] itemOfList in this.ListValues)
            {
                writer.WriteElementString("li", TermsConverter.ToString(itemOfList));
            }
            writer.WriteEndElement();
            base.ToXml(writer, parsingContext);
        }

        /// <summary>
        /// Call evaluation function.
        /// </summary>
        public void CallEvaluation()
        {
            // With an evaluable region and automatic recalculation on, evaluation is requested;
            // otherwise the region is only repainted. In both cases a history step is recorded.
            if (this.Evaluable && GlobalProfile.IsAutoReCalc)
            {
                this.RequestEvaluation(true);
            }
            else
            {
                this.Invalidate();
            }
            this.CreateHistoryStep("evaluation");
        }

        /// <summary>
        /// Check double click listener.
        /// </summary>
        public void DoubleClickListener()
        {
            // Two-state toggle: the first call arms the dblclick timer, and a second call while it
            // is armed disarms it and opens the settings dialog.
            if (!this.dblclick.Enabled)
            {
                this.dblclick.Enabled = true;
            }
            else
            {
                this.dblclick.Enabled = false;
                this.SettingsDialog();
            }
        }

        /// <summary>
        /// Sets the input data.
        /// </summary>
        public void SetData(Entry entry, Store store)
        {
            // The entry is evaluated to postfix terms ending in the matrix function, whose last
            // two operands are rows and columns; a 3×2 matrix ends with ..., "3", "2", mat. A sys
            // result is renamed to mat so both split the same way.
            Term[] matrix = Decision.SymbolicCalculation(entry, store).ToTerms();
            if (matrix[matrix.Length - 1].Text == Functions.Sys)
            {
                matrix[matrix.Length - 1].Text = Functions.Mat;
            }
            int rows = int.Parse(matrix[matrix.Length - 3].Text);
            int columns = int.Parse(matrix[matrix.Length - 2].Text);
            // Kept to detect a change in the list length, which resets the selection below.
            int oldListCount = this.ListValues.Count;
            // i is the zero-based index of the first cell of the input column, and the loop steps
            // by the column count to go down that column. For 3 rows, 2 columns and InputColumn 2,
            // i takes 1, 3 and 5; an InputColumn above 2 falls back to i = 0.
            int i = this.InputColumn <= columns ? this.InputColumn - 1 : 0;
            this.ListValues.Clear();
            // Split separates the function's operands into one term array per operand; the loop
            // bound rows × columns keeps i within the cells.
            Term[][] items = SMath.Manager.Expression.Split(matrix, matrix.Length - 1);
            // The store is switched to numeric optimization while cells are calculated and set
            // back after the loop.
            OptimizationType storeOptimization = store.Optimization;
            store.Optimization = OptimizationType.Numeric;
            for (; i < rows * columns; i += columns)
            {
                // A single text cell starting with "\"S:" loses those three leading characters and
                // its last character; an empty remainder or a failed conversion becomes the "#"
                // placeholder item.
                if(items[i].Length == 1 && items[i][0].Text.StartsWith("\"S:"))
                {
                    try
                    {
                        string ret = items[i][0].Text.Substring(3, items[i][0].Text.Length - 4);
                        if (ret == string.Empty)
                        {
                            ret = "#";
                        }
                        this.ListValues.Add(TermsConverter.ToTerms(ret));
                    }
                    catch
                    {
                        this.ListValues.Add(new Term[] { new Term("#", TermType.Text) });
                    }
                }
                else if (this.NumOptimization == OptimizationType.Numeric)
                {
                    try
                    {
                        // When significant figures override decimal places, values are formatted
                        // with 15 decimal places and no trailing zeros; otherwise the region's own
                        // settings apply.
                        int numDP = (this.NumOverrideDP && this.NumSignificantFigures > 0) ? 15 : this.NumDecimalPlaces;
                        bool numTrailingZeros = !(this.NumOverrideDP && this.NumSignificantFigures > 0) && this.NumTrailingZeros;
                        TNumber Result = SMath.Math.Numeric.Expression.Calculate(items[i], store);
                        if (this.NumSignificantFigures > 0)
                        {
                            double d = Result.obj.ToDouble();
                            if (Math.Abs(d) >= 1e-15)
                            {
                                SMath.Math.Symbolic.MItem units = Result.obj.Units;
                                // m is 10 raised to (the exponent of the leading digit + 1). For
                                // example, with d = 3.14159: Log10 is 0.497, Floor gives 0, +1
                                // gives 1, so m = 10. Then d/m = 0.314159, which rounds to 3
                                // figures as 0.314, giving d = 3.14. Zero and values under 1e-15
                                // are left as they are, since Log10 of 0 is not a number. Math.Round
                                // throws for more than 15 digits, and the catch then adds the raw
                                // item.
                                double m = Math.Pow(10, Math.Floor(Math.Log10(Math.Abs(d))) + 1);
                                d = m * Math.Round(d / m, this.NumSignificantFigures);
                                // The rounded double replaces the result as a TFraction, and the
                                // original units are put back on it.
                                Result.obj = new TFraction(d);
                                Result.obj.Units = units;
                            }
                        }
                        this.ListValues.Add(Result.obj.ToTerms(numDP, this.NumExponentialThreshold, this.NumFractions, numTrailingZeros));
                    }
                    catch
                    {
                        // A cell that cannot be calculated as a number keeps its original terms.
                        this.ListValues.Add(items[i]);
                    }
                }
                else
                {
                    // Without numeric optimization each cell's terms are listed unchanged.
                    this.ListValues.Add(items[i]);
                }
            }
            store.Optimization = storeOptimization;
            // Selection and scroll reset to the first item only when the item count changes; a
            // list of the same length keeps its selection even if its contents differ.
            if (oldListCount != this.ListValues.Count)
            {
                this.ElementSelected = 1;
                this.canv.ElementOver = 1;
                this.canv.FirstItem = 0;
                this.canv.ScrollFactor = 0;
                this.canv.ScrolledHeight = 0;
            }
            // Refreshes the viewer controls; this does nothing outside the viewer.
            this.UpdateWinFormControls();
        }

        /// <summary>
        /// Clean the input data.
        /// </summary>
        public void CleanData()
        {
            // Replaces the items with a single "#" placeholder and re-measures items, control,
            // scroll position and size in that order; ElementSelected is left unchanged.
            this.ListValues = new List<Term[]>();
            this.ListValues.Add(new Term[] { new Term("#", TermType.Text) });
            this.canv.CalculateItemSizes();
            this.canv.CalculateControlSizes();
            this.canv.ScrollToSelected();
            this.canv.SetControlSize();
        }

        /// <summary>
        /// Updates the control sizes along with the ListBox layout.
        /// </summary>
        public void UpdateSize()
        {
            // Re-measures the control without re-measuring items, for when only layout options
            // changed; SetSizes below also re-measures items after content changes.
            this.canv.CalculateControlSizes();
            this.canv.ScrollUpdate();
            this.canv.SetControlSize();
            this.PrePainter();
            this.Invalidate();
        }

        /// <summary>
        /// Updates all ComboBox or ListBox sizes.
        /// </summary>
        public void SetSizes()
        {
            this.canv.CalculateItemSizes();
            this.canv.CalculateControlSizes();
            this.canv.ScrollUpdate();
            this.canv.SetControlSize();
            this.PrePainter();
            this.Invalidate();
        }

        /// <summary>
        /// Adjust the location of the first item.
        /// </summary>
        public void AdjustFirstItemLocation()
        {
            // Scrolls the canvas so FirstItem is at the top of the visible items.
            this.canv.ScrollToItem(this.FirstItem);
        }

        /// <summary>
        /// Gets the latest definition with the given name, or a default one when none is found.
        /// </summary>
        private Definition GetDefinitionByName(Store store, string varName, bool isFunction,
            Term[] defaultValue)
        {
            // The store is searched from its end, so the latest definition with this name and kind
            // wins; with no match, a definition with an empty name holding defaultValue is
            // returned.
            Definition result = new Definition(string.Empty, new Term[] { },
                Entry.Create(defaultValue));
            for (int i = store.Count - 1; i >= 0; i--)
            {
                if (store[i].IsFunction == isFunction && store[i].Name == varName)
                {
                    result = store[i];
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Updates all options avaible for the ComboBox or ListBox
        /// </summary>
        private void UpdateFromList(List<string> options, Store store)
        {
            // Data is loaded only when a name is chosen and still appears among the matrix names
            // found in the store; otherwise the list falls back to the placeholder.
            if (!String.IsNullOrEmpty(this.SelectedItemName))
            {
                if (options.Contains(this.SelectedItemName))
                {
                    // The name is looked up as a variable (isFunction false), with an empty term
                    // array as the fallback value.
                    Entry result = this.GetDefinitionByName(store, SelectedItemName, false, new Term[] { }).Result;
                    this.SetData(result, store);
                }
                else
                {
                    this.CleanData();
                }
            }
            else
            {
                this.CleanData();
            }
        }

        /// <summary>
        /// Gets the list of variables from worksheet
        /// </summary>
        private void GetPossibleItemsList(Store store)
        {
            // Walks the store from its end; check records every name already seen with a non-empty
            // result, so only the latest definition of each name decides. If the newest x is a
            // number, an older matrix x is not listed. Names are added newest first.
            this.AvailableItems = new List<string>();
            List<String> check = new List<string>();
            for (int i = store.Count - 1; i > -1; i--)
            {
                if (store[i].Result != null && store[i].Result.Items.Length > 0 && !check.Contains(store[i].Name))
                {
                    if (store[i].Result.Type == TermType.Function)
                    {
                        // Only results whose top function is mat or sys count as matrices.
                        if (store[i].Result.Text == Functions.Mat || store[i].Result.Text == Functions.Sys)
                        {
                            this.AvailableItems.Add(store[i].Name);
                        }
                    }
                    check.Add(store[i].Name);
                }
            }
        }

        /// <summary>
        /// Returns history step description.
        /// </summary>
        public override HistoryStepBase GetHistoryStep()
        {
            return new ComboBoxHistoryStep(this);
        }

        /// <summary>
        /// Open the settings form of ComboBox/ListBox.
        /// </summary>
        public void SettingsDialog()
        {
            // The form receives this region and exposes RegionBackup. On OK a history step is
            // recorded; any other result copies each listed property back from the backup and
            // evaluates again. The form is disposed in both cases.
            FormSettings settingsForm = new FormSettings(this);
            if (settingsForm.ShowDialog() == DialogResult.OK)
            {
                CreateHistoryStep("Control's Settings");
            }
            else
            {
                this.SelectedItemName = settingsForm.RegionBackup.SelectedItemName;
                this.ElementSelected = settingsForm.RegionBackup.ElementSelected;
                this.ElementOver = settingsForm.RegionBackup.ElementOver;
                this.InputColumn = settingsForm.RegionBackup.InputColumn;
                this.Output = settingsForm.RegionBackup.Output;
                this.OutputColumn = settingsForm.RegionBackup.OutputColumn;
                this.Layout = settingsForm.RegionBackup.Layout;
                this.ListBoxVisibleItems = settingsForm.RegionBackup.ListBoxVisibleItems;
                this.TextFont = settingsForm.RegionBackup.TextFont;
                this.NumDecimalPlaces = settingsForm.RegionBackup.NumDecimalPlaces;
                this.NumExponentialThreshold = settingsForm.RegionBackup.NumExponentialThreshold;
                this.NumFractions = settingsForm.RegionBackup.NumFractions;
                this.NumOptimization = settingsForm.RegionBackup.NumOptimization;
                this.NumOverrideDP = settingsForm.RegionBackup.NumOverrideDP;
                this.NumSignificantFigures = settingsForm.RegionBackup.NumSignificantFigures;
                this.NumTrailingZeros = settingsForm.RegionBackup.NumTrailingZeros;
                this.ListValues = settingsForm.RegionBackup.ListValues;
                this.CallEvaluation();
            }
            settingsForm.Dispose();
        }

        /// <summary>
        /// Builds the lowercase texts of the list items used by the search.
        /// </summary>
        private void UpdateSearchList()
        {
            // Quoted string texts lose their first and last characters, and all texts are
            // lowercased to match the lowercase prefix. A failed conversion adds an empty string,
            // which no typed prefix matches, keeping the indices aligned with ListValues.
            this._SearchItems = new List<string>();
            for (int i = 0; i < this.ListValues.Count; i++)
            {
                try
                {
                    string s = TermsConverter.ToString(this.ListValues[i]);
                    if (s.StartsWith("\""))
                    {
                        s = s.Substring(1, s.Length - 2);
                    }
                    this._SearchItems.Add(s.ToLowerInvariant());
                }
                catch
                {
                    this._SearchItems.Add(string.Empty);
                }
            }
        }

        /// <summary>
        /// With a leading string, get the item that starts with this string.
        /// </summary>
        public int SearchByLeading(int startFrom, string leadingString)
        {
            // Linear scan from startFrom; returns the first zero-based index whose text starts
            // with the prefix, or -1 when none does or startFrom is past the end.
            for (int i = startFrom; i < this._SearchItems.Count; i++)
            {
                if (this._SearchItems[i].StartsWith(leadingString))
                {
                    return i;
                }
            }
            return -1;
        }

        //**The next methods handle the events from the ComboBoxList.cs control.**
        // ************************************************************************

        /// <summary>
        /// Scrolls to the selected item when the region loses the focus.
        /// </summary>
        public void ComboBoxList_FocusChanged(RegionBase sender)
        {
            // On losing focus the view scrolls back to the committed item rather than the last
            // hovered or searched one.
            if (!this.Focused)
            {
                this.canv.ScrollToSelected();
            }
        }

        /// <summary>
        /// Handles the dblclick Timer tick events.
        /// </summary>
        public void ComboBoxList_dblclickTick(object sender, EventArgs e)
        {
            // Acts only when no drag, key or search mode is in progress. The menu toggles but can
            // never be opened during evaluation, and opening it scrolls to the selection. ListBox
            // layout forces it closed after SetControlSize.
            if (this.canv.ControlEvent == ComboBoxListCanvas.ComboBoxEvent.None)
            {
                this.canv.ShowDropDownMenu = !this.InEvaluation && !this.canv.ShowDropDownMenu;
                this.canv.SetControlSize();
                if (this.Layout == ComboBoxListCanvas.MenuType.ListBox)
                {
                    this.canv.ShowDropDownMenu = false;
                }
                if (this.canv.ShowDropDownMenu)
                {
                    this.canv.ScrollToSelected();
                }
                this.PrePainter();
                this.Invalidate();
            }
        }

        /// <summary>
        /// Resets the search state when the key pressed Timer elapses.
        /// </summary>
        public void ComboBoxList_KeyPressedElapsed(object sender, EventArgs e)
        {
            // One-shot: clears the prefix, leaves search mode and stops itself until the next
            // typed character.
            this.canv.ControlEvent = ComboBoxListCanvas.ComboBoxEvent.None;
            this._SearchString = string.Empty;
            _KeyPressedTimer.Stop();
        }

        /// <summary>
        /// Repeats the scroll button action while the button is held.
        /// </summary>
        public void ComboBoxList_ButtonPressedElapsed(object sender, EventArgs e)
        {
            // Steps again on each tick. Once SliderFactor is 0 or 1, repeating stops and the mode
            // resets; otherwise the first tick after 1000 ms switches to 50 ms, so holding an
            // arrow for 2 s gives a step at press, one at 1 s, then about 20 per second.
            this.canv.UpdateOnSliderButton();
            if (this.canv.SliderFactor == 0 || this.canv.SliderFactor == 1)
            {
                _ButtonPressedTimer.Stop();
                _ButtonPressedTimer.Interval = 1000;
                this.canv.ControlEvent = ComboBoxListCanvas.ComboBoxEvent.None;
            }
            else if (_ButtonPressedTimer.Interval == 1000)
            {
                _ButtonPressedTimer.Interval = 50;
            }
        }

        /// <summary>
        /// Handles the elements selection.
        /// </summary>
        public void ComboBoxList_ListBoxEvaluationElapsed(object sender, EventArgs e)
        {
            // One-shot: commits the highlighted item only in ListBox layout and evaluates within a
            // history transaction, so the history step that CallEvaluation records belongs to it.
            _ListBoxEvaluationTimer.Stop();
            this.canv.ControlEvent = ComboBoxListCanvas.ComboBoxEvent.None;
            if (this.canv.Layout == ComboBoxListCanvas.MenuType.ListBox)
            {
                this.ElementSelected = this.canv.ElementOver;
                using (this.Parent.History.CreateTransaction(false))
                {
                    this.CallEvaluation();
                }
            }
        }
        // ************************************************************************


        //**The next methods are used when create control's content**.
        // ************************************************************************

        /// <summary>
        ///  Receives the control container and a bool variable to show or not ordinal.
        ///  Fills the control container with this region canvas data.
        /// </summary>
        public bool CreateControlContent(Control control, ref bool showOrdinal)
        {
            // The flag must be set before UpdateWinFormControls runs below, or that method would
            // return without binding.
            this._IsViewerApplication = true;
            // Only an evaluable region without an error gets controls; otherwise the container is
            // collapsed.
            if (this.Evaluable && string.IsNullOrEmpty(this.ErrorText))
            {
                canv.UseViewerSettings = true;
                // The canvas uses the list box font so the measured ItemsHeight matches the viewer
                // controls.
                this.canv.TextFont = this.clb.Font;
                if (this.Layout == ComboBoxListCanvas.MenuType.ComboBox)
                {
                    // The control and its label share the container: the control is half the width
                    // minus 5 and placed at the middle plus 5, and the label fills the left half.
                    // For a 400-pixel container the control is 195 wide at left 205, and the label
                    // 197 wide at 0. Controls[0] is the first control in the container, the label
                    // being added later.
                    this.ccb.BindingContext = new BindingContext();
                    this.UpdateWinFormControls();
                    this.ccb.Width = control.Width / 2 - 5;
                    this.ccb.MaxDropDownItems = this.ListBoxVisibleItems;
                    this.ccb.IntegralHeight = false;
                    control.Controls.Add(this.ccb);
                    control.Height = this.ccb.Height;
                    control.Controls[0].Left = control.Width / 2 + 5;
                    // The zero-based SelectedIndex maps to the one-based ElementSelected; the
                    // ComboBox goes through CallEvaluation, with its auto-recalc check and history
                    // step, while the ListBox below requests evaluation directly.
                    ccb.SelectedIndexChanged += (sender, e) =>
                    {
                        this.ElementSelected = this.ccb.SelectedIndex + 1;
                        this.CallEvaluation();
                    };
                }
                else
                {
                    this.clb.BindingContext = new BindingContext();
                    this.UpdateWinFormControls();
                    this.clb.Width = control.Width / 2 - 5;
                    control.Controls.Add(this.clb);
                    control.Height = this.clb.Height;
                    control.Controls[0].Left = control.Width / 2 + 5;
                    clb.SelectedIndexChanged += (sender, e) =>
                    {
                        this.ElementSelected = this.clb.SelectedIndex + 1;
                        this.RequestEvaluation(true);
                    };
                }
                // The label shows the description or the variable name, cut with an ellipsis when
                // it does not fit the left half.
                this.lbl.AutoEllipsis = true;
                this.lbl.TextAlign = ContentAlignment.MiddleLeft;
                this.lbl.Size = new Size(control.Width / 2 - 3, control.Height);
                this.lbl.Location = new Point(0, -1);
                this.UpdateLayout();
                control.Controls.Add(this.lbl);
            }
            else
            {
                control.Size = new Size(0, 0);
                control.Height -= 5;
            }
            return true;
        }

        /// <summary>
        /// Controls used only by the viewer path; the canvas draws the region in the editor.
        /// </summary>
        Label lbl = new Label();
        CustomComboBox ccb = new CustomComboBox();
        CustomListBox clb = new CustomListBox();

        /// <summary>
        /// Confirm all Windows Forms Controls layouts.
        /// </summary>
        public void UpdateLayout()
        {
            // The label shows the description when it is shown and non-empty, otherwise the name
            // being defined, taken from the first term.
            this.ccb.SessionProfile = this.SessionProfile;
            this.clb.SessionProfile = this.SessionProfile;
            if (this.ShowDescription && !string.IsNullOrEmpty(this.DescriptionText))
            {
                this.lbl.Text = this.DescriptionText;
            }
            else
            {
                this.lbl.Text = this.Terms[0].Text;
            }
        }

        /// <summary>
        /// Confirm all Windows Forms Controls sizes.
        /// </summary>
        public void UpdateWinFormControls()
        {
            // Does nothing until CreateControlContent has marked the region as running in a
            // viewer.
            if (!this._IsViewerApplication)
            {
                return;
            }
            this.canv.CalculateItemSizes();
            if (this.Layout == ComboBoxListCanvas.MenuType.ComboBox)
            {
                // DataSource is cleared before being set again so the control rebinds to the
                // possibly changed list. A control with no selection (-1) gets the first item;
                // otherwise it is moved to ElementSelected − 1.
                this.ccb.DataSource = null;
                this.ccb.DataSource = this.ListValues;
                this.ccb.ItemHeight = this.canv.ItemsHeight;
                this.ccb.DropDownWidth = this.canv.ItemsWidth;
                this.ccb.SelectedIndex = this.ccb.SelectedIndex == -1 ? 0 : this.ElementSelected - 1;
            }
            else
            {
                this.clb.DataSource = null;
                this.clb.DataSource = this.ListValues;
                this.clb.ItemHeight = this.canv.ItemsHeight;
                // Height fits the visible items plus 4 pixels of border: 20-pixel items, 5 visible
                // and 3 items give 20 × 3 + 4 = 64.
                this.clb.Height = this.clb.ItemHeight * Math.Min(this.ListBoxVisibleItems, this.ListValues.Count) + 4;
                this.clb.SelectedIndex = this.clb.SelectedIndex == -1 ? 0 : this.ElementSelected - 1;
            }
        }
        // ************************************************************************

        /// <summary>
        /// Available output formats.
        /// </summary>
        public enum OutputChoiches
        {
            /// <summary>
            /// Stored by name in ToXml and parsed ignoring case in FromXml; OnEvaluation defines
            /// the index for Default, row() for Row and el() for Element.
            /// </summary>
            Default = 0,
            Row = 1,
            Element = 2,
        }
    }
}
