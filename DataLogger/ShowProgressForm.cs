/*
 * Shows a progress dialog while one SysalixLogFileIO operation runs on a BackgroundWorker. The
 * caller builds the form with its labels and calls RunWorker with an action and a positional
 * parameter array. DoWork unpacks that array according to the action and stores the returned
 * DLErrorCode. ProgressChanged updates the bar and label on the UI thread. RunWorkerCompleted
 * raises the Notify event for the action, then resets to Idle and closes the form. Closing the
 * form by hand first requests cancellation instead of closing.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace DataLogger
{
    public partial class ShowProgressForm : Form
    {
        /// <summary>
        /// Every action calls into this object from the worker thread, passing it the worker and
        /// event args so it can report progress.
        /// </summary>
        private SysalixLogFileIO sysalixFileIO;
        /// <summary>
        /// Set by RunWorker and read by both DoWork and RunWorkerCompleted, so the operation run
        /// and the event raised always agree.
        /// </summary>
        private DLActionType currentAction;
        private string fileName;
        /// <summary>
        /// Set just before the form closes itself, so FormClosing does not treat that close as a
        /// user cancel request.
        /// </summary>
        private bool programmaticallyClosing;

        public event EventHandler<DLActionDoneEventArgs> NotifyLoadedData;
        public event EventHandler<DLActionDoneEventArgs> NotifyExportedCsv;
        public event EventHandler<DLActionDoneEventArgs> NotifyExportedLog;
        public event EventHandler<DLActionDoneEventArgs> NotifyDoneSetupSdCard;

        /// <summary>
        /// The action label and file name are joined with a space, e.g. "Loading" and "a.log" give
        /// "Loading a.log"; Refresh repaints the labels at once, before any message loop runs.
        /// </summary>
        public ShowProgressForm(SysalixLogFileIO sysalixLogFileIO, string title, string actionLabel, string fileName, string percentLabel)
        {
            InitializeComponent();

            this.sysalixFileIO = sysalixLogFileIO;
            this.Text = title;
            this.label_Action.Text = actionLabel + " " + fileName;
            this.fileName = fileName;
            programmaticallyClosing = false;

            this.label_Action.Refresh();

            this.label_ProgressPercent.Text = percentLabel;
            label_ProgressPercent.Refresh();
        }

        public void UpdateLabel(string label)
        {
            label_ProgressPercent.Text = label;
            label_ProgressPercent.Refresh();
        }

        /// <summary>
        /// The value goes straight into ProgressBar.Value, whose default range is 0 to 100, so a
        /// larger value throws ArgumentOutOfRangeException; 42 with "Reading" shows "Reading 42%".
        /// </summary>
        public void ShowProgress(UInt32 percentageProgressVal, string actionLabel)
        {
            this.progressBar1.Value = (int)percentageProgressVal;

            this.label_ProgressPercent.Text = actionLabel + " " + percentageProgressVal.ToString() + "%";
            this.label_ProgressPercent.Refresh();

            this.progressBar1.Refresh();
        }

        /// <summary>
        /// A call made while the worker is busy is dropped without notice; taskParams reaches
        /// DoWork as e.Argument.
        /// </summary>
        public void RunWorker(DLActionType action, object[] taskParams)
        {
            if (this.backgroundWorker1.IsBusy) return;
            programmaticallyClosing = false;
            currentAction = action;
            this.backgroundWorker1.RunWorkerAsync(taskParams);
        }

        /// <summary>
        /// Runs on the worker thread, so it must not touch controls; progress reaches the UI only
        /// through ReportProgress and ProgressChanged.
        /// </summary>
        private void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;

            switch (currentAction)
            {
                case DLActionType.LoadData:
                    // Expected layout is [bool, UInt32, bool, int[]]; unboxing casts need the
                    // exact boxed type, so a boxed int at index 1 throws InvalidCastException.
                    e.Result = sysalixFileIO.LoadData((bool)((object[])e.Argument)[0],
                                                  (UInt32)((object[])e.Argument)[1],
                                                  (bool)((object[])e.Argument)[2],
                                                  (int[])((object[])e.Argument)[3],
                                                  worker,
                                                  e);
                    break;

                case DLActionType.ExportAsCsv:
                    e.Result = sysalixFileIO.ExportAsCsv((ExportAsCsvSettings)((object[])e.Argument)[0],
                                                     worker,
                                                     e);
                    break;

                case DLActionType.ExportAsLog:
                    e.Result = sysalixFileIO.ExportAsLog(Convert.ToDouble(((object[])e.Argument)[0]), // xMin
                                                     Convert.ToDouble(((object[])e.Argument)[1]), // xMax
                                                     (string) ((object[]) e.Argument)[2], // destFileName
                                                     worker,
                                                     e);
                    break;

                case DLActionType.SetupSdCard:
                    // Index 2 must be a boxed int, which is then narrowed to UInt16; in the
                    // default unchecked context 70000 becomes 4464.
                    e.Result = sysalixFileIO.SetupSdCard((string)((object[])e.Argument)[0], 
                        (int) ((object[]) e.Argument)[1], (UInt16) (Int32) ((object[]) e.Argument)[2],
                        worker,
                        e);
                    break;

                // Nothing is called for Idle or an unknown action; ArgumentError becomes the
                // result.
                default:
                    e.Result = DLErrorCode.ArgumentError;
                    break;
            }

            // Checked only after the operation returns, so a cancel requested at any point marks
            // the run cancelled and its returned result is not reported.
            if (worker.CancellationPending)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// The operations report a percentage and a string UserState; the cast fails if UserState
        /// holds anything else.
        /// </summary>
        private void backgroundWorker1_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            this.ShowProgress((UInt32)e.ProgressPercentage, (string)e.UserState);
        }

        /// <summary>
        /// There are three outcomes. An exception gets a message box and no Notify event. A
        /// cancelled run reports OperationCancelled. Otherwise the stored result is reported. Each
        /// event is invoked without a null check, so the event for the running action needs a
        /// handler.
        /// </summary>
        private void backgroundWorker1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                MessageBox.Show(e.Error.Message, DataLoggerControl.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else if (e.Cancelled)
            {
                switch(currentAction)
                {
                    case DLActionType.LoadData:
                        this.NotifyLoadedData(this, new DLActionDoneEventArgs(DLErrorCode.OperationCancelled));
                        break;
                    case DLActionType.ExportAsCsv:
                        this.NotifyExportedCsv(this, new DLActionDoneEventArgs(DLErrorCode.OperationCancelled));
                        break;
                    case DLActionType.ExportAsLog:
                        this.NotifyExportedLog(this, new DLActionDoneEventArgs(DLErrorCode.OperationCancelled));
                        break;
                    case DLActionType.SetupSdCard:
                        this.NotifyDoneSetupSdCard(this, new DLActionDoneEventArgs(DLErrorCode.OperationCancelled));
                        break;
                }
            }
            else
            {
                // Result is read only on this path; reading it after a cancel or error would
                // throw.
                DLErrorCode errorCode = (DLErrorCode)e.Result;
                switch (currentAction)
                {
                    case DLActionType.LoadData:
                        this.NotifyLoadedData(this, new DLActionDoneEventArgs(errorCode));
                        break;
                    case DLActionType.ExportAsCsv:
                        this.NotifyExportedCsv(this, new DLActionDoneEventArgs(errorCode));
                        break;
                    case DLActionType.ExportAsLog:
                        this.NotifyExportedLog(this, new DLActionDoneEventArgs(errorCode));
                        break;
                    case DLActionType.SetupSdCard:
                        this.NotifyDoneSetupSdCard(this, new DLActionDoneEventArgs(errorCode));
                        break;
                }
            }

            // Resetting to Idle means a later stray DoWork without RunWorker yields ArgumentError.
            currentAction = DLActionType.Idle;

            //Close the progress form
            programmaticallyClosing = true;
            // The flag set just above makes FormClosing let this close through.
            this.Close();
        }

        private void ShowProgressForm_Activated(object sender, EventArgs e)
        {
            this.label_Action.Refresh();
            this.Refresh();
        }

        /// <summary>
        /// A first user close calls CancelAsync and keeps the form open until RunWorkerCompleted
        /// closes it; a second close while cancellation is pending goes through.
        /// </summary>
        private void ShowProgressForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (programmaticallyClosing == true)
            {
                return;
            }

            if (this.backgroundWorker1.CancellationPending == false)
            {
                this.backgroundWorker1.CancelAsync();
                e.Cancel = true;
            }
        }

        /// <summary>
        /// The worker is disposed after the base form's own disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) components.Dispose();
            base.Dispose(disposing);
            this.backgroundWorker1.Dispose();
        }
    }
}
