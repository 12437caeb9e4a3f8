// Stand-in for the worksheet host's API (see README.md): the math area, drawn as the plain infix
// text of its terms, and the wrapper of a System.Drawing.Graphics that it draws on.
using System;
using System.Drawing;
using SMath.Drawing;
using SMath.Manager;

namespace SMath.Drawing
{
	public interface IGraphics
	{
		System.Drawing.Graphics Native { get; }
	}
}

namespace SMath.Drawing.Graphics
{
	public static class Specifics
	{
		public static IGraphics GraphicsFromNativeCanvas<T>(T canvas)
		{
			return new NativeGraphics((System.Drawing.Graphics)(object)canvas);
		}

		class NativeGraphics : IGraphics
		{
			public NativeGraphics(System.Drawing.Graphics graphics) { Native = graphics; }
			public System.Drawing.Graphics Native { get; private set; }
		}
	}
}

namespace SMath.Controls
{
	public class FontInfo
	{
		public FontInfo(string name, float size, FontStyle style)
		{
			Name = name;
			Size = size;
			Style = style;
		}

		public string Name { get; private set; }
		public float Size { get; private set; }
		public FontStyle Style { get; private set; }
	}

	/// <summary>A math expression, shown as one line of infix text.</summary>
	public class MathRegion : IDisposable
	{
		static readonly System.Drawing.Graphics measure = System.Drawing.Graphics.FromImage(new Bitmap(1, 1));
		Term[] terms = { new Term("#", TermType.Text) };
		string text;

		public MathRegion(SessionProfile sessionProfile)
		{
			Font = new FontInfo(FontFamily.GenericSansSerif.Name, 10, FontStyle.Regular);
			TextColor = Color.Black;
			BackColor = Color.Transparent;
			ErrorTerm = -1;
		}

		public Color BackColor { get; set; }
		public Color TextColor { get; set; }
		public FontInfo Font { get; set; }
		public int ErrorTerm { get; set; }
		public bool Focused { get; set; }
		public Size Size { get; private set; }
		public float MiddleLine { get; private set; }

		public Term[] Terms
		{
			get { return terms; }
			set { terms = value; text = null; }
		}

		/// <summary>The text as typed; text that does not parse gives the "#" terms.</summary>
		public string EditText
		{
			get { return text ?? TermsConverter.ToString(terms); }
			set
			{
				text = value;
				try { terms = TermsConverter.ToTerms(value); }
				catch (MathException) { terms = new Term[] { new Term("#", TermType.Text) }; }
			}
		}

		System.Drawing.Font NewFont() { return new System.Drawing.Font(Font.Name, Font.Size, Font.Style); }

		/// <summary>Lays out: sets Size and MiddleLine; throws for terms that do not form an expression.</summary>
		public void PrePainter()
		{
			using (System.Drawing.Font font = NewFont())
			{
				SizeF size;
				lock (measure) size = measure.MeasureString(EditText, font);
				Size = new Size((int)System.Math.Ceiling(size.Width), (int)System.Math.Ceiling(size.Height));
			}
			MiddleLine = Size.Height / 2f;
		}

		public void DrawToBitmap(IGraphics graphics, Point location)
		{
			using (System.Drawing.Font font = NewFont())
			using (Brush back = new SolidBrush(BackColor))
			using (Brush fore = new SolidBrush(ErrorTerm >= 0 ? Color.Red : TextColor))
			{
				graphics.Native.FillRectangle(back, new Rectangle(location, Size));
				graphics.Native.DrawString(EditText, font, fore, location);
			}
		}

		public void Dispose() { }
	}
}
