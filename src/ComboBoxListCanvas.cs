using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using SMath.Controls;
using SMath.Manager;

namespace ComboBoxListRegion
{
    /// <summary>
    /// The drawn control of the region: a drop-down (a header with the selected item and an arrow,
    /// and the list under it while open) or a list box, with a scroll bar when there are more items
    /// than ListBoxVisibleItems. All rectangles are in region coordinates and the frame starts at
    /// (1,1). ElementSelected and ElementOver are one-based, FirstItem is zero-based.
    /// </summary>
    public class ComboBoxListCanvas : RegionBase
    {
        private const int ScrollBarWidth = 16;
        private const int ItemPadding = 4;
        private static readonly Graphics _Measure = Graphics.FromImage(new Bitmap(1, 1));
        private static readonly StringFormat _ItemSF = new StringFormat { LineAlignment = StringAlignment.Center };

        /// <summary>
        /// Creates the canvas with an empty list.
        /// </summary>
        public ComboBoxListCanvas(SessionProfile sessionProfile)
            : base(sessionProfile)
        {
            this.AvailableItems = new List<string>();
            this.ListValues = new List<Term[]>();
            // The same 10 pt face that the settings dialog builds: 10 × 96 / 72 pixels.
            this.TextFont = new Font(FontFamily.GenericSansSerif, 10.0F * 96.0f / 72.0f, FontStyle.Regular, GraphicsUnit.Pixel);
            this.TextSizeInPoints = 10;
            this.ListBoxVisibleItems = 5;
            this.ItemsHeight = 1;
        }

        /// <summary>
        /// Copies the whole state of another canvas.
        /// </summary>
        private ComboBoxListCanvas(ComboBoxListCanvas canvas)
            : base(canvas)
        {
            this.AvailableItems = new List<string>(canvas.AvailableItems);
            this.SelectedItemName = canvas.SelectedItemName;
            this.ListValues = new List<Term[]>(canvas.ListValues);
            this.ElementSelected = canvas.ElementSelected;
            this.ElementOver = canvas.ElementOver;
            this.FirstItem = canvas.FirstItem;
            this.TextFont = canvas.TextFont;
            this.TextSizeInPoints = canvas.TextSizeInPoints;
            this.Layout = canvas.Layout;
            this.ListBoxVisibleItems = canvas.ListBoxVisibleItems;
            this.ShowDropDownMenu = canvas.ShowDropDownMenu;
            this.UseViewerSettings = canvas.UseViewerSettings;
            this.ScrollFactor = canvas.ScrollFactor;
            this.ScrolledHeight = canvas.ScrolledHeight;
            this.SliderFactor = canvas.SliderFactor;
            this.ItemsWidth = canvas.ItemsWidth;
            this.ItemsHeight = canvas.ItemsHeight;
            this.RectHeader = canvas.RectHeader;
            this.RectListBox = canvas.RectListBox;
            this.RectScrollBar = canvas.RectScrollBar;
            this.ScrollBarButtonHeight = canvas.ScrollBarButtonHeight;
            this.Size = canvas.Size;
        }

        public List<string> AvailableItems { get; set; }
        public string SelectedItemName { get; set; }
        public List<Term[]> ListValues { get; set; }
        public int ElementSelected { get; set; }

        /// <summary>
        /// Gets or Sets the highlighted item (one-based; 0 = none).
        /// </summary>
        public int ElementOver { get; set; }

        /// <summary>
        /// Gets or Sets the zero-based index of the first visible item.
        /// </summary>
        public int FirstItem { get; set; }

        public Font TextFont { get; set; }

        /// <summary>
        /// Gets or Sets the size in points that the items are drawn at.
        /// </summary>
        public float TextSizeInPoints { get; set; }

        public MenuType Layout { get; set; }

        /// <summary>
        /// Gets or Sets the number of items shown at once, by the list box and the open drop-down.
        /// </summary>
        public int ListBoxVisibleItems { get; set; }

        public bool ShowDropDownMenu { get; set; }
        public ComboBoxEvent ControlEvent { get; set; }
        public Buttons ButtonOver { get; set; }

        /// <summary>
        /// Gets or Sets a value indicating whether the items are measured at TextFont's own size, as
        /// the viewer's controls draw them.
        /// </summary>
        public bool UseViewerSettings { get; set; }

        /// <summary>
        /// Gets or Sets the visible part of the list (0..1), which sets the thumb's length.
        /// </summary>
        public double ScrollFactor { get; set; }

