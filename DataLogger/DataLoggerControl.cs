/*
 * Plots up to four logged traces against time on a ZedGraph pane, either as live data arrives
 * during logging or from a saved log file, and runs the dialogs for loading, saving, exporting and
 * setting up axes and units. The control moves through DataLoggerState values: NoGraph after Load,
 * ReadyToLog after New, Logging after StartLogging, and FileLoaded after StopLogging, a save or a
 * completed load. Long jobs such as loading, CSV or log export and SD card set-up go through a
 * ShowProgressForm, and its completion events update this control and are passed on to the host
 * through the public events. fileIO.Lfi holds the shared state: the point lists bound to the
 * curves, the converter type with each trace's Y axis settings, the time units and the data time
 * range. Changes to the X range usually go through setDataBounds, which refilters each point list
 * for the visible range and chart width before the graph is redrawn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using ZedGraph;
using System.IO;
using System.Reflection;
using System.Drawing.Drawing2D;
using System.ComponentModel.Design;
using System.ComponentModel;
using System.Diagnostics;

namespace DataLogger
{
    public partial class DataLoggerControl : UserControl
    {
        /// <summary>
        /// Title for every message box this control shows, taken from the application's product
        /// name.
        /// </summary>
        public static readonly string MessageBoxTitle = Application.ProductName;
        /// <summary>
        /// Length of a CG number: New requires at least this many bytes, isCgValid requires exactly
        /// this many, and initZedGraphControl allocates the stored number with it.
        /// </summary>
        public const int CG_NUMBER_DIGITS = 10;
        /// <summary>
        /// Number of traces, curves and Y axes; the loops over curves and settings arrays expect
        /// each to hold at least this many entries.
        /// </summary>
        public const int MAX_TRACES = 4;
        /// <summary>
        /// Bits 0 to 3 set, one per trace, so trace i is selected by 1 &lt;&lt; i and this mask
        /// selects all four.
        /// </summary>
        public const uint ALL_TRACES_MASK = 15u;
        public const int SECTOR_SIZE = 512;
        public const int SIZEOF_CRC16 = 2;

        private System.ComponentModel.IContainer components;
        private ZedGraph.ZedGraphControl zg1;
        private SaveFileDialog saveFileDialog_LogData;
        private OpenFileDialog openFileDialog_LogData;
        /// <summary>
        /// Fraction of the view width kept to the left of the latest point when the graph
        /// auto-scrolls, so the newest data sits halfway across.
        /// </summary>
        private const double AUTOSCROLL_FRACTION = 0.5;
        /// <summary>
        /// Fraction of the view width added past the last data time when setting the scroll limit,
        /// leaving room at the right end while logging.
        /// </summary>
        private const double GRAPH_END_MARGIN = 0.1;
        private ToolStripMenuItem toolStripMenuItem_AutoScale;
        private ToolStripMenuItem toolStripMenuItem_AutoScale_All;
        private ToolStripMenuItem toolStripMenuItem_AutoScale_Trace1;
        private ToolStripMenuItem toolStripMenuItem_AutoScale_Trace2;
        private ToolStripMenuItem toolStripMenuItem_AutoScale_Trace3;
        private ToolStripMenuItem toolStripMenuItem_AutoScale_Trace4;
        private ToolStripMenuItem toolStripMenuItem_ZoomOutAll;
        private ToolStripMenuItem toolStripMenuItem_GoTo;
        private ToolStripMenuItem toolStripMenuItem_AutoScroll;
        private ToolStripSeparator toolStripSeparator1;

        private SysalixLogFileIO fileIO;                                                // Captured file info
        private RTDataController rtDataController;                                  // Controls buffering of cached RT data
        private XmlDLSetupRdr xmlParametersRdr;                                     // Reads the global setup XML file
        /// <summary>
        /// User's auto-scroll choice, kept in step with the context menu check box; it only takes
        /// effect while logging and not while the user scrolls (see isAutoScrollingGraph).
        /// </summary>
        private bool autoScrollGraph = true;
        /// <summary>
        /// Progress dialog of the current long action; a new one is made for each action, and the
        /// load completion handler closes it through this field.
        /// </summary>
        private ShowProgressForm showProgressForm;
        /// <summary>
        /// NoGraph until New or a load, ReadyToLog after New, Logging after StartLogging,
        /// FileLoaded after stopping, saving or loading.
        /// </summary>
        private DataLoggerState dlState;
        /// <summary>
        /// Kept by the SensorSerialNo setter so getDefaultGraphTitle can show it.
        /// </summary>
        private byte[] sensorSerialNo;
        /// <summary>
        /// True once the data lives in a file the user chose; false while it exists only in the
        /// temporary logging file, which makes New and LoadData prompt and Save ask for a name.
        /// </summary>
        private bool fileSaved;
        /// <summary>
        /// Set when the whole graph must be repainted (symbols were just turned off, or a reload
        /// finished during logging); UpdateGraph reads and clears it.
        /// </summary>
        bool refreshWholeGraph;
        /// <summary>
        /// Converter types known to the control; nothing in this class adds to it, it is handed to
        /// the XML setup reader, and CG digits 3 and 4 are matched against its entries.
        /// </summary>
        private List<ConverterType> convTypeList;
        /// <summary>
        /// CSV export options kept between exports; the time range is reset from the view on each
        /// export and the parameter list is refilled after each successful load.
        /// </summary>
        private ExportAsCsvSettings expCsvSettings;

        /// <summary>
        /// Only fileIO is created here; the point lists, units, converter type and graph are set up
        /// in initZedGraphControl from the Load event, so members of fileIO.Lfi are not ready
        /// before the control loads.
        /// </summary>
        public DataLoggerControl()
        {
            this.InitializeComponent();
            fileIO = new SysalixLogFileIO();
        }

        #region Events

        /// <summary>
        /// Raised, with the progress form as sender, after a load ends without error while the
        /// control is not logging.
        /// </summary>
        public event EventHandler<DLActionDoneEventArgs> LoadDataCompleted;
        public event EventHandler<DLActionDoneEventArgs> ExportCsvCompleted;
        public event EventHandler<DLActionDoneEventArgs> ExportLogCompleted;
        public event EventHandler<DLActionDoneEventArgs> SetupSdCardCompleted;
        /// <summary>
        /// Raised after saveTempLogFile has copied the temporary logging file to the user's chosen
        /// name.
        /// </summary>
        public event EventHandler SaveFileCompleted;

        #endregion

        #region Properties

        /// <summary>
        /// Empty until the data has been saved to a user-chosen file, so the temporary logging file
        /// name is never reported here.
        /// </summary>
        public string LogFileName { get { return fileSaved ? fileIO.Lfi.FileName : string.Empty; } }

        public DataLoggerState DLState { get { return dlState; } }

        public byte[] CGNumber { get { return fileIO.Lfi.CGNumber; } }

        public bool FileSaved { get { return fileSaved; } }

        public int AdapterUsbNo { set { fileIO.AdapterUsbNo = value; } }

        public UInt32 ElectronicSerialNo { set { fileIO.Lfi.ElectronicSerialNo = value; } }

        /// <summary>
        /// Stores the serial in the file info and also keeps it locally for the graph title.
        /// </summary>
        public byte[] SensorSerialNo { set { sensorSerialNo = fileIO.Lfi.SensorSerialNo = value; } }

        public byte[] GlobalDataHeader { set { fileIO.Lfi.GlobalDataHeader = value; } }

        public byte[] GlobalParameterBlock { set { fileIO.Lfi.GlobalParameterBlock = value; } }

        /// <summary>
        /// Reads from the setup reader, which is created in initZedGraphControl, so this works only
        /// after the control has loaded.
        /// </summary>
        public List<ConverterType> ConverterTypes { get { return xmlParametersRdr.ConverterTypes; } }

        public bool OnlyShowPointIfValueChanges
        {
            get { return fileIO.Lfi.OnlyShowPointIfValueChanges; }
            set { fileIO.Lfi.OnlyShowPointIfValueChanges = value; }
        }

        public bool AutoScrollGraph { get { return autoScrollGraph; } set { autoScrollGraph = value; } }

        /// <summary>
        /// True only while logging, while the user is not dragging the scroll bar, and with
        /// auto-scroll on; UpdateGraph and the zoom handler then keep the latest data in view.
        /// </summary>
        private bool isAutoScrollingGraph { get { return dlState == DataLoggerState.Logging && !zg1.IsScrolling && autoScrollGraph; } }

        /// <summary>
        /// Hides Component.DesignMode with a check that also covers the designer host service and
        /// design-time licensing, so Load skips graph set-up in the designer.
        /// </summary>
        private bool DesignMode { get { return (GetService(typeof(IDesignerHost)) != null) || (LicenseManager.UsageMode == LicenseUsageMode.Designtime); } }

        /// <summary>
        /// Smallest X span a zoom may leave, the same 0.3 seconds in each unit: 0.3/3600 hours,
        /// 0.005 minutes or 0.3 seconds; any other unit id falls to the seconds value.
        /// </summary>
        private double MinZoomWidth { get { switch ((XAxisTimeUnits)fileIO.Lfi.XTimeUnits.SelectedUnit.Id) { case XAxisTimeUnits.hrs: return 0.3 / (60.0 * 60); case XAxisTimeUnits.mins: return 0.005; case XAxisTimeUnits.secs: default: return 0.3; } } }

        #endregion

        #region Actions

        //
        // New()
        //
        public DLErrorCode New(byte[] cgNo, bool keepCurrentYAxes)
        {
            // Rejects a number shorter than CG_NUMBER_DIGITS or not starting with the letters C
            // and G; bytes beyond the tenth are not checked here.
            if (cgNo.Length < CG_NUMBER_DIGITS || cgNo[0] != 'C' || cgNo[1] != 'G')
            {
                MessageBox.Show("CG Number invalid.", MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return DLErrorCode.ArgumentError;
            }

            // Unsaved data from a finished load or a stopped log would be lost, so the user may
            // save it, discard it (deleting the temporary logging file) or cancel.
            if (dlState == DataLoggerState.FileLoaded && !fileSaved)
            {
                if (!PromptSaveAndContinue())
					return DLErrorCode.OperationCancelled;
            }

            fileSaved = false;

            if (keepCurrentYAxes)   // built-in Use Current feature has been selected.  Except if CG numbers don't match.
            {
                // Only digits 3 and 4 are compared; when they differ from the stored number the
                // current axes belong to another converter type, so full set-up is forced.
                if (cgNo[2] != fileIO.Lfi.CGNumber[2] || cgNo[3] != fileIO.Lfi.CGNumber[3])
                    keepCurrentYAxes = false;
            }

            // Writes into the existing stored array rather than replacing it; CopyTo throws if
            // cgNo is longer than that array, which initZedGraphControl creates with ten bytes.
            cgNo.CopyTo(fileIO.Lfi.CGNumber, 0);   // Store the CG number in the file info member

            if (!keepCurrentYAxes)
            {
                // Looks up the converter type by digits 3 and 4 and takes its Y axis settings for
                // all four traces; with no match the previous settings stay and New stops, listing
                // the supported types.
                if (!initAxesSettingsForCg(cgNo))
                {
                    string s = "Unsupported Converter Electronics.  CG number: " + Encoding.UTF8.GetString(cgNo) + " unrecognised." + Environment.NewLine;
                    s += "The following Converter Electronics are supported: " + Environment.NewLine;
                    foreach (string converter in getSupportedConverterTypes())
                        s += "\t" + converter + Environment.NewLine;
                    MessageBox.Show(s, MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return DLErrorCode.UnsupportedConverterElectronics;
                }
            }
            else
            {
                // Reads the limits now shown on each Y axis into the settings, because drawGraph
                // below applies the settings' limits to the axes.
                CurveList curveList = zg1.GraphPane.CurveList;
                for (int i = 0; i < MAX_TRACES; i++) 
                {
                    Axis yAxis = curveList[i].GetYAxis(zg1.GraphPane);
                    fileIO.Lfi.ConvType.YAxesSettings[i].YAxisMin = yAxis.Scale.Min;
                    fileIO.Lfi.ConvType.YAxesSettings[i].YAxisMax = yAxis.Scale.Max;
                }
            }

            // Back to seconds with a 0 to 30 view and data range, the starting span for a new log.
            resetXAxisSettings();

            // An invalid start time keeps the date off the default title until StartLogging sets
            // it.
            fileIO.Lfi.StartLoggingDateTime = LogFileInfo.INVALID_DATETIME;     // Now invalid
            fileIO.Lfi.FileName = "";

            // Empties the point lists before switching to ReadyToLog, so drawGraph shows bare
            // axes.
            clearPointLists();
            dlState = DataLoggerState.ReadyToLog;

            drawGraph();
            return DLErrorCode.NoError;
        }

        //
        // LoadData()
        //
        public bool LoadData()
        {
            // Same save-or-discard prompt as New; cancelling it aborts the load.
            if (dlState == DataLoggerState.FileLoaded && !fileSaved)
                if (!PromptSaveAndContinue())
                    return false;

            // Cancelling the open dialog still returns true below; false comes only from a
            // declined prompt or warning, or from the file-name overload.
            if (openFileDialog_LogData.ShowDialog() == DialogResult.OK)
            {
                string rootPath = Directory.GetDirectoryRoot(openFileDialog_LogData.FileName);
                FileInfo fileInfo = new FileInfo(openFileDialog_LogData.FileName);
                long fileLength = fileInfo.Length;
                DriveType driveType;
                // A root starting with a letter is treated as a drive letter; any other root, such
                // as a UNC share, is counted as a network drive without asking DriveInfo.
                if ((rootPath[0] >= 'A' && rootPath[0] <= 'Z') || (rootPath[0] >= 'a' && rootPath[0] <= 'z'))
                { 
                    // Drive letter C: - Z:
                    DriveInfo driveInfo = new DriveInfo(rootPath);
                    driveType = driveInfo.DriveType;
                }
                else
                {
                    // UNC name
                    driveType = DriveType.Network;
                }

                // Files over 600,000,000 bytes on anything but a fixed drive get a warning first;
                // a 700 MB file on a removable or network drive asks, the same file on a local
                // disk does not.
                if (fileLength > 600000000 && driveType != DriveType.Fixed)    // 600 Mbytes
                {
                    if (MessageBox.Show("The log file has not been copied to a local hard drive.  This may limit the speed at which the file can be read." +
                        "\r\nDo you want to continue anyway?", MessageBoxTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                        return false;
                }
                return this.LoadData(openFileDialog_LogData.FileName);
            }

            return true;
        }

        public bool LoadData(string fileName)
        {
            byte[] cgNo;
            try
            {
                // Only the CG number is read from the file here; any exception, such as a missing
                // or unreadable file, is shown and the load is abandoned.
                cgNo = fileIO.GetCgNo(fileName);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            // A number that fails isCgValid (wrong length, no CG prefix, or zero in digit 3 or 4)
            // lets the user pick the converter type instead.
            if (!isCgValid(cgNo))
            {
                SelectConverterTypeForm form = new SelectConverterTypeForm(getSupportedConverterTypes());

                if (form.ShowDialog() == DialogResult.OK)
                {
                    // Builds a ten-byte number with only digits 3 and 4 filled; the selected index
                    // maps straight into convTypeList because getSupportedConverterTypes lists the
                    // types in that order.
                    cgNo = new byte[] { (byte)'C', (byte)'G', 0, 0, 0, 0, 0, 0, 0, 0 };
                    cgNo[2] = convTypeList[form.SelectedCgNoIndex].CgNoDigits3And4[0];
                    cgNo[3] = convTypeList[form.SelectedCgNoIndex].CgNoDigits3And4[1];
                }
                else
                    return false;
            }

            // Axis settings and X units are reset only when the converter type changes, so another
            // file of the same type keeps the user's axes and units; unit id 0 is hours as set up
            // in initZedGraphControl.
            if (fileIO.Lfi.CGNumber[2] != cgNo[2] || fileIO.Lfi.CGNumber[3] != cgNo[3])
            {
                fileIO.Lfi.CGNumber = cgNo;
                initAxesSettingsForCg(cgNo);
                fileIO.Lfi.XTimeUnits.SelectedUnit = fileIO.Lfi.XTimeUnits.GetUnitById(0);
            }

            // Clears whatever point lists the curves hold now, as well as the lists in fileIO.Lfi
            // that drawGraph later binds to the curves.
            for (int i = 0; i < MAX_TRACES; i++)
                ((DynFilteredPointList)(zg1.GraphPane.CurveList[i].Points)).Clear();

            fileIO.Lfi.FileName = fileName;
            clearPointLists();

            // Repaints the emptied graph before the modal progress dialog appears.
            zg1.Refresh();
            showProgressForm = new ShowProgressForm(fileIO, MessageBoxTitle, "Loading data from", fileName, "Searching for start of data...");
            showProgressForm.NotifyLoadedData += new EventHandler<DLActionDoneEventArgs>(showProgressForm_LoadDataCompleted);
            // By their markers the arguments ask to scale axes to the data, reload every trace in
            // ALL_TRACES_MASK, not initialise the X axis, and pass no original unit ids; the
            // outcome arrives in showProgressForm_LoadDataCompleted, so true here only means the
            // load was started.
            showProgressForm.RunWorker(DLActionType.LoadData, new object[] {/*setAxesToMinMaxs*/true, /*showPtsOnly*/ ALL_TRACES_MASK, /*init X axis*/false, null });
            showProgressForm.ShowDialog();

            return true;
        }

        public void ExportAsCsv()
        {
            Scale scale = zg1.GraphPane.XAxis.Scale;

            // Nothing to export unless a file is loaded and the visible X range overlaps the data
            // range from StartTime to StopTime.
            if (scale.Min > fileIO.Lfi.StopTime || scale.Max < fileIO.Lfi.StartTime || dlState != DataLoggerState.FileLoaded)
            {
                MessageBox.Show("No data to export", MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // Clamps the view to the data: with data from 0 to 30 and a view of -5 to 40, the
            // export range offered is 0 to 30.
            expCsvSettings.StartTime = scale.Min < fileIO.Lfi.StartTime ? fileIO.Lfi.StartTime : scale.Min;
            expCsvSettings.StopTime = scale.Max > fileIO.Lfi.StopTime ? fileIO.Lfi.StopTime : scale.Max;
            ExportAsCsvDlg dlg = new ExportAsCsvDlg(expCsvSettings, fileIO.Lfi.XTimeUnits.SelectedUnit.Name, fileIO.Lfi.ConvType.ParamList);
            dlg.ShowDialog();
            // Only an OK result starts the export; its completion is passed on through
            // ExportCsvCompleted.
            if (dlg.DialogResult == DialogResult.OK)
            {
                showProgressForm = new ShowProgressForm(fileIO, MessageBoxTitle, "Exporting from " + getFileNameString() + " to ", expCsvSettings.DestFileName, "Searching for start of data in source file...");
                showProgressForm.NotifyExportedCsv += new EventHandler<DLActionDoneEventArgs>(showProgressForm_NotifyExportedCsv);
                showProgressForm.RunWorker(DLActionType.ExportAsCsv, new object[] { expCsvSettings });
                showProgressForm.ShowDialog();
            }
            return;
        }

        public DLErrorCode ExportAsLog()
        {
            // Export needs loaded data; while logging or before any data this returns
            // NoDataToExport.
            if (dlState != DataLoggerState.FileLoaded)
                return DLErrorCode.NoDataToExport;

            Scale scale = zg1.GraphPane.XAxis.Scale;
            // Unlike the CSV export, the view limits are passed on unclamped, so the requested
            // range may reach beyond the data.
            double minVal = scale.Min;
            double maxVal = scale.Max;
            if (scale.Min > fileIO.Lfi.StopTime || scale.Max < 0.0)
                return DLErrorCode.NoDataToExport;

            saveFileDialog_LogData.Title = "Export Current View as SYSALIX Log File";
            if (saveFileDialog_LogData.ShowDialog() == DialogResult.OK)
            {
                // Range text for the progress dialog with three decimals in the current unit, e.g.
                // 12.5 in minutes becomes "12.500 mins".
                string param1 = string.Format("{0:0.000}", minVal) + " " + fileIO.Lfi.XTimeUnits.SelectedUnit.Name;
                string param2 = string.Format("{0:0.000}", maxVal) + " " + fileIO.Lfi.XTimeUnits.SelectedUnit.Name;
                showProgressForm = new ShowProgressForm(fileIO, MessageBoxTitle, "Exporting from " + param1 + " to " + param2 + " from", getFileNameString(), "Searching for start of data...");
                showProgressForm.NotifyExportedLog += new EventHandler<DLActionDoneEventArgs>(showProgressForm_NotifyExportedLog);
                // Passes the view minimum, maximum and destination file; completion is passed on
                // through ExportLogCompleted.
                showProgressForm.RunWorker(DLActionType.ExportAsLog, new object[] { minVal, maxVal, saveFileDialog_LogData.FileName });
                showProgressForm.ShowDialog();
            }

            return DLErrorCode.OperationCancelled;
        }

        public DLErrorCode StartLogging()
        {
            // Logs into the temporary logging file named by fileIO, the same file
            // PromptSaveAndContinue deletes and saveTempLogFile copies.
            return StartLogging(fileIO.CurrLoggingFileName);
        }

        public DLErrorCode StartLogging(string fileName)
        {
            // The start time is set before the title is rebuilt so the new title shows it.
            fileIO.Lfi.StartLoggingDateTime = DateTime.Now;
            zg1.GraphPane.Title.Text = getDefaultGraphTitle();
            zg1.Invalidate();
            DLErrorCode ec = fileIO.StartLogging(fileName);
            // State, file name and the auto-scroll menu change only when fileIO reports NoError;
            // otherwise the error code is returned and the state stays as it was.
            if (ec == DLErrorCode.NoError)
            {
                dlState = DataLoggerState.Logging;
                fileIO.Lfi.FileName = fileName;

                toolStripMenuItem_AutoScroll.Enabled = true;
            }

            return ec;
        }

        public bool StopLogging()
        {
            // Switches to FileLoaded, fixes the scroll range to the recorded data and drops the
            // latest-value suffix UpdateGraph added to the axis titles; always returns false.
            fileIO.StopLogging();
            dlState = DataLoggerState.FileLoaded;
            toolStripMenuItem_AutoScroll.Enabled = false;

            zg1.ScrollMinX = fileIO.Lfi.StartTime;
            zg1.ScrollMaxX = fileIO.Lfi.StopTime;

            for (int i = 0; i < MAX_TRACES; i++)
                zg1.GraphPane.CurveList[i].GetYAxis(zg1.GraphPane).Title.Text = getAxisTitle(i, false);

            zg1.Refresh();
            return false;
        }

        //
        // GoToTimeX()                                      Interface from DataLoggerApp for DCL protocol
        //
        public void GoToTimeX(double xMin, double xMax)
        {
            // Sets the view directly, without clamping to the data range, then refilters the point
            // lists for the new span before the axes are recalculated.
            zg1.GraphPane.XAxis.Scale.Min = xMin;
            zg1.GraphPane.XAxis.Scale.Max = xMax;
            zg1.GraphPane.XAxis.Scale.FormatAuto = true;
            setDataBounds(false);
            zg1.GraphPane.AxisChange();
            zg1.Refresh();
        }

        public void GoToTimeX()
        {
            Scale scale = zg1.GraphPane.XAxis.Scale;
            double minVal = scale.Min;
            double maxVal = scale.Max;
            // The dialog opens with the current view clamped to the data range and gets the full
            // data range as its limits.
            GoToTimeXDlg dlg = new GoToTimeXDlg(fileIO.Lfi.XTimeUnits, fileIO.Lfi.XTimeUnits.SelectedUnit, minVal < fileIO.Lfi.StartTime ? fileIO.Lfi.StartTime : minVal, maxVal > fileIO.Lfi.StopTime ? fileIO.Lfi.StopTime : maxVal, fileIO.Lfi.StartTime, fileIO.Lfi.StopTime);
            if (dlg.ShowDialog() == DialogResult.OK)
                GoToTimeX(dlg.SelMinX, dlg.SelMaxX);
        }

        //
        // SetupYAxes()
        //
        public void SetupYAxes()
        {
            SetupYAxes(0);
        }

        public void SetupYAxes(int zeroBasedTraceNo)
        {
            // Needs a converter type and axes, so nothing happens before New or a load.
            if (dlState == DataLoggerState.NoGraph)
                return;

            // Bit i is set for traces whose data must be reloaded: a newly enabled trace or one
            // given another parameter. Merely disabling a trace clears its points without marking
            // it.
            uint changedTracesMask = 0;
            Axis[] axes = new Axis[MAX_TRACES];
            int[] origParamIds = new int[MAX_TRACES];
            bool[] origEnabled = new bool[MAX_TRACES];
            CurveList curveList = zg1.GraphPane.CurveList;
            YAxisSettings[] yAxesSettings = fileIO.Lfi.ConvType.YAxesSettings;
            for (int i = 0; i < MAX_TRACES; i++)
            {
                axes[i] = curveList[i].GetYAxis(zg1.GraphPane);
                // Copies the axes' current limits into the settings so the dialog opens with what
                // is on screen; original parameter ids and enabled flags are kept to detect
                // changes afterwards.
                yAxesSettings[i].YAxisMin = axes[i].Scale.Min;
                yAxesSettings[i].YAxisMax = axes[i].Scale.Max;
                origParamIds[i] = yAxesSettings[i].Parameter.Id;
                origEnabled[i] = yAxesSettings[i].Enabled;
            }

            SetupYAxesDlg dlg = new SetupYAxesDlg(zeroBasedTraceNo, yAxesSettings, fileIO.Lfi.ConvType.ParamList);
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                for (int i = 0; i < MAX_TRACES; i++)
                {
                    // Only traces whose parameter or enabled state changed lose their points and
                    // get a new title and visibility.
                    if (yAxesSettings[i].Parameter.Id != origParamIds[i] || yAxesSettings[i].Enabled != origEnabled[i])
                    {
                        if ((yAxesSettings[i].Enabled != origEnabled[i] && yAxesSettings[i].Enabled) || yAxesSettings[i].Parameter.Id != origParamIds[i])
                            changedTracesMask |= (uint)(1 << i);

                        ((DynFilteredPointList)zg1.GraphPane.CurveList[i].Points).Clear();

                        Axis axis = zg1.GraphPane.CurveList[i].GetYAxis(zg1.GraphPane);
                        axis.Title.Text = getAxisTitle(i, false);
                        axis.Scale.IsVisible = yAxesSettings[i].Enabled;
                        axis.Title.IsOmitMag = !yAxesSettings[i].Enabled;
                    }
                }

                if (changedTracesMask != 0)
                {
                    bool validDataExists = false;
                    for (int i = 0; i < MAX_TRACES; i++)
                        if (SysalixLogFileIO.IsTraceMarked(changedTracesMask, i))
                        {
                            // A marked trace left disabled gets a plain 0 to 1 auto range; any
                            // enabled marked trace means data must be loaded.
                            if (!fileIO.Lfi.ConvType.YAxesSettings[i].Enabled)
                            {
                                Scale scale = axes[i].Scale;
                                scale.Min = 0.0;
                                scale.Max = 1.0;
                                scale.MinAuto = true;
                                scale.MaxAuto = true;
                            }
                            else
                                validDataExists = true;
                            zg1.GraphPane.AxisChange();
                        }

                    if (validDataExists)
                    { // At least one of the newly changed lines is enabled and we have the required data for it
                        for (int i = 0; i < MAX_TRACES; i++)
                        {
                            // Applies the limits chosen in the dialog to all four axes before the
                            // reload, which runs with scaling to data off so these limits stay.
                            axes[i].Scale.Min = yAxesSettings[i].YAxisMin;
                            axes[i].Scale.Max = yAxesSettings[i].YAxisMax;
                        }

                        if (dlState == DataLoggerState.FileLoaded || dlState == DataLoggerState.Logging)
                        {
                            // While logging, incoming sectors are held by rtDataController during
                            // the reload and added afterwards.
                            if (dlState == DataLoggerState.Logging)
                                rtDataController.BufferRtDataSectors();

                            showProgressForm = new ShowProgressForm(fileIO, MessageBoxTitle, "Loading data from", getFileNameString(), "Searching for start of data...");
                            showProgressForm.NotifyLoadedData += new EventHandler<DLActionDoneEventArgs>(showProgressForm_LoadDataCompleted);
                            lock (zg1) // We don't want any run-time data adding to the graph while we are doing this
                            {
                                // Only the marked traces are reloaded; the lock on zg1 is held
                                // until the modal dialog closes, so other code locking zg1 waits.
                                showProgressForm.RunWorker(DLActionType.LoadData, new object[] { /*setAxesToMinMaxs*/false, changedTracesMask, /*init X axis*/false, null });
                                showProgressForm.ShowDialog();
                            }

                            if (dlState == DataLoggerState.Logging)
                            {
                                // During logging the reloaded traces are then auto-scaled to their
                                // recorded minima and maxima before the held sectors are added.
                                autoScaleTraces(changedTracesMask);
                                rtDataController.AddBufferedRtDataSectors();
                            }
                        }
                    }
                }
                else
                {
                    // No reload needed, so titles, visibility and the dialog's limits go straight
                    // onto all four axes.
                    for (int i = 0; i < MAX_TRACES; i++)
                    {
                        axes[i].Title.Text = getAxisTitle(i, false);
                        axes[i].Scale.IsVisible = yAxesSettings[i].Enabled;
                        axes[i].Title.IsOmitMag = !yAxesSettings[i].Enabled;
                        axes[i].Scale.Min = yAxesSettings[i].YAxisMin;
                        axes[i].Scale.Max = yAxesSettings[i].YAxisMax;
                        axes[i].Scale.FormatAuto = true;
                    }
                    zg1.GraphPane.AxisChange();
                }

                // Line and symbol style is reapplied to every trace, because a change of colour,
                // dash style, width or symbol alone does not mark a trace above.
                for (int i = 0; i < MAX_TRACES; i++)
                {
                    YAxisSettings yAxisSettings = yAxesSettings[i];
                    axes[i].Scale.FontSpec.FontColor =
                        axes[i].Title.FontSpec.FontColor = yAxisSettings.LineColour;

                    LineItem curve = zg1.GraphPane.CurveList[i] as LineItem;
                    curve.Line.Style = yAxisSettings.LineDashStyle;
                    curve.Line.Width = yAxisSettings.LineWidth;
                    curve.Line.Color =
                        curve.Color = yAxisSettings.LineColour;
                    if (yAxisSettings.LineWidth == 0)
                        curve.Line.Color = Color.Transparent;       // We need to do this or we could draw a line
                    curve.Symbol.Type = yAxisSettings.SymbolType;
                    curve.Symbol.Size = yAxisSettings.SymbolSize;
                }

                zg1.Refresh();
            }

            return;
        }

        public void AutoScaleAllTraces()
        {
            // Mask 15 scales all four traces together and redraws once.
            autoScaleTraces(ALL_TRACES_MASK);
        }

        public void AutoScaleTrace(int traceNo)
        {
            // Trace numbers are zero-based here: trace 2 gives mask 4.
            autoScaleTraces((uint)(1 << traceNo));
        }

        //
        // Save()
        //
        public void Save()
        {
            // Save acts only on FileLoaded data; while logging or ready to log it does nothing.
            if (dlState == DataLoggerState.FileLoaded)
            {
                if (fileSaved)
                {
                    // An already saved file is updated where it is; unsaved data instead goes
                    // through the Save As path that moves the temporary logging file.
                    fileIO.UpdateExtensionBlock();
                    zg1.GraphPane.ZoomStack.Clear();
                }
                else
                    this.saveTempLogFile();
            }
        }

        public bool PromptSaveAndContinue()
        {
            // Yes saves and returns false if the save dialog is cancelled; No closes and deletes
            // the temporary logging file and continues; Cancel returns false.
            DialogResult ret = MessageBox.Show("Do you want to save current data?", MessageBoxTitle, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
            if (ret == DialogResult.Yes)
                return this.saveTempLogFile();
            else if (ret == DialogResult.No)
            {
                fileIO.CloseRtLogFile();
                File.Delete(fileIO.CurrLoggingFileName);
                return true;
            }

            return false;
        }

        //
        // AddDataSector()
        //
        public void AddDataSector(byte[] buf)
        {
            // Hands the raw sector to rtDataController; the screen is brought up to date
            // separately by UpdateGraph.
            rtDataController.AddRtDataSector(buf);
        }

        //
        // UpdateGraph()
        //
        public void UpdateGraph()
        {
            if (rtDataController.Paused)
                return;     // skip if graph is paused (ie, user is navigating graph)

            // Redraw Y axis labels to show the latest values (not very efficient)
            double minNewValue = double.MaxValue;
            // Every curve's point list must hold at least one point here, as the last point is
            // read with Count - 1; the smallest of the newest times marks the left edge of the
            // region to repaint.
            for (int i = 0; i < MAX_TRACES; i++)
            {
                DynFilteredPointList pl = (DynFilteredPointList)((LineItem)zg1.GraphPane.CurveList[i]).Points;
                double latestTimeVal = pl[pl.Count - 1].X;
                if (latestTimeVal < minNewValue)
                    minNewValue = latestTimeVal;

                zg1.GraphPane.CurveList[i].GetYAxis(zg1.GraphPane).Title.Text = getAxisTitle(i, true);
            }

            Scale scale = zg1.GraphPane.XAxis.Scale;

            if (isAutoScrollingGraph)
            {
                double t = scale.Max - scale.Min;
                // Example: a 0 to 30 second view with data reaching 31 gives t = 30 and newMin =
                // 16, so the view becomes 16 to 46 with the latest point halfway, and the scroll
                // limit becomes 31 + 0.1 × 30 = 34.
                double newMin = fileIO.Lfi.StopTime - AUTOSCROLL_FRACTION * t;   // Automatically update range of x axis if point is off the graph

                if (fileIO.Lfi.StopTime > scale.Max)
                {
                    scale.Min = newMin;
                    scale.Max = scale.Min + t;
                    setDataBounds(false);
                    zg1.GraphPane.AxisChange();							// update x axis if required
                    zg1.ScrollMaxX = fileIO.Lfi.StopTime + GRAPH_END_MARGIN * (scale.Max - scale.Min);
                    zg1.Invalidate();
                }
                else if (fileIO.Lfi.StopTime < t)     // Have not exceeded minimum time span yet
                {
                    // While the data is still shorter than the view span, the view stays put and
                    // only the filtering and axis are refreshed.
                    setDataBounds(false);
                    zg1.GraphPane.AxisChange();							// update x axis if required
                }
            }

            // A pass filtering only new points runs when auto-scroll is off or the latest time
            // lies inside the view.
            if (!isAutoScrollingGraph || fileIO.Lfi.StopTime < scale.Max)
                setDataBounds(true);

            // Without auto-scroll the view stays where the user left it, but the scroll limit
            // still grows with the data so the newest point can be reached.
            if (!isAutoScrollingGraph)
                zg1.ScrollMaxX = fileIO.Lfi.StopTime + GRAPH_END_MARGIN * (scale.Max - scale.Min);

            // With symbols shown, or after a full-repaint request, the whole graph is invalidated;
            // otherwise only the strip of new data and the axis areas to either side are
            // repainted.
            if (refreshWholeGraph || ((LineItem)zg1.GraphPane.CurveList[0]).Symbol.IsVisible)
            {
                zg1.Invalidate();
                refreshWholeGraph = false;
            }
            else
            {
                // Pixel strip from the earliest of the traces' newest times to the latest time,
                // where the new points are drawn.
                int newDataLeft = (int)scale.Transform(minNewValue);
                int newDataRight = (int)scale.Transform(fileIO.Lfi.StopTime);
                RectangleF rect = zg1.GraphPane.Rect;
                zg1.Invalidate(new Rectangle(newDataLeft, (int)rect.Top, newDataRight - newDataLeft, (int)rect.Height));

                // The areas left and right of the plot hold the Y axes, whose titles now show the
                // latest values, so they are repainted too.
                int chartLeft = (int)scale.Transform(scale.Min);
                int chartRight = (int)scale.Transform(scale.Max);
                zg1.Invalidate(new Rectangle((int)rect.Left, (int)rect.Top, chartLeft, (int)rect.Height));
                zg1.Invalidate(new Rectangle(chartRight, (int)rect.Top, (int)rect.Right - chartRight, (int)rect.Height));
            }
        }

        //
        // SetupSdCard()
        //
        public DLErrorCode SetupSdCard()
        {
			// AppStarting cursor while the dialog and the progress run; the finally block puts the
			// default cursor back even if they throw.
			this.Cursor = Cursors.AppStarting;
			try
			{
				SetupSdCardDlg dlg = new SetupSdCardDlg();
				if (dlg.ShowDialog() == DialogResult.OK)
				{
					showProgressForm = new ShowProgressForm(fileIO, MessageBoxTitle, "Creating file:", dlg.FullFileName, "Please wait...");
					showProgressForm.NotifyDoneSetupSdCard += new EventHandler<DLActionDoneEventArgs>(showProgressForm_NotifyDoneSetupSdCard);
					// Passes the chosen file, its size in megabytes and the power-up action;
					// completion is passed on through SetupSdCardCompleted, and NoError is
					// returned either way.
					showProgressForm.RunWorker(DLActionType.SetupSdCard, new object[] { dlg.FullFileName, dlg.FileSizeMB, dlg.PowerUpAction });
					showProgressForm.ShowDialog();
				}
			}
			finally
			{
				this.Cursor = Cursors.Default;
			}
			return DLErrorCode.NoError;
        }

        //
        // SetupUnits()
        //
        public void SetupUnits()
        {
            // Needs a converter type, so nothing happens before New or a load.
            if (dlState == DataLoggerState.NoGraph)
                return;

            SetupUnitsDlg dlg = new SetupUnitsDlg(fileIO.Lfi.XTimeUnits, fileIO.Lfi.ConvType.ParamList, fileIO.Lfi.UnitLists);

            // The original X factor and each trace's unit id are kept to detect changes and are
            // passed to the reload below.
            double origFactor = fileIO.Lfi.XTimeUnits.SelectedUnit.Factor;
            int[] origParamUnitIds = new int[MAX_TRACES];
            bool xAxisUnitsChanged = false;
            YAxisSettings[] yAxesSettings = fileIO.Lfi.ConvType.YAxesSettings;
            for (int i = 0; i < MAX_TRACES; i++)
                origParamUnitIds[i] = yAxesSettings[i].Parameter.Unit.Id;

            if (dlg.ShowDialog() == DialogResult.OK)
            {
                // Nothing is redrawn unless a unit list or the X unit changed.
                if (dlg.UnitListsChangedMask != 0 || origFactor != dlg.XAxisUnit.Factor)
                {
                    zg1.Refresh();

                    uint changedTracesMask = 0;
                    Scale scale = zg1.GraphPane.XAxis.Scale;
                    if (origFactor != dlg.XAxisUnit.Factor)
                    {   // X axis units have changed, update and force redraw of all points
                        fileIO.Lfi.XTimeUnits.SelectedUnit = dlg.XAxisUnit;
                        changedTracesMask = ALL_TRACES_MASK;
                        // Time in a unit is seconds times its factor, so the view is divided by
                        // the old factor and multiplied by the new: a 0 to 120 second view becomes
                        // 0 to 2 minutes (120 / 1 × 1/60).
                        zg1.GraphPane.XAxis.Scale.Min = scale.Min / origFactor * dlg.XAxisUnit.Factor;
                        zg1.GraphPane.XAxis.Scale.Max = scale.Max / origFactor * dlg.XAxisUnit.Factor;

                        zg1.GraphPane.XAxis.Title.Text = getXAxisTitle();

                        xAxisUnitsChanged = true;
                    }
                    else
                    {
                        for (int i = 0; i < MAX_TRACES; i++)
                        {
                            // A trace is marked when its parameter's unit list has its bit set in
                            // the dialog's mask, and its points are cleared for the reload. If the
                            // list is not found, IndexOf gives -1 and C# masks the shift count, so
                            // bit 31 is tested.
                            int idx = fileIO.Lfi.UnitLists.IndexOf(yAxesSettings[i].Parameter.UnitList);
                            if (((1 << idx) & dlg.UnitListsChangedMask) != 0)
                            {
                                changedTracesMask |= (uint)(1 << i);
                                fileIO.Lfi.PLists[i].Clear();
                            }
                            // Save current Y axis min. and max.s so can reset them below after transform of points (not necessary if erasing data as above)
                            yAxesSettings[i].YAxisMin = zg1.GraphPane.CurveList[i].GetYAxis(zg1.GraphPane).Scale.Min;
                            yAxesSettings[i].YAxisMax = zg1.GraphPane.CurveList[i].GetYAxis(zg1.GraphPane).Scale.Max;
                        }
                    }

                    // Captures every trace's current Y limits, whichever branch ran above, so they
                    // can be put back after the reload.
                    for (int i = 0; i < MAX_TRACES; i++)
                    {
                        yAxesSettings[i].YAxisMin = zg1.GraphPane.CurveList[i].GetYAxis(zg1.GraphPane).Scale.Min;
                        yAxesSettings[i].YAxisMax = zg1.GraphPane.CurveList[i].GetYAxis(zg1.GraphPane).Scale.Max;
                    }

                    if (changedTracesMask != 0)
                    {
                        if (dlState == DataLoggerState.FileLoaded || dlState == DataLoggerState.Logging)
                        {
                            if (dlState == DataLoggerState.Logging)
                                rtDataController.BufferRtDataSectors();

                            showProgressForm = new ShowProgressForm(fileIO, MessageBoxTitle, "Loading data from", getFileNameString(), "Searching for start of data...");
                            showProgressForm.NotifyLoadedData += new EventHandler<DLActionDoneEventArgs>(showProgressForm_LoadDataCompleted);
                            // By their markers the arguments ask for no scaling to data, the
                            // changed trace mask, whether the X unit changed, and the original
                            // unit ids.
                            showProgressForm.RunWorker(DLActionType.LoadData, new object[] { /*ScaleAxesToMinMax(true/false)*/false, changedTracesMask, xAxisUnitsChanged, origParamUnitIds });
                            showProgressForm.ShowDialog();

                            // During logging the scroll limit is extended from the reloaded stop
                            // time, then the sectors held during the reload are added.
                            if (dlState == DataLoggerState.Logging)
                            {
                                this.zg1.ScrollMaxX = fileIO.Lfi.StopTime + GRAPH_END_MARGIN * (scale.Max - scale.Min);
                                rtDataController.AddBufferedRtDataSectors();
                            }
                        }

                        // Marked traces get new titles, which include the unit, and their saved
                        // limits back.
                        for (int i = 0; i < MAX_TRACES; i++)
                        {
                            if (SysalixLogFileIO.IsTraceMarked(changedTracesMask, i))
                            {
                                Axis axis = zg1.GraphPane.CurveList[i].GetYAxis(zg1.GraphPane);
                                axis.Title.Text = getAxisTitle(i, false);
                                axis.Scale.IsVisible = fileIO.Lfi.ConvType.YAxesSettings[i].Enabled;
                                axis.Title.IsOmitMag = !yAxesSettings[i].Enabled;
                                axis.Scale.Min = yAxesSettings[i].YAxisMin;
                                axis.Scale.Max = yAxesSettings[i].YAxisMax;
                                zg1.GraphPane.AxisChange();
                            }
                        }

                        if (xAxisUnitsChanged)
                        {
                            zg1.GraphPane.AxisChange();
                            // Before logging starts there is no data, so the scroll range is set
                            // to the converted view itself.
                            if (dlState == DataLoggerState.ReadyToLog)
                            {
                                zg1.ScrollMinX = zg1.GraphPane.XAxis.Scale.Min;
                                zg1.ScrollMaxX = zg1.GraphPane.XAxis.Scale.Max;
                            }
                        }

                        zg1.Refresh();
                    }
                }
            }

            return;
        }

        public void AutoScaleXAxis()
        {
            Scale scale = zg1.GraphPane.XAxis.Scale;
            // Shows from data start to data end; while auto-scrolling 10% of the data span is
            // added past the end, so data from 0 to 100 gives a view of 0 to 110.
            scale.Min = fileIO.Lfi.StartTime;
            if (isAutoScrollingGraph)
                scale.Max = fileIO.Lfi.StopTime + GRAPH_END_MARGIN * (fileIO.Lfi.StopTime - fileIO.Lfi.StartTime);
            else
                scale.Max = fileIO.Lfi.StopTime;
            setDataBounds(false);
            zg1.GraphPane.AxisChange();
            zg1.Refresh();
        }

        public void EditTitle()
        {
            if (dlState == DataLoggerState.NoGraph)
                return;

            // The dialog receives both the default title and the current one.
            EditTitleDlg dlg = new EditTitleDlg(getDefaultGraphTitle(), zg1.GraphPane.Title.Text);
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                zg1.GraphPane.Title.Text = dlg.NewTitle;
                zg1.Refresh();
            }
        }

        public void HideGraph()
        {
            zg1.Visible = false;
        }

        public bool RecoverPrevData()
        {
            // A temporary logging file left from an earlier run is offered for recovery.
            if (File.Exists(fileIO.CurrLoggingFileName))
            {
                FileStream fs;
                try
                {
                    // Opening and closing the file checks that it can be read; only IOException is
                    // caught, and it ends with false and no prompt.
                    fs = File.OpenRead(fileIO.CurrLoggingFileName);
                    fs.Close();
                }
                catch (IOException)
                {   // Permission denied
                    return false;
                }

                // Yes loads it, and LoadData returns true once the load has started; No deletes
                // it, warning if the delete fails, and returns false.
                if (MessageBox.Show("Previously logged data has been found.  Do you want to recover it?", MessageBoxTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    return LoadData(fileIO.CurrLoggingFileName);
                else
                {
                    try { File.Delete(fileIO.CurrLoggingFileName); }
                    catch (Exception ex) { MessageBox.Show("Failed to delete file " + ex.Message, MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning); }
                }
            }
            return false;
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Disposes the designer container, then the base control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer set-up of the two file dialogs and the graph: horizontal scroll bar on,
        /// vertical zoom off, panning with Shift, no edit buttons, scroll limits zero until
        /// drawGraph sets them, and the graph's mouse, zoom, scroll, resize and context menu events
        /// wired to the handlers below.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.saveFileDialog_LogData = new System.Windows.Forms.SaveFileDialog();
            this.openFileDialog_LogData = new System.Windows.Forms.OpenFileDialog();
            this.zg1 = new ZedGraph.ZedGraphControl();
            this.SuspendLayout();
            // 
            // saveFileDialog_LogData
            // 
            this.saveFileDialog_LogData.DefaultExt = "dat";
            this.saveFileDialog_LogData.Filter = "Log files (*.dat)|*.dat|All files (*.*)|*.*";
            this.saveFileDialog_LogData.Title = "Export to Log file";
            // 
            // openFileDialog_LogData
            // 
            this.openFileDialog_LogData.DefaultExt = "dat";
            this.openFileDialog_LogData.Filter = "SYSALIX Log files (*.dat)|*.dat|All files (*.*)|*.*";
            this.openFileDialog_LogData.Title = "Open SYSALIX Log File";
            // 
            // zg1
            // 
            this.zg1.AutoSize = true;
            this.zg1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.zg1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.zg1.EditButtons = System.Windows.Forms.MouseButtons.None;
            this.zg1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.zg1.IsAutoScrollRange = true;
            this.zg1.IsEnableVZoom = false;
            this.zg1.IsShowHScrollBar = true;
            this.zg1.Location = new System.Drawing.Point(0, 0);
            this.zg1.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.zg1.Name = "zg1";
            this.zg1.PanModifierKeys = System.Windows.Forms.Keys.Shift;
            this.zg1.ScrollGrace = 0D;
            this.zg1.ScrollMaxX = 0D;
            this.zg1.ScrollMaxY = 0D;
            this.zg1.ScrollMaxY2 = 0D;
            this.zg1.ScrollMinX = 0D;
            this.zg1.ScrollMinY = 0D;
            this.zg1.ScrollMinY2 = 0D;
            this.zg1.Size = new System.Drawing.Size(743, 546);
            this.zg1.TabIndex = 6;
            this.zg1.ZoomStepFraction = 0.2D;
            this.zg1.PointValueEvent += new ZedGraph.ZedGraphControl.PointValueHandler(this.zg1_PointValueHandler);
            this.zg1.MouseDownEvent += new ZedGraph.ZedGraphControl.ZedMouseEventHandler(this.zg1_MouseDownEvent);
            this.zg1.ScrollProgressEvent += new ZedGraph.ZedGraphControl.ScrollProgressHandler(this.zg1_ScrollProgressEvent);
            this.zg1.ScrollDoneEvent += new ZedGraph.ZedGraphControl.ScrollDoneHandler(this.zg1_ScrollDoneEvent);
            this.zg1.Resize += new System.EventHandler(this.zg1_Resize);
            this.zg1.ContextMenuBuilder += new ZedGraph.ZedGraphControl.ContextMenuBuilderEventHandler(this.zg1_ContextMenuBuilder);
            this.zg1.ZoomEvent += new ZedGraph.ZedGraphControl.ZoomEventHandler(this.zg1_ZoomEvent);
            this.zg1.MouseWheel += new System.Windows.Forms.MouseEventHandler(this.zg1_MouseWheel);
            // 
            // DataLoggerControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.zg1);
            this.DoubleBuffered = true;
            this.MinimumSize = new System.Drawing.Size(300, 300);
            this.Name = "DataLoggerControl";
            this.Size = new System.Drawing.Size(743, 546);
            this.Load += new System.EventHandler(this.DataLoggerControl_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        #region Helper functions

        //
        // Initialise the ZedGraphControl
        //
        private void initZedGraphControl()
        {
            // The graph stays hidden until drawGraph; the pane is shared with the file info so
            // code working through fileIO.Lfi can reach it.
            zg1.Visible = false;
            fileIO.Lfi.GraphPane = zg1.GraphPane;

            // Built on the same fileIO, so live sectors go into the file info the graph draws
            // from.
            rtDataController = new RTDataController(fileIO);

            // Empty placeholder converter; its Y axis settings are filled by resetYAxesSettings
            // below and replaced when New or a load picks a real type.
            fileIO.Lfi.ConvType = new ConverterType(string.Empty, new byte[2], new ParameterList());

            fileIO.Lfi.UnitLists = new List<UnitList>();
            // Factors convert seconds to each unit: hours 1/3600, minutes 1/60, seconds 1. Ids are
            // used directly elsewhere: 0 (hours) after a converter change on load, 2 (seconds) in
            // resetXAxisSettings.
            UnitList timeUnits = new UnitList(0, "Time");
            timeUnits.Add(new Unit(0, XAxisTimeUnits.hrs.ToString(), 1.0 / 3600, 0));
            timeUnits.Add(new Unit(1, XAxisTimeUnits.mins.ToString(), 1.0 / 60, 0));
            timeUnits.Add(new Unit(2, XAxisTimeUnits.secs.ToString(), 1.0, 0));
            timeUnits.SelectedUnit = timeUnits.GetUnitById(0);
            fileIO.Lfi.XTimeUnits = timeUnits;

            fileIO.Lfi.FileName = string.Empty;
            // Ten zero bytes, so a valid number, whose digits 3 and 4 isCgValid requires to be
            // non-zero, never matches on the first load.
            fileIO.Lfi.CGNumber = new byte[DataLoggerControl.CG_NUMBER_DIGITS];

            fileIO.Lfi.PLists = new DynFilteredPointList[MAX_TRACES];
            for (int i = 0; i < MAX_TRACES; i++)
            {
                fileIO.Lfi.PLists[i] = new DynFilteredPointList();
                // Each point list has its high/low logic switched on.
                fileIO.Lfi.PLists[i].IsApplyHighLowLogic = true;
            }

            // Starting state: no graph, nothing saved, auto-scroll on.
            dlState = DataLoggerState.NoGraph;
            fileSaved = false;
            autoScrollGraph = true;

            convTypeList = new List<ConverterType>();

            expCsvSettings = new ExportAsCsvSettings();

            // Must run after the placeholder converter exists and before setupZedGraph, whose
            // AddCurve reads each trace's line colour from these settings.
            resetXAxisSettings();
            resetYAxesSettings();

            // The reader gets convTypeList and the unit lists; the setup file must sit beside the
            // executing assembly. On failure the error is shown and Application.Exit is called,
            // which returns, so setupZedGraph still runs.
            xmlParametersRdr = new XmlDLSetupRdr(convTypeList, fileIO.Lfi.UnitLists);
            try
            {
                string theDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                xmlParametersRdr.ReadXml(Path.Combine(theDirectory, "DataLoggerSetup.xml"));
            }
            catch (Exception e)
            {
                MessageBox.Show("Error reading XML setup file.\r\n\r\n" + e.Message, MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                Application.Exit();
            }

            setupZedGraph();
        }

        //
        // Setup the ZedGraphControl
        //
        private void setupZedGraph()
        {
            GraphPane pane = zg1.GraphPane;

            // Axis.Default is static, so these title defaults apply to every axis created
            // afterwards, including the four below.
            Axis.Default.TitleFontSize = 10; // Normal font for axes
            Axis.Default.TitleFontBold = false;

            pane.Title.Text = getDefaultGraphTitle();
            pane.Title.FontSpec.Size = 12;

            pane.XAxis.Title.Text = getXAxisTitle();
            pane.XAxis.Title.FontSpec.IsBold = false;
            pane.XAxis.Title.FontSpec.Size = 12;
            pane.XAxis.Scale.FontSpec.Size = 9;
            pane.XAxis.MajorGrid.IsVisible = true;

            pane.XAxis.Scale.MaxGrace = 0;
            pane.XAxis.Scale.MaxGrace = 0;

            // Two left axes (YAxisList 0 and 1) and two right axes (Y2AxisList 0 and 1) are built
            // here; getYAxisIndexForTrace maps the traces onto them.
            pane.YAxisList.Clear();
            YAxis y1Axis = new YAxis();
            pane.YAxisList.Add(y1Axis);
            y1Axis.Title.FontSpec.Size = 12;
            y1Axis.Scale.FontSpec.Size = 9;
            y1Axis.Title.FontSpec.IsBold = false;
            y1Axis.MajorTic.IsOpposite = false;
            y1Axis.MinorTic.IsOpposite = false;
            y1Axis.MajorGrid.IsZeroLine = false;
            y1Axis.Scale.Align = AlignP.Inside;
            y1Axis.AxisGap = 12;
            y1Axis.Title.Gap = 0.2f;

            pane.Y2AxisList.Clear();
            Y2Axis y2Axis = new Y2Axis();
            pane.Y2AxisList.Add(y2Axis);
            y2Axis.IsVisible = true;
            y2Axis.Scale.FontSpec.Size = 9;
            y2Axis.Title.FontSpec.Size = 12;
            y2Axis.Title.FontSpec.IsBold = false;
            y2Axis.MajorTic.IsOpposite = false;
            y2Axis.MinorTic.IsOpposite = false;
            y2Axis.MajorGrid.IsZeroLine = false;
            y2Axis.MajorGrid.IsVisible = true;
            y2Axis.Scale.Align = AlignP.Inside;
            y2Axis.AxisGap = 12;
            y2Axis.Title.Gap = 0.2f;

            YAxis y3Axis = new YAxis();
            pane.YAxisList.Add(y3Axis);
            y3Axis.Title.FontSpec.Size = 12;
            y3Axis.Scale.FontSpec.Size = 9;
            y3Axis.MajorTic.IsInside = false;
            y3Axis.MinorTic.IsInside = false;
            y3Axis.MajorTic.IsOpposite = false;
            y3Axis.MinorTic.IsOpposite = false;
            y3Axis.MajorGrid.IsZeroLine = false;
            y3Axis.Scale.Align = AlignP.Inside;
            y3Axis.AxisGap = 12;
            y3Axis.Title.Gap = 0.2f;

            Y2Axis y4Axis = new Y2Axis();
            y4Axis.IsVisible = true;
            pane.Y2AxisList.Add(y4Axis);
            y4Axis.Scale.FontSpec.Size = 9;
            y4Axis.Title.FontSpec.Size = 12;
            y4Axis.MajorTic.IsInside = false;
            y4Axis.MinorTic.IsInside = false;
            y4Axis.MajorTic.IsOpposite = false;
            y4Axis.MinorTic.IsOpposite = false;
            y4Axis.MajorGrid.IsZeroLine = false;
            y4Axis.Scale.Align = AlignP.Inside;
            y4Axis.AxisGap = 12;
            y4Axis.Title.Gap = 0.2f;

            pane.Legend.IsVisible = false;
            zg1.IsScrollY2 = true;
            zg1.IsShowPointValues = true;
            zg1.GraphPane.IsFontsScaled = false;
            zg1.GraphPane.IsAlignGrids = true;

            // Create the Curve
            for (int i = 0; i < MAX_TRACES; i++)
            {
                // Each curve is bound to its point list in fileIO.Lfi; traces 0 and 1 use the left
                // axes and traces 2 and 3 the right, with the index from getYAxisIndexForTrace.
                LineItem curve = pane.AddCurve(null, fileIO.Lfi.PLists[i], fileIO.Lfi.ConvType.YAxesSettings[i].LineColour);
                curve.Line.IsOptimizedDraw = true;
                curve.Line.IsAntiAlias = true;
                curve.YAxisIndex = getYAxisIndexForTrace(i);
                curve.IsY2Axis = i >= 2;
            }

            // The context menu items are created in code and added to ZedGraph's menu each time it
            // is built, in zg1_ContextMenuBuilder.
            toolStripMenuItem_AutoScale = new System.Windows.Forms.ToolStripMenuItem();
            toolStripMenuItem_AutoScale_All = new System.Windows.Forms.ToolStripMenuItem();
            toolStripMenuItem_AutoScale_Trace1 = new System.Windows.Forms.ToolStripMenuItem();
            toolStripMenuItem_AutoScale_Trace2 = new System.Windows.Forms.ToolStripMenuItem();
            toolStripMenuItem_AutoScale_Trace3 = new System.Windows.Forms.ToolStripMenuItem();
            toolStripMenuItem_AutoScale_Trace4 = new System.Windows.Forms.ToolStripMenuItem();
            toolStripMenuItem_ZoomOutAll = new System.Windows.Forms.ToolStripMenuItem();
            toolStripMenuItem_GoTo = new System.Windows.Forms.ToolStripMenuItem();
            toolStripMenuItem_AutoScroll = new System.Windows.Forms.ToolStripMenuItem();
            toolStripSeparator1 = new ToolStripSeparator();

            this.toolStripMenuItem_AutoScale.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[]
            {
                this.toolStripMenuItem_AutoScale_All,
                this.toolStripMenuItem_AutoScale_Trace1,
                this.toolStripMenuItem_AutoScale_Trace2,
                this.toolStripMenuItem_AutoScale_Trace3,
                this.toolStripMenuItem_AutoScale_Trace4
            });
            this.toolStripMenuItem_AutoScale.Name = "toolStripMenuItem_AutoScale";
            this.toolStripMenuItem_AutoScale.Size = new System.Drawing.Size(173, 22);
            this.toolStripMenuItem_AutoScale.Text = "Auto Scale &Trace";

            this.toolStripMenuItem_AutoScale_All.Name = "toolStripMenuItem_All";
            this.toolStripMenuItem_AutoScale_All.Size = new System.Drawing.Size(152, 22);
            this.toolStripMenuItem_AutoScale_All.Text = "&All";
            this.toolStripMenuItem_AutoScale_All.Click += new System.EventHandler(this.toolStripMenuItem_AutoScale_All_Click);

            this.toolStripMenuItem_AutoScale_Trace1.Name = "toolStripMenuItem_Trace1";
            this.toolStripMenuItem_AutoScale_Trace1.Size = new System.Drawing.Size(152, 22);
            this.toolStripMenuItem_AutoScale_Trace1.Text = "Trace &1";
            this.toolStripMenuItem_AutoScale_Trace1.Click += new System.EventHandler(this.toolStripMenuItem_AutoScale_Trace1_Click);

            this.toolStripMenuItem_AutoScale_Trace2.Name = "toolStripMenuItem_Trace2";
            this.toolStripMenuItem_AutoScale_Trace2.Size = new System.Drawing.Size(152, 22);
            this.toolStripMenuItem_AutoScale_Trace2.Text = "Trace &2";
            this.toolStripMenuItem_AutoScale_Trace2.Click += new System.EventHandler(this.toolStripMenuItem_AutoScale_Trace2_Click);

            this.toolStripMenuItem_AutoScale_Trace3.Name = "toolStripMenuItem_Trace3";
            this.toolStripMenuItem_AutoScale_Trace3.Size = new System.Drawing.Size(152, 22);
            this.toolStripMenuItem_AutoScale_Trace3.Text = "Trace &3";
            this.toolStripMenuItem_AutoScale_Trace3.Click += new System.EventHandler(this.toolStripMenuItem_AutoScale_Trace3_Click);

            this.toolStripMenuItem_AutoScale_Trace4.Name = "toolStripMenuItem_Trace4";
            this.toolStripMenuItem_AutoScale_Trace4.Size = new System.Drawing.Size(152, 22);
            this.toolStripMenuItem_AutoScale_Trace4.Text = "Trace &4";
            this.toolStripMenuItem_AutoScale_Trace4.Click += new System.EventHandler(this.toolStripMenuItem_AutoScale_Trace4_Click);

            this.toolStripMenuItem_ZoomOutAll.Name = "toolStripMenuItem_ZoomOutAll";
            this.toolStripMenuItem_ZoomOutAll.Size = new System.Drawing.Size(173, 22);
            this.toolStripMenuItem_ZoomOutAll.Text = "Auto Scale &X Axis";
            this.toolStripMenuItem_ZoomOutAll.Click += new System.EventHandler(this.toolStripMenuItem_AutoScaleX_Click);

            this.toolStripMenuItem_GoTo.Name = "toolStripMenuItem_GoTo";
            this.toolStripMenuItem_GoTo.Size = new System.Drawing.Size(152, 22);
            this.toolStripMenuItem_GoTo.Text = "&Go To...";
            this.toolStripMenuItem_GoTo.Click += new System.EventHandler(this.toolStripMenuItem_GoTo_Click);

            // Auto Scroll starts checked but disabled; StartLogging enables it and StopLogging
            // disables it again.
            this.toolStripMenuItem_AutoScroll.Checked = true;
            this.toolStripMenuItem_AutoScroll.CheckOnClick = true;
            this.toolStripMenuItem_AutoScroll.CheckState = System.Windows.Forms.CheckState.Checked;
            this.toolStripMenuItem_AutoScroll.Enabled = false;
            this.toolStripMenuItem_AutoScroll.Name = "toolStripMenuItem_AutoScroll";
            this.toolStripMenuItem_AutoScroll.Size = new System.Drawing.Size(155, 22);
            this.toolStripMenuItem_AutoScroll.Text = "&Auto Scroll";
            this.toolStripMenuItem_AutoScroll.CheckedChanged += new System.EventHandler(this.toolStripMenuItem_AutoScroll_CheckedChanged);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(149, 6);

            SetSize();
        }

        //
        // SetSize()
        //
        private void SetSize()
        {
            // Makes the graph 20 pixels narrower and shorter than the control's client area.
            zg1.Size = new Size(this.ClientRectangle.Width - 20, this.ClientRectangle.Height - 20);
        }

        //
        // getYAxisIndexForTrace() - Return Y axis index (*ZedGraph use*) associated with graph trace no: yAxisIndex
        //
        private int getYAxisIndexForTrace(int traceNo)
        {
            // Index within YAxisList or Y2AxisList, the list chosen by IsY2Axis: trace 0 takes the
            // second left axis, trace 1 the first left, trace 2 the first right, trace 3 the
            // second right; any other value gives 0. getTraceIndexFromYAxis is the inverse.
            switch (traceNo)
            {
                case 0:     // Left axis (ZedGraph index = 1)
                    return 1;
                case 1:     // Left axis (ZedGraph index = 0)
                    return 0;
                case 2:     // Right axis (ZedGraph index = 0)
                    return 0;
                case 3:     // Right axis (ZedGraph index = 1)
                    return 1;
                default:
                    return 0;
            }
        }

        //
        // Draw the newly created graph (without the datapoints)
        //
        private void drawGraph()
        {
            // Shows the graph and applies every trace's settings to its curve and axis, then
            // filtering, axis layout and the scroll range for the current data.
            zg1.Visible = true;

            GraphPane pane = zg1.GraphPane;

            for (int i = 0; i < MAX_TRACES; i++)
            {
                Axis yAxis = pane.CurveList[i].GetYAxis(pane);
                YAxisSettings yAxisSettings = fileIO.Lfi.ConvType.YAxesSettings[i];

                yAxis.Scale.Min = yAxisSettings.YAxisMin;
                yAxis.Scale.Max = yAxisSettings.YAxisMax;

                LineItem curve = pane.CurveList[i] as LineItem;
                // Rebinds each curve to its point list in fileIO.Lfi.
                curve.Points = fileIO.Lfi.PLists[i];
                curve.Line.Color =
                    curve.Color = yAxisSettings.LineColour;
                curve.Symbol.Type = yAxisSettings.SymbolType;
                curve.Line.Style = yAxisSettings.LineDashStyle;
                curve.Symbol.Size = yAxisSettings.SymbolSize;
                curve.Line.Width = yAxisSettings.LineWidth;
                if (yAxisSettings.LineWidth == 0)
                    curve.Line.Color = Color.Transparent;       // We need to do this or we could draw a line

                yAxis.Scale.FontSpec.FontColor =
                    yAxis.Title.FontSpec.FontColor = yAxisSettings.LineColour;

               yAxis.Title.Text = getAxisTitle(i, false);
               yAxis.Scale.IsVisible = yAxisSettings.Enabled;
               yAxis.Title.IsOmitMag = !yAxisSettings.Enabled;
            }

            pane.XAxis.Title.Text = getXAxisTitle();

            // A loaded file keeps its current title only if it has a valid extension block;
            // otherwise, and for a fresh log, the default title is used.
            if (dlState == DataLoggerState.ReadyToLog || !fileIO.Lfi.HasValidExtnBlock)
                zg1.GraphPane.Title.Text = getDefaultGraphTitle();

            setDataBounds(false);
            zg1.AxisChange();
            // The scroll range is the data time range, e.g. 0 to 30 seconds straight after New.
            zg1.ScrollMinX = fileIO.Lfi.StartTime;
            zg1.ScrollMaxX = fileIO.Lfi.StopTime;
            zg1.Refresh();

            zg1.Focus();
        }

        //
        // getXAxisTitle()
        //
        private string getXAxisTitle()
        {
            // E.g. "Time, secs" with the seconds unit selected.
            return "Time, " + fileIO.Lfi.XTimeUnits.SelectedUnit.Name;
        }

        //
        // getAxisTitle()                               String eg. Temperature, °C  or while logging  Temperature, °C = 21.37
        //
        private string getAxisTitle(int traceNo, bool showLatestValue)
        {
            Parameter parameter = fileIO.Lfi.ConvType.YAxesSettings[traceNo].Parameter;
            // A trace with no parameter, as after resetYAxesSettings, gets an empty title.
            if (parameter == null)
                return string.Empty;

            string title = parameter.Name + parameter.Unit.GetUnitStringWithComma();
            DynFilteredPointList pl = fileIO.Lfi.PLists[traceNo];
            // The newest unfiltered value is shown with five significant digits, so 21.3712
            // appears as "= 21.371", even if filtering has left that point out of the drawn list.
            if (showLatestValue && pl.UnFilteredCount > 0)
                title += " = " + pl.UnFilteredY[pl.UnFilteredCount - 1].ToString("G5");
            return title;
        }

        //
        // getDefaultGraphTitle()                       String eg. RC400N_384(18768) - 1/1/08 12:35:47
        //      
        private string getDefaultGraphTitle()
        {
            string strSensorNo;
            string strUnitNo;

            // No serial suffix when the serial is missing, starts with a zero byte or is blank
            // after trimming; otherwise embedded zero bytes are shown as the two characters \0.
            if (sensorSerialNo == null || sensorSerialNo[0] == '\0' || (strSensorNo = Encoding.UTF8.GetString(sensorSerialNo).Trim()) == string.Empty)
                strUnitNo = string.Empty;
            else
                strUnitNo = " (" + strSensorNo.Replace("\0", "\\0") + ")";

            string loggingInfo = strUnitNo;
            // For a loaded file without a valid extension block the serial is left out.
            if (dlState == DataLoggerState.FileLoaded && !fileIO.Lfi.HasValidExtnBlock)
                loggingInfo = string.Empty;

            DateTime startDateTime = fileIO.Lfi.StartLoggingDateTime;

            // Converter name, the optional serial in brackets, then the start date and time unless
            // it equals INVALID_DATETIME.
            return fileIO.Lfi.ConvType.ConverterName + loggingInfo + (startDateTime == LogFileInfo.INVALID_DATETIME ? "" : " - " + startDateTime.ToString());
        }

        //
        // initAxesSettingsForCg()
        //
        private bool initAxesSettingsForCg(byte[] cgNo)
        {
            // The first converter whose digits 3 and 4 match wins; with no match nothing changes
            // and false is returned.
            foreach (ConverterType converter in convTypeList)
            {
                if (converter.CgNoDigits3And4[0] == cgNo[2] && converter.CgNoDigits3And4[1] == cgNo[3])
                {
                    fileIO.Lfi.ConvType = new ConverterType(converter.ConverterName, converter.CgNoDigits3And4, converter.ParamList);
                    // Each trace's settings come from Clone() rather than sharing the object held
                    // in convTypeList.
                    for (int i = 0; i < MAX_TRACES; i++)
                        fileIO.Lfi.ConvType.YAxesSettings[i] = converter.YAxesSettings[i].Clone();

                    return true;
                }
            }
            return false;
        }

        //
        // getSupportedConverterTypes()
        //
        private string[] getSupportedConverterTypes()
        {
            // One entry per converter in convTypeList order, its name followed by "(CG" and its
            // two digits; LoadData relies on this order to map a selected index back.
            string[] converters = new string[convTypeList.Count];
            for (int i = 0; i < convTypeList.Count; i++)
                converters[i] = convTypeList[i].ConverterName + " (CG" + Encoding.UTF8.GetString(convTypeList[i].CgNoDigits3And4) + ")";

            return converters;
        }

        //
        // saveTempLogFile()
        //
        private bool saveTempLogFile()
        {
            // Save As for data still in the temporary logging file.
            saveFileDialog_LogData.Title = "Save Log File As";
            if (saveFileDialog_LogData.ShowDialog() == DialogResult.OK)
            {
                string newLogFileName = saveFileDialog_LogData.FileName;

                // Logging stops first; the data size and extension block are written before the
                // copy so the copy carries them. The destination is overwritten if it exists, then
                // the temporary file is deleted.
                if (dlState == DataLoggerState.Logging)
                    fileIO.StopLogging();

                fileIO.WriteDataSize();  // Write current number of data sectors
                fileIO.UpdateExtensionBlock();
                File.Copy(fileIO.CurrLoggingFileName, newLogFileName, true);   // Copy logging file to new location
                File.Delete(fileIO.CurrLoggingFileName);                        // Remove the temp logging file

                fileIO.Lfi.FileName = newLogFileName;

                // From here the data counts as a loaded, saved file, and the zoom history is
                // cleared.
                dlState = DataLoggerState.FileLoaded;

                fileSaved = true;

                zg1.GraphPane.ZoomStack.Clear();
                if (SaveFileCompleted != null) SaveFileCompleted(this, EventArgs.Empty);
                return true;
            }

            return false;
        }

        // 
        // isCgValid()
        // 
        private bool isCgValid(byte[] cgNo)
        {
            // Exactly ten bytes, starting with C and G, with digits 3 and 4 non-zero.
            return cgNo.Length == CG_NUMBER_DIGITS && cgNo[0] == 'C' && cgNo[1] == 'G' && cgNo[2] != '\0' && cgNo[3] != '\0';
        }

        private string getFileNameString()
        {
            // Label for the progress dialogs; unsaved data shows "log file" because LogFileName
            // stays empty until a save.
            return LogFileName == string.Empty ? "log file" : LogFileName;
        }

        //
        // clearPointLists() - Clear the point lists
        //
        private void clearPointLists()
        {
            for (int i = 0; i < MAX_TRACES; i++)
                fileIO.Lfi.PLists[i].Clear();
        }

        //
        // resetXAxisSettings()
        //
        private void resetXAxisSettings()
        {
            // Seconds (id 2), with the view and the data range both 0 to 30.
            fileIO.Lfi.XTimeUnits.SelectedUnit = fileIO.Lfi.XTimeUnits.GetUnitById(2);
            fileIO.Lfi.StartTime = zg1.GraphPane.XAxis.Scale.Min = 0;
            fileIO.Lfi.StopTime = zg1.GraphPane.XAxis.Scale.Max = 30;
        }

        //
        // resetYAxesSettings()
        //
        private void resetYAxesSettings()
        {
            // Default settings for the four traces, differing only in colour: black, red, blue and
            // green, with solid lines and no symbols.
            fileIO.Lfi.ConvType.YAxesSettings[0] = new YAxisSettings(false, null, 0, 1, System.Drawing.Drawing2D.DashStyle.Solid, 1, Color.Black, SymbolType.None, 4);
            fileIO.Lfi.ConvType.YAxesSettings[1] = new YAxisSettings(false, null, 0, 1, System.Drawing.Drawing2D.DashStyle.Solid, 1, Color.Red, SymbolType.None, 4);
            fileIO.Lfi.ConvType.YAxesSettings[2] = new YAxisSettings(false, null, 0, 1, System.Drawing.Drawing2D.DashStyle.Solid, 1, Color.Blue, SymbolType.None, 4);
            fileIO.Lfi.ConvType.YAxesSettings[3] = new YAxisSettings(false, null, 0, 1, System.Drawing.Drawing2D.DashStyle.Solid, 1, Color.Green, SymbolType.None, 4);
        }

        //
        // setDataBounds()                      Only filter points for each axis if any points are out of range.
        //                                      This is much quicker than calling FilterData() unconditionally.
        //                                      Also, if any points are going to be removed, toggle the Symbols property on
        //                                      to avoid disconcerting split lines when Symbols are drawn.
        //                                      Symbols are not drawn if extraordinary numbers of points are being displayed.
        //
        private void setDataBounds(bool onlyFilterNewData)
        {
            // Does nothing until all four curves exist, since it can be reached before
            // setupZedGraph has added them.
            if (zg1.GraphPane.CurveList.Count < MAX_TRACES)      // Create curve before initialising the graph pane
                return;

            bool showSymbols = true;
            Scale scale = zg1.GraphPane.XAxis.Scale;
            float width = zg1.GraphPane.Chart.Rect.Width;
			// Target point count: four times the chart width in pixels, or the control's width
			// when the chart is under 200 pixels wide; a 500-pixel chart gives 2000.
			int widthInt = width < 200 ? this.Width : (int) (width * 4);

            for (int i = 0; i < MAX_TRACES; i++)
            {
                DynFilteredPointList pl = (DynFilteredPointList)((LineItem)zg1.GraphPane.CurveList[i]).Points;
                pl.FilterData(scale.Min, scale.Max, widthInt, onlyFilterNewData);
                // If any trace has more points in view than the target, symbols are hidden on all
                // four traces.
                if (pl.MaxBoundIndex - pl.MinBoundIndex > widthInt)
                    showSymbols = false;
            }

            // Turning symbols off needs a full repaint, since UpdateGraph otherwise repaints only
            // a narrow strip.
            if (((LineItem)zg1.GraphPane.CurveList[0]).Symbol.IsVisible && !showSymbols)
                refreshWholeGraph = true;

            for (int i = 0; i < MAX_TRACES; i++)
                ((LineItem)zg1.GraphPane.CurveList[i]).Symbol.IsVisible = showSymbols;
        }

        /// <summary>
        /// Both arrays must hold at least MAX_TRACES entries; restoreYMinsMaxs puts the values back
        /// in the same trace order.
        /// </summary>
        private void saveYMinsMaxs(double[] yMins, double[] yMaxs)
        {
            CurveList curveList = zg1.GraphPane.CurveList;
            for (int i = 0; i < MAX_TRACES; i++)
            {
                yMins[i] = curveList[i].GetYAxis(zg1.GraphPane).Scale.Min;
                yMaxs[i] = curveList[i].GetYAxis(zg1.GraphPane).Scale.Max;
            }
        }

        private void restoreYMinsMaxs(double[] yMins, double[] yMaxs)
        {
            CurveList curveList = zg1.GraphPane.CurveList;
            for (int i = 0; i < MAX_TRACES; i++)
            {
                curveList[i].GetYAxis(zg1.GraphPane).Scale.Min = yMins[i];
                curveList[i].GetYAxis(zg1.GraphPane).Scale.Max = yMaxs[i];
            }
        }

        /// <summary>
        /// Takes each non-empty list's first X as its earliest and last X as its latest, so it
        /// relies on points being in ascending X; lists that are empty or not DynFilteredPointList
        /// are skipped, and if none has points the view is left unchanged.
        /// </summary>
        private void setXMinMaxForData()
        {
            double min = double.MaxValue;
            double max = double.MinValue;

            for (int i = 0; i < MAX_TRACES; i++)
            {
                DynFilteredPointList pointList = zg1.GraphPane.CurveList[i].Points as DynFilteredPointList;
                if (pointList != null)
                {
                    int count = pointList.Count;
                    if (count > 0)
                    {
                        if (pointList[0].X < min)
                            min = pointList[0].X;
                        if (pointList[count - 1].X > max)
                            max = pointList[count - 1].X;
                    }
                }
            }
            if (min < double.MaxValue)
                zg1.GraphPane.XAxis.Scale.Min = min;
            if (max > double.MinValue)
                zg1.GraphPane.XAxis.Scale.Max = max;
        }

        private void autoScaleTraces(uint tracesMask)
        {
            GraphPane graphPane = zg1.GraphPane;
            for (int i = 0; i < MAX_TRACES; i++)
            {
                if (SysalixLogFileIO.IsTraceMarked(tracesMask, i))
                {
                    // Uses the minima and maxima recorded in fileIO.Lfi; while logging they go
                    // through KeepDataWithin80pc before being applied.
                    double yAxisMin = fileIO.Lfi.MinValues[i];
                    double yAxisMax = fileIO.Lfi.MaxValues[i];
                    Scale scale = graphPane.CurveList[i].GetYAxis(graphPane).Scale;
                    if (dlState == DataLoggerState.Logging)
                        SysalixLogFileIO.KeepDataWithin80pc(fileIO.Lfi.MinValues[i], fileIO.Lfi.MaxValues[i], ref yAxisMin, ref yAxisMax);

                    scale.Min = yAxisMin;
                    scale.Max = yAxisMax;
                    scale.FormatAuto = true;
                }
            }
            zg1.GraphPane.AxisChange();
            zg1.Refresh();
        }

        //
        // yAxisClicked()
        //
        private void yAxisClicked(int traceNo, MouseButtons button)
        {
            // Left click opens the Y axis dialog on this trace; middle click on an enabled trace
            // reports how many points are in view and their average.
            if (button == MouseButtons.Left)
            {
                this.SetupYAxes(traceNo);
                return;
            }
            else if (button == MouseButtons.Middle && fileIO.Lfi.ConvType.YAxesSettings[traceNo].Enabled)
            {
                DynFilteredPointList pointList = zg1.GraphPane.CurveList[traceNo].Points as DynFilteredPointList;
                List<double> unfilteredData = pointList.UnFilteredX;
                List<double> unfilteredYs = pointList.UnFilteredY;
                int unfilteredCount = pointList.UnFilteredCount;
                int minBound = pointList.MinBoundIndex;
                int maxBound = pointList.MaxBoundIndex;
                // Negative bounds are raised to 0 before they are used as indexes.
                if (minBound < 0) minBound = 0;
                if (maxBound < 0) maxBound = 0;

                if (unfilteredData.Count == 0)
                    return;

                // A bound lying just outside the view is moved one point inward; if that leaves
                // the bounds crossed, nothing is shown.
                if (unfilteredData[minBound] < zg1.GraphPane.XAxis.Scale.Min) minBound++;   // filter just to make sure
                if (unfilteredData[maxBound] > zg1.GraphPane.XAxis.Scale.Max) maxBound--;

                if (maxBound < minBound)
                    return;

                // Bounds 10 and 19 give 10 points, and the average is their Y sum divided by 10.
                int pointsShown = maxBound - minBound + 1;
                double sum = 0;
                for (int i = minBound; i <= maxBound; i++)
                    sum += pointList.UnFilteredY[i];

                MessageBox.Show(getAxisTitle(traceNo, false) + ", is showing " + pointsShown + " of " + unfilteredCount + " data points.\r\nAverage = " + (sum / pointsShown).ToString("G8"), MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        //
        // Return real trace index (zero-based index corresponding to fileIO.Lfi.PLists and dlControl.YAxesSettings) given Curve index and side (Left or Right) of Y axis
        //
        private int getTraceIndexFromYAxis(bool isY2Axis, int yAxisIndex)
        {
            // Right index 0 is trace 2, otherwise trace 3; left index 0 is trace 1, otherwise
            // trace 0.
            if (isY2Axis)
                if (yAxisIndex == 0) return 2;
                else return 3;
            else
                if (yAxisIndex == 0) return 1;
                else return 0;
        }

        private int getTraceFromCoordinates(Point p)
        {
            YAxisList yAxisList = zg1.GraphPane.YAxisList;
            Y2AxisList y2AxisList = zg1.GraphPane.Y2AxisList;
            // Returns -1 above the chart and between the axes; left of the chart, the outer band
            // as wide as YAxisList[1] needs is trace 0 and the rest trace 1.
            if (p.Y < zg1.GraphPane.Chart.Rect.Top)
                return -1;      // Outside of chart area

            if (p.X <= zg1.GraphPane.Chart.Rect.Left)       // Left Y axis
            {
                using (Graphics g = this.CreateGraphics())
                {
                    float ret;
                    float space = yAxisList[1].CalcSpace(g, zg1.GraphPane, zg1.GraphPane.CalcScaleFactor(), out ret);
                    if (p.X < Math.Round(space))
                        return 0;
                    else
                        return 1;
                }
            }
            else if (p.X >= zg1.GraphPane.Chart.Rect.Right)       // Right Y axis
            {
                using (Graphics g = this.CreateGraphics())
                {
                    float ret;
                    float space = y2AxisList[0].CalcSpace(g, zg1.GraphPane, zg1.GraphPane.CalcScaleFactor(), out ret);
                    // Right of the chart, points closer than the first right axis's width plus the
                    // second's gap are trace 2, farther ones trace 3.
                    if (p.X < Math.Round(zg1.GraphPane.Chart.Rect.Right + space + y2AxisList[1].AxisGap))
                        return 2;
                    else
                        return 3;
                }
            }
            else
                return -1;      // If get to here
        }

        private void zoomYAxisTrace(int traceNo, int y, int scrollWheelDelta)
        {
            GraphPane graphPane = zg1.GraphPane;
            if (fileIO.Lfi.ConvType.YAxesSettings[traceNo].Enabled)
            {
                Scale scale = graphPane.CurveList[traceNo].GetYAxis(graphPane).Scale;
                double vertRange = scale.Max - scale.Min;
                double wheelDirectionUp, wheelDirectionDown;

                // Each wheel step moves each end by 2.5% of the range, doubled for the top end
                // when the pointer is in the lower half and for the bottom end when it is in the
                // upper half.
                wheelDirectionUp = wheelDirectionDown = 0.025 * vertRange;

                if (y > graphPane.Chart.Rect.Top + graphPane.Chart.Rect.Height / 2)
                    wheelDirectionUp *= 2;
                else
                    wheelDirectionDown *= 2;

                // A negative delta widens the range and a positive one narrows it: 0 to 100 with
                // the pointer low and a negative delta becomes -2.5 to 105.
                if (scrollWheelDelta < 0)
                {
                    scale.Max += wheelDirectionUp;
                    scale.Min -= wheelDirectionDown;
                }
                else
                {
                    scale.Max -= wheelDirectionUp;
                    scale.Min += wheelDirectionDown;
                }

                scale.FormatAuto = true;
            }
            // The axes are recalculated and redrawn even for a disabled trace, whose range is left
            // as it was.
            zg1.GraphPane.AxisChange();
            zg1.Refresh();
        }

        #endregion Helper functions

        #region EventHandlers

        private void DataLoggerControl_Load(object sender, EventArgs e)
        {
            // Graph set-up needs the running application, so it is skipped in the designer.
            if (!DesignMode)
                initZedGraphControl();
        }

        private void zg1_ContextMenuBuilder(ZedGraphControl control, ContextMenuStrip menuStrip, Point mousePt, ZedGraphControl.ContextMenuObjectState objState)
        {
            // Removes ZedGraph's "set_default" item and appends this control's items; the same
            // item objects are added each time the menu is built.
            menuStrip.Items.RemoveByKey("set_default");
            menuStrip.Items.AddRange(new ToolStripItem[] {
                this.toolStripSeparator1,
                this.toolStripMenuItem_ZoomOutAll,
                this.toolStripMenuItem_AutoScale,
                this.toolStripMenuItem_GoTo,
                this.toolStripMenuItem_AutoScroll
            });
        }

        private void zg1_ZoomEvent(ZedGraphControl control, ZoomState oldState, ZoomState newState)
        {
            Scale scale = zg1.GraphPane.XAxis.Scale;

            // A span below MinZoomWidth is widened around its centre and the handler stops there;
            // in minutes, a span narrower than 0.005 becomes 0.005 wide.
            if (scale.Max - scale.Min < MinZoomWidth)
            {
                double centre = (scale.Max + scale.Min) / 2;
                scale.Min = centre - MinZoomWidth / 2;
                scale.Max = centre + MinZoomWidth / 2;
                return;
            }

            // The view may not start before the data.
            if (scale.Min < fileIO.Lfi.StartTime)
                scale.Min = fileIO.Lfi.StartTime;

            if (isAutoScrollingGraph)
            {
                // While auto-scrolling the span is kept, and a view not starting at the data start
                // is moved so the latest point sits halfway across, as in UpdateGraph.
                double t = scale.Max - scale.Min;
                double tn = t * AUTOSCROLL_FRACTION;
                if (scale.Min > fileIO.Lfi.StartTime)
                    scale.Min = fileIO.Lfi.StopTime - tn;
                scale.Max = scale.Min + t;
            }
            else
            {
                // Otherwise the view may not end past the data.
                if (scale.Max > fileIO.Lfi.StopTime)
                    scale.Max = fileIO.Lfi.StopTime;
            }

            setDataBounds(false);
            zg1.Invalidate();
        }

        private void zg1_MouseWheel(object sender, MouseEventArgs e)
        {
            // delta value:  120 = scroll up 1/2 screen		500 = scroll up full screen
            //              -120 = scroll down 1/2 screen	   -500 = scroll down full screen
            int traceNo = getTraceFromCoordinates(e.Location);
            // The wheel only zooms a Y axis when the pointer is over one of the four axis areas.
            if (traceNo == -1)
                return;

            zoomYAxisTrace(traceNo, e.Y, e.Delta);
        }

        private string zg1_PointValueHandler(ZedGraphControl sender, GraphPane pane, CurveItem curve, int iPt)
        {
            // The tool tip names the trace by its axis title, then the point's time and value.
            PointPair point = curve[iPt];
            // Time and value use up to six significant digits.
            return curve.GetYAxis(pane).Title.Text + Environment.NewLine + getXAxisTitle() + ": " + point.X.ToString("G6") +
                Environment.NewLine + "Value: " + point.Y.ToString("G6");
        }

        private void zg1_ScrollProgressEvent(ZedGraphControl sender, System.Windows.Forms.ScrollBar scrollBar, ZoomState oldState, ZoomState newState)
        {
            // Scrolling changes the visible X range, so the point lists are refiltered before
            // redrawing.
            setDataBounds(false);
            zg1.Refresh();
        }

        private void zg1_ScrollDoneEvent(ZedGraphControl sender, System.Windows.Forms.ScrollBar scrollBar, ZoomState oldState, ZoomState newState)
        {
            // Same refilter once scrolling ends, for the final position.
            setDataBounds(false);
            zg1.Refresh();
        }

        private void zg1_Resize(object sender, EventArgs e)
        {
            // Control has been resized (or initially sized), recalculate the curves shown in drawing
            setDataBounds(false);
            zg1.Refresh();
        }

        private bool zg1_MouseDownEvent(ZedGraphControl sender, MouseEventArgs e)
        {
            // Clicks above the chart open the title editor, below it the units dialog, and on a Y
            // axis area the axis actions; true marks the click as handled, and false lets ZedGraph
            // handle clicks inside the chart.
            int traceNo = getTraceFromCoordinates(e.Location);
            if (traceNo == -1)
            {
                if (e.Y < zg1.GraphPane.Chart.Rect.Top)             // Selected graph title area
                    this.EditTitle();
                else if (e.Y > zg1.GraphPane.Chart.Rect.Bottom)     // Selected X axis title area
                    this.SetupUnits();
                else
                    return false;
            }
            else    // Selected Y axis title area
                this.yAxisClicked(traceNo, e.Button);

            return true;
        }

        private void showProgressForm_LoadDataCompleted(object sender, DLActionDoneEventArgs e)
        {
            // Closing the dialog ends the ShowDialog call that started the load.
            showProgressForm.Close();

            if (e.ErrorCode == DLErrorCode.NoError)
            {
                // A reload during logging, from SetupYAxes or SetupUnits, keeps the Logging state
                // and only asks for a full repaint.
                if (this.dlState == DataLoggerState.Logging)
                {
                    refreshWholeGraph = true;
                    return;
                }

                dlState = DataLoggerState.FileLoaded;
                drawGraph();
                // Loading the temporary logging file itself, as in recovery, counts as unsaved
                // data.
                fileSaved = !fileIO.Lfi.FileName.Equals(fileIO.CurrLoggingFileName);

                // The CSV parameter list is rebuilt from the parameters of the loaded file's
                // converter type.
                expCsvSettings.ParamList.Clear();
                for (int i = 0; i < fileIO.Lfi.ConvType.ParamList.Count; i++)
                    expCsvSettings.ParamList.Add(fileIO.Lfi.ConvType.ParamList[i]);

                if (LoadDataCompleted != null) LoadDataCompleted(sender, e);
            }
        }

        private void showProgressForm_NotifyExportedCsv(object sender, DLActionDoneEventArgs e)
        {
            // This and the next two handlers only pass the progress form's result on to the host's
            // events.
            if (ExportCsvCompleted != null) ExportCsvCompleted(sender, e);
        }

        private void showProgressForm_NotifyExportedLog(object sender, DLActionDoneEventArgs e)
        {
            if (ExportLogCompleted != null) ExportLogCompleted(sender, e);
        }

        private void showProgressForm_NotifyDoneSetupSdCard(object sender, DLActionDoneEventArgs e)
        {
            if (SetupSdCardCompleted != null) SetupSdCardCompleted(sender, e);
        }

        private void toolStripMenuItem_AutoScale_All_Click(object sender, EventArgs e)
        {
            this.AutoScaleAllTraces();
        }

        private void toolStripMenuItem_AutoScale_Trace1_Click(object sender, EventArgs e)
        {
            // Menu traces are numbered from 1, trace indexes from 0.
            this.AutoScaleTrace(0);
        }

        private void toolStripMenuItem_AutoScale_Trace2_Click(object sender, EventArgs e)
        {
            this.AutoScaleTrace(1);
        }

        private void toolStripMenuItem_AutoScale_Trace3_Click(object sender, EventArgs e)
        {
            this.AutoScaleTrace(2);
        }

        private void toolStripMenuItem_AutoScale_Trace4_Click(object sender, EventArgs e)
        {
            this.AutoScaleTrace(3);
        }

        private void toolStripMenuItem_AutoScaleX_Click(object sender, EventArgs e)
        {
            this.AutoScaleXAxis();
        }

        private void toolStripMenuItem_SetupUnits_Click(object sender, EventArgs e)
        {
            this.SetupUnits();
        }

        private void toolStripMenuItem_GoTo_Click(object sender, EventArgs e)
        {
            this.GoToTimeX();
        }

        private void toolStripMenuItem_AutoScroll_CheckedChanged(object sender, EventArgs e)
        {
            // Keeps the flag in step with the menu check box.
            autoScrollGraph = toolStripMenuItem_AutoScroll.Checked;
        }

        #endregion EventHandlers
    }
}
