// Stand-in for the worksheet host (see README.md): a Windows Forms control that holds regions top
// to bottom, evaluates them, routes mouse and keys, keeps the undo history, loads and saves the
// worksheet file and shows the regions in a plain viewer form.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using SMath.Manager;
using SMath.Math;

namespace SMath.Control
{
	public enum WorksheetEditStatus { Normal, EditRegion }

	/// <summary>Undo and redo of the regions' history steps.</summary>
	public class History
	{
		class Step
		{
			public RegionBase Region;
			public HistoryStepBase Before, After;
		}

		readonly List<List<Step>> steps = new List<List<Step>>();
		readonly Dictionary<RegionBase, HistoryStepBase> last = new Dictionary<RegionBase, HistoryStepBase>();
		List<Step> open;
		int position, depth;
		bool applying;

		public int UndoCount { get { return position; } }

		/// <summary>Steps made until the result is disposed count as one undo step.</summary>
		public IDisposable CreateTransaction(bool value)
		{
			lock (this) if (depth++ == 0) open = new List<Step>();
			return new Transaction { History = this };
		}

		class Transaction : IDisposable
		{
			public History History;

			public void Dispose()
			{
				if (History != null) History.Close();
				History = null;
			}
		}

		void Close()
		{
			lock (this) if (--depth == 0 && open.Count > 0) Push(open);
		}

		void Push(List<Step> group)
		{
			steps.RemoveRange(position, steps.Count - position);
			steps.Add(group);
			position = steps.Count;
		}

		/// <summary>The region's first step, recorded when it joins the worksheet and has been evaluated.</summary>
		internal void Record(RegionBase region)
		{
			lock (this) last[region] = region.GetHistoryStep();
		}

		public void Add(RegionBase region, HistoryStepBase step)
		{
			lock (this)
			{
				HistoryStepBase before;
				last.TryGetValue(region, out before);
				if (applying || step.Equals(before)) return;
				last[region] = step;
				Step s = new Step { Region = region, Before = before, After = step };
				if (depth > 0) open.Add(s);
				else Push(new List<Step> { s });
			}
		}

		public void Undo() { Move(-1); }
		public void Redo() { Move(1); }

		void Move(int direction)
		{
			lock (this)
			{
				if (direction < 0 ? position == 0 : position == steps.Count) return;
				List<Step> group = steps[direction < 0 ? --position : position++];
				applying = true;
				try
				{
					for (int i = 0; i < group.Count; i++)
					{
						Step s = group[direction < 0 ? group.Count - 1 - i : i];
						HistoryStepBase step = direction < 0 ? s.Before : s.After;
						if (step == null) continue;
						step.Apply(s.Region);
						last[s.Region] = step;
					}
				}
				finally { applying = false; }
			}
		}
	}

	/// <summary>A plain math line: "name := expression" defines, "expression =" shows a value.</summary>
	internal class MathLine : RegionBase
	{
		public MathLine(SessionProfile sessionProfile, string text) : base(sessionProfile) { Text = text.Trim(); }

		public string Text { get; private set; }
		public string Value { get; private set; }
		public bool IsShown { get { return Text.EndsWith("="); } }
		public string Shown { get { return Text + " " + Value; } }

		public override RegionBase Clone() { return new MathLine(SessionProfile, Text); }

		public void Evaluate(Store store)
		{
			int define = Text.IndexOf(":=");
			try
			{
				if (define > 0)
				{
					Entry entry = Entry.Create(TermsConverter.ToTerms(Text.Substring(define + 2)));
					store.AddDefinition(Text.Substring(0, define).Trim(), new Term[0], Decision.SymbolicCalculation(entry, store));
				}
				else if (IsShown)
				{
					Term[] terms = TermsConverter.ToTerms(Text.Substring(0, Text.Length - 1));
					Value = TermsConverter.ToString(Decision.SymbolicCalculation(terms, ref store));
				}
			}
			catch (Exception e)
			{
				Value = e.Message;
			}
		}