        /// <summary>
        /// Gets or Sets the height in pixels of the items scrolled out above the list.
        /// </summary>
        public int ScrolledHeight { get; set; }

        /// <summary>
        /// Gets or Sets the scroll position: 0 at the top, 1 at the bottom.
        /// </summary>
        public double SliderFactor { get; set; }

        public int ItemsWidth { get; private set; }
        public int ItemsHeight { get; private set; }
        public Rectangle RectHeader { get; private set; }
        public Rectangle RectListBox { get; private set; }
        public Rectangle RectScrollBar { get; private set; }
        public int ScrollBarButtonHeight { get; private set; }

        /// <summary>
        /// Gets a value indicating whether there are more items than can be shown at once.
        /// </summary>
        public bool ScrollBarEnabled
        {
            get { return this.ListValues.Count > this.ListBoxVisibleItems; }
        }

        private int MaxFirstItem
        {
            get { return Math.Max(0, this.ListValues.Count - this.ListBoxVisibleItems); }
        }

        private bool ListShown
        {
            get { return this.Layout == MenuType.ListBox || this.ShowDropDownMenu; }
        }

        /// <summary>
        /// Clone the canvas with all of its state.
        /// </summary>
        public override RegionBase Clone()
        {
            return new ComboBoxListCanvas(this);
        }

        /// <summary>
        /// Measures every item and keeps the largest width and height.
        /// </summary>
        public void CalculateItemSizes()
        {
            int width = 0;
            int height = 0;
            using (Font font = this.ItemFont())
            {
                foreach (Term[] item in this.ListValues)
                {
                    Size size;
                    if (IsText(item))
                    {
                        lock (_Measure)
                        {
                            size = Size.Ceiling(_Measure.MeasureString(TextOf(item), font));
                        }
                    }
                    else
                    {
                        MathRegion reg = this.NewMathRegion(item, font, this.TextColor);
                        size = reg.Size;
                        reg.Dispose();
                    }
                    width = Math.Max(width, size.Width);
                    height = Math.Max(height, size.Height);
                }
            }
            this.ItemsWidth = Math.Max(width, 20) + 2 * ItemPadding;
            this.ItemsHeight = Math.Max(height, 8) + ItemPadding;
        }

        /// <summary>
        /// Lays out the header, the items and the scroll bar from the item sizes.
        /// </summary>
        public void CalculateControlSizes()
        {
            int visible = Math.Max(1, Math.Min(this.ListBoxVisibleItems, this.ListValues.Count));
            int top = 1;
            this.RectHeader = Rectangle.Empty;
            if (this.Layout == MenuType.ComboBox)
            {
                this.RectHeader = new Rectangle(1, 1, this.ItemsWidth + ScrollBarWidth, this.ItemsHeight + 4);
                top = this.RectHeader.Bottom;
            }
            int listWidth = this.ScrollBarEnabled ? this.ItemsWidth : this.ItemsWidth + ScrollBarWidth;
            this.RectListBox = new Rectangle(1, top, listWidth, visible * this.ItemsHeight);
            this.RectScrollBar = this.ScrollBarEnabled
                ? new Rectangle(this.RectListBox.Right, top, ScrollBarWidth, this.RectListBox.Height)
                : Rectangle.Empty;
            this.ScrollBarButtonHeight = Math.Min(ScrollBarWidth, this.RectScrollBar.Height / 3);
            this.ScrollFactor = this.ListValues.Count == 0 ? 1 : (double)visible / this.ListValues.Count;
        }

        /// <summary>
        /// Sets Size: the header alone when closed, header and list when open, the list alone in the
        /// list box layout.
        /// </summary>
        public void SetControlSize()
        {
            int bottom = this.ListShown ? this.RectListBox.Bottom : this.RectHeader.Bottom;
            this.Size = new Size(this.ItemsWidth + ScrollBarWidth, bottom - 1);
        }

        /// <summary>
        /// Keeps the scroll position inside the list after a change of size or items.
        /// </summary>
        public void ScrollUpdate()
        {
            this.FirstItem = Math.Max(0, Math.Min(this.FirstItem, this.MaxFirstItem));
            this.ScrolledHeight = this.FirstItem * this.ItemsHeight;
            this.SliderFactor = this.MaxFirstItem == 0 ? 0 : (double)this.FirstItem / this.MaxFirstItem;
        }

        /// <summary>
        /// Scrolls so that the item of the given zero-based index is the first visible one.
        /// </summary>
        public void ScrollToItem(int index)
        {
            this.FirstItem = index;
            this.ScrollUpdate();
        }

