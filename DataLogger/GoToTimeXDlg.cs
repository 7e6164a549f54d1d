/*
 * Fills From and To with the current range and shows the data's start and stop, all labelled with
 * the selected unit's name and formatted to six significant digits. OK parses both boxes in the
 * current culture and keeps the dialog open on bad input. Only a valid pair sets DialogResult,
 * after which SelMinX and SelMaxX hold the parsed values.
 */
using System;
using System.Windows.Forms;

namespace DataLogger
{
    /// <summary>
    /// Asks for the X range to show, in the selected time unit, next to the data's start and stop.
    /// </summary>
    public class GoToTimeXDlg : Form
    {
        private double selMinX;
        private double selMaxX;
        private System.Windows.Forms.Label label_From;
        private System.Windows.Forms.Label label_To;
        private System.Windows.Forms.TextBox textBox_From;
        private System.Windows.Forms.TextBox textBox_To;
        private System.Windows.Forms.Label label_FromUnit;
        private System.Windows.Forms.Label label_ToUnit;
        private System.Windows.Forms.Label label_DataRange;
        private System.Windows.Forms.Button button_OK;
        private System.Windows.Forms.Button button_Cancel;

        public GoToTimeXDlg(UnitList units, Unit selectedUnit, double min, double max, double start, double stop)
        {
            InitializeComponent();
            textBox_From.Text = min.ToString("G6");
            textBox_To.Text = max.ToString("G6");
            label_FromUnit.Text = label_ToUnit.Text = selectedUnit.Name;
            label_DataRange.Text = "Data from " + start.ToString("G6") + " to " + stop.ToString("G6") + " " + selectedUnit.Name;
        }

        public double SelMinX
        {
            get { return selMinX; }
        }

        public double SelMaxX
        {
            get { return selMaxX; }
        }

        private void button_OK_Click(object sender, EventArgs e)
        {
            // A parse failure puts the focus on the failing box and leaves DialogResult unset, so
            // the form stays open for correction.
            if (!double.TryParse(textBox_From.Text, out selMinX))
            {
                textBox_From.Focus();
                MessageBox.Show("From input unrecognised", DataLoggerControl.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            if (!double.TryParse(textBox_To.Text, out selMaxX))
            {
                textBox_To.Focus();
                MessageBox.Show("To input unrecognised", DataLoggerControl.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // Equal values are rejected too, so an accepted range always has a positive width;
            // From 5 and To 5 fails.
            if (selMinX >= selMaxX)
            {
                MessageBox.Show("To must be greater than From", DataLoggerControl.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // Setting DialogResult closes the modal form; the OK button has no DialogResult of its
            // own, so the checks above can keep it open.
            DialogResult = DialogResult.OK;
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.label_From = new System.Windows.Forms.Label();
            this.label_To = new System.Windows.Forms.Label();
            this.textBox_From = new System.Windows.Forms.TextBox();
            this.textBox_To = new System.Windows.Forms.TextBox();
            this.label_FromUnit = new System.Windows.Forms.Label();
            this.label_ToUnit = new System.Windows.Forms.Label();
            this.label_DataRange = new System.Windows.Forms.Label();
            this.button_OK = new System.Windows.Forms.Button();
            this.button_Cancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label_From
            // 
            this.label_From.AutoSize = true;
            this.label_From.Location = new System.Drawing.Point(12, 15);
            this.label_From.Name = "label_From";
            this.label_From.Text = "From:";
            // 
            // label_To
            // 
            this.label_To.AutoSize = true;
            this.label_To.Location = new System.Drawing.Point(12, 41);
            this.label_To.Name = "label_To";
            this.label_To.Text = "To:";
            // 
            // textBox_From
            // 
            this.textBox_From.Location = new System.Drawing.Point(60, 12);
            this.textBox_From.Name = "textBox_From";
            this.textBox_From.Size = new System.Drawing.Size(100, 20);
            this.textBox_From.TabIndex = 0;
            // 
            // textBox_To
            // 
            this.textBox_To.Location = new System.Drawing.Point(60, 38);
            this.textBox_To.Name = "textBox_To";
            this.textBox_To.Size = new System.Drawing.Size(100, 20);
            this.textBox_To.TabIndex = 1;
            // 
            // label_FromUnit
            // 
            this.label_FromUnit.AutoSize = true;
            this.label_FromUnit.Location = new System.Drawing.Point(166, 15);
            this.label_FromUnit.Name = "label_FromUnit";
            // 
            // label_ToUnit
            // 
            this.label_ToUnit.AutoSize = true;
            this.label_ToUnit.Location = new System.Drawing.Point(166, 41);
            this.label_ToUnit.Name = "label_ToUnit";
            // 
            // label_DataRange
            // 
            this.label_DataRange.AutoSize = true;
            this.label_DataRange.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.label_DataRange.Location = new System.Drawing.Point(12, 67);
            this.label_DataRange.Name = "label_DataRange";
            // 
            // button_OK
            // 
            this.button_OK.Location = new System.Drawing.Point(76, 92);
            this.button_OK.Name = "button_OK";
            this.button_OK.Size = new System.Drawing.Size(75, 23);
            this.button_OK.TabIndex = 2;
            this.button_OK.Text = "OK";
            this.button_OK.UseVisualStyleBackColor = true;
            this.button_OK.Click += new System.EventHandler(this.button_OK_Click);
            // 
            // button_Cancel
            // 
            this.button_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button_Cancel.Location = new System.Drawing.Point(157, 92);
            this.button_Cancel.Name = "button_Cancel";
            this.button_Cancel.Size = new System.Drawing.Size(75, 23);
            this.button_Cancel.TabIndex = 3;
            this.button_Cancel.Text = "Cancel";
            this.button_Cancel.UseVisualStyleBackColor = true;
            // 
            // GoToTimeXDlg
            // 
            this.AcceptButton = this.button_OK;
            this.CancelButton = this.button_Cancel;
            this.ClientSize = new System.Drawing.Size(244, 127);
            this.Controls.Add(this.label_From);
            this.Controls.Add(this.label_To);
            this.Controls.Add(this.textBox_From);
            this.Controls.Add(this.textBox_To);
            this.Controls.Add(this.label_FromUnit);
            this.Controls.Add(this.label_ToUnit);
            this.Controls.Add(this.label_DataRange);
            this.Controls.Add(this.button_OK);
            this.Controls.Add(this.button_Cancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "GoToTimeXDlg";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Go To";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
