// Stand-in for the worksheet host's API (see README.md): the region base classes that the
// worksheet lays out, paints, evaluates, saves and records in its history.
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using SMath.Controls;
using SMath.Drawing;

namespace SMath.Manager
{
	public delegate void RegionEventHandler(RegionBase sender);

	public enum ElementPosition { Inside }

	public class FileParsingContext { }

	/// <summary>Made by the host, handed to every region.</summary>
	public class SessionProfile { }

	public interface IRegionForViewer
	{
		bool CreateControlContent(System.Windows.Forms.Control control, ref bool showOrdinal);
	}

	/// <summary>What a plug-in hands the host: a region kind for the Insert menu and the file.</summary>
	public interface IRegionPlugin
	{
		string RegionName { get; }
		string RegionTypeName { get; }
		RegionBase CreateNewRegion(SessionProfile sessionProfile);
	}

	public abstract class RegionBase
	{
		bool focused;

		protected RegionBase(SessionProfile sessionProfile)
		{
			SessionProfile = sessionProfile;
			TextColor = Color.Black;
			BackColor = Color.Transparent;
		}

		protected RegionBase(RegionBase region) : this(region.SessionProfile)
		{
			Location = region.Location;
			TextColor = region.TextColor;
			BackColor = region.BackColor;
		}

		public SessionProfile SessionProfile { get; private set; }
		public SMath.Control.WorksheetControl Parent { get; set; }
		public Point Location { get; set; }
		public Size Size { get; set; }
		public Color TextColor { get; set; }
		public Color BackColor { get; set; }
		public event RegionEventHandler FocusChanged;

		public bool Focused
		{
			get { return focused; }
			set
			{
				if (focused == value) return;
				focused = value;
				if (FocusChanged != null) FocusChanged(this);
			}
		}

		/// <summary>Repaints through the worksheet; safe from a timer thread.</summary>
		public void Invalidate()
		{
			if (Parent != null) Parent.InvalidateSheet();
		}

		public virtual void PrePainter() { }
		public virtual void OnPaint(PaintEventArgs e) { }
		public virtual void OnMouseDown(MouseEventArgs e) { }
		public virtual void OnMouseUp(MouseEventArgs e) { }
		public virtual void OnMouseMove(MouseEventArgs e) { }
		public virtual bool OnMouseWheel(MouseEventArgs e, int delta) { return false; }
		public virtual void OnKeyDown(KeyEventArgs e) { }
		public virtual void OnKeyPress(KeyPressEventArgs e) { }
		public virtual void ToXml(XmlTextWriter writer, FileParsingContext parsingContext) { }
		public virtual void FromXml(XmlTextReader reader, FileParsingContext parsingContext) { }
		public abstract RegionBase Clone();
		public virtual HistoryStepBase GetHistoryStep() { return new HistoryStepBase(this); }

		public void CreateHistoryStep(string name)
		{
			if (Parent != null) Parent.History.Add(this, GetHistoryStep());
		}
	}

	/// <summary>What the host restores itself on undo: the region's location.</summary>
	public class HistoryStepBase
	{
		readonly Point location;

		public HistoryStepBase(RegionBase region) { location = region.Location; }
		public virtual void Apply(RegionBase region) { region.Location = location; }

		public override bool Equals(object obj)
		{
			HistoryStepBase step = obj as HistoryStepBase;
			return step != null && step.location == location;
		}

		public override int GetHashCode() { return location.GetHashCode(); }
	}

	/// <summary>A region that the worksheet evaluates in its pass from the top.</summary>
	public abstract class RegionEvaluable : RegionBase
	{
		protected RegionEvaluable(SessionProfile sessionProfile) : base(sessionProfile) { }
		protected RegionEvaluable(RegionEvaluable region) : base(region) { }

		public virtual bool Evaluable { get { return true; } }
		public bool InEvaluation { get; set; }
		public string ErrorText { get; set; }

		public void ShowError(Exception exception, Term term) { ErrorText = exception.Message; }

		public void RequestEvaluation(bool value)
		{
			if (Parent != null) Parent.RequestEvaluation();
		}

		public abstract void OnEvaluation(Store store);
	}

