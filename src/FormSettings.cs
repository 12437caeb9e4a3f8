/*
 * A settings dialog that edits a ComboBoxListRegion live. Each control's change handler writes its
 * value straight into the region given to the constructor, then either asks the region to
 * re-evaluate or recomputes its size. Before any control is filled, the constructor stores a clone
 * of the region in RegionBackup, so the pre-dialog state stays available. The controls sit on
 * three tabs: data source and output, layout and font, and number formatting. The OK and Cancel
 * buttons only set DialogResult; this class copies nothing back.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SMath.Controls;
using SMath.Manager;

namespace ComboBoxListRegion {
	public class FormSettings : Form {
		
		/// <summary>
		/// The region that every handler edits in place, so changes show while the dialog is still
		/// open.
		/// </summary>
		public ComboBoxListRegion RegionPreview;
		/// <summary>
		/// A clone taken in the constructor before any handler runs, so it holds the region exactly
		/// as it was when the dialog opened.
		/// </summary>
		public ComboBoxListRegion RegionBackup;
		
		private System.Windows.Forms.NumericUpDown numericUpDown201;
		private System.Windows.Forms.Label label203;
		private System.Windows.Forms.ComboBox comboBox201;
		private System.Windows.Forms.Label label202;
		private System.Windows.Forms.CheckBox checkBox301;
		private System.Windows.Forms.ToolTip toolTip300;
		private System.Windows.Forms.CheckBox checkBox302;
		private System.Windows.Forms.NumericUpDown numericUpDown303;
		private System.Windows.Forms.Label label304;
		private System.Windows.Forms.ComboBox comboBox301;
		private System.Windows.Forms.Label label301;
		private System.Windows.Forms.NumericUpDown numericUpDown301;
		private System.Windows.Forms.Label label302;
		private System.Windows.Forms.NumericUpDown numericUpDown302;
		private System.Windows.Forms.Label label303;
		private System.Windows.Forms.ComboBox comboBox302;
		private System.Windows.Forms.Label label305;
		private System.Windows.Forms.TabPage tabPage3;
		private System.Windows.Forms.Label label104;
		private System.Windows.Forms.ToolTip toolTip100;
		private System.Windows.Forms.TabPage tabPage2;
		private System.Windows.Forms.NumericUpDown numericUpDown102;
		private System.Windows.Forms.TabPage tabPage1;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.NumericUpDown numericUpDown101;
		private System.Windows.Forms.Label label102;
		private System.Windows.Forms.Label label201;
		private System.Windows.Forms.Button button201;
		private System.Windows.Forms.ToolTip toolTip200;
		private System.Windows.Forms.Label label103;
		private System.Windows.Forms.ComboBox comboBox102;
		private System.Windows.Forms.ComboBox comboBox101;
		private System.Windows.Forms.Label label101;
		private System.Windows.Forms.Button button2;
		private System.Windows.Forms.Button button1;
		
		void ComboBox101SelectedIndexChanged(object sender, EventArgs e)
		{
			RegionPreview.SelectedItemName = comboBox101.SelectedItem.ToString(); 
			ForceEvaluation();
		}
		void NumericUpDown101ValueChanged(object sender, EventArgs e)
		{
			RegionPreview.InputColumn = (int)numericUpDown101.Value;
			ForceEvaluation();
		}
		
		/// <summary>
		/// The item order of comboBox102 must match the OutputChoiches enum order, because the
		/// index is cast directly. The output column box and its label are shown only for Element.
		/// </summary>
		void ComboBox102SelectedIndexChanged(object sender, EventArgs e)
		{
			RegionPreview.Output = (ComboBoxListRegion.OutputChoiches)comboBox102.SelectedIndex;
			numericUpDown102.Visible = (RegionPreview.Output == ComboBoxListRegion.OutputChoiches.Element);
			label104.Visible         = numericUpDown102.Visible;
			ForceEvaluation();
		}		
		void NumericUpDown102ValueChanged(object sender, EventArgs e)
		{
			RegionPreview.OutputColumn = (int)numericUpDown102.Value;
			ForceEvaluation();
		}
		
		/// <summary>
		/// The item order must match MenuType. A layout change only resizes the region and does not
		/// request evaluation. For ListBox, the first item's location is adjusted before
		/// UpdateSize.
		/// </summary>
		void ComboBox201SelectedIndexChanged(object sender, EventArgs e)
		{
			RegionPreview.Layout = (ComboBoxListCanvas.MenuType)comboBox201.SelectedIndex;
			if (RegionPreview.Layout == ComboBoxListCanvas.MenuType.ListBox) {
				RegionPreview.AdjustFirstItemLocation();
			}
			RegionPreview.UpdateSize();
		}
		void NumericUpDown201ValueChanged(object sender, EventArgs e)
		{
			RegionPreview.ListBoxVisibleItems = (int)numericUpDown201.Value;
			RegionPreview.UpdateSize();
		}
		
		/// <summary>
		/// The chosen point size is kept only in the canvas's TextSizeInPoints. The font stored on
		/// the region always uses a fixed size of 10pt converted to pixels, 10*96/72 ≈ 13.33 px,
		/// with the chosen family and style.
		/// </summary>
		void Button201Click(object sender, EventArgs e)
		{
			FontDialog f = new FontDialog();
			f.FontMustExist = true;
			f.Font = RegionPreview.TextFont;
			
			if (f.ShowDialog() == DialogResult.OK) {
				RegionPreview.GetCanvas().TextSizeInPoints = f.Font.SizeInPoints;
				Font cf = new Font(f.Font.FontFamily, 10.0F*96.0f/72.0f, f.Font.Style, GraphicsUnit.Pixel);
				RegionPreview.TextFont = cf;
				RegionPreview.SetSizes();
			}
		}
		
		/// <summary>
		/// Index 0 gives Symbolic and any other index gives Numeric. The number-format controls are
		/// enabled only at index 1. The constructor repeats this enable logic, so the two must be
		/// kept in step.
		/// </summary>
		void ComboBox301SelectedIndexChanged(object sender, EventArgs e)
		{
			RegionPreview.NumOptimization = (comboBox301.SelectedIndex == 0) ? OptimizationType.Symbolic : OptimizationType.Numeric;
			bool numbersEnabled = comboBox301.SelectedIndex == 1;
			numericUpDown301.Enabled = numbersEnabled;
			numericUpDown302.Enabled = numbersEnabled;
			numericUpDown303.Enabled = numbersEnabled;
			comboBox302.Enabled      = numbersEnabled;
			checkBox301.Enabled      = numbersEnabled;
			checkBox302.Enabled      = numbersEnabled;
			ForceEvaluation();
		}
		void ComboBox302SelectedIndexChanged(object sender, EventArgs e)
		{
			RegionPreview.NumFractions = (FractionsType)comboBox302.SelectedIndex;
			ForceEvaluation();
		}
		void CheckBox301CheckedChanged(object sender, EventArgs e)
		{
			RegionPreview.NumTrailingZeros = checkBox301.Checked;
			ForceEvaluation();
		}
		void CheckBox302CheckedChanged(object sender, EventArgs e)
		{
			RegionPreview.NumOverrideDP = checkBox302.Checked;
			ForceEvaluation();
		}
		void NumericUpDown301ValueChanged(object sender, EventArgs e)
		{
			RegionPreview.NumDecimalPlaces = (int)numericUpDown301.Value;
			ForceEvaluation();
		}
		void NumericUpDown302ValueChanged(object sender, EventArgs e)
		{
			RegionPreview.NumExponentialThreshold = (int)numericUpDown302.Value;
			ForceEvaluation();
		}
		void NumericUpDown303ValueChanged(object sender, EventArgs e)
		{
			RegionPreview.NumSignificantFigures = (int)numericUpDown303.Value;
			ForceEvaluation();
		}
		
		/// <summary>
		/// The evaluation request runs inside a transaction from the parent's History. The using
		/// block disposes that transaction right after the request.
		/// </summary>
		void ForceEvaluation()
		{
			using (RegionPreview.Parent.History.CreateTransaction(false)) {
				RegionPreview.RequestEvaluation(true);
			}
		}

		/// <summary>
		/// Holds the ToolTips created with this container, so Dispose releases them along with the
		/// form.
		/// </summary>
		IContainer components = null;
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) components.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// RegionPreview must be assigned before the controls are filled. The handlers are already
		/// attached, so every assignment below fires them, and each handler writes back into
		/// RegionPreview and may call ForceEvaluation. NumericUpDown.Value throws if a value lies
		/// outside Minimum..Maximum. The region's values must therefore fit these ranges: for
		/// example, columns must be at least 1, decimal places at most 15, and visible items at
		/// least 3.
		/// </summary>
		public FormSettings(ComboBoxListRegion region) {
			InitializeComponent();
			RegionPreview = region;
			RegionBackup  = (ComboBoxListRegion)region.Clone();
			comboBox101.Items.AddRange(region.AvailableItems.ToArray());
			comboBox101.SelectedItem      = region.SelectedItemName;
			comboBox102.SelectedIndex     = (int)region.Output;
			numericUpDown101.Value        = region.InputColumn;
			numericUpDown102.Value        = region.OutputColumn;
			numericUpDown102.Visible      = (region.Output == ComboBoxListRegion.OutputChoiches.Element);
			label104.Visible              = (region.Output == ComboBoxListRegion.OutputChoiches.Element);
			comboBox201.SelectedIndex     = (int)region.Layout;
			numericUpDown201.Value        = region.ListBoxVisibleItems;
			comboBox301.SelectedIndex     = (region.NumOptimization == OptimizationType.Symbolic) ? 0 : 1;
			comboBox302.SelectedIndex     = (int)region.NumFractions;
			numericUpDown301.Value        = region.NumDecimalPlaces;
			numericUpDown302.Value        = region.NumExponentialThreshold;
			numericUpDown303.Value        = region.NumSignificantFigures;
			checkBox301.Checked           = region.NumTrailingZeros;
			checkBox302.Checked           = region.NumOverrideDP;
			bool numbersEnabled           = comboBox301.SelectedIndex == 1;
			numericUpDown301.Enabled      = numbersEnabled;
			numericUpDown302.Enabled      = numbersEnabled;
			numericUpDown303.Enabled      = numbersEnabled;
			comboBox302.Enabled           = numbersEnabled;
			checkBox301.Enabled           = numbersEnabled;
			checkBox302.Enabled           = numbersEnabled;
		}
		
		/// <summary>
		/// BeginInit/EndInit and SuspendLayout/ResumeLayout bracket the setup, so each
		/// NumericUpDown applies its Minimum and Maximum together with its Value. Handlers are
		/// attached here, before the constructor sets real values. Designer defaults such as 2 for
		/// the output column are overwritten in the constructor.
		/// </summary>
		void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.numericUpDown301 = new System.Windows.Forms.NumericUpDown();
			this.numericUpDown302 = new System.Windows.Forms.NumericUpDown();
			this.numericUpDown303 = new System.Windows.Forms.NumericUpDown();
			this.button201 = new System.Windows.Forms.Button();
			this.label201 = new System.Windows.Forms.Label();
			this.label101 = new System.Windows.Forms.Label();
			this.comboBox101 = new System.Windows.Forms.ComboBox();
			this.comboBox102 = new System.Windows.Forms.ComboBox();
			this.label103 = new System.Windows.Forms.Label();
			this.button1 = new System.Windows.Forms.Button();
			this.button2 = new System.Windows.Forms.Button();
			this.toolTip200 = new System.Windows.Forms.ToolTip(this.components);
			this.numericUpDown101 = new System.Windows.Forms.NumericUpDown();
			this.numericUpDown102 = new System.Windows.Forms.NumericUpDown();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.label104 = new System.Windows.Forms.Label();
			this.label102 = new System.Windows.Forms.Label();
			this.tabPage2 = new System.Windows.Forms.TabPage();
			this.label203 = new System.Windows.Forms.Label();
			this.numericUpDown201 = new System.Windows.Forms.NumericUpDown();
			this.label202 = new System.Windows.Forms.Label();
			this.comboBox201 = new System.Windows.Forms.ComboBox();
			this.tabPage3 = new System.Windows.Forms.TabPage();
			this.checkBox302 = new System.Windows.Forms.CheckBox();
			this.checkBox301 = new System.Windows.Forms.CheckBox();
			this.label304 = new System.Windows.Forms.Label();
			this.label301 = new System.Windows.Forms.Label();
			this.comboBox301 = new System.Windows.Forms.ComboBox();
			this.label305 = new System.Windows.Forms.Label();
			this.comboBox302 = new System.Windows.Forms.ComboBox();
			this.label303 = new System.Windows.Forms.Label();
			this.label302 = new System.Windows.Forms.Label();
			this.toolTip100 = new System.Windows.Forms.ToolTip(this.components);
			this.toolTip300 = new System.Windows.Forms.ToolTip(this.components);
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown301)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown302)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown303)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown101)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown102)).BeginInit();
			this.tabControl1.SuspendLayout();
			this.tabPage1.SuspendLayout();
			this.tabPage2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown201)).BeginInit();
			this.tabPage3.SuspendLayout();
			this.SuspendLayout();
			// 
			// button201
			// 
			this.button201.BackColor = System.Drawing.Color.Transparent;
			this.button201.Font = new System.Drawing.Font("Times New Roman", 12F);
			this.button201.Location = new System.Drawing.Point(188, 4);
			this.button201.Name = "button201";
			this.button201.Size = new System.Drawing.Size(56, 27);
			this.button201.TabIndex = 203;
			this.button201.Text = "Aa";
			this.button201.UseVisualStyleBackColor = false;
			this.button201.Click += new System.EventHandler(this.Button201Click);
			// 
			// label201
			// 
			this.label201.Location = new System.Drawing.Point(4, 8);
			this.label201.Name = "label201";
			this.label201.Size = new System.Drawing.Size(176, 20);
			this.label201.TabIndex = 0;
			this.label201.Text = "Font";
			this.label201.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label101
			// 
			this.label101.Location = new System.Drawing.Point(4, 8);
			this.label101.Name = "label101";
			this.label101.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.label101.Size = new System.Drawing.Size(176, 20);
			this.label101.TabIndex = 0;
			this.label101.Text = "Source";
			this.label101.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// comboBox101
			// 
			this.comboBox101.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox101.FormattingEnabled = true;
			this.comboBox101.Location = new System.Drawing.Point(188, 8);
			this.comboBox101.Name = "comboBox101";
			this.comboBox101.Size = new System.Drawing.Size(144, 21);
			this.comboBox101.TabIndex = 101;
			this.comboBox101.SelectedIndexChanged += new System.EventHandler(this.ComboBox101SelectedIndexChanged);
			// 
			// comboBox102
			// 
			this.comboBox102.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox102.FormattingEnabled = true;
			this.comboBox102.Items.AddRange(new object[] {
									"Item's index",
									"Item's row",
									"n-th element in the row"});
			this.comboBox102.Location = new System.Drawing.Point(188, 64);
			this.comboBox102.Name = "comboBox102";
			this.comboBox102.Size = new System.Drawing.Size(144, 21);
			this.comboBox102.TabIndex = 103;
			this.comboBox102.SelectedIndexChanged += new System.EventHandler(this.ComboBox102SelectedIndexChanged);
			// 
			// label103
			// 
			this.label103.Location = new System.Drawing.Point(4, 64);
			this.label103.Name = "label103";
			this.label103.Size = new System.Drawing.Size(176, 20);
			this.label103.TabIndex = 0;
			this.label103.Text = "Output";
			this.label103.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// button1
			// 
			this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.button1.Location = new System.Drawing.Point(180, 180);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(75, 23);
			this.button1.TabIndex = 1;
			this.button1.Text = "OK";
			this.button1.UseVisualStyleBackColor = true;
			// 
			// button2
			// 
			this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button2.Location = new System.Drawing.Point(260, 180);
			this.button2.Name = "button2";
			this.button2.Size = new System.Drawing.Size(75, 23);
			this.button2.TabIndex = 2;
			this.button2.Text = "Cancel";
			this.button2.UseVisualStyleBackColor = true;
			// 
			// numericUpDown301
			// 
			this.numericUpDown301.Location = new System.Drawing.Point(188, 36);
			this.numericUpDown301.Maximum = new decimal(new int[] {15, 0,0,0});
			this.numericUpDown301.Name = "numericUpDown301";
			this.numericUpDown301.Size = new System.Drawing.Size(144, 20);
			this.numericUpDown301.TabIndex = 303;
			this.numericUpDown301.Value = new decimal(new int[] {15, 0,0,0});
			this.numericUpDown301.ValueChanged += new System.EventHandler(this.NumericUpDown301ValueChanged);
			// 
			// numericUpDown302
			// 
			this.numericUpDown302.Location = new System.Drawing.Point(188, 64);
			this.numericUpDown302.Maximum = new decimal(new int[] {15, 0,0,0});
			this.numericUpDown302.Name = "numericUpDown302";
			this.numericUpDown302.Size = new System.Drawing.Size(144, 20);
			this.numericUpDown302.TabIndex = 304;
			this.numericUpDown302.Value = new decimal(new int[] {15, 0,0,0});
			this.numericUpDown302.ValueChanged += new System.EventHandler(this.NumericUpDown302ValueChanged);
			// 
			// numericUpDown303
			// 
			this.numericUpDown303.Location = new System.Drawing.Point(188, 92);
			this.numericUpDown303.Maximum = new decimal(new int[] {15, 0,0,0});
			this.numericUpDown303.Name = "numericUpDown303";
			this.numericUpDown303.Size = new System.Drawing.Size(144, 20);
			this.numericUpDown303.TabIndex = 306;
			this.toolTip300.SetToolTip(this.numericUpDown303, "0: don\'t use significant figures");
			this.numericUpDown303.ValueChanged += new System.EventHandler(this.NumericUpDown303ValueChanged);
			// 
			// numericUpDown101
			// 
			this.numericUpDown101.Location = new System.Drawing.Point(188, 36);
			this.numericUpDown101.Maximum = new decimal(new int[] {-1530494977, 232830, 0,0});
			this.numericUpDown101.Minimum = new decimal(new int[] {1, 0,0,0});
			this.numericUpDown101.Name = "numericUpDown101";
			this.numericUpDown101.Size = new System.Drawing.Size(144, 20);
			this.numericUpDown101.TabIndex = 102;
			this.toolTip100.SetToolTip(this.numericUpDown101, "when available, otherwise the first element will be used.");
			this.numericUpDown101.Value = new decimal(new int[] {1, 0,0,0});
			this.numericUpDown101.ValueChanged += new System.EventHandler(this.NumericUpDown101ValueChanged);
			// 
			// numericUpDown102
			// 
			this.numericUpDown102.Location = new System.Drawing.Point(188, 92);
			this.numericUpDown102.Maximum = new decimal(new int[] {-1530494977, 232830, 0,0});
			this.numericUpDown102.Minimum = new decimal(new int[] {1, 0,0,0});
			this.numericUpDown102.Name = "numericUpDown102";
			this.numericUpDown102.Size = new System.Drawing.Size(144, 20);
			this.numericUpDown102.TabIndex = 104;
			this.toolTip100.SetToolTip(this.numericUpDown102, "when available.");
			this.numericUpDown102.Value = new decimal(new int[] {2, 0,0,0});
			this.numericUpDown102.Visible = false;
			this.numericUpDown102.ValueChanged += new System.EventHandler(this.NumericUpDown102ValueChanged);
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.Add(this.tabPage1);
			this.tabControl1.Controls.Add(this.tabPage2);
			this.tabControl1.Controls.Add(this.tabPage3);
			this.tabControl1.Dock = System.Windows.Forms.DockStyle.Top;
			this.tabControl1.Location = new System.Drawing.Point(0, 0);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(347, 176);
			this.tabControl1.TabIndex = 219;
			// 
			// tabPage1
			// 
			this.tabPage1.Controls.Add(this.label104);
			this.tabPage1.Controls.Add(this.numericUpDown102);
			this.tabPage1.Controls.Add(this.label101);
			this.tabPage1.Controls.Add(this.comboBox102);
			this.tabPage1.Controls.Add(this.comboBox101);
			this.tabPage1.Controls.Add(this.label102);
			this.tabPage1.Controls.Add(this.label103);
			this.tabPage1.Controls.Add(this.numericUpDown101);
			this.tabPage1.Location = new System.Drawing.Point(4, 22);
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
			this.tabPage1.Size = new System.Drawing.Size(339, 150);
			this.tabPage1.TabIndex = 0;
			this.tabPage1.Text = "Data";
			this.tabPage1.UseVisualStyleBackColor = true;
			// 
			// label104
			// 
			this.label104.Location = new System.Drawing.Point(4, 92);
			this.label104.Name = "label104";
			this.label104.Size = new System.Drawing.Size(176, 20);
			this.label104.TabIndex = 0;
			this.label104.Text = "Column";
			this.label104.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.label104.Visible = false;
			// 
			// label102
			// 
			this.label102.Location = new System.Drawing.Point(4, 36);
			this.label102.Name = "label102";
			this.label102.Size = new System.Drawing.Size(176, 20);
			this.label102.TabIndex = 0;
			this.label102.Text = "Column";
			this.label102.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// tabPage2
			// 
			this.tabPage2.Controls.Add(this.label203);
			this.tabPage2.Controls.Add(this.numericUpDown201);
			this.tabPage2.Controls.Add(this.label202);
			this.tabPage2.Controls.Add(this.comboBox201);
			this.tabPage2.Controls.Add(this.label201);
			this.tabPage2.Controls.Add(this.button201);
			this.tabPage2.Location = new System.Drawing.Point(4, 22);
			this.tabPage2.Name = "tabPage2";
			this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
			this.tabPage2.Size = new System.Drawing.Size(339, 150);
			this.tabPage2.TabIndex = 1;
			this.tabPage2.Text = "Style";
			this.tabPage2.UseVisualStyleBackColor = true;
			// 
			// label203
			// 
			this.label203.Location = new System.Drawing.Point(4, 64);
			this.label203.Name = "label203";
			this.label203.Size = new System.Drawing.Size(176, 20);
			this.label203.TabIndex = 0;
			this.label203.Text = "Items";
			this.label203.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// numericUpDown201
			// 
			this.numericUpDown201.Location = new System.Drawing.Point(188, 64);
			this.numericUpDown201.Minimum = new decimal(new int[] {3, 0,0,0});
			this.numericUpDown201.Name = "numericUpDown201";
			this.numericUpDown201.Size = new System.Drawing.Size(144, 20);
			this.numericUpDown201.TabIndex = 203;
			this.toolTip100.SetToolTip(this.numericUpDown201, "when available.");
			this.numericUpDown201.Value = new decimal(new int[] {5, 0,0,0});
			this.numericUpDown201.ValueChanged += new System.EventHandler(this.NumericUpDown201ValueChanged);
			// 
			// label202
			// 
			this.label202.Location = new System.Drawing.Point(4, 36);
			this.label202.Name = "label202";
			this.label202.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.label202.Size = new System.Drawing.Size(176, 20);
			this.label202.TabIndex = 0;
			this.label202.Text = "Layout";
			this.label202.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// comboBox201
			// 
			this.comboBox201.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox201.FormattingEnabled = true;
			this.comboBox201.Items.AddRange(new object[] {
									"Drop-down list",
									"ListBox"});
			this.comboBox201.Location = new System.Drawing.Point(188, 36);
			this.comboBox201.Name = "comboBox201";
			this.comboBox201.Size = new System.Drawing.Size(144, 21);
			this.comboBox201.TabIndex = 201;
			this.comboBox201.SelectedIndexChanged += new System.EventHandler(this.ComboBox201SelectedIndexChanged);
			// 
			// tabPage3
			// 
			this.tabPage3.Controls.Add(this.checkBox302);
			this.tabPage3.Controls.Add(this.checkBox301);
			this.tabPage3.Controls.Add(this.label304);
			this.tabPage3.Controls.Add(this.numericUpDown303);
			this.tabPage3.Controls.Add(this.label301);
			this.tabPage3.Controls.Add(this.comboBox301);
			this.tabPage3.Controls.Add(this.label305);
			this.tabPage3.Controls.Add(this.comboBox302);
			this.tabPage3.Controls.Add(this.label303);
			this.tabPage3.Controls.Add(this.numericUpDown302);
			this.tabPage3.Controls.Add(this.label302);
			this.tabPage3.Controls.Add(this.numericUpDown301);
			this.tabPage3.Location = new System.Drawing.Point(4, 22);
			this.tabPage3.Name = "tabPage3";
			this.tabPage3.Padding = new System.Windows.Forms.Padding(3);
			this.tabPage3.Size = new System.Drawing.Size(339, 150);
			this.tabPage3.TabIndex = 2;
			this.tabPage3.Text = "Numbers";
			this.tabPage3.UseVisualStyleBackColor = true;
			// 
			// checkBox302
			// 
			this.checkBox302.CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.checkBox302.Location = new System.Drawing.Point(160, 88);
			this.checkBox302.Name = "checkBox302";
			this.checkBox302.Size = new System.Drawing.Size(24, 28);
			this.checkBox302.TabIndex = 305;
			this.toolTip300.SetToolTip(this.checkBox302, "override decimal places and trailing zeros");
			this.checkBox302.UseVisualStyleBackColor = true;
			this.checkBox302.CheckedChanged += new System.EventHandler(this.CheckBox302CheckedChanged);
			// 
			// checkBox301
			// 
			this.checkBox301.CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.checkBox301.Location = new System.Drawing.Point(160, 32);
			this.checkBox301.Name = "checkBox301";
			this.checkBox301.Size = new System.Drawing.Size(24, 28);
			this.checkBox301.TabIndex = 302;
			this.toolTip300.SetToolTip(this.checkBox301, "trailing zeros");
			this.checkBox301.UseVisualStyleBackColor = true;
			this.checkBox301.CheckedChanged += new System.EventHandler(this.CheckBox301CheckedChanged);
			// 
			// label304
			// 
			this.label304.Location = new System.Drawing.Point(4, 92);
			this.label304.Name = "label304";
			this.label304.Size = new System.Drawing.Size(150, 20);
			this.label304.TabIndex = 0;
			this.label304.Text = "Significant figures";
			this.label304.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label301
			// 
			this.label301.Location = new System.Drawing.Point(4, 8);
			this.label301.Name = "label301";
			this.label301.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.label301.Size = new System.Drawing.Size(150, 20);
			this.label301.TabIndex = 0;
			this.label301.Text = "Optimization";
			this.label301.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// comboBox301
			// 
			this.comboBox301.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox301.FormattingEnabled = true;
			this.comboBox301.Items.AddRange(new object[] {
									"Symbolic",
									"Numeric + Symbolic"});
			this.comboBox301.Location = new System.Drawing.Point(188, 8);
			this.comboBox301.Name = "comboBox301";
			this.comboBox301.Size = new System.Drawing.Size(144, 21);
			this.comboBox301.TabIndex = 301;
			this.comboBox301.SelectedIndexChanged += new System.EventHandler(this.ComboBox301SelectedIndexChanged);
			// 
			// label305
			// 
			this.label305.Location = new System.Drawing.Point(4, 120);
			this.label305.Name = "label305";
			this.label305.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.label305.Size = new System.Drawing.Size(150, 20);
			this.label305.TabIndex = 0;
			this.label305.Text = "Fractions";
			this.label305.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// comboBox302
			// 
			this.comboBox302.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox302.FormattingEnabled = true;
			this.comboBox302.Items.AddRange(new object[] {
									"Decimal",
									"Fraction",
									"Auto"});
			this.comboBox302.Location = new System.Drawing.Point(188, 120);
			this.comboBox302.Name = "comboBox302";
			this.comboBox302.Size = new System.Drawing.Size(144, 21);
			this.comboBox302.TabIndex = 307;
			this.comboBox302.SelectedIndexChanged += new System.EventHandler(this.ComboBox302SelectedIndexChanged);
			// 
			// label303
			// 
			this.label303.Location = new System.Drawing.Point(4, 64);
			this.label303.Name = "label303";
			this.label303.Size = new System.Drawing.Size(150, 20);
			this.label303.TabIndex = 0;
			this.label303.Text = "Exponential threshold";
			this.label303.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label302
			// 
			this.label302.Location = new System.Drawing.Point(4, 36);
			this.label302.Name = "label302";
			this.label302.Size = new System.Drawing.Size(150, 20);
			this.label302.TabIndex = 0;
			this.label302.Text = "Decimal places";
			this.label302.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// FormSettings
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.button2;
			this.ClientSize = new System.Drawing.Size(347, 210);
			this.Controls.Add(this.tabControl1);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.button2);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormSettings";
			this.Text = "Settings";
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown301)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown302)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown303)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown101)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown102)).EndInit();
			this.tabControl1.ResumeLayout(false);
			this.tabPage1.ResumeLayout(false);
			this.tabPage2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown201)).EndInit();
			this.tabPage3.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	
	}
}
