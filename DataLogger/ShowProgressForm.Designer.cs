namespace DataLogger
{
    partial class ShowProgressForm
    {
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.label_Action = new System.Windows.Forms.Label();
            this.label_ProgressPercent = new System.Windows.Forms.Label();
            this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
            this.SuspendLayout();
            // 
            // progressBar1
            // 
            this.progressBar1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.progressBar1.Location = new System.Drawing.Point(16, 81);
            this.progressBar1.MarqueeAnimationSpeed = 0;
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(464, 24);
            this.progressBar1.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.progressBar1.TabIndex = 0;
            // 
            // label_Action
            // 
            this.label_Action.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label_Action.AutoEllipsis = true;
            this.label_Action.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label_Action.Location = new System.Drawing.Point(16, 8);
            this.label_Action.Name = "label_Action";
            this.label_Action.Size = new System.Drawing.Size(464, 48);
            this.label_Action.TabIndex = 1;
            this.label_Action.Text = "Please wait...";
            // 
            // label_ProgressPercent
            // 
            this.label_ProgressPercent.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label_ProgressPercent.AutoSize = true;
            this.label_ProgressPercent.Location = new System.Drawing.Point(16, 55);
            this.label_ProgressPercent.Name = "label_ProgressPercent";
            this.label_ProgressPercent.Size = new System.Drawing.Size(21, 13);
            this.label_ProgressPercent.TabIndex = 3;
            this.label_ProgressPercent.Text = "0%";
            // 
            // backgroundWorker1
            // 
            this.backgroundWorker1.WorkerReportsProgress = true;
            this.backgroundWorker1.WorkerSupportsCancellation = true;
            this.backgroundWorker1.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker1_DoWork);
            this.backgroundWorker1.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorker1_RunWorkerCompleted);
            this.backgroundWorker1.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.backgroundWorker1_ProgressChanged);
            // 
            // ShowProgressForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(497, 121);
            this.Controls.Add(this.label_ProgressPercent);
            this.Controls.Add(this.label_Action);
            this.Controls.Add(this.progressBar1);
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(1024, 185);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(505, 155);
            this.Name = "ShowProgressForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Activated += new System.EventHandler(this.ShowProgressForm_Activated);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ShowProgressForm_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.Label label_Action;
        private System.Windows.Forms.Label label_ProgressPercent;
        private System.ComponentModel.BackgroundWorker backgroundWorker1;
    }
}
