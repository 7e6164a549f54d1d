/*
 * Builds the main window around a DataLoggerControl, with menus wired to its jobs, and runs a live
 * log from the first adapter the driver reports. Starting a log opens the driver and takes the
 * first adapter. It then reads the converter's identity objects one at a time by acyclic requests,
 * each completed request sending the next. If the adapter is not yet logged in, the first read
 * waits for the login event. Once all identities are in, it creates a new log, starts logging and
 * receiving, and packs each batch of received telegrams into sectors for the control. converterIds
 * is the shared state: its count selects the next object and tells the login handler whether
 * reading has begun. Closing stops receiving while the save prompt is open, restarts it if closing
 * is cancelled, and closes the driver.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using DataLogger;
using Jaldeto.BSysalixComs;

namespace DataLoggerApp
{
    /// <summary>
    /// The main window: DataLoggerControl with a menu of its jobs, fed while logging by the first
    /// SYSALIX adapter that the driver finds.
    /// </summary>
    public class MainForm : Form
    {
        // Acyclic objects of the converter: CG number, electronic and sensor serial numbers
        private const byte READ_REQUEST = 0x01;
        /// <summary>
        /// The order is relied on when logging starts: entry 0 becomes the number passed to New,
        /// entry 1 is read as a UInt32 electronic serial number, and entry 2 is stored as the
        /// sensor serial bytes.
        /// </summary>
        private static readonly ushort[] converterIdObjects = { 0x0010, 0x0011, 0x0012 };

        private SysalixAdapter adapter;
        private AdapterInfoStruct adapterInfo;
        private DataSectorPacker packer;
        /// <summary>
        /// Its count is the index into converterIdObjects of the next object to request, so it also
        /// records how far the identity reads have got.
        /// </summary>
        private List<byte[]> converterIds = new List<byte[]>();
        private DataLoggerControl dataLoggerControl1;
        private MenuStrip menuStrip1;

        public MainForm()
        {
            InitializeComponent();

            // The driver is not opened here; that happens when the form is shown or when logging
            // starts.
            adapter = new SysalixAdapter();
            adapter.SelectAdapterCompleted += adapter_SelectAdapterCompleted;
            adapter.AdapterLoggedIn += adapter_AdapterLoggedIn;
            adapter.AcyclicRequestCompleted += adapter_AcyclicRequestCompleted;
            adapter.TelegramsReceived += adapter_TelegramsReceived;
        }

        #region Menu

        private void newLog()
        {
            List<ConverterType> types = dataLoggerControl1.ConverterTypes;
            string[] names = new string[types.Count];
            for (int i = 0; i < types.Count; i++)
                names[i] = types[i].ConverterName + " (CG" + Encoding.UTF8.GetString(types[i].CgNoDigits3And4) + ")";

            SelectConverterTypeForm form = new SelectConverterTypeForm(names);
            // A dialog closed with OK but with no selection (index below zero) leaves the current
            // log unchanged.
            if (form.ShowDialog(this) != DialogResult.OK || form.SelectedCgNoIndex < 0)
                return;

            byte[] digits = types[form.SelectedCgNoIndex].CgNoDigits3And4;
            // The two chosen digits are followed by six zeros, so for '2','1' the number passed is
            // "CG21000000".
            dataLoggerControl1.New(Encoding.ASCII.GetBytes("CG" + Encoding.ASCII.GetString(digits) + "000000"), false);
        }

        private void startLogging()
        {
            if (dataLoggerControl1.DLState == DataLoggerState.Logging)
                return;
            try
            {
                // openAdapter may throw IncompatibleSysalixDrvException, which the catch below
                // turns into a message.
                if (!openAdapter())
                {
                    showMessage("No SYSALIX adapter found.");
                    return;
                }
                // Clearing restarts the identity reads at the first object, because the next
                // request is chosen by the list's count.
                converterIds.Clear();
                // An adapter that is already logged in raises no further login event, so the reads
                // start here; otherwise SelectAdapter is called and adapter_AdapterLoggedIn starts
                // them.
                if (adapter.IsAdapterLoggedIn)
                    readNextConverterId();
                else
                    adapter.SelectAdapter(0, 0, adapterInfo.type, adapterInfo.usbNo);
            }
            catch (IncompatibleSysalixDrvException)
            {
                showMessage("The SYSALIX driver (BasicSYSALIX) is missing or incompatible.");
            }
        }

        private void stopLogging()
        {
            if (dataLoggerControl1.DLState != DataLoggerState.Logging)
                return;
            // Receiving stops before the control leaves the logging state;
            // adapter_TelegramsReceived also drops any batch that arrives after the state has
            // changed.
            adapter.StopReceive();
            dataLoggerControl1.StopLogging();
        }

        #endregion

        #region Adapter

        /// <summary>
        /// Opens the driver once and takes the first adapter; false when there is none.
        /// </summary>
        private bool openAdapter()
        {
            if (!adapter.IsSysalixDrvOpen)
                adapter.OpenSysalixDrv();
            AdapterInfoStruct[] infos = adapter.GetAdapterInfos();
            if (infos.Length == 0)
                return false;
            // Only the first adapter is used. Its USB number goes to the control at once, because
            // the control names the temporary logging file after the adapter.
            adapterInfo = infos[0];
            dataLoggerControl1.AdapterUsbNo = adapterInfo.usbNo;
            return true;
        }

        private void readNextConverterId()
        {
            AcyclicTelegram at = new AcyclicTelegram();
            at.ControlByte = READ_REQUEST;
            // With two identities already read, this requests object 0x0012.
            at.ObjectNumber = converterIdObjects[converterIds.Count];
            adapter.SendAcyclicRequest(at);
        }

        private void adapter_SelectAdapterCompleted(object sender, SelectAdapterCompletedEventArgs e)
        {
            // Only a failure is reported; on success the reads begin when the adapter logs in.
            if (e.Result != SelectAdapterResult.Successful)
                showMessage("The SYSALIX adapter could not be selected: " + e.Result + ".");
        }

        private void adapter_AdapterLoggedIn(object sender, EventArgs e)
        {
            // The count check keeps a login event during a running read sequence from sending a
            // second request for the same object.
            if (converterIds.Count == 0)
                readNextConverterId();
        }

        private void adapter_AcyclicRequestCompleted(object sender, AcyclicRequestCompletedEventArgs e)
        {
            // A failed request ends the sequence; the partial identities stay in the list until
            // the next start clears it.
            if (e.Result != AcyclicRequestResult.ResponseOK)
            {
                showMessage("The converter did not answer the request for its identity: " + e.Result + ".");
                return;
            }

            AcyclicTelegram at = new AcyclicTelegram();
            adapter.ReadAcyclicResponse(at);
            converterIds.Add(at.Data);
            if (converterIds.Count < converterIdObjects.Length)
            {
                readNextConverterId();
                return;
            }

            // If New or StartLogging fails, the handler returns without starting to receive.
            if (dataLoggerControl1.New(converterIds[0], false) != DLErrorCode.NoError)
                return;
            // This takes the first four bytes of the response in machine byte order, and throws if
            // the response is shorter than four bytes.
            dataLoggerControl1.ElectronicSerialNo = BitConverter.ToUInt32(converterIds[1], 0);
            dataLoggerControl1.SensorSerialNo = converterIds[2];
            dataLoggerControl1.AdapterUsbNo = adapterInfo.usbNo;
            if (dataLoggerControl1.StartLogging() != DLErrorCode.NoError)
                return;
            // A new packer numbers its sectors from zero, so each log starts its sector numbering
            // again.
            packer = new DataSectorPacker();
            adapter.StartReceive();
        }

        private void adapter_TelegramsReceived(object sender, TelegramsReceivedEventArgs e)
        {
            if (dataLoggerControl1.DLState != DataLoggerState.Logging)
                return;
            foreach (Jaldeto.BasicSYSALIX.SysalixTelegram t in e.Telegrams)
                packer.Add(t.timeStamp, (byte)t.type, (ushort)t.objectNo, t.Data);
            // TakeSectors also closes the partly filled sector, so every batch is handed over
            // whole and nothing carries over to the next batch.
            foreach (byte[] sector in packer.TakeSectors())
                dataLoggerControl1.AddDataSector(sector);
            dataLoggerControl1.UpdateGraph();
        }

        #endregion

        private void showMessage(string text)
        {
            MessageBox.Show(text, DataLoggerControl.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        private void MainForm_Shown(object sender, EventArgs e)
        {
            // Under Mono a child window hidden while its parent loads (the control hides its graph
            // until there is one to draw) is never mapped again unless it is added anew.
            Control graph = dataLoggerControl1.Controls[0];
            dataLoggerControl1.Controls.Remove(graph);
            dataLoggerControl1.Controls.Add(graph);
            // Mono sends the mouse wheel to the focused control and does not focus the graph when
            // it is clicked, so once a dialog has taken the focus the wheel would zoom no more.
            graph.MouseEnter += delegate { graph.Focus(); };

            // The temporary logging file is named after the adapter, so it is looked for once the
            // adapter is known.
            try
            {
                // A missing or incompatible driver is ignored here, and recovery still runs,
                // without an adapter number set.
                openAdapter();
            }
            catch (IncompatibleSysalixDrvException)
            {
            }
            dataLoggerControl1.RecoverPrevData();
        }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            DataLoggerState state = dataLoggerControl1.DLState;
            // The save prompt appears only for an unsaved loaded file or a running log.
            if ((state == DataLoggerState.FileLoaded || state == DataLoggerState.Logging) && !dataLoggerControl1.FileSaved)
            {
                // Receiving is paused while the modal prompt is open, so no sectors are added
                // meanwhile; it resumes only if the user cancels the close.
                if (state == DataLoggerState.Logging)
                    adapter.StopReceive();
                if (!dataLoggerControl1.PromptSaveAndContinue())
                {
                    if (state == DataLoggerState.Logging)
                        adapter.StartReceive();
                    e.Cancel = true;
                    return;
                }
            }
            // The closing check keeps the driver from being closed a second time while it is
            // already shutting down.
            if (adapter.IsSysalixDrvOpen && !adapter.IsSysalixDrvClosing)
                adapter.CloseSysalixDrv();
        }

        private ToolStripMenuItem menuItem(string text, Action job)
        {
            ToolStripMenuItem item = new ToolStripMenuItem(text);
            // The text is stripped of '&', spaces and dots, so "Export &CSV..." gives
            // "toolStripMenuItem_ExportCSV", the name tests can look the item up by.
            item.Name = "toolStripMenuItem_" + text.Replace("&", "").Replace(" ", "").Replace(".", "");
            item.Click += delegate { job(); };
            return item;
        }

        private void InitializeComponent()
        {
            this.dataLoggerControl1 = new DataLogger.DataLoggerControl();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            ToolStripMenuItem file = new ToolStripMenuItem("&File");
            file.DropDownItems.AddRange(new ToolStripItem[] {
                menuItem("&New...", newLog),
                menuItem("&Open...", delegate { dataLoggerControl1.LoadData(); }),
                menuItem("&Save", dataLoggerControl1.Save),
                menuItem("Export &CSV...", dataLoggerControl1.ExportAsCsv),
                menuItem("Export &Log...", delegate { dataLoggerControl1.ExportAsLog(); }),
                menuItem("Set Up SD &Card...", delegate { dataLoggerControl1.SetupSdCard(); }),
                new ToolStripSeparator(),
                menuItem("E&xit", Close) });
            ToolStripMenuItem view = new ToolStripMenuItem("&View");
            view.DropDownItems.AddRange(new ToolStripItem[] {
                menuItem("&Y Axes...", dataLoggerControl1.SetupYAxes),
                menuItem("&Units...", dataLoggerControl1.SetupUnits),
                menuItem("&Title...", dataLoggerControl1.EditTitle),
                menuItem("Auto Scale &All", dataLoggerControl1.AutoScaleAllTraces),
                menuItem("Auto Scale &X", dataLoggerControl1.AutoScaleXAxis),
                menuItem("&Go To...", dataLoggerControl1.GoToTimeX) });
            ToolStripMenuItem logging = new ToolStripMenuItem("&Logging");
            logging.DropDownItems.AddRange(new ToolStripItem[] {
                menuItem("&Start Logging", startLogging),
                menuItem("S&top Logging", stopLogging) });
            this.menuStrip1.Items.AddRange(new ToolStripItem[] { file, view, logging });
            this.menuStrip1.Name = "menuStrip1";
            // 
            // dataLoggerControl1
            // 
            this.dataLoggerControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataLoggerControl1.Name = "dataLoggerControl1";
            // 
            // MainForm
            // 
            this.ClientSize = new System.Drawing.Size(900, 600);
            this.Controls.Add(this.dataLoggerControl1);
            this.Controls.Add(this.menuStrip1);
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "MainForm";
            this.Text = "SYSALIX Data Logger";
            this.Shown += new System.EventHandler(this.MainForm_Shown);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