	/// <summary>
	/// A region made of a canvas drawn at its origin and a math area on its right, which holds the
	/// name of the variable that the region defines.
	/// </summary>
	public abstract class RegionHolder<T> : RegionEvaluable where T : RegionBase
	{
		protected T canv;
		protected MathRegion math;
		protected System.Windows.Forms.Timer dblclick = new System.Windows.Forms.Timer();

		protected RegionHolder(SessionProfile sessionProfile) : base(sessionProfile)
		{
			canv = (T)Activator.CreateInstance(typeof(T), sessionProfile);
			math = new MathRegion(sessionProfile);
			Description = new MathRegion(sessionProfile);
			Init();
		}

		protected RegionHolder(RegionHolder<T> region) : base(region)
		{
			canv = (T)region.canv.Clone();
			math = new MathRegion(SessionProfile);
			math.EditText = region.math.EditText;
			Description = new MathRegion(SessionProfile);
			ShowDescription = region.ShowDescription;
			DescriptionText = region.DescriptionText;
			DescriptionLocation = region.DescriptionLocation;
			FixedLayout = region.FixedLayout;
			Init();
		}

		void Init()
		{
			// A one-shot timer: it stops itself before the derived region's handler runs.
			dblclick.Interval = SystemInformation.DoubleClickTime;
			dblclick.Tick += (sender, e) => dblclick.Enabled = false;
		}

		public bool ShowDescription { get; set; }
		public MathRegion Description { get; private set; }
		public string DescriptionText { get; set; }
		public ElementPosition DescriptionLocation { get; set; }
		public bool FixedLayout { get; set; }
		public Term[] Terms { get { return math.Terms; } }

		public T GetCanvas() { return canv; }

		Point MathLocation { get { return new Point(canv.Size.Width + 12, 2); } }
		Rectangle MathBounds { get { return new Rectangle(MathLocation, math.Size); } }

		public override void PrePainter()
		{
			canv.PrePainter();
			math.PrePainter();
			Size = new Size(MathBounds.Right + 2, System.Math.Max(canv.Size.Height + 2, MathBounds.Bottom));
		}

		public override void OnPaint(PaintEventArgs e)
		{
			canv.OnPaint(e);
			math.DrawToBitmap(SMath.Drawing.Graphics.Specifics.GraphicsFromNativeCanvas(e.Graphics), MathLocation);
			if (math.Focused)
			{
				using (Pen pen = new Pen(Color.SteelBlue)) e.Graphics.DrawRectangle(pen, MathBounds);
			}
		}

		public override void OnMouseDown(MouseEventArgs e)
		{
			math.Focused = MathBounds.Contains(e.Location);
			Invalidate();
		}

		/// <summary>Enter ends the math area's editing on KeyDown, so that it never reaches OnKeyPress.</summary>
		public override void OnKeyDown(KeyEventArgs e)
		{
			if (!math.Focused || e.KeyCode != Keys.Enter) return;
			math.Focused = false;
			e.SuppressKeyPress = true;
			Invalidate();
			RequestEvaluation(true);
		}

		public override void OnKeyPress(KeyPressEventArgs e)
		{
			if (!math.Focused) return;
			string text = math.EditText == "#" ? string.Empty : math.EditText;
			if (e.KeyChar == '\b') text = text.Length > 0 ? text.Substring(0, text.Length - 1) : text;
			else if (e.KeyChar == (char)27) math.Focused = false;
			else if (!char.IsControl(e.KeyChar)) text += e.KeyChar;
			math.EditText = text.Length == 0 ? "#" : text;
			e.Handled = true;
			PrePainter();
			RequestEvaluation(true);
		}

		public override void ToXml(XmlTextWriter writer, FileParsingContext parsingContext)
		{
			writer.WriteStartElement("math");
			writer.WriteAttributeString("text", math.EditText);
			writer.WriteEndElement();
		}

		public override void FromXml(XmlTextReader reader, FileParsingContext parsingContext)
		{
			while (reader.Read())
			{
				if (reader.NodeType == XmlNodeType.Element && reader.Name == "math")
				{
					math.EditText = reader.GetAttribute("text");
					return;
				}
			}
		}
	}
}