        /// <summary>
        /// Scrolls as little as needed to show the selected item.
        /// </summary>
        public void ScrollToSelected()
        {
            this.ScrollIntoView(this.ElementSelected - 1);
        }

        /// <summary>
        /// Highlights the item of the given zero-based index and keeps it visible.
        /// </summary>
        public void ScrollToAndHighlight(int index)
        {
            this.ElementOver = index + 1;
            this.ScrollIntoView(index);
        }

        private void ScrollIntoView(int index)
        {
            if (index < this.FirstItem)
            {
                this.FirstItem = index;
            }
            else if (index >= this.FirstItem + this.ListBoxVisibleItems)
            {
                this.FirstItem = index - this.ListBoxVisibleItems + 1;
            }
            this.ScrollUpdate();
        }

        /// <summary>
        /// Scrolls one item up or down, by the scroll bar button held.
        /// </summary>
        public void UpdateOnSliderButton()
        {
            if (this.ButtonOver == Buttons.Up)
            {
                this.FirstItem--;
            }
            else if (this.ButtonOver == Buttons.Down)
            {
                this.FirstItem++;
            }
            this.ScrollUpdate();
        }

        /// <summary>
        /// Moves the list so that the thumb's middle follows the pointer.
        /// </summary>
        public void ScrollByThumb(Point location)
        {
            Rectangle track = this.TrackRect;
            int thumb = this.ThumbHeight(track);
            double f = (location.Y - track.Top - thumb / 2.0) / Math.Max(1, track.Height - thumb);
            this.FirstItem = (int)Math.Round(Math.Max(0, Math.Min(1, f)) * this.MaxFirstItem);
            this.ScrollUpdate();
        }

        /// <summary>
        /// Scrolls the list one item for each notch of the wheel.
        /// </summary>
        public void UpdateOnMouseWheel(int delta)
        {
            this.FirstItem -= Math.Sign(delta) * Math.Max(1, Math.Abs(delta) / 120);
            this.ScrollUpdate();
        }

        /// <summary>
        /// Inside the shown items, highlights the item under the pointer (0 where there is none).
        /// </summary>
        public void CheckOverItem(MouseEventArgs e)
        {
            if (this.ListShown && this.RectListBox.Contains(e.Location))
            {
                int index = this.FirstItem + (e.Y - this.RectListBox.Top) / this.ItemsHeight;
                this.ElementOver = index < this.ListValues.Count ? index + 1 : 0;
            }
        }

        private Rectangle TrackRect
        {
            get
            {
                Rectangle bar = this.RectScrollBar;
                return new Rectangle(bar.X, bar.Y + this.ScrollBarButtonHeight, bar.Width, bar.Height - 2 * this.ScrollBarButtonHeight);
            }
        }

        private int ThumbHeight(Rectangle track)
        {
            return Math.Min(track.Height, Math.Max(8, (int)(track.Height * this.ScrollFactor)));
        }

        /// <summary>
        /// Draws the header, the items and the scroll bar.
        /// </summary>
        public override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            using (Font font = this.ItemFont())
            {
                if (this.Layout == MenuType.ComboBox)
                {
                    Rectangle header = this.RectHeader;
                    g.FillRectangle(Brushes.White, header);
                    g.DrawRectangle(SystemPens.ControlDark, header);
                    int index = this.ElementSelected - 1;
                    if (index >= 0 && index < this.ListValues.Count)
                    {
                        this.DrawItem(g, this.ListValues[index], new Rectangle(header.X, header.Y, this.ItemsWidth, header.Height), this.TextColor, font);
                    }
                    Rectangle arrow = new Rectangle(header.Right - ScrollBarWidth, header.Y + 1, ScrollBarWidth - 1, header.Height - 1);
                    ControlPaint.DrawComboButton(g, arrow, this.ShowDropDownMenu ? ButtonState.Pushed : ButtonState.Normal);
                }
                if (!this.ListShown)
                {
                    return;
                }
                g.FillRectangle(Brushes.White, this.RectListBox);
                for (int i = 0; i < this.ListBoxVisibleItems && this.FirstItem + i < this.ListValues.Count; i++)
                {
                    Rectangle r = new Rectangle(this.RectListBox.X, this.RectListBox.Y + i * this.ItemsHeight, this.RectListBox.Width, this.ItemsHeight);
                    bool over = this.FirstItem + i + 1 == this.ElementOver;
                    if (over)
                    {
                        g.FillRectangle(SystemBrushes.Highlight, r);
                    }
                    this.DrawItem(g, this.ListValues[this.FirstItem + i], r, over ? SystemColors.HighlightText : this.TextColor, font);
                }
                g.DrawRectangle(SystemPens.ControlDark, Rectangle.Union(this.RectListBox, this.ScrollBarEnabled ? this.RectScrollBar : this.RectListBox));
                if (this.ScrollBarEnabled)
                {
                    this.DrawScrollBar(g);
                }
            }
        }

