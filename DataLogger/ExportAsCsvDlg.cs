/*
 * Shows the export options held in an ExportAsCsvSettings object, lets the user change them, and
 * writes them back when OK is accepted. The constructor builds the controls and then copies the
 * settings into them. That includes filling the checked list with the Parameter objects from
 * origParamList and ticking those already in ParamList. The OK handler checks that a destination
 * and at least one parameter are chosen, then rewrites the settings and closes the dialog. The
 * ItemCheck and All Parameters handlers keep the "All" box and the list in step, and the settings
 * object is edited in place, so the caller sees every change.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;

namespace DataLogger
{
	/// <summary>
	/// Dialog to support Exporting data as CSV File.
	/// </summary>
	public class ExportAsCsvDlg : Form
	{
        /// <summary>
        /// The caller's settings object is held, not a copy, so both Browse and OK change the
        /// object the caller passed in.
        /// </summary>
        private ExportAsCsvSettings expSettings = null;
        /// <summary>
        /// Fixes which items the list holds and their order. setParamsChecked and the All
        /// Parameters loop address list items by position in this list.
        /// </summary>
        private ParameterList origParamList = null;
        private System.Windows.Forms.Button button_OK;
		private System.Windows.Forms.Button button_Cancel;
		private System.Windows.Forms.GroupBox groupBox_Data;
		private System.Windows.Forms.Label label_StopTime;
		private System.Windows.Forms.Label label_StartTime;
		private System.Windows.Forms.RadioButton radioButton_PartSelection;
		private System.Windows.Forms.RadioButton radioButton_WholeSelection;
		private System.Windows.Forms.CheckBox checkBox_IncHeader;
		private System.Windows.Forms.GroupBox groupBox_Include;
		private System.Windows.Forms.Label label_StopTimeVal;
		private System.Windows.Forms.Label label_StartTimeVal;
		private System.Windows.Forms.CheckedListBox checkedListBox_Parameters;
		private System.Windows.Forms.GroupBox groupBox_DestFile;
		private System.Windows.Forms.TextBox textBox_DestFile;
		private System.Windows.Forms.Button button_DestFile;
		private System.Windows.Forms.SaveFileDialog saveFileDialog1;
		private System.Windows.Forms.CheckBox checkBox_AllParams;
		private System.Windows.Forms.GroupBox groupBox_DataPadding;
		private System.Windows.Forms.RadioButton radioButton_PaddingOn;
		private System.Windows.Forms.RadioButton radioButton_PaddingOff;
		private System.Windows.Forms.GroupBox groupBox_Time;
		private System.Windows.Forms.Label label1;
		/// <summary>
		/// Stays null because InitializeComponent creates no components, so Dispose skips it
		/// through its null check.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// InitializeComponent must run first because initialiseExportControls writes to the
		/// controls it creates. Both fields must be set before that call because it reads them.
		/// </summary>
		public ExportAsCsvDlg(ExportAsCsvSettings expSettings, string xTimeUnitsName, ParameterList origParamList)
		{
			InitializeComponent();
            this.expSettings = expSettings;
            this.origParamList = origParamList;
            initialiseExportControls(xTimeUnitsName);
		}
        
        /// <summary>
        /// Initialse all the export related controls & initial & default values.
        /// </summary>
        /// <param name="xTimeUnitsName"></param>
        private void initialiseExportControls(string xTimeUnitsName)
        {
            // update time units from UI
            label_StartTimeVal.Text = expSettings.StartTime.ToString("G5") + " " + xTimeUnitsName;
            // "G5" keeps at most five significant digits. For example, 3600.123 shows as "3600.1"
            // and 123456 shows as "1.2346E+05".
            label_StopTimeVal.Text = expSettings.StopTime.ToString("G5") + " " + xTimeUnitsName;

            // set header option & time interval option.
            radioButton_WholeSelection.Checked = expSettings.WholeTime;
            // Both radio buttons are set explicitly, so the whole-time and part-time choices
            // always stay opposite.
            radioButton_PartSelection.Checked = !expSettings.WholeTime;
            // A new settings object has IncHeader true, so Header starts ticked unless the caller
            // changed it.
            checkBox_IncHeader.Checked = expSettings.IncHeader;

            // set data padding checkboxes.
            radioButton_PaddingOff.Checked = !(expSettings.DataPaddingOn);
            radioButton_PaddingOn.Checked = expSettings.DataPaddingOn;

            // set list of parameters
            // The items are the Parameter objects themselves, not their names, so the OK
            // handler can cast the checked items back to Parameter.
            checkedListBox_Parameters.Items.AddRange(origParamList.ToArray());

            // to set params checked for display
            setParamsChecked();
        }

        /// <summary>
        /// Used to set default params to be exported
        /// </summary>
        private void setParamsChecked()
        {
            // The loop runs over origParamList.Count. That count equals the list item count
            // because the items were added from the same list just before.
            for (int ind = 0; ind < origParamList.Count; ind++)
            {
                // Checked state follows membership in the saved settings, so a reopened dialog
                // shows the previous choice. It relies on list items having the same order and
                // indices as origParamList.
                checkedListBox_Parameters.SetItemChecked(ind, expSettings.ParamList.Contains(origParamList[ind]));
            }
        }

        /// <summary>
        /// Handles OK button. gets all the inputs from UI & update relevant settings.
        /// informs when user has not specified the input properly by correct alert messages.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button_OK_Click(object sender, System.EventArgs e)
        {
            // needs destination file to be selected
            if (textBox_DestFile.Text == string.Empty)
            {
                // The destination box is read-only and is filled only by Browse, not from
                // DestFileName. This check therefore stops OK on each opening until a file is
                // picked.
                MessageBox.Show("Destination file not selected", DataLoggerControl.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // needs one of parameters to be selected
            if (checkedListBox_Parameters.CheckedItems.Count == 0)
            {
                // Both checks run before anything is written, so a rejected OK leaves the settings
                // as they were. The exception is DestFileName, which Browse may already have
                // stored.
                MessageBox.Show("No Data to Export.  Please select the Parameters to export.", DataLoggerControl.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // add the collected settings
            expSettings.ParamList.Clear();
            // CheckedIndices and CheckedItems have the same count. The items are added in list
            // order, which is the order of origParamList.
            for (int ind = 0; ind < checkedListBox_Parameters.CheckedIndices.Count; ind++)
            {
                // ParamList was cleared just above, so the saved choice replaces the old one.
                // Parameters left unchecked are dropped, not kept.
                expSettings.ParamList.Add((Parameter)(checkedListBox_Parameters.CheckedItems[ind]));
            }

            // Only the All button is read. The two time radio buttons share a group box, so
            // Current View being checked means this value is false.
            expSettings.WholeTime = radioButton_WholeSelection.Checked;
            expSettings.IncHeader = checkBox_IncHeader.Checked;
            // set the current data padding options chosen
            expSettings.DataPaddingOn = radioButton_PaddingOn.Checked;
            // Browse has already stored this name. Writing it again keeps DestFileName equal to
            // the shown text at the moment OK is accepted.
            expSettings.DestFileName = textBox_DestFile.Text;

            // Setting DialogResult closes the modal dialog. The returns above leave it open so the
            // user can correct the input.
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Handles the event when File browser-button clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button_DestFile_Click(object sender, EventArgs e)
        {
            // show savefile dialog & take the selected destination file to textbox.
            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                // The file name is stored as soon as it is picked, so it stays in the settings
                // even if the dialog is later cancelled.
                expSettings.DestFileName = textBox_DestFile.Text = saveFileDialog1.FileName;

                // move cursor to end
                textBox_DestFile.SelectionStart = textBox_DestFile.Text.Length;
                // With the caret at the end of the text, ScrollToCaret brings the end of a long
                // path into view in the read-only box.
                textBox_DestFile.SelectionLength = 1;
                textBox_DestFile.ScrollToCaret();
            }
        }

        /// <summary>
        /// Handles the event when individual items clicked
        /// toggles the AllParams checkbox value.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void checkedListBox_Parameters_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            // Only Checked and Unchecked are handled. An Indeterminate new value matches neither
            // branch and leaves the All box alone.
            if (e.NewValue == CheckState.Checked)
            {
                // ItemCheck fires before the check state changes, so CheckedItems does not yet
                // count this item. That is why one is added here. For example, with 4 items and 3
                // checked, checking the last one sets "All".
                if (checkedListBox_Parameters.Items.Count == checkedListBox_Parameters.CheckedItems.Count + 1)
                {
                    // Setting Checked from code does not raise Click, so this does not run the
                    // select-all loop.
                    checkBox_AllParams.Checked = true;
                }
            }
            else if (e.NewValue == CheckState.Unchecked)
            {
                // This is also counted before the change. If every item is still checked, this
                // uncheck breaks the "all" state.
                if (checkedListBox_Parameters.Items.Count == checkedListBox_Parameters.CheckedItems.Count)
                {
                    // For example, with 4 of 4 checked, unchecking one sees a count of 4 here and
                    // clears All. At 3 of 4 the box is already clear.
                    checkBox_AllParams.Checked = false;
                }
            }
        }

        /// <summary>
        /// Handles the event when AllParams checkbox value toggled.
        /// Selects or unselects all the params.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void checkBox_AllParams_Click(object sender, EventArgs e)
        {
            // This uses the Click event, not CheckedChanged, so setting checkBox_AllParams.Checked
            // from the ItemCheck handler never reaches this loop.
            for (int ind = 0; ind < origParamList.Count; ind++)
            {
                // Each SetItemChecked raises ItemCheck, which can set the All checkbox again, but
                // only to the value it already holds.
                checkedListBox_Parameters.SetItemChecked(ind, checkBox_AllParams.Checked);
            }
        }

		/// <summary>
		/// Components are disposed only when disposing is true. The base call then disposes the
		/// form and its child controls.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Wires the handlers: OK and Browse use Click, All Parameters uses Click, and the list
		/// uses ItemCheck. CheckOnClick makes one click toggle an item. Cancel carries
		/// DialogResult.Cancel and is the form's CancelButton, so Cancel or Escape closes without
		/// running the OK handler.
		/// </summary>
		private void InitializeComponent()
		{
            this.button_OK = new System.Windows.Forms.Button();
            this.button_Cancel = new System.Windows.Forms.Button();
            this.groupBox_Data = new System.Windows.Forms.GroupBox();
            this.checkBox_AllParams = new System.Windows.Forms.CheckBox();
            this.checkedListBox_Parameters = new System.Windows.Forms.CheckedListBox();
            this.label_StopTimeVal = new System.Windows.Forms.Label();
            this.label_StartTimeVal = new System.Windows.Forms.Label();
            this.radioButton_PartSelection = new System.Windows.Forms.RadioButton();
            this.radioButton_WholeSelection = new System.Windows.Forms.RadioButton();
            this.label_StopTime = new System.Windows.Forms.Label();
            this.label_StartTime = new System.Windows.Forms.Label();
            this.checkBox_IncHeader = new System.Windows.Forms.CheckBox();
            this.groupBox_Include = new System.Windows.Forms.GroupBox();
            this.groupBox_DestFile = new System.Windows.Forms.GroupBox();
            this.button_DestFile = new System.Windows.Forms.Button();
            this.textBox_DestFile = new System.Windows.Forms.TextBox();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.groupBox_DataPadding = new System.Windows.Forms.GroupBox();
            this.radioButton_PaddingOn = new System.Windows.Forms.RadioButton();
            this.radioButton_PaddingOff = new System.Windows.Forms.RadioButton();
            this.groupBox_Time = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox_Data.SuspendLayout();
            this.groupBox_Include.SuspendLayout();
            this.groupBox_DestFile.SuspendLayout();
            this.groupBox_DataPadding.SuspendLayout();
            this.groupBox_Time.SuspendLayout();
            this.SuspendLayout();
            // 
            // button_OK
            // 
            this.button_OK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_OK.Location = new System.Drawing.Point(408, 367);
            this.button_OK.Name = "button_OK";
            this.button_OK.Size = new System.Drawing.Size(75, 23);
            this.button_OK.TabIndex = 5;
            this.button_OK.Text = "OK";
            this.button_OK.UseVisualStyleBackColor = true;
            this.button_OK.Click += new System.EventHandler(this.button_OK_Click);
            // 
            // button_Cancel
            // 
            this.button_Cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button_Cancel.Location = new System.Drawing.Point(489, 367);
            this.button_Cancel.Name = "button_Cancel";
            this.button_Cancel.Size = new System.Drawing.Size(75, 23);
            this.button_Cancel.TabIndex = 6;
            this.button_Cancel.Text = "Cancel";
            this.button_Cancel.UseVisualStyleBackColor = true;
            // 
            // groupBox_Data
            // 
            this.groupBox_Data.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox_Data.Controls.Add(this.checkBox_AllParams);
            this.groupBox_Data.Controls.Add(this.checkedListBox_Parameters);
            this.groupBox_Data.Location = new System.Drawing.Point(16, 16);
            this.groupBox_Data.Name = "groupBox_Data";
            this.groupBox_Data.Size = new System.Drawing.Size(272, 223);
            this.groupBox_Data.TabIndex = 0;
            this.groupBox_Data.TabStop = false;
            this.groupBox_Data.Text = "Data Parameters";
            // 
            // checkBox_AllParams
            // 
            this.checkBox_AllParams.AutoSize = true;
            this.checkBox_AllParams.Location = new System.Drawing.Point(19, 16);
            this.checkBox_AllParams.Name = "checkBox_AllParams";
            this.checkBox_AllParams.Size = new System.Drawing.Size(93, 17);
            this.checkBox_AllParams.TabIndex = 0;
            this.checkBox_AllParams.Text = "All Parameters";
            this.checkBox_AllParams.UseVisualStyleBackColor = true;
            this.checkBox_AllParams.Click += new System.EventHandler(this.checkBox_AllParams_Click);
            // 
            // checkedListBox_Parameters
            // 
            this.checkedListBox_Parameters.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.checkedListBox_Parameters.CheckOnClick = true;
            this.checkedListBox_Parameters.FormattingEnabled = true;
            this.checkedListBox_Parameters.Location = new System.Drawing.Point(16, 40);
            this.checkedListBox_Parameters.Name = "checkedListBox_Parameters";
            this.checkedListBox_Parameters.Size = new System.Drawing.Size(238, 169);
            this.checkedListBox_Parameters.TabIndex = 1;
            this.checkedListBox_Parameters.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.checkedListBox_Parameters_ItemCheck);
            // 
            // label_StopTimeVal
            // 
            this.label_StopTimeVal.AutoSize = true;
            this.label_StopTimeVal.Location = new System.Drawing.Point(136, 72);
            this.label_StopTimeVal.Name = "label_StopTimeVal";
            this.label_StopTimeVal.Size = new System.Drawing.Size(56, 13);
            this.label_StopTimeVal.TabIndex = 5;
            this.label_StopTimeVal.Text = "3600 secs";
            // 
            // label_StartTimeVal
            // 
            this.label_StartTimeVal.AutoSize = true;
            this.label_StartTimeVal.Location = new System.Drawing.Point(136, 48);
            this.label_StartTimeVal.Name = "label_StartTimeVal";
            this.label_StartTimeVal.Size = new System.Drawing.Size(38, 13);
            this.label_StartTimeVal.TabIndex = 3;
            this.label_StartTimeVal.Text = "0 secs";
            // 
            // radioButton_PartSelection
            // 
            this.radioButton_PartSelection.AutoSize = true;
            this.radioButton_PartSelection.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.radioButton_PartSelection.Location = new System.Drawing.Point(80, 16);
            this.radioButton_PartSelection.Name = "radioButton_PartSelection";
            this.radioButton_PartSelection.Size = new System.Drawing.Size(85, 17);
            this.radioButton_PartSelection.TabIndex = 1;
            this.radioButton_PartSelection.TabStop = true;
            this.radioButton_PartSelection.Text = "Current View";
            this.radioButton_PartSelection.UseVisualStyleBackColor = true;
            // 
            // radioButton_WholeSelection
            // 
            this.radioButton_WholeSelection.AutoSize = true;
            this.radioButton_WholeSelection.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.radioButton_WholeSelection.Location = new System.Drawing.Point(16, 16);
            this.radioButton_WholeSelection.Name = "radioButton_WholeSelection";
            this.radioButton_WholeSelection.Size = new System.Drawing.Size(36, 17);
            this.radioButton_WholeSelection.TabIndex = 0;
            this.radioButton_WholeSelection.TabStop = true;
            this.radioButton_WholeSelection.Text = "All";
            this.radioButton_WholeSelection.UseVisualStyleBackColor = true;
            // 
            // label_StopTime
            // 
            this.label_StopTime.AutoSize = true;
            this.label_StopTime.Location = new System.Drawing.Point(80, 72);
            this.label_StopTime.Name = "label_StopTime";
            this.label_StopTime.Size = new System.Drawing.Size(54, 13);
            this.label_StopTime.TabIndex = 4;
            this.label_StopTime.Text = "Stop time:";
            // 
            // label_StartTime
            // 
            this.label_StartTime.AutoSize = true;
            this.label_StartTime.Location = new System.Drawing.Point(80, 48);
            this.label_StartTime.Name = "label_StartTime";
            this.label_StartTime.Size = new System.Drawing.Size(54, 13);
            this.label_StartTime.TabIndex = 2;
            this.label_StartTime.Text = "Start time:";
            // 
            // checkBox_IncHeader
            // 
            this.checkBox_IncHeader.AutoSize = true;
            this.checkBox_IncHeader.Location = new System.Drawing.Point(16, 16);
            this.checkBox_IncHeader.Name = "checkBox_IncHeader";
            this.checkBox_IncHeader.Size = new System.Drawing.Size(61, 17);
            this.checkBox_IncHeader.TabIndex = 0;
            this.checkBox_IncHeader.Text = "Header";
            this.checkBox_IncHeader.UseVisualStyleBackColor = true;
            // 
            // groupBox_Include
            // 
            this.groupBox_Include.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox_Include.Controls.Add(this.checkBox_IncHeader);
            this.groupBox_Include.Location = new System.Drawing.Point(16, 311);
            this.groupBox_Include.Name = "groupBox_Include";
            this.groupBox_Include.Size = new System.Drawing.Size(272, 44);
            this.groupBox_Include.TabIndex = 3;
            this.groupBox_Include.TabStop = false;
            this.groupBox_Include.Text = "Include";
            // 
            // groupBox_DestFile
            // 
            this.groupBox_DestFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox_DestFile.Controls.Add(this.button_DestFile);
            this.groupBox_DestFile.Controls.Add(this.textBox_DestFile);
            this.groupBox_DestFile.Location = new System.Drawing.Point(16, 247);
            this.groupBox_DestFile.Name = "groupBox_DestFile";
            this.groupBox_DestFile.Size = new System.Drawing.Size(546, 56);
            this.groupBox_DestFile.TabIndex = 2;
            this.groupBox_DestFile.TabStop = false;
            this.groupBox_DestFile.Text = "Destination File";
            // 
            // button_DestFile
            // 
            this.button_DestFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.button_DestFile.Location = new System.Drawing.Point(458, 23);
            this.button_DestFile.Name = "button_DestFile";
            this.button_DestFile.Size = new System.Drawing.Size(74, 22);
            this.button_DestFile.TabIndex = 1;
            this.button_DestFile.Text = "Browse...";
            this.button_DestFile.UseVisualStyleBackColor = true;
            this.button_DestFile.Click += new System.EventHandler(this.button_DestFile_Click);
            // 
            // textBox_DestFile
            // 
            this.textBox_DestFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.textBox_DestFile.Location = new System.Drawing.Point(16, 24);
            this.textBox_DestFile.Name = "textBox_DestFile";
            this.textBox_DestFile.ReadOnly = true;
            this.textBox_DestFile.Size = new System.Drawing.Size(434, 20);
            this.textBox_DestFile.TabIndex = 0;
            // 
            // saveFileDialog1
            // 
            this.saveFileDialog1.DefaultExt = "csv";
            this.saveFileDialog1.Filter = "CSV files (*.csv)|*.csv|All files (*.*)|*.*";
            this.saveFileDialog1.Title = "Select Destination CSV File";
            // 
            // groupBox_DataPadding
            // 
            this.groupBox_DataPadding.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox_DataPadding.Controls.Add(this.radioButton_PaddingOn);
            this.groupBox_DataPadding.Controls.Add(this.radioButton_PaddingOff);
            this.groupBox_DataPadding.Location = new System.Drawing.Point(301, 311);
            this.groupBox_DataPadding.Name = "groupBox_DataPadding";
            this.groupBox_DataPadding.Size = new System.Drawing.Size(261, 44);
            this.groupBox_DataPadding.TabIndex = 4;
            this.groupBox_DataPadding.TabStop = false;
            this.groupBox_DataPadding.Text = "Data Padding";
            // 
            // radioButton_PaddingOn
            // 
            this.radioButton_PaddingOn.AutoSize = true;
            this.radioButton_PaddingOn.Location = new System.Drawing.Point(19, 16);
            this.radioButton_PaddingOn.Name = "radioButton_PaddingOn";
            this.radioButton_PaddingOn.Size = new System.Drawing.Size(39, 17);
            this.radioButton_PaddingOn.TabIndex = 0;
            this.radioButton_PaddingOn.TabStop = true;
            this.radioButton_PaddingOn.Text = "On";
            this.radioButton_PaddingOn.UseVisualStyleBackColor = true;
            // 
            // radioButton_PaddingOff
            // 
            this.radioButton_PaddingOff.AutoSize = true;
            this.radioButton_PaddingOff.Location = new System.Drawing.Point(112, 16);
            this.radioButton_PaddingOff.Name = "radioButton_PaddingOff";
            this.radioButton_PaddingOff.Size = new System.Drawing.Size(39, 17);
            this.radioButton_PaddingOff.TabIndex = 1;
            this.radioButton_PaddingOff.TabStop = true;
            this.radioButton_PaddingOff.Text = "Off";
            this.radioButton_PaddingOff.UseVisualStyleBackColor = true;
            // 
            // groupBox_Time
            // 
            this.groupBox_Time.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox_Time.Controls.Add(this.label_StopTimeVal);
            this.groupBox_Time.Controls.Add(this.label_StartTimeVal);
            this.groupBox_Time.Controls.Add(this.radioButton_PartSelection);
            this.groupBox_Time.Controls.Add(this.radioButton_WholeSelection);
            this.groupBox_Time.Controls.Add(this.label_StopTime);
            this.groupBox_Time.Controls.Add(this.label_StartTime);
            this.groupBox_Time.Location = new System.Drawing.Point(301, 16);
            this.groupBox_Time.Name = "groupBox_Time";
            this.groupBox_Time.Size = new System.Drawing.Size(261, 223);
            this.groupBox_Time.TabIndex = 1;
            this.groupBox_Time.TabStop = false;
            this.groupBox_Time.Text = "Time Duration";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.label1.Location = new System.Drawing.Point(13, 377);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(200, 13);
            this.label1.TabIndex = 7;
            this.label1.Text = "NB: Prints numbers in local region format.";
            // 
            // ExportAsCsvDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button_Cancel;
            this.ClientSize = new System.Drawing.Size(580, 405);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.groupBox_DataPadding);
            this.Controls.Add(this.groupBox_Include);
            this.Controls.Add(this.groupBox_Time);
            this.Controls.Add(this.groupBox_DestFile);
            this.Controls.Add(this.groupBox_Data);
            this.Controls.Add(this.button_Cancel);
            this.Controls.Add(this.button_OK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ExportAsCsvDlg";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Export Data as CSV File";
            this.groupBox_Data.ResumeLayout(false);
            this.groupBox_Data.PerformLayout();
            this.groupBox_Include.ResumeLayout(false);
            this.groupBox_Include.PerformLayout();
            this.groupBox_DestFile.ResumeLayout(false);
            this.groupBox_DestFile.PerformLayout();
            this.groupBox_DataPadding.ResumeLayout(false);
            this.groupBox_DataPadding.PerformLayout();
            this.groupBox_Time.ResumeLayout(false);
            this.groupBox_Time.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
		}
		#endregion
	}

    /// <summary>
    /// Export options
    /// </summary>
    public class ExportAsCsvSettings
    {
        /// <summary>
        /// The dialog only shows StartTime and StopTime in the time labels and never changes them.
        /// The caller sets them before opening.
        /// </summary>
        private double startTime;
        public double StartTime
        {
            get { return startTime; }
            set { startTime = value; }
        }

        private double stopTime;
        public double StopTime
        {
            get { return stopTime; }
            set { stopTime = value; }
        }

        /// <summary>
        /// ParamList starts empty and is never null unless a caller assigns null. In that case
        /// setParamsChecked would fail.
        /// </summary>
        private ParameterList paramList = new ParameterList();
        public ParameterList ParamList
        {
            get { return paramList; }
            set { paramList = value; }
        }

        /// <summary>
        /// Defaults to false, so a new settings object opens with Current View selected rather than
        /// All.
        /// </summary>
        private bool wholeTime;
        public bool WholeTime
        {
            get { return wholeTime; }
            set { wholeTime = value; }
        }

        /// <summary>
        /// DestFileName starts empty, which matches the empty-text check in the OK handler.
        /// </summary>
        private string destFileName = string.Empty;
        public string DestFileName
        {
            get { return destFileName; }
            set { destFileName = value; }
        }

        /// <summary>
        /// Defaults to true, unlike the other flags, so a new export includes the header row option
        /// ticked.
        /// </summary>
        private bool incHeader = true;
        public bool IncHeader
        {
            get { return incHeader; }
            set { incHeader = value; }
        }

        /// <summary>
        /// Defaults to false, so a new settings object opens with padding Off selected.
        /// </summary>
        private bool dataPaddingOn;
        public bool DataPaddingOn
        {
            get { return dataPaddingOn; }
            set { dataPaddingOn = value; }
        }
    }
}