		public override void PrePainter()
		{
			Size = TextRenderer.MeasureText(IsShown ? Shown : Text, WorksheetControl.TextFont);
		}

		public override void OnPaint(PaintEventArgs e)
		{
			TextRenderer.DrawText(e.Graphics, IsShown ? Shown : Text, WorksheetControl.TextFont, Point.Empty, TextColor);
		}
	}

	public class WorksheetControl : UserControl
	{
		internal static readonly Font TextFont = new Font(FontFamily.GenericSansSerif, 10);
		static readonly List<IRegionPlugin> plugins = new List<IRegionPlugin>();
		// The file's type name of each kind of region that a plug-in has made.
		static readonly Dictionary<Type, string> typeNames = new Dictionary<Type, string>();
		const int Gap = 10;
		readonly MenuStrip menu = new MenuStrip();
		// Repaints while a mouse button is held, so that what a region's own timers change shows.
		readonly Timer repaint = new Timer { Interval = 50 };
		RegionBase focused, clipboard;
		bool evaluating;
		int scroll;

		public WorksheetControl()
		{
			DoubleBuffered = true;
			BackColor = Color.White;
			SessionProfile = new SessionProfile();
			History = new History();
			Regions = new List<RegionBase>();
			ToolStripMenuItem insert = new ToolStripMenuItem("Insert");
			foreach (IRegionPlugin plugin in plugins)
			{
				IRegionPlugin p = plugin;
				insert.DropDownItems.Add(p.RegionName, null, (sender, e) => InsertRegion(NewRegion(p)));
			}
			menu.Items.Add(insert);
			Controls.Add(menu);
			repaint.Tick += (sender, e) => Invalidate();
		}

		public static void RegisterPlugin(IRegionPlugin plugin) { plugins.Add(plugin); }

		RegionBase NewRegion(IRegionPlugin plugin)
		{
			RegionBase region = plugin.CreateNewRegion(SessionProfile);
			typeNames[region.GetType()] = plugin.RegionTypeName;
			return region;
		}

		public WorksheetEditStatus Status { get; set; }
		public History History { get; private set; }
		public List<RegionBase> Regions { get; private set; }
		public SessionProfile SessionProfile { get; private set; }
		public MenuStrip Menu { get { return menu; } }
		public string FileName { get; set; }

		/// <summary>Raised after each evaluation pass.</summary>
		public event EventHandler Evaluated;

		/// <summary>The shown values ("x = 2"), top to bottom.</summary>
		public List<string> ShownValues
		{
			get { return Regions.FindAll(r => r is MathLine && ((MathLine)r).IsShown).ConvertAll(r => ((MathLine)r).Shown); }
		}

		public void InsertRegion(RegionBase region)
		{
			int index = focused == null ? Regions.Count : Regions.IndexOf(focused) + 1;
			region.Parent = this;
			Regions.Insert(index, region);
			SetFocus(region);
			RequestEvaluation();
			History.Record(region);
		}

		public void AddMathLine(string text)
		{
			RegionBase line = new MathLine(SessionProfile, text);
			line.Parent = this;
			Regions.Add(line);
		}

		/// <summary>Evaluates on the UI thread; a request made while a pass runs is dropped.</summary>
		public void RequestEvaluation()
		{
			// Evaluation runs synchronously inside this call on the UI thread, unlike SMath
			// Studio, which calculates the worksheet on a separate thread.
			if (InvokeRequired) BeginInvoke(new MethodInvoker(RequestEvaluation));
			else if (!evaluating) Evaluate();
		}

