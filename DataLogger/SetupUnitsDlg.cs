/*
 * Builds a label and drop-down row at runtime for each distinct unit group, then sizes the group
 * box and form to fit. shownUnitLists and unitComboBoxes are filled in step, so index i of one
 * belongs to index i of the other. The OK handler depends on that pairing to write each changed
 * choice back to its group.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace DataLogger
{
    /// <summary>
    /// Chooses the X time unit and the selected unit of each unit group that a parameter uses. On
    /// OK the changed groups get their new SelectedUnit and bit i of UnitListsChangedMask is set
    /// for unitLists[i]; the caller applies XAxisUnit itself.
    /// </summary>
    public class SetupUnitsDlg : Form
    {
        /// <summary>
        /// The caller's full list of groups, used only to find each group's bit position.
        /// </summary>
        private List<UnitList> unitLists;
        private List<UnitList> shownUnitLists = new List<UnitList>();
        private List<ComboBox> unitComboBoxes = new List<ComboBox>();
        private int unitListsChangedMask;
        private System.Windows.Forms.Label label_XAxisUnit;
        private System.Windows.Forms.ComboBox comboBox_XAxisUnit;
        private System.Windows.Forms.GroupBox groupBox_YUnits;
        private System.Windows.Forms.Button button_OK;
        private System.Windows.Forms.Button button_Cancel;

        public SetupUnitsDlg(UnitList xTimeUnits, ParameterList paramList, List<UnitList> unitLists)
        {
            InitializeComponent();
            this.unitLists = unitLists;

            comboBox_XAxisUnit.Items.AddRange(xTimeUnits.ToArray());
            comboBox_XAxisUnit.SelectedItem = xTimeUnits.SelectedUnit;

            // One row for each unit group in use, in the order of the parameters
            foreach (Parameter p in paramList)
            {
                // A parameter without a group adds no row, and a group shared by several
                // parameters gets a row only once.
                if (p.UnitList == null || shownUnitLists.Contains(p.UnitList))
                    continue;

                // Rows are 27 pixels apart: row 2 puts its label at y 79 and its combo box at y
                // 76.
                int row = shownUnitLists.Count;
                Label label = new Label();
                label.AutoSize = true;
                label.Location = new System.Drawing.Point(12, 25 + row * 27);
                label.Name = "label_UnitGroup" + row;
                label.Text = p.UnitList.Name + ":";
                ComboBox comboBox = new ComboBox();
                comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
                comboBox.Location = new System.Drawing.Point(110, 22 + row * 27);
                comboBox.Name = "comboBox_UnitGroup" + row;
                comboBox.Size = new System.Drawing.Size(100, 21);
                comboBox.Items.AddRange(p.UnitList.ToArray());
                comboBox.SelectedItem = p.UnitList.SelectedUnit;
                groupBox_YUnits.Controls.Add(label);
                groupBox_YUnits.Controls.Add(comboBox);
                shownUnitLists.Add(p.UnitList);
                unitComboBoxes.Add(comboBox);
            }
            // 30 pixels plus 27 per row, then 45 pixels below the box for the buttons, which are
            // anchored to the bottom and so move as the form grows.
            groupBox_YUnits.Height = 30 + shownUnitLists.Count * 27;
            this.ClientSize = new System.Drawing.Size(this.ClientSize.Width, groupBox_YUnits.Bottom + 45);
        }

        public Unit XAxisUnit
        {
            // Null when no item is selected.
            get { return (Unit)comboBox_XAxisUnit.SelectedItem; }
        }

        public int UnitListsChangedMask
        {
            get { return unitListsChangedMask; }
        }

        private void button_OK_Click(object sender, EventArgs e)
        {
            unitListsChangedMask = 0;
            for (int i = 0; i < shownUnitLists.Count; i++)
            {
                Unit unit = (Unit)unitComboBoxes[i].SelectedItem;
                // Null selections and unchanged choices are skipped, so only changed groups set a
                // bit.
                if (unit != null && unit != shownUnitLists[i].SelectedUnit)
                {
                    shownUnitLists[i].SelectedUnit = unit;
                    // A change to unitLists[3] sets bit 3, value 8.
                    unitListsChangedMask |= 1 << unitLists.IndexOf(shownUnitLists[i]);
                }
            }
            DialogResult = DialogResult.OK;
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.label_XAxisUnit = new System.Windows.Forms.Label();
            this.comboBox_XAxisUnit = new System.Windows.Forms.ComboBox();
            this.groupBox_YUnits = new System.Windows.Forms.GroupBox();
            this.button_OK = new System.Windows.Forms.Button();
            this.button_Cancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label_XAxisUnit
            // 
            this.label_XAxisUnit.AutoSize = true;
            this.label_XAxisUnit.Location = new System.Drawing.Point(24, 15);
            this.label_XAxisUnit.Name = "label_XAxisUnit";
            this.label_XAxisUnit.Text = "Time (X axis):";
            // 
            // comboBox_XAxisUnit
            // 
            this.comboBox_XAxisUnit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_XAxisUnit.Location = new System.Drawing.Point(122, 12);
            this.comboBox_XAxisUnit.Name = "comboBox_XAxisUnit";
            this.comboBox_XAxisUnit.Size = new System.Drawing.Size(100, 21);
            this.comboBox_XAxisUnit.TabIndex = 0;
            // 
            // groupBox_YUnits
            // 
            this.groupBox_YUnits.Location = new System.Drawing.Point(12, 44);
            this.groupBox_YUnits.Name = "groupBox_YUnits";
            this.groupBox_YUnits.Size = new System.Drawing.Size(226, 57);
            this.groupBox_YUnits.TabIndex = 1;
            this.groupBox_YUnits.TabStop = false;
            this.groupBox_YUnits.Text = "Parameter units";
            // 
            // button_OK
            // 
            this.button_OK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_OK.Location = new System.Drawing.Point(82, 113);
            this.button_OK.Name = "button_OK";
            this.button_OK.Size = new System.Drawing.Size(75, 23);
            this.button_OK.TabIndex = 2;
            this.button_OK.Text = "OK";
            this.button_OK.UseVisualStyleBackColor = true;
            this.button_OK.Click += new System.EventHandler(this.button_OK_Click);
            // 
            // button_Cancel
            // 
            this.button_Cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button_Cancel.Location = new System.Drawing.Point(163, 113);
            this.button_Cancel.Name = "button_Cancel";
            this.button_Cancel.Size = new System.Drawing.Size(75, 23);
            this.button_Cancel.TabIndex = 3;
            this.button_Cancel.Text = "Cancel";
            this.button_Cancel.UseVisualStyleBackColor = true;
            // 
            // SetupUnitsDlg
            // 
            this.AcceptButton = this.button_OK;
            this.CancelButton = this.button_Cancel;
            this.ClientSize = new System.Drawing.Size(250, 148);
            this.Controls.Add(this.label_XAxisUnit);
            this.Controls.Add(this.comboBox_XAxisUnit);
            this.Controls.Add(this.groupBox_YUnits);
            this.Controls.Add(this.button_OK);
            this.Controls.Add(this.button_Cancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SetupUnitsDlg";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Units";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
