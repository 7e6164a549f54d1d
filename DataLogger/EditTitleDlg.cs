/*
 * Puts the current title in an editable box; the Default button overwrites it with the title
 * passed at construction, and OK or Cancel close the form through their DialogResult settings,
 * with no click handler of their own.
 */
using System;
using System.Windows.Forms;

namespace DataLogger
{
    /// <summary>
    /// Edits the graph title; the Default button puts the default title back.
    /// </summary>
    public class EditTitleDlg : Form
    {
        private string defaultTitle;
        private System.Windows.Forms.TextBox textBox_Title;
        private System.Windows.Forms.Button button_Default;
        private System.Windows.Forms.Button button_OK;
        private System.Windows.Forms.Button button_Cancel;

        public EditTitleDlg(string defaultTitle, string currentTitle)
        {
            InitializeComponent();
            this.defaultTitle = defaultTitle;
            textBox_Title.Text = currentTitle;
        }

        public string NewTitle
        {
            // Read straight from the text box, so it holds any edits even after Cancel and is only
            // meaningful when the dialog returned OK.
            get { return textBox_Title.Text; }
        }

        private void button_Default_Click(object sender, EventArgs e)
        {
            textBox_Title.Text = defaultTitle;
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.textBox_Title = new System.Windows.Forms.TextBox();
            this.button_Default = new System.Windows.Forms.Button();
            this.button_OK = new System.Windows.Forms.Button();
            this.button_Cancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // textBox_Title
            // 
            this.textBox_Title.Location = new System.Drawing.Point(12, 12);
            this.textBox_Title.Name = "textBox_Title";
            this.textBox_Title.Size = new System.Drawing.Size(400, 20);
            this.textBox_Title.TabIndex = 0;
            // 
            // button_Default
            // 
            this.button_Default.Location = new System.Drawing.Point(12, 44);
            this.button_Default.Name = "button_Default";
            this.button_Default.Size = new System.Drawing.Size(75, 23);
            this.button_Default.TabIndex = 1;
            this.button_Default.Text = "Default";
            this.button_Default.UseVisualStyleBackColor = true;
            this.button_Default.Click += new System.EventHandler(this.button_Default_Click);
            // 
            // button_OK
            // 
            this.button_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button_OK.Location = new System.Drawing.Point(256, 44);
            this.button_OK.Name = "button_OK";
            this.button_OK.Size = new System.Drawing.Size(75, 23);
            this.button_OK.TabIndex = 2;
            this.button_OK.Text = "OK";
            this.button_OK.UseVisualStyleBackColor = true;
            // 
            // button_Cancel
            // 
            this.button_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button_Cancel.Location = new System.Drawing.Point(337, 44);
            this.button_Cancel.Name = "button_Cancel";
            this.button_Cancel.Size = new System.Drawing.Size(75, 23);
            this.button_Cancel.TabIndex = 3;
            this.button_Cancel.Text = "Cancel";
            this.button_Cancel.UseVisualStyleBackColor = true;
            // 
            // EditTitleDlg
            // 
            this.AcceptButton = this.button_OK;
            this.CancelButton = this.button_Cancel;
            this.ClientSize = new System.Drawing.Size(424, 79);
            this.Controls.Add(this.textBox_Title);
            this.Controls.Add(this.button_Default);
            this.Controls.Add(this.button_OK);
            this.Controls.Add(this.button_Cancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EditTitleDlg";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Graph Title";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