		void Evaluate()
		{
			evaluating = true;
			try
			{
				Store store = new Store();
				foreach (RegionBase region in Regions.ToArray())
				{
					MathLine line = region as MathLine;
					RegionEvaluable evaluable = region as RegionEvaluable;
					if (line != null) line.Evaluate(store);
					else if (evaluable != null && evaluable.Evaluable)
					{
						evaluable.ErrorText = null;
						evaluable.InEvaluation = true;
						try { evaluable.OnEvaluation(store); }
						catch (Exception e) { evaluable.ShowError(e, Term.Empty); }
						finally { evaluable.InEvaluation = false; }
					}
				}
			}
			finally { evaluating = false; }
			foreach (string shown in ShownValues) Console.WriteLine(shown);
			if (Evaluated != null) Evaluated(this, EventArgs.Empty);
			Invalidate();
		}

		internal void InvalidateSheet()
		{
			if (InvokeRequired) BeginInvoke(new MethodInvoker(Invalidate));
			else Invalidate();
		}

		void SetFocus(RegionBase region)
		{
			if (focused == region) return;
			RegionBase old = focused;
			focused = region;
			if (old != null) old.Focused = false;
			if (region != null) region.Focused = true;
		}

		static string ErrorOf(RegionBase region)
		{
			RegionEvaluable evaluable = region as RegionEvaluable;
			return evaluable == null ? null : evaluable.ErrorText;
		}

		public void LayoutRegions()
		{
			// Each layout stacks the regions in one column at a fixed gap and overwrites their
			// locations, unlike SMath Studio, where each region keeps the position on the page it
			// was placed at.
			int y = menu.Height + Gap;
			foreach (RegionBase region in Regions)
			{
				region.PrePainter();
				region.Location = new Point(Gap, y);
				y += region.Size.Height + Gap + (string.IsNullOrEmpty(ErrorOf(region)) ? 0 : TextFont.Height);
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			LayoutRegions();
			foreach (RegionBase region in Regions.ToArray())
			{
				Point at = new Point(region.Location.X, region.Location.Y - scroll);
				System.Drawing.Drawing2D.GraphicsState state = e.Graphics.Save();
				e.Graphics.TranslateTransform(at.X, at.Y);
				region.OnPaint(new PaintEventArgs(e.Graphics, new Rectangle(Point.Empty, region.Size)));
				e.Graphics.Restore(state);
				if (region == focused)
				{
					using (Pen pen = new Pen(Color.Silver) { DashStyle = System.Drawing.Drawing2D.DashStyle.Dot })
						e.Graphics.DrawRectangle(pen, new Rectangle(at.X - 2, at.Y - 2, region.Size.Width + 4, region.Size.Height + 4));
				}
				string error = ErrorOf(region);
				if (!string.IsNullOrEmpty(error))
					TextRenderer.DrawText(e.Graphics, error, TextFont, new Point(at.X, at.Y + region.Size.Height + 2), Color.Red);
			}
		}

		RegionBase RegionAt(Point p)
		{
			return Regions.FindLast(r => new Rectangle(r.Location.X, r.Location.Y - scroll, r.Size.Width, r.Size.Height).Contains(p));
		}

		MouseEventArgs ToRegion(MouseEventArgs e, RegionBase region)
		{
			return new MouseEventArgs(e.Button, e.Clicks, e.X - region.Location.X, e.Y - region.Location.Y + scroll, e.Delta);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			Focus();
			repaint.Start();
			SetFocus(RegionAt(e.Location));
			if (focused != null) focused.OnMouseDown(ToRegion(e, focused));
			Invalidate();
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			repaint.Stop();
			if (focused != null) focused.OnMouseUp(ToRegion(e, focused));
			Invalidate();
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (focused == null) return;
			focused.OnMouseMove(ToRegion(e, focused));
			Invalidate();
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);
			if (focused == null || !focused.OnMouseWheel(ToRegion(e, focused), e.Delta))
				scroll = System.Math.Max(0, scroll - e.Delta / 4);
			Invalidate();
		}

