/*
 * Modal dialog that edits the Y-axis and line settings of each trace, one tab per trace. The
 * constructor clones the caller's settings into a working array, builds the filtered dash and
 * symbol lists, and formats the min and max display strings. A single settings panel moves to
 * whichever tab is selected. Leaving a tab validates its inputs and saves them into the working
 * copy, and selecting a tab loads that copy into the controls. OK saves the current tab and then
 * copies the working array into the caller's array, while Cancel discards every edit.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using ZedGraph;
using Label = System.Windows.Forms.Label;

namespace DataLogger {
    public class SetupYAxesDlg : Form {
        # region private declarations

        /// <summary>
        /// Working copies indexed by tab index. saveTabSettings writes them and OK hands them to
        /// the caller.
        /// </summary>
        YAxisSettings[] tempYAxesSettings = new YAxisSettings[DataLoggerControl.MAX_TRACES];
        /// <summary>
        /// The caller's array itself, not a copy. Only button_OK_Click writes into it.
        /// </summary>
        YAxisSettings[] origYAxesSettings;

        private System.ComponentModel.IContainer components;
        private Button button_Cancel;
        private Button button_OK;
        private ColorDialog colorDialog1;
        private TabPage tabPage4;
        private TabPage tabPage3;
        private TabPage tabPage2;
        private TabPage tabPage1;
        private GroupBox groupBox_Parameters;
        private Label label1_Param;
        private ComboBox comboBox_Parameters;
        private GroupBox groupBox_Pattern;
        private Label label_Colour;
        private ComboBox comboBox_DashStyle;
        private Label label_LineType;
        private Label label_LineWidth;
        private NumericUpDown numericUpDown_LineWidth;
        private ComboBox comboBox_SymbolType;
        private Label label_SymbolType;
        private Label label_SymbolSize;
        private NumericUpDown numericUpDown_SymbolSize;
        private Label label_Max;
        private Label label_Min;
        private TabControl tabControl_Traces;
        private CheckBox checkBox_Enabled;
        private TextBox textBox_Max;
        private TextBox textBox_Min;
        private Panel panel_Colour;
        private Panel panel1;
        private Panel panel_Border;
        /// <summary>
        /// Text shown for each trace's limits. saveTabSettings compares the boxes against these to
        /// tell whether the user edited a limit, and updates them after a successful save.
        /// </summary>
        private string[] yMins = new string[DataLoggerControl.MAX_TRACES];
        private string[] yMaxs = new string[DataLoggerControl.MAX_TRACES];
        /// <summary>
        /// Enum values left after filtering, in the same order as the items of their combo boxes,
        /// so a combo index and an array index mean the same value.
        /// </summary>
        private Array lineTypes;
        private Array symbolTypes;

        #endregion

        #region constructor / destructor

        /// <summary>
        /// origYAxesSettings must hold at least MAX_TRACES entries, and every one of them must be
        /// non-null for Clone to succeed. zeroBasedTraceNo must be a valid tab index, or SelectTab
        /// throws.
        /// </summary>
        public SetupYAxesDlg(int zeroBasedTraceNo, YAxisSettings[] origYAxesSettings, ParameterList paramList) {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            this.origYAxesSettings = origYAxesSettings;
            // Edits go to clones, so Cancel leaves the caller's array untouched until OK copies
            // them back.
            for (int i = 0; i < DataLoggerControl.MAX_TRACES; i++) tempYAxesSettings[i] = origYAxesSettings[i].Clone();
            // parameter combobox
            comboBox_Parameters.DataSource = paramList;
            // line type combobox
            // exclude 'Custom' style from select list
            ArrayList arrayList = new ArrayList(Enum.GetValues(typeof(DashStyle)));
            // The dash-style list omits Custom, so combo index i maps to lineTypes[i], not to the
            // enum's own order.
            arrayList.Remove(DashStyle.Custom);
            lineTypes = arrayList.ToArray();
            // Items are added in lineTypes order, which keeps the combo index aligned with the
            // array.
            foreach (DashStyle value in lineTypes) comboBox_DashStyle.Items.Add(EnumPresenter.GetDescriptionOf(value));
            // symbol type combobox
            // exclude 'Default' and 'UserDefined' options from list
            arrayList = new ArrayList(Enum.GetValues(typeof(SymbolType)));
            // Default and UserDefined are left out, so combo index i maps to symbolTypes[i].
            arrayList.Remove(SymbolType.Default);
            arrayList.Remove(SymbolType.UserDefined);
            symbolTypes = arrayList.ToArray();
            foreach (SymbolType symbolType in symbolTypes) comboBox_SymbolType.Items.Add(EnumPresenter.GetDescriptionOf(symbolType));
            // This must run after the cloning loop, because it reads the working copies rather
            // than the caller's array.
            setYMinsMaxs();
            tabControl_Traces.SelectTab(zeroBasedTraceNo);
            // SelectTab does not raise Selected when the tab is already current (tab 0 is the
            // default), so the handler is called directly to load the controls and attach the
            // shared panel.
            tabControl_Traces_Selected(this, new TabControlEventArgs(tabControl_Traces.TabPages[zeroBasedTraceNo], zeroBasedTraceNo, TabControlAction.Selected));
        }

        /// <summary>
        /// Get "friendly" min and max values for the sake of form display
        /// ensuring that no displayed Y Axis maximums or minimums are the same
        /// </summary>
        private void setYMinsMaxs() {
            // Precision starts at 6 significant digits and goes up until min and max format
            // differently. For example, with min 1.0000001 and max 1.0000002, G6 and G7 both give
            // "1", and G8 gives "1.0000001" and "1.0000002".
            for (int i = 0; i < DataLoggerControl.MAX_TRACES; i++) {
                string minStr, maxStr;
                int precision = 6;
                do {
                    minStr = tempYAxesSettings[i].YAxisMin.ToString("G" + precision.ToString());
                    maxStr = tempYAxesSettings[i].YAxisMax.ToString("G" + precision.ToString());
                    precision++;
                } while (minStr == maxStr);
                // The strings are formatted with the current culture, as is double.Parse in
                // saveTabSettings, so an untouched string parses back under the same rules.
                yMins[i] = minStr;
                yMaxs[i] = maxStr;
            }
        }
        # endregion

        #region dialog events / event handlers

        /// <summary>
        /// One settings panel serves all four tabs. Adding it to the selected page moves it off the
        /// previous one, since a control has a single parent.
        /// </summary>
        private void tabControl_Traces_Selected(object sender , TabControlEventArgs e) {
            // load the settings of the selected trace into the controls
            initControlValues(e.TabPageIndex);
            // add the settings panel to the selected tab
            e.TabPage.Controls.Add(panel1);
        }

        // updates the user interface with setting values for the current trace
        private void initControlValues(int tabPage) {
            YAxisSettings settings = tempYAxesSettings[tabPage];
            // Enabled is set before the parameter combo, so the parameter handler reads this
            // trace's Enabled state and not the previous tab's.
            checkBox_Enabled.Checked = settings.Enabled;
            // CheckStateChanged fires only on a real change, so it is called here to set the
            // enabled states even when the value stays the same.
            checkBox_Enabled_CheckStateChanged(this, EventArgs.Empty);
            // Setting SelectedItem raises SelectedIndexChanged, which recomputes whether the min
            // and max boxes are editable.
            comboBox_Parameters.SelectedItem = settings.Parameter;
            // The stored display string is shown as it is, so an untouched box compares equal in
            // saveTabSettings and the full-precision double is kept.
            textBox_Min.Text = yMins[tabPage];
            textBox_Max.Text = yMaxs[tabPage];
            // The index is looked up in the filtered array, not taken from the enum value.
            comboBox_DashStyle.SelectedIndex = Array.IndexOf(lineTypes, settings.LineDashStyle);
            // NumericUpDown throws if the value falls outside its designer range, which is 0 to 5
            // for line width and 1 to 10 for symbol size.
            numericUpDown_LineWidth.Value = (decimal)settings.LineWidth;
            // The colour dialog holds the trace's current colour, and saving reads it back from
            // there.
            panel_Colour.BackColor = colorDialog1.Color = settings.LineColour;
            comboBox_SymbolType.SelectedIndex = Array.IndexOf(symbolTypes, settings.SymbolType);
            numericUpDown_SymbolSize.Value = (decimal)settings.SymbolSize;
        }

        /// <summary>
        /// validates and if OK saves settings for current tab
        /// </summary>
        private bool saveTabSettings(int tabIndex) {
            // Text that still matches the displayed string keeps the stored double at full
            // precision, rather than the rounded value parsed from the text.
            string yMin = yMins[tabIndex], yMax = yMaxs[tabIndex];
            // These defaults are used for any box whose text still matches the stored display
            // string.
            double yMinVal = tempYAxesSettings[tabIndex].YAxisMin, yMaxVal = tempYAxesSettings[tabIndex].YAxisMax;
            if (textBox_Min.Text != yMin) {
                try {
                    // Empty or non-numeric text throws FormatException, and out-of-range text
                    // throws OverflowException. The general catch treats both as unrecognised
                    // input.
                    yMinVal = double.Parse(textBox_Min.Text);
                } catch (Exception) {
                    // Focus and selection are set before the message, so the bad text is
                    // highlighted for retyping once the box is dismissed.
                    textBox_Min.Focus();
                    textBox_Min.SelectAll();
                    MessageBox.Show("Scale Minimum input unrecognised", DataLoggerControl.MessageBoxTitle, MessageBoxButtons.OK , MessageBoxIcon.Warning);
                    return false;
                }
            }
            if (textBox_Max.Text != yMax) {
                try {
                    yMaxVal = double.Parse(textBox_Max.Text);
                } catch (Exception) {
                    textBox_Max.Focus();
                    textBox_Max.SelectAll();
                    MessageBox.Show("Scale Maximum input unrecognised", DataLoggerControl.MessageBoxTitle, MessageBoxButtons.OK , MessageBoxIcon.Warning);
                    return false;
                }
            }
            // Equal limits are rejected as well as reversed ones.
            if (yMinVal >= yMaxVal) {
                // For example, a min of 5 and a max of 5 fail here, as do a min of 10 and a max of
                // 2. Nothing is stored for the tab in either case.
                MessageBox.Show("Axis maximum must be greater than axis minimum", DataLoggerControl.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            // text has been validated - store it with the settings
            yMins[tabIndex] = textBox_Min.Text;
            yMaxs[tabIndex] = textBox_Max.Text;
            tempYAxesSettings[tabIndex].YAxisMin = yMinVal;
            tempYAxesSettings[tabIndex].YAxisMax = yMaxVal;
            // The remaining values need no checks, because drop-down lists and up-down ranges
            // limit what can be chosen.
            tempYAxesSettings[tabIndex].Enabled = checkBox_Enabled.Checked;
            tempYAxesSettings[tabIndex].Parameter = (Parameter)comboBox_Parameters.SelectedItem;
            tempYAxesSettings[tabIndex].LineDashStyle = (DashStyle)lineTypes.GetValue(comboBox_DashStyle.SelectedIndex);
            tempYAxesSettings[tabIndex].LineWidth = (float)numericUpDown_LineWidth.Value;
            // The colour comes from the dialog rather than the panel, because the dialog keeps the
            // last accepted choice.
            tempYAxesSettings[tabIndex].LineColour = colorDialog1.Color;
            tempYAxesSettings[tabIndex].SymbolType = (SymbolType)symbolTypes.GetValue(comboBox_SymbolType.SelectedIndex);
            tempYAxesSettings[tabIndex].SymbolSize = (float)numericUpDown_SymbolSize.Value;
            return true;
        }

        /// <summary>
        /// validates and, if OK, saves text settings for current trace before another tab is selected
        /// </summary>
        private void tabControl_Traces_Deselecting(object sender , TabControlCancelEventArgs e) {
            // Cancelling keeps the user on the tab until its inputs are valid.
            if (!saveTabSettings(e.TabPageIndex)) e.Cancel = true;
        }

        /// <summary>
        /// open the colour selection dialog (only available if the 'enabled' box is checked)
        /// </summary>
        private void panel_Colour_Click(object sender, EventArgs e) {
            // The dialog opens on the trace's current colour, which initControlValues preloads.
            // Choosing Cancel in it leaves both the dialog colour and the panel unchanged.
            if(colorDialog1.ShowDialog() == DialogResult.OK) panel_Colour.BackColor = colorDialog1.Color;
        }

        /// <summary>
        /// Y Axis min and max fields enabled only if the trace is enabled and its saved parameter is selected
        /// </summary>
        private void comboBox_Parameters_SelectedIndexChanged(object sender, EventArgs e) {
            // Min and max are editable only while the trace is enabled and the combo shows the
            // parameter already saved for this trace.
            textBox_Min.Enabled = textBox_Max.Enabled
                = checkBox_Enabled.Checked
                && tempYAxesSettings[tabControl_Traces.SelectedIndex].Parameter == (Parameter)comboBox_Parameters.SelectedItem;
        }

        // OK BUTTON CLICKED
        private void button_OK_Click(object sender, EventArgs e) {
            // store text properties for the current tab
            if (!saveTabSettings(tabControl_Traces.SelectedIndex)) return;
            // OK to here so copy settings from temp array to the caller's array and close form
            tempYAxesSettings.CopyTo(origYAxesSettings, 0);
            // Setting DialogResult closes the modal dialog. The early return above keeps it open
            // after a validation failure.
            DialogResult = DialogResult.OK;
        }

        // CANCEL BUTTON CLICKED
        private void button_Cancel_Click(object sender, EventArgs e) {
            // The form's CancelButton points at this button, so pressing Esc closes the dialog the
            // same way.
            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// initControlValues also calls this directly, and it reads the tab control's SelectedIndex
        /// to find the trace being edited.
        /// </summary>
        private void checkBox_Enabled_CheckStateChanged(object sender, EventArgs e) {
            // Every pattern control and the parameter combo follow the Enabled box.
            comboBox_SymbolType.Enabled = numericUpDown_SymbolSize.Enabled = 
                numericUpDown_LineWidth.Enabled = comboBox_DashStyle.Enabled =
                panel_Colour.Enabled = comboBox_Parameters.Enabled = checkBox_Enabled.Checked;
            if (checkBox_Enabled.Checked) {
                // When enabled, the limits are editable only if the selected parameter matches the
                // saved one, the same rule as in the parameter handler.
                textBox_Max.Enabled = textBox_Min.Enabled = 
                tempYAxesSettings[tabControl_Traces.SelectedIndex].Parameter == (Parameter)comboBox_Parameters.SelectedItem;
                // The colour swatch is shown only for enabled traces. When it is hidden, the
                // disabled panel_Border placed at the same position shows in its place.
                panel_Colour.Show();
            }
            else {
                textBox_Max.Enabled = textBox_Min.Enabled = false;
                panel_Colour.Hide();
            }
        }
        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            // Only disposing calls release the designer's component container, and the base class
            // then disposes the child controls.
            if (disposing) {
                if (components != null) components.Dispose();
            }
           base.Dispose(disposing);
       }

        /// <summary>
        /// This method is required for Windows Forms designer support.
        /// </summary>
        private void InitializeComponent() {
            this.button_Cancel = new System.Windows.Forms.Button();
            this.button_OK = new System.Windows.Forms.Button();
            this.colorDialog1 = new System.Windows.Forms.ColorDialog();
            this.tabPage4 = new System.Windows.Forms.TabPage();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.panel1 = new System.Windows.Forms.Panel();
            this.groupBox_Parameters = new System.Windows.Forms.GroupBox();
            this.checkBox_Enabled = new System.Windows.Forms.CheckBox();
            this.label_Max = new System.Windows.Forms.Label();
            this.label1_Param = new System.Windows.Forms.Label();
            this.label_Min = new System.Windows.Forms.Label();
            this.textBox_Max = new System.Windows.Forms.TextBox();
            this.textBox_Min = new System.Windows.Forms.TextBox();
            this.comboBox_Parameters = new System.Windows.Forms.ComboBox();
            this.groupBox_Pattern = new System.Windows.Forms.GroupBox();
            this.comboBox_SymbolType = new System.Windows.Forms.ComboBox();
            this.label_SymbolType = new System.Windows.Forms.Label();
            this.label_SymbolSize = new System.Windows.Forms.Label();
            this.label_Colour = new System.Windows.Forms.Label();
            this.numericUpDown_SymbolSize = new System.Windows.Forms.NumericUpDown();
            this.comboBox_DashStyle = new System.Windows.Forms.ComboBox();
            this.label_LineType = new System.Windows.Forms.Label();
            this.label_LineWidth = new System.Windows.Forms.Label();
            this.numericUpDown_LineWidth = new System.Windows.Forms.NumericUpDown();
            this.panel_Colour = new System.Windows.Forms.Panel();
            this.panel_Border = new System.Windows.Forms.Panel();
            this.tabControl_Traces = new System.Windows.Forms.TabControl();
            this.tabPage1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.groupBox_Parameters.SuspendLayout();
            this.groupBox_Pattern.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_SymbolSize)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_LineWidth)).BeginInit();
            this.tabControl_Traces.SuspendLayout();
            this.SuspendLayout();
            // 
            // button_Cancel
            // 
            this.button_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button_Cancel.Location = new System.Drawing.Point(232, 384);
            this.button_Cancel.Name = "button_Cancel";
            this.button_Cancel.Size = new System.Drawing.Size(75, 23);
            this.button_Cancel.TabIndex = 2;
            this.button_Cancel.Text = "Cancel";
            this.button_Cancel.Click += new System.EventHandler(this.button_Cancel_Click);
            // 
            // button_OK
            // 
            this.button_OK.Location = new System.Drawing.Point(152, 384);
            this.button_OK.Name = "button_OK";
            this.button_OK.Size = new System.Drawing.Size(75, 23);
            this.button_OK.TabIndex = 1;
            this.button_OK.Text = "OK";
            this.button_OK.Click += new System.EventHandler(this.button_OK_Click);
            // 
            // tabPage4
            // 
            this.tabPage4.Location = new System.Drawing.Point(4, 22);
            this.tabPage4.Name = "tabPage4";
            this.tabPage4.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage4.Size = new System.Drawing.Size(296, 344);
            this.tabPage4.TabIndex = 3;
            this.tabPage4.Text = "Trace 4";
            this.tabPage4.UseVisualStyleBackColor = true;
            // 
            // tabPage3
            // 
            this.tabPage3.Location = new System.Drawing.Point(4, 22);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage3.Size = new System.Drawing.Size(296, 344);
            this.tabPage3.TabIndex = 2;
            this.tabPage3.Text = "Trace 3";
            this.tabPage3.UseVisualStyleBackColor = true;
            // 
            // tabPage2
            // 
            this.tabPage2.Location = new System.Drawing.Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(296, 344);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Trace 2";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.panel1);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(296, 344);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Trace 1";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.Transparent;
            this.panel1.Controls.Add(this.groupBox_Parameters);
            this.panel1.Controls.Add(this.groupBox_Pattern);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(3, 3);
            this.panel1.Margin = new System.Windows.Forms.Padding(0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(290, 338);
            this.panel1.TabIndex = 0;
            // 
            // groupBox_Parameters
            // 
            this.groupBox_Parameters.Controls.Add(this.checkBox_Enabled);
            this.groupBox_Parameters.Controls.Add(this.label_Max);
            this.groupBox_Parameters.Controls.Add(this.label1_Param);
            this.groupBox_Parameters.Controls.Add(this.label_Min);
            this.groupBox_Parameters.Controls.Add(this.textBox_Max);
            this.groupBox_Parameters.Controls.Add(this.textBox_Min);
            this.groupBox_Parameters.Controls.Add(this.comboBox_Parameters);
            this.groupBox_Parameters.Location = new System.Drawing.Point(8, 8);
            this.groupBox_Parameters.Name = "groupBox_Parameters";
            this.groupBox_Parameters.Size = new System.Drawing.Size(272, 136);
            this.groupBox_Parameters.TabIndex = 0;
            this.groupBox_Parameters.TabStop = false;
            this.groupBox_Parameters.Text = "Parameters";
            // 
            // checkBox_Enabled
            // 
            this.checkBox_Enabled.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.checkBox_Enabled.Location = new System.Drawing.Point(8, 16);
            this.checkBox_Enabled.Name = "checkBox_Enabled";
            this.checkBox_Enabled.Size = new System.Drawing.Size(248, 20);
            this.checkBox_Enabled.TabIndex = 0;
            this.checkBox_Enabled.Text = "Enabled";
            this.checkBox_Enabled.UseVisualStyleBackColor = true;
            this.checkBox_Enabled.CheckStateChanged += new System.EventHandler(this.checkBox_Enabled_CheckStateChanged);
            // 
            // label_Max
            // 
            this.label_Max.Location = new System.Drawing.Point(8, 104);
            this.label_Max.Name = "label_Max";
            this.label_Max.Size = new System.Drawing.Size(96, 20);
            this.label_Max.TabIndex = 5;
            this.label_Max.Text = "Maximum:";
            this.label_Max.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label1_Param
            // 
            this.label1_Param.Location = new System.Drawing.Point(8, 40);
            this.label1_Param.Name = "label1_Param";
            this.label1_Param.Size = new System.Drawing.Size(58, 21);
            this.label1_Param.TabIndex = 1;
            this.label1_Param.Text = "Function";
            this.label1_Param.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label_Min
            // 
            this.label_Min.Location = new System.Drawing.Point(8, 72);
            this.label_Min.Name = "label_Min";
            this.label_Min.Size = new System.Drawing.Size(96, 20);
            this.label_Min.TabIndex = 3;
            this.label_Min.Text = "Minimum:";
            this.label_Min.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // textBox_Max
            // 
            this.textBox_Max.Location = new System.Drawing.Point(136, 104);
            this.textBox_Max.Name = "textBox_Max";
            this.textBox_Max.Size = new System.Drawing.Size(120, 20);
            this.textBox_Max.TabIndex = 6;
            // 
            // textBox_Min
            // 
            this.textBox_Min.Location = new System.Drawing.Point(136, 72);
            this.textBox_Min.Name = "textBox_Min";
            this.textBox_Min.Size = new System.Drawing.Size(120, 20);
            this.textBox_Min.TabIndex = 4;
            // 
            // comboBox_Parameters
            // 
            this.comboBox_Parameters.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_Parameters.DropDownWidth = 174;
            this.comboBox_Parameters.FormattingEnabled = true;
            this.comboBox_Parameters.Location = new System.Drawing.Point(80, 40);
            this.comboBox_Parameters.Name = "comboBox_Parameters";
            this.comboBox_Parameters.Size = new System.Drawing.Size(176, 21);
            this.comboBox_Parameters.TabIndex = 2;
            this.comboBox_Parameters.SelectedIndexChanged += new System.EventHandler(this.comboBox_Parameters_SelectedIndexChanged);
            // 
            // groupBox_Pattern
            // 
            this.groupBox_Pattern.Controls.Add(this.comboBox_SymbolType);
            this.groupBox_Pattern.Controls.Add(this.label_SymbolType);
            this.groupBox_Pattern.Controls.Add(this.label_SymbolSize);
            this.groupBox_Pattern.Controls.Add(this.label_Colour);
            this.groupBox_Pattern.Controls.Add(this.numericUpDown_SymbolSize);
            this.groupBox_Pattern.Controls.Add(this.comboBox_DashStyle);
            this.groupBox_Pattern.Controls.Add(this.label_LineType);
            this.groupBox_Pattern.Controls.Add(this.label_LineWidth);
            this.groupBox_Pattern.Controls.Add(this.numericUpDown_LineWidth);
            this.groupBox_Pattern.Controls.Add(this.panel_Colour);
            this.groupBox_Pattern.Controls.Add(this.panel_Border);
            this.groupBox_Pattern.Location = new System.Drawing.Point(8, 152);
            this.groupBox_Pattern.Name = "groupBox_Pattern";
            this.groupBox_Pattern.Size = new System.Drawing.Size(272, 176);
            this.groupBox_Pattern.TabIndex = 1;
            this.groupBox_Pattern.TabStop = false;
            this.groupBox_Pattern.Text = "Pattern";
            // 
            // comboBox_SymbolType
            // 
            this.comboBox_SymbolType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_SymbolType.FormattingEnabled = true;
            this.comboBox_SymbolType.Location = new System.Drawing.Point(160, 112);
            this.comboBox_SymbolType.Name = "comboBox_SymbolType";
            this.comboBox_SymbolType.Size = new System.Drawing.Size(96, 21);
            this.comboBox_SymbolType.TabIndex = 7;
            // 
            // label_SymbolType
            // 
            this.label_SymbolType.Location = new System.Drawing.Point(8, 112);
            this.label_SymbolType.Name = "label_SymbolType";
            this.label_SymbolType.Size = new System.Drawing.Size(71, 21);
            this.label_SymbolType.TabIndex = 6;
            this.label_SymbolType.Text = "Symbol Type:";
            this.label_SymbolType.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label_SymbolSize
            // 
            this.label_SymbolSize.Location = new System.Drawing.Point(8, 144);
            this.label_SymbolSize.Name = "label_SymbolSize";
            this.label_SymbolSize.Size = new System.Drawing.Size(79, 20);
            this.label_SymbolSize.TabIndex = 8;
            this.label_SymbolSize.Text = "Symbol Size:";
            this.label_SymbolSize.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label_Colour
            // 
            this.label_Colour.Location = new System.Drawing.Point(8, 19);
            this.label_Colour.Name = "label_Colour";
            this.label_Colour.Size = new System.Drawing.Size(40, 20);
            this.label_Colour.TabIndex = 0;
            this.label_Colour.Text = "Colour:";
            this.label_Colour.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // numericUpDown_SymbolSize
            // 
            this.numericUpDown_SymbolSize.Location = new System.Drawing.Point(208, 144);
            this.numericUpDown_SymbolSize.Maximum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.numericUpDown_SymbolSize.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDown_SymbolSize.Name = "numericUpDown_SymbolSize";
            this.numericUpDown_SymbolSize.Size = new System.Drawing.Size(48, 20);
            this.numericUpDown_SymbolSize.TabIndex = 9;
            this.numericUpDown_SymbolSize.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // comboBox_DashStyle
            // 
            this.comboBox_DashStyle.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_DashStyle.FormattingEnabled = true;
            this.comboBox_DashStyle.Location = new System.Drawing.Point(160, 48);
            this.comboBox_DashStyle.Name = "comboBox_DashStyle";
            this.comboBox_DashStyle.Size = new System.Drawing.Size(96, 21);
            this.comboBox_DashStyle.TabIndex = 3;
            // 
            // label_LineType
            // 
            this.label_LineType.Location = new System.Drawing.Point(8, 48);
            this.label_LineType.Name = "label_LineType";
            this.label_LineType.Size = new System.Drawing.Size(57, 21);
            this.label_LineType.TabIndex = 2;
            this.label_LineType.Text = "Line Type:";
            this.label_LineType.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label_LineWidth
            // 
            this.label_LineWidth.Location = new System.Drawing.Point(8, 80);
            this.label_LineWidth.Name = "label_LineWidth";
            this.label_LineWidth.Size = new System.Drawing.Size(76, 20);
            this.label_LineWidth.TabIndex = 4;
            this.label_LineWidth.Text = "Line Width:";
            this.label_LineWidth.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // numericUpDown_LineWidth
            // 
            this.numericUpDown_LineWidth.Location = new System.Drawing.Point(208, 80);
            this.numericUpDown_LineWidth.Maximum = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this.numericUpDown_LineWidth.Name = "numericUpDown_LineWidth";
            this.numericUpDown_LineWidth.Size = new System.Drawing.Size(48, 20);
            this.numericUpDown_LineWidth.TabIndex = 5;
            // 
            // panel_Colour
            // 
            this.panel_Colour.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel_Colour.ForeColor = System.Drawing.Color.Black;
            this.panel_Colour.Location = new System.Drawing.Point(208, 19);
            this.panel_Colour.Name = "panel_Colour";
            this.panel_Colour.Size = new System.Drawing.Size(48, 20);
            this.panel_Colour.TabIndex = 1;
            this.panel_Colour.TabStop = true;
            this.panel_Colour.Click += new System.EventHandler(this.panel_Colour_Click);
            // 
            // panel_Border
            // 
            this.panel_Border.BackColor = System.Drawing.SystemColors.MenuBar;
            this.panel_Border.Enabled = false;
            this.panel_Border.Location = new System.Drawing.Point(208, 19);
            this.panel_Border.Name = "panel_Border";
            this.panel_Border.Size = new System.Drawing.Size(48, 20);
            this.panel_Border.TabIndex = 10;
            // 
            // tabControl_Traces
            // 
            this.tabControl_Traces.Controls.Add(this.tabPage1);
            this.tabControl_Traces.Controls.Add(this.tabPage2);
            this.tabControl_Traces.Controls.Add(this.tabPage3);
            this.tabControl_Traces.Controls.Add(this.tabPage4);
            this.tabControl_Traces.Location = new System.Drawing.Point(8, 8);
            this.tabControl_Traces.Margin = new System.Windows.Forms.Padding(0);
            this.tabControl_Traces.Name = "tabControl_Traces";
            this.tabControl_Traces.SelectedIndex = 0;
            this.tabControl_Traces.Size = new System.Drawing.Size(304, 370);
            this.tabControl_Traces.TabIndex = 0;
            this.tabControl_Traces.Selected += new System.Windows.Forms.TabControlEventHandler(this.tabControl_Traces_Selected);
            this.tabControl_Traces.Deselecting += new System.Windows.Forms.TabControlCancelEventHandler(this.tabControl_Traces_Deselecting);
            // 
            // SetupYAxesDlg
            // 
            this.AcceptButton = this.button_OK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button_Cancel;
            this.ClientSize = new System.Drawing.Size(320, 418);
            this.Controls.Add(this.tabControl_Traces);
            this.Controls.Add(this.button_Cancel);
            this.Controls.Add(this.button_OK);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SetupYAxesDlg";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Trace Setup";
            this.tabPage1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.groupBox_Parameters.ResumeLayout(false);
            this.groupBox_Parameters.PerformLayout();
            this.groupBox_Pattern.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_SymbolSize)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_LineWidth)).EndInit();
            this.tabControl_Traces.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