        private void DrawScrollBar(Graphics g)
        {
            Rectangle bar = this.RectScrollBar;
            bool pressed = this.ControlEvent == ComboBoxEvent.Buttons;
            g.FillRectangle(SystemBrushes.ControlLight, bar);
            Rectangle up = new Rectangle(bar.X, bar.Y, bar.Width, this.ScrollBarButtonHeight);
            Rectangle down = new Rectangle(bar.X, bar.Bottom - this.ScrollBarButtonHeight, bar.Width, this.ScrollBarButtonHeight);
            ControlPaint.DrawScrollButton(g, up, ScrollButton.Up, pressed && this.ButtonOver == Buttons.Up ? ButtonState.Pushed : ButtonState.Normal);
            ControlPaint.DrawScrollButton(g, down, ScrollButton.Down, pressed && this.ButtonOver == Buttons.Down ? ButtonState.Pushed : ButtonState.Normal);
            Rectangle track = this.TrackRect;
            int thumb = this.ThumbHeight(track);
            int y = track.Top + (int)Math.Round(this.SliderFactor * (track.Height - thumb));
            ControlPaint.DrawButton(g, new Rectangle(bar.X, y, bar.Width, thumb), this.ControlEvent == ComboBoxEvent.Slider ? ButtonState.Pushed : ButtonState.Normal);
        }

        /// <summary>
        /// Draws one item: a quoted text without its quotes, anything else as math.
        /// </summary>
        private void DrawItem(Graphics g, Term[] item, Rectangle bounds, Color color, Font font)
        {
            if (IsText(item))
            {
                RectangleF r = new RectangleF(bounds.Left + ItemPadding, bounds.Top, bounds.Width, bounds.Height);
                using (SolidBrush brush = new SolidBrush(color))
                {
                    g.DrawString(TextOf(item), font, brush, r, _ItemSF);
                }
            }
            else
            {
                MathRegion reg = this.NewMathRegion(item, font, color);
                Point location = new Point(bounds.Left + ItemPadding, bounds.Top + bounds.Height / 2 - (int)reg.MiddleLine);
                reg.DrawToBitmap(SMath.Drawing.Graphics.Specifics.GraphicsFromNativeCanvas<Graphics>(g), location);
                reg.Dispose();
            }
        }

        /// <summary>
        /// A laid out math region for the item; one marked "#" where the item cannot be laid out.
        /// </summary>
        private MathRegion NewMathRegion(Term[] item, Font font, Color color)
        {
            MathRegion reg = new MathRegion(this.SessionProfile);
            reg.BackColor = Color.Transparent;
            reg.Font = new FontInfo(font.Name, font.SizeInPoints, font.Style);
            reg.TextColor = color;
            try
            {
                reg.Terms = item;
                reg.PrePainter();
            }
            catch
            {
                reg.Terms = new Term[] { new Term("#", TermType.Function, 0) };
                reg.ErrorTerm = 0;
                reg.PrePainter();
            }
            return reg;
        }

        private Font ItemFont()
        {
            float size = this.UseViewerSettings ? this.TextFont.SizeInPoints : this.TextSizeInPoints;
            return new Font(this.TextFont.FontFamily, size, this.TextFont.Style, GraphicsUnit.Point);
        }

        private static bool IsText(Term[] item)
        {
            return item.Length == 1 && item[0].Text.Length > 1 && item[0].Text.StartsWith("\"");
        }

        private static string TextOf(Term[] item)
        {
            string txt = Implementer.DecodedTermText(item[0]);
            return txt.Substring(1, txt.Length - 2);
        }

        /// <summary>
        /// The layouts, in the order of the settings dialog's list.
        /// </summary>
        public enum MenuType
        {
            ComboBox = 0,
            ListBox = 1,
        }

        /// <summary>
        /// What the mouse or keyboard is doing with the control.
        /// </summary>
        public enum ComboBoxEvent
        {
            None,
            Buttons,
            Slider,
            MouseWheel,
            Keys,
            SearchItems,
        }

        /// <summary>
        /// The scroll bar button under the pointer.
        /// </summary>
        public enum Buttons
        {
            None,
            Up,
            Down,
        }
    }
}