		protected override bool IsInputKey(Keys keyData) { return true; }

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if (e.Control)
			{
				if (e.KeyCode == Keys.Z) History.Undo();
				else if (e.KeyCode == Keys.Y) History.Redo();
				else if (e.KeyCode == Keys.C && focused != null) clipboard = focused.Clone();
				else if (e.KeyCode == Keys.V && clipboard != null) InsertRegion(clipboard.Clone());
				else if (e.KeyCode == Keys.S && FileName != null) Save(FileName);
				e.SuppressKeyPress = true;
			}
			else if (focused != null) focused.OnKeyDown(e);
			Invalidate();
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			base.OnKeyPress(e);
			if (focused != null && (e.KeyChar >= ' ' || e.KeyChar == '\b' || e.KeyChar == '\r')) focused.OnKeyPress(e);
			Invalidate();
		}

		public void Open(string fileName)
		{
			FileName = fileName;
			using (XmlTextReader reader = new XmlTextReader(fileName)) Open(reader);
		}

		/// <summary>Reads the regions of a worksheet file; the plug-ins make the regions they name.</summary>
		public void Open(XmlTextReader reader)
		{
			Regions.Clear();
			while (reader.Read())
			{
				if (reader.NodeType != XmlNodeType.Element || reader.Name != "region") continue;
				string type = reader.GetAttribute("type");
				RegionBase region;
				// A math region is read here from one plain text attribute and understood only as
				// "name := expression" or "expression =", unlike an SMath Studio file, whose math
				// regions store their expressions as nested XML elements.
				if (type == "math") region = new MathLine(SessionProfile, reader.GetAttribute("text"));
				else
				{
					IRegionPlugin plugin = plugins.Find(p => p.RegionTypeName == type);
					if (plugin == null) throw new InvalidDataException("Unknown region type: " + type);
					region = NewRegion(plugin);
					region.FromXml(reader, new FileParsingContext());
				}
				region.Parent = this;
				Regions.Add(region);
			}
			RequestEvaluation();
			foreach (RegionBase region in Regions) History.Record(region);
		}

		public void Save(string fileName)
		{
			using (XmlTextWriter writer = new XmlTextWriter(fileName, Encoding.UTF8)) Save(writer);
			Console.WriteLine("saved " + fileName);
		}

		public void Save(XmlTextWriter writer)
		{
			writer.Formatting = Formatting.Indented;
			writer.WriteStartDocument();
			writer.WriteStartElement("worksheet");
			foreach (RegionBase region in Regions)
			{
				writer.WriteStartElement("region");
				MathLine line = region as MathLine;
				if (line != null)
				{
					writer.WriteAttributeString("type", "math");
					writer.WriteAttributeString("text", line.Text);
				}
				else
				{
					writer.WriteAttributeString("type", typeNames[region.GetType()]);
					region.ToXml(writer, new FileParsingContext());
				}
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
			writer.WriteEndDocument();
			writer.Flush();
		}

		/// <summary>
		/// The viewer: each region that has Windows Forms controls in a panel of fixed width, the
		/// shown values as labels under them.
		/// </summary>
		public Form CreateViewer()
		{
			Form form = new Form { Text = "Viewer", Width = 480, Height = 400 };
			FlowLayoutPanel flow = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoScroll = true };
			foreach (RegionBase region in Regions)
			{
				IRegionForViewer viewer = region as IRegionForViewer;
				MathLine line = region as MathLine;
				if (viewer != null)
				{
					Panel panel = new Panel { Width = 420 };
					bool showOrdinal = false;
					viewer.CreateControlContent(panel, ref showOrdinal);
					flow.Controls.Add(panel);
				}
				else if (line != null && line.IsShown)
				{
					Label label = new Label { AutoSize = true, Text = line.Shown };
					Evaluated += (sender, e) => label.Text = line.Shown;
					flow.Controls.Add(label);
				}
			}
			form.Controls.Add(flow);
			return form;
		}
	}
}
