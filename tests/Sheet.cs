using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using ComboBoxListRegion;
using SMath.Control;
using SMath.Manager;

// Windows Forms under Mono is not thread-safe: the tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace ComboBoxListRegion.Tests
{
    /// <summary>
    /// A worksheet that the tests drive with the events the worksheet itself receives.
    /// </summary>
    internal class Sheet : WorksheetControl
    {
        private const string Defaults = "input='M' inputColumn='1' selected='1' output='Default' outputColumn='2' layout='ComboBox' items='5' firstItem='0' font='DejaVu Sans, 13.33333px' optimization='numeric' decimalPlaces='15' exponentialThreshold='15' significantFigures='0' fractions='disable' trailingZeros='false' overrideDP='true'";
        public const string M3x2 = "M := mat(1, 2, 3, 4, 5, 6, 3, 2)";

        static Sheet()
        {
            RegisterPlugin(new ComboBoxListPlugin());
        }

        /// <summary>
        /// A region element: the defaults above, with the attributes given overriding them.
        /// </summary>
        public static string RegionXml(string name, string attributes = "")
        {
            string all = Defaults;
            foreach (Match m in Regex.Matches(attributes, @"(\w+)='([^']*)'"))
            {
                all = Regex.Replace(all, @"\b" + m.Groups[1].Value + "='[^']*'", m.Value);
            }
            return "<region type='comboboxlist' " + all + "><ul>\n<li>#</li>\n</ul><math text='" + name + "'/></region>";
        }

        public static string Math(string text)
        {
            return "<region type='math' text='" + text.Replace("\"", "&quot;") + "'/>";
        }

        /// <summary>
        /// Loads a worksheet made of the given region elements, as the worksheet loads a file.
        /// </summary>
        public static Sheet Of(params string[] regions)
        {
            Sheet sheet = new Sheet();
            sheet.Open(new XmlTextReader(new StringReader("<worksheet>" + string.Concat(regions) + "</worksheet>")));
            sheet.LayoutRegions();
            return sheet;
        }

        public ComboBoxListRegion Combo(int index = 0)
        {
            return Regions.OfType<ComboBoxListRegion>().ElementAt(index);
        }

        public string Shown(int index = 0)
        {
            return ShownValues[index];
        }

        /// <summary>
        /// Paints the worksheet once, as the window does.
        /// </summary>
        public void PaintOnce()
        {
            using (Bitmap bitmap = new Bitmap(600, 600))
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                OnPaint(new PaintEventArgs(g, new Rectangle(0, 0, 600, 600)));
            }
        }

        public void ClickAt(RegionBase region, Point p)
        {
            LayoutRegions();
            MouseEventArgs e = At(region, p);
            OnMouseDown(e);
            OnMouseUp(e);
        }

        public void Press(RegionBase region, Point p)
        {
            LayoutRegions();
            OnMouseDown(At(region, p));
        }

        public void MoveTo(RegionBase region, Point p)
        {
            OnMouseMove(At(region, p));
        }

        public void Release(RegionBase region, Point p)
        {
            OnMouseUp(At(region, p));
        }

        public void Wheel(int delta)
        {
            OnMouseWheel(new MouseEventArgs(MouseButtons.None, 0, 0, 0, delta));
        }

        /// <summary>
        /// Presses a key; as in the window, an Enter that KeyDown does not suppress goes on as '\r'.
        /// </summary>
        public void Key(Keys key)
        {
            KeyEventArgs e = new KeyEventArgs(key);
            OnKeyDown(e);
            if (key == Keys.Enter && !e.SuppressKeyPress)
            {
                Type("\r");
            }
        }

        public void Type(string text)
        {
            foreach (char c in text)
            {
                OnKeyPress(new KeyPressEventArgs(c));
            }
        }

        private static MouseEventArgs At(RegionBase region, Point p)
        {
            return new MouseEventArgs(MouseButtons.Left, 1, region.Location.X + p.X, region.Location.Y + p.Y, 0);
        }

        /// <summary>
        /// Runs the message loop for the given time, so that Windows Forms timers tick.
        /// </summary>
        public static void Wait(int milliseconds)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < milliseconds)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
        }

        /// <summary>
        /// The middle of the item with the given zero-based index among the visible ones.
        /// </summary>
        public static Point Item(ComboBoxListCanvas canvas, int visibleIndex)
        {
            Rectangle r = canvas.RectListBox;
            return new Point(r.X + 5, r.Y + visibleIndex * canvas.ItemsHeight + canvas.ItemsHeight / 2);
        }

        public static Point Middle(Rectangle r)
        {
            return new Point(r.X + r.Width / 2, r.Y + r.Height / 2);
        }
    }
}
