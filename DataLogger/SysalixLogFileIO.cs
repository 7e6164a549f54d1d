/*
 * Moves log data between disk and the graph: readHeaders parses the two header sectors and two
 * blobs into a LogFileInfo, readDataSectors yields CRC-checked data sectors in logging order,
 * telegramsOf splits each sector into telegram records, TimeDecoder turns their time stamps into
 * seconds and tryGetStdValue pulls one parameter's value from a telegram. LoadData and
 * AddRtDataSector feed those values into the traces' point lists, while the CSV and log exports
 * and card setup reuse the same readers and buildHeaders. Each file job starts with readHeaders,
 * because the offsets, sizes and filters that the later steps take from Lfi come from it.
 * Real-time logging keeps one open stream in rtFile between StartLogging and StopLogging.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;

using ZedGraph;

namespace DataLogger
{
    /// <summary>
    /// Reads and writes SYSALIX log files: whole 512-byte sectors holding a configuration header,
    /// the config data, the host's parameter header and global parameter block, the two-sector
    /// extension block and the data sectors, each data sector with its sector number, its
    /// telegrams and a CRC. Numbers are little-endian.
    /// </summary>
    public class SysalixLogFileIO
    {
        /// <summary>
        /// Must be the first int of the configuration header; readHeaders rejects a file with any
        /// other value there.
        /// </summary>
        public const int FILE_TYPE_VERSION = 1;
        /// <summary>
        /// Written as the second header int by buildHeaders; card setup, real-time logging and log
        /// export each pass their own id.
        /// </summary>
        public const int GENERATOR_SD_CARD = 0;
        public const int GENERATOR_RT_LOGGING = 1;
        public const int GENERATOR_EXPORT = 2;
        public const byte CYCLIC_TELEGRAM = 6;
        public const byte BROADCAST_TELEGRAM = 7;
        // Sector number and telegram count start a data sector; a telegram record starts with its
        // time stamp, type, object number and data count.
        public const int DATA_SECTOR_HEADER_SIZE = 6;
        public const int TELEGRAM_HEADER_SIZE = 8;
        private const int DATA_SIZE_FIELD_OFFSET = 48;      // Size_SysalixData, 13th header field
        private const double ROLL_OVER_MS = 4294967296.0;  // the logger's clock wraps at 2^32 ms
        private const int SIZE_1MB = 1048576;

        /// <summary>
        /// Built once for the type; CalcCRC looks up one entry per byte instead of shifting eight
        /// bits.
        /// </summary>
        private static readonly ushort[] crcTable = makeCrcTable();

        /// <summary>
        /// The state every job reads and fills: file name, header values, conversion setup, point
        /// lists and each trace's min and max.
        /// </summary>
        private LogFileInfo lfi = new LogFileInfo();
        private int adapterUsbNo;
        /// <summary>
        /// Null until StartLogging or OpenRtLogFile and again after CloseRtLogFile.
        /// </summary>
        private FileStream rtFile;
        /// <summary>
        /// rtTime and rtSectorIndex carry time decoding from one AddRtDataSector call to the next,
        /// so a clock wrap between sectors is still found.
        /// </summary>
        private TimeDecoder rtTime;
        private int rtSectorIndex;

        public SysalixLogFileIO()
        {
            // Telegram filters record everything unless set.
            lfi.TelegramType0Filter = lfi.TelegramType1Filter = lfi.TelegramType2Filter =
                lfi.TelegramType3Filter = lfi.TelegramType4Filter = 0xFFFFFFFF;
            lfi.TelegramType5FilterMaxObjNo = lfi.TelegramType6FilterMaxObjNo = 0xFFFF;
            lfi.TelegramType7Filter = 0xFFFF;
        }

        public LogFileInfo Lfi { get { return lfi; } }

        public int AdapterUsbNo
        {
            get { return adapterUsbNo; }
            set { adapterUsbNo = value; }
        }

        /// <summary>
        /// The temporary real-time logging file, one for each adapter USB number.
        /// </summary>
        public string CurrLoggingFileName
        {
            // The path is rebuilt on each read, so changing AdapterUsbNo points to another file;
            // adapter 2 gives a name ending in 2.dat in the temp folder.
            get { return Path.Combine(Path.GetTempPath(), "SysalixRtLog" + adapterUsbNo + ".dat"); }
        }

        #region Jobs

        /// <summary>
        /// The CG number in the file's config data; throws when the file is not a log file.
        /// </summary>
        public byte[] GetCgNo(string fileName)
        {
            // A separate LogFileInfo, so probing another file leaves Lfi untouched; CRCs are not
            // checked here.
            LogFileInfo info = new LogFileInfo();
            // FileShare.ReadWrite lets the file be read while another stream, such as the
            // real-time logger's, has it open for writing.
            using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                readHeaders(fs, info, false);
            return info.CGNumber;
        }

        /// <summary>
        /// Fills the point lists of the traces marked in tracesMask from Lfi.FileName. A whole load
        /// (setAxesToMinMaxs) also reads the extension block, which restores the view; without one
        /// the axes are set to the data. origParamUnitIds, when given, are the unit ids that the
        /// kept Y ranges are in. X is always built in the selected time unit, so a change of it
        /// (xAxisUnitsChanged) needs nothing more.
        /// </summary>
        public DLErrorCode LoadData(bool setAxesToMinMaxs, uint tracesMask, bool xAxisUnitsChanged, int[] origParamUnitIds, BackgroundWorker worker, DoWorkEventArgs e)
        {
            // Only the three exception types below become error codes; any other exception reaches
            // the caller.
            try
            {
                using (FileStream fs = new FileStream(lfi.FileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    // Read with CRC checks, refreshing Lfi's offsets and sizes before any block or
                    // sector is read.
                    readHeaders(fs, lfi, true);
                    if (setAxesToMinMaxs)
                    {
                        // Only a whole load reads the extension block; a reload of some traces
                        // keeps the view and start time already in Lfi.
                        lfi.HasValidExtnBlock = lfi.ExtnBlock.ReadExtensionBlock(readAt(fs, lfi.Offset_ExtensionBlock, lfi.Size_ExtensionBlock), lfi);
                        // Without a valid block, times count from zero seconds.
                        if (!lfi.HasValidExtnBlock)
                            lfi.StartTimeSecs = 0;
                    }

                    YAxisSettings[] axes = lfi.ConvType.YAxesSettings;
                    // Only marked traces are cleared and given a parameter; the others stay null
                    // here, so addPoints leaves their lists untouched.
                    Parameter[] parameters = new Parameter[DataLoggerControl.MAX_TRACES];
                    for (int i = 0; i < DataLoggerControl.MAX_TRACES; i++)
                    {
                        if (!IsTraceMarked(tracesMask, i))
                            continue;
                        lfi.PLists[i].Clear();
                        parameters[i] = axes[i].Parameter;
                        // Min starts at MaxValue and max at MinValue so the first point sets both;
                        // if no point arrives, min stays above max, which marks an empty trace
                        // below.
                        lfi.MinValues[i] = double.MaxValue;
                        lfi.MaxValues[i] = double.MinValue;
                    }

                    // Both lists are rebuilt from scratch; the TimeDecoder appends wrap sectors
                    // straight into Lfi's list.
                    lfi.SectorStartTimesSecs.Clear();
                    lfi.TimeStampRollOverSectors.Clear();
                    TimeDecoder time = new TimeDecoder(lfi.StartTimeSecs, lfi.TimeStampRollOverSectors);
                    int sectorIndex = 0;
                    bool hasData = false;
                    // Both default to the start time so that an empty file still gets a defined
                    // range.
                    double firstSecs = lfi.StartTimeSecs, lastSecs = lfi.StartTimeSecs;
                    foreach (byte[] sector in readDataSectors(fs, worker, e))
                    {
                        foreach (Telegram t in telegramsOf(sector))
                        {
                            double secs = time.ToSecs(t.TimeStamp, sectorIndex);
                            // A sector's first telegram adds its start time while the list's
                            // length equals that sector's index.
                            if (lfi.SectorStartTimesSecs.Count == sectorIndex)
                                lfi.SectorStartTimesSecs.Add(secs);
                            if (!hasData)
                                firstSecs = secs;
                            hasData = true;
                            lastSecs = secs;
                            addPoints(parameters, t, sector, lfi.ConvertXTimeFromSecs(secs));
                        }
                        sectorIndex++;
                    }
                    // readDataSectors sets e.Cancel and stops early on cancel; the partly filled
                    // lists are left as they are.
                    if (e.Cancel)
                        return DLErrorCode.OperationCancelled;

                    // The raw first time stamp in seconds, not offset by the start time.
                    lfi.FirstTimeStampSecs = time.FirstTimeStampSecs;
                    lfi.StartTime = lfi.ConvertXTimeFromSecs(firstSecs);
                    // An empty file shows the 30 s of an empty graph.
                    lfi.StopTime = lfi.ConvertXTimeFromSecs(hasData ? lastSecs : firstSecs + 30);

                    for (int i = 0; i < DataLoggerControl.MAX_TRACES; i++)
                    {
                        if (!IsTraceMarked(tracesMask, i))
                            continue;
                        // Min above max means no point was added, from the initial values set
                        // before the loop.
                        bool traceHasData = lfi.MinValues[i] <= lfi.MaxValues[i];
                        // A kept Y range is converted to the current unit first, so a unit change
                        // keeps the same physical span.
                        if (origParamUnitIds != null)
                            convertYRange(axes[i], origParamUnitIds[i]);
                        // Only a whole load with no stored view fits the Y axis to the data.
                        if (setAxesToMinMaxs && !lfi.HasValidExtnBlock && traceHasData)
                        {
                            axes[i].YAxisMin = lfi.MinValues[i];
                            axes[i].YAxisMax = lfi.MaxValues[i];
                            // A flat trace would give a zero-height axis; all values 5 gives 4.5
                            // to 5.5.
                            if (axes[i].YAxisMin == axes[i].YAxisMax)
                                KeepDataWithin80pc(lfi.MinValues[i], lfi.MaxValues[i], ref axes[i].YAxisMin, ref axes[i].YAxisMax);
                        }
                        // An empty trace takes its axis range as min and max, so min is no longer
                        // above max for later users.
                        if (!traceHasData)
                        {
                            lfi.MinValues[i] = axes[i].YAxisMin;
                            lfi.MaxValues[i] = axes[i].YAxisMax;
                        }
                    }

                    // The X axis spans the data only when no extension block has already set the
                    // view.
                    if (setAxesToMinMaxs && !lfi.HasValidExtnBlock)
                    {
                        lfi.GraphPane.XAxis.Scale.Min = lfi.StartTime;
                        lfi.GraphPane.XAxis.Scale.Max = lfi.StopTime;
                    }
                }
            }
            catch (FileFormatException ex)
            {
                // DisplayMessage decides whether the user sees a message box; the code is returned
                // either way.
                if (ex.DisplayMessage)
                    MessageBox.Show(ex.CustomMessage, DataLoggerControl.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return DLErrorCode.FileFormatError;
            }
            catch (FailedCrcCheckException ex)
            {
                if (ex.DisplayMessage)
                    MessageBox.Show(ex.CustomMessage, DataLoggerControl.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return DLErrorCode.FailedCrcCheck;
            }
            catch (IOException ex)
            {
                MessageBox.Show(ex.Message, DataLoggerControl.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return DLErrorCode.FileOperationError;
            }

            return DLErrorCode.NoError;
        }

        /// <summary>
        /// Writes a row for each time at which a chosen parameter has a value, in the current
        /// culture's number format and list separator.
        /// </summary>
        public DLErrorCode ExportAsCsv(ExportAsCsvSettings settings, BackgroundWorker worker, DoWorkEventArgs e)
        {
            // Both the number format and the separator come from the current culture, so the cells
            // and separators agree with each other.
            CultureInfo culture = CultureInfo.CurrentCulture;
            string sep = culture.TextInfo.ListSeparator;
            ParameterList parameters = settings.ParamList;
            // cells holds the open row's new values and lastCells the most recent written value of
            // each column, used for padding.
            string[] cells = new string[parameters.Count];
            string[] lastCells = new string[parameters.Count];
            int rows = 0;
            double rowTime = 0;
            // A row is open once a chosen parameter has a value at rowTime; it is written when a
            // telegram at a different time arrives, or at the end.
            bool rowOpen = false;

            // There is no catch in this method, so format, CRC and IO exceptions reach the caller.
            using (FileStream fs = new FileStream(lfi.FileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (StreamWriter sw = new StreamWriter(settings.DestFileName, false, Encoding.UTF8))
            {
                // Refills Lfi with CRC checks before the header lines and time conversion use it.
                readHeaders(fs, lfi, true);
                if (settings.IncHeader)
                {
                    sw.WriteLine("Source file" + sep + lfi.FileName);
                    sw.WriteLine("Converter" + sep + lfi.ConvType.ConverterName);
                    // An invalid start date leaves the cell empty.
                    sw.WriteLine("Start date" + sep + (lfi.StartLoggingDateTime == LogFileInfo.INVALID_DATETIME ? "" : lfi.StartLoggingDateTime.ToString(culture)));
                    StringBuilder titles = new StringBuilder("Time [" + lfi.XTimeUnits.SelectedUnit.Name + "]");
                    foreach (Parameter p in parameters)
                        titles.Append(sep + p.Name + " [" + p.Unit.Name + "]");
                    sw.WriteLine(titles);
                }

                // Wraps found here go into a throwaway list, so Lfi's wrap sectors from the last
                // load stay as they were.
                TimeDecoder time = new TimeDecoder(lfi.StartTimeSecs, new ArrayList());
                int sectorIndex = 0;
                foreach (byte[] sector in readDataSectors(fs, worker, e))
                {
                    foreach (Telegram t in telegramsOf(sector))
                    {
                        double x = lfi.ConvertXTimeFromSecs(time.ToSecs(t.TimeStamp, sectorIndex));
                        // Rows are keyed by X after unit conversion; telegrams at the same X fill
                        // one row.
                        if (rowOpen && x != rowTime)
                        {
                            writeCsvRow(sw, rowTime, cells, lastCells, settings.DataPaddingOn, culture);
                            rows++;
                            rowOpen = false;
                        }
                        // The range check comes after the flush, so a telegram outside the range
                        // still closes the row before it.
                        if (!settings.WholeTime && (x < settings.StartTime || x > settings.StopTime))
                            continue;

                        for (int j = 0; j < parameters.Count; j++)
                        {
                            double value;
                            // Every column whose parameter this telegram carries gets its value; a
                            // later telegram at the same X overwrites that cell.
                            if (tryGetStdValue(parameters[j], t, sector, out value))
                            {
                                // Values are written in each parameter's selected unit.
                                cells[j] = ConvertFromStdUnits(value, parameters[j].Unit).ToString(culture);
                                rowTime = x;
                                rowOpen = true;
                            }
                        }
                    }
                    sectorIndex++;
                }
                // The last open row has no later telegram to close it, so it is written here.
                if (rowOpen)
                {
                    writeCsvRow(sw, rowTime, cells, lastCells, settings.DataPaddingOn, culture);
                    rows++;
                }
            }

            // Checked after the writer is closed; a cancelled export leaves its partial CSV file
            // in place.
            if (e.Cancel)
                return DLErrorCode.OperationCancelled;
            // NoDataToExport when no row was written, as when the range holds no value of any
            // chosen parameter.
            return rows == 0 ? DLErrorCode.NoDataToExport : DLErrorCode.NoError;
        }

        /// <summary>
        /// Writes a new log file with the headers of Lfi.FileName and the data sectors holding
        /// telegrams from xMin to xMax (in the X unit), and an extension block whose start time is
        /// that of the first telegram written, so the export loads at the same times and view.
        /// </summary>
        public DLErrorCode ExportAsLog(double xMin, double xMax, string destFileName, BackgroundWorker worker, DoWorkEventArgs e)
        {
            int ss = lfi.SectorSize;
            uint sectorsWritten = 0;
            double firstSecs = 0;

            using (FileStream fs = new FileStream(lfi.FileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (FileStream dest = new FileStream(destFileName, FileMode.Create, FileAccess.Write))
            {
                readHeaders(fs, lfi, true);
                // Headers are first written with a data size of 0 to reserve their space; they are
                // written again at the end once the sector count is known.
                byte[] headers = buildHeaders(GENERATOR_EXPORT, lfi.PowerUpAction, 0);
                dest.Write(headers, 0, headers.Length);

                // A throwaway wrap list, as in the CSV export, so Lfi's wrap sectors stay
                // untouched.
                TimeDecoder time = new TimeDecoder(lfi.StartTimeSecs, new ArrayList());
                int sectorIndex = 0;
                foreach (byte[] sector in readDataSectors(fs, worker, e))
                {
                    // NaN marks a sector with no telegrams, which the check below skips.
                    double sectorFirst = double.NaN, sectorLast = double.NaN;
                    foreach (Telegram t in telegramsOf(sector))
                    {
                        sectorLast = lfi.ConvertXTimeFromSecs(time.ToSecs(t.TimeStamp, sectorIndex));
                        if (double.IsNaN(sectorFirst))
                            sectorFirst = sectorLast;
                    }
                    sectorIndex++;
                    // A sector is kept whole if any part of it overlaps xMin to xMax; a sector
                    // from 9 to 12 with xMin 10 is written, with its telegrams before 10.
                    if (double.IsNaN(sectorFirst) || sectorLast < xMin || sectorFirst > xMax)
                        continue;

                    // The first written sector's first time becomes the new file's start time in
                    // its extension block.
                    if (sectorsWritten == 0)
                        firstSecs = lfi.ConvertXTimeToSecs(sectorFirst);
                    int o = 0;
                    // The sector is renumbered from 0 and its CRC recomputed, so the new file's
                    // sectors run 0, 1, 2 onward. Changing the yielded buffer in place is fine
                    // because readDataSectors refills it for the next sector.
                    WriteValue(sector, sectorsWritten++, ref o);
                    o = ss - DataLoggerControl.SIZEOF_CRC16;
                    WriteValue(sector, CalcCRC(sector, 0, o), ref o);
                    dest.Write(sector, 0, ss);
                }

                // Only a finished export with data gets its real headers: the data size and an
                // extension block holding the current view.
                if (!e.Cancel && sectorsWritten > 0)
                {
                    headers = buildHeaders(GENERATOR_EXPORT, lfi.PowerUpAction, (int)sectorsWritten * ss);
                    byte[] block = new byte[lfi.Size_ExtensionBlock];
                    lfi.ExtnBlock.WriteExtensionBlock(block, firstSecs, lfi);
                    // Copied to the end of the headers, where buildHeaders left the empty
                    // extension block.
                    Array.Copy(block, 0, headers, headers.Length - block.Length, block.Length);
                    dest.Position = 0;
                    dest.Write(headers, 0, headers.Length);
                }
            }

            // A cancelled or empty export leaves no file behind.
            if (e.Cancel || sectorsWritten == 0)
                File.Delete(destFileName);
            if (e.Cancel)
                return DLErrorCode.OperationCancelled;
            return sectorsWritten == 0 ? DLErrorCode.NoDataToExport : DLErrorCode.NoError;
        }

        /// <summary>
        /// Creates the card's log file of fileSizeMB MB: headers with the current Lfi values and
        /// the power-up action, an empty extension block and zeroed data sectors.
        /// </summary>
        public DLErrorCode SetupSdCard(string fileName, int fileSizeMB, ushort powerUpAction, BackgroundWorker worker, DoWorkEventArgs e)
        {
            // 64 MB gives 67108864 bytes; the headers are first built with size 0 only to learn
            // their length.
            long fileSize = (long)fileSizeMB * SIZE_1MB;
            int dataSize = (int)(fileSize - buildHeaders(GENERATOR_SD_CARD, powerUpAction, 0).Length);
            // A file too small for one data sector is refused.
            if (dataSize < lfi.SectorSize)
                return DLErrorCode.ArgumentOutOfRange;

            byte[] headers = buildHeaders(GENERATOR_SD_CARD, powerUpAction, dataSize);
            // Data is zero-filled in 1 MB chunks, the last one cut to what remains; 3.5 MB of data
            // takes three full chunks and a half one.
            byte[] zeros = new byte[SIZE_1MB];
            using (FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            {
                fs.Write(headers, 0, headers.Length);
                for (long written = 0; written < dataSize; written += zeros.Length)
                {
                    fs.Write(zeros, 0, (int)Math.Min(zeros.Length, dataSize - written));
                    // Cancel is checked after each chunk; the loop then stops and the file is
                    // deleted below.
                    if (reportProgress(worker, e, written, dataSize, "Creating file"))
                        break;
                }
            }

            if (e.Cancel)
            {
                File.Delete(fileName);
                return DLErrorCode.OperationCancelled;
            }
            return DLErrorCode.NoError;
        }

        #endregion

        #region Real-time logging

        /// <summary>
        /// Creates the real-time log file from Lfi and keeps it open for AddRtDataSector.
        /// </summary>
        public DLErrorCode StartLogging(string fileName)
        {
            try
            {
                // With createNew, FileMode.Create replaces any file of that name.
                OpenRtLogFile(fileName, true);
                byte[] headers = buildHeaders(GENERATOR_RT_LOGGING, lfi.PowerUpAction, 0);
                rtFile.Write(headers, 0, headers.Length);
                // Flushed so that readers opening the file with shared access see the headers at
                // once.
                rtFile.Flush();
            }
            catch (IOException ex)
            {
                // The stream is closed before the message box, so a failed start leaves no file
                // handle open.
                CloseRtLogFile();
                MessageBox.Show(ex.Message, DataLoggerControl.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return DLErrorCode.FileOperationError;
            }

            // Real-time data starts at zero seconds with no stored view, and min and max are reset
            // as in LoadData.
            lfi.HasValidExtnBlock = false;
            lfi.StartTimeSecs = 0;
            lfi.StartTime = 0;
            lfi.SectorStartTimesSecs.Clear();
            lfi.TimeStampRollOverSectors.Clear();
            // The decoder appends wraps straight into Lfi's list, the same list LoadData rebuilds.
            rtTime = new TimeDecoder(0, lfi.TimeStampRollOverSectors);
            rtSectorIndex = 0;
            for (int i = 0; i < DataLoggerControl.MAX_TRACES; i++)
            {
                lfi.MinValues[i] = double.MaxValue;
                lfi.MaxValues[i] = double.MinValue;
            }
            return DLErrorCode.NoError;
        }

        /// <summary>
        /// Appends a data sector to the real-time file and adds its telegrams' points to every
        /// trace that has a parameter, so that each trace keeps a last point while logging.
        /// </summary>
        public void AddRtDataSector(byte[] sector)
        {
            // The sector is written before its CRC is checked, so a bad sector is still stored but
            // adds no points.
            rtFile.Write(sector, 0, lfi.SectorSize);
            rtFile.Flush();
            if (!CheckCrc(sector, 0, lfi.SectorSize))
                return;

            // Unlike LoadData there is no trace mask: every trace with a parameter gets points.
            Parameter[] parameters = new Parameter[DataLoggerControl.MAX_TRACES];
            for (int i = 0; i < DataLoggerControl.MAX_TRACES; i++)
                parameters[i] = lfi.ConvType.YAxesSettings[i].Parameter;

            foreach (Telegram t in telegramsOf(sector))
            {
                double secs = rtTime.ToSecs(t.TimeStamp, rtSectorIndex);
                if (lfi.SectorStartTimesSecs.Count == rtSectorIndex)
                    lfi.SectorStartTimesSecs.Add(secs);
                // StopTime follows the newest telegram, so the X range grows as data arrives.
                lfi.StopTime = lfi.ConvertXTimeFromSecs(secs);
                addPoints(parameters, t, sector, lfi.StopTime);
            }
            lfi.FirstTimeStampSecs = rtTime.FirstTimeStampSecs;
            // Only advanced for sectors that pass the CRC, so sector indexes here count good
            // sectors.
            rtSectorIndex++;
        }

        public void StopLogging()
        {
            // WriteDataSize reopens Lfi.FileName and measures its length, so the logging stream is
            // closed and its writes flushed first.
            CloseRtLogFile();
            WriteDataSize();
        }

        public void OpenRtLogFile(string fileName, bool createNew)
        {
            // FileShare.ReadWrite lets LoadData read the file while it is written; opening an
            // existing file seeks to its end so logging appends.
            rtFile = new FileStream(fileName, createNew ? FileMode.Create : FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);
            rtFile.Seek(0, SeekOrigin.End);
        }

        public void CloseRtLogFile()
        {
            if (rtFile != null)
                rtFile.Close();
            rtFile = null;
        }

        public long GetRTFilePos()
        {
            // Both position accessors throw if no real-time file is open, since rtFile is then
            // null.
            return rtFile.Position;
        }

        public void SetRTFilePos(long pos)
        {
            rtFile.Position = pos;
        }

        /// <summary>
        /// Writes the bytes of data sectors that Lfi.FileName holds into its header.
        /// </summary>
        public void WriteDataSize()
        {
            using (FileStream fs = new FileStream(lfi.FileName, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite))
            {
                // No CRC checks, since the header sector is rewritten with a fresh CRC below.
                readHeaders(fs, lfi, false);
                byte[] header = readAt(fs, 0, lfi.SectorSize);
                // Whole sectors only: data at 2048 in a 12800-byte file gives 21 sectors, 10752
                // bytes, and a partial sector at the end is not counted.
                lfi.Size_SysalixData = (int)((fs.Length - lfi.Offset_SysalixData) / lfi.SectorSize * lfi.SectorSize);
                int o = DATA_SIZE_FIELD_OFFSET;
                WriteValue(header, lfi.Size_SysalixData, ref o);
                // The CRC is recomputed over the patched sector so that the header still passes
                // readHeaders's check.
                o = lfi.SectorSize - DataLoggerControl.SIZEOF_CRC16;
                WriteValue(header, CalcCRC(header, 0, o), ref o);
                fs.Position = 0;
                fs.Write(header, 0, header.Length);
            }
        }

        /// <summary>
        /// Writes the current view into the extension block of Lfi.FileName.
        /// </summary>
        public void UpdateExtensionBlock()
        {
            using (FileStream fs = new FileStream(lfi.FileName, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite))
            {
                readHeaders(fs, lfi, false);
                // Read first and changed in place, so any bytes WriteExtensionBlock leaves alone
                // keep their old values.
                byte[] block = readAt(fs, lfi.Offset_ExtensionBlock, lfi.Size_ExtensionBlock);
                lfi.ExtnBlock.WriteExtensionBlock(block, ExtnBlock.INVALID_TIME_OFFSET, lfi);
                fs.Position = lfi.Offset_ExtensionBlock;
                fs.Write(block, 0, block.Length);
            }
        }

        #endregion

        #region Static helpers

        public static bool IsTraceMarked(uint tracesMask, int traceNo)
        {
            // Mask 0x5 marks traces 0 and 2.
            return (tracesMask & (1u << traceNo)) != 0;
        }

        /// <summary>
        /// Widens min..max so that it fills the middle 80 % of yAxisMin..yAxisMax; a single value
        /// gets a range of 10 % of itself (or 1) on each side.
        /// </summary>
        public static void KeepDataWithin80pc(double min, double max, ref double yAxisMin, ref double yAxisMax)
        {
            // One eighth of the span on each side makes the data 80 %: a span of 10 gives margin
            // 1.25 and an axis 12.5 wide.
            double margin = (max - min) * 0.125;
            // For a flat trace, value -20 gives margin 2 and value 0 gives margin 1.
            if (margin == 0)
                margin = max != 0 ? Math.Abs(max) * 0.1 : 1;
            yAxisMin = min - margin;
            yAxisMax = max + margin;
        }

        /// <summary>
        /// True when the last two bytes of the sector at offset hold the CRC of the rest.
        /// </summary>
        public static bool CheckCrc(byte[] buf, int offset, int sectorSize)
        {
            // The stored CRC is read from the sector's last two bytes; a 512-byte sector's CRC
            // covers bytes 0 to 509.
            return CalcCRC(buf, offset, sectorSize - DataLoggerControl.SIZEOF_CRC16) ==
                BitConverter.ToUInt16(buf, offset + sectorSize - DataLoggerControl.SIZEOF_CRC16);
        }

        /// <summary>
        /// CRC-16/CCITT: polynomial 0x1021, initial value 0xFFFF, no reflection, no final xor.
        /// </summary>
        public static ushort CalcCRC(byte[] buf, int offset, int length)
        {
            ushort crc = 0xFFFF;
            // The high byte of the running CRC xored with the next byte picks the table entry,
            // which is xored into the CRC shifted left by 8.
            for (int i = offset; i < offset + length; i++)
                crc = (ushort)((crc << 8) ^ crcTable[((crc >> 8) ^ buf[i]) & 0xFF]);
            return crc;
        }

        /// <summary>
        /// Each overload writes the value's bytes in BitConverter's order at offset and moves
        /// offset past them, so calls can be chained.
        /// </summary>
        public static void WriteValue(byte[] buf, ushort value, ref int offset)
        {
            WriteValue(buf, BitConverter.GetBytes(value), ref offset);
        }

        public static void WriteValue(byte[] buf, int value, ref int offset)
        {
            WriteValue(buf, BitConverter.GetBytes(value), ref offset);
        }

        public static void WriteValue(byte[] buf, uint value, ref int offset)
        {
            WriteValue(buf, BitConverter.GetBytes(value), ref offset);
        }

        public static void WriteValue(byte[] buf, byte value, ref int offset)
        {
            buf[offset++] = value;
        }

        public static void WriteValue(byte[] buf, float value, ref int offset)
        {
            WriteValue(buf, BitConverter.GetBytes(value), ref offset);
        }

        public static void WriteValue(byte[] buf, double value, ref int offset)
        {
            WriteValue(buf, BitConverter.GetBytes(value), ref offset);
        }

        public static void WriteValue(byte[] buf, byte[] value, ref int offset)
        {
            // Throws if the value would run past the end of the buffer.
            Array.Copy(value, 0, buf, offset, value.Length);
            offset += value.Length;
        }

        public static double ConvertToStdUnits(double value, Unit unit)
        {
            // The inverse of ConvertFromStdUnits: with Factor 1000 and Offset 0, 500 becomes 0.5
            // and 0.5 goes back to 500.
            return (value - unit.Offset) / unit.Factor;
        }

        public static double ConvertFromStdUnits(double value, Unit unit)
        {
            return value * unit.Factor + unit.Offset;
        }

        #endregion

        #region Private

        /// <summary>
        /// One telegram record's header, with DataOffset pointing at its data within the sector
        /// buffer.
        /// </summary>
        private struct Telegram
        {
            public uint TimeStamp;
            public byte Type;
            public ushort ObjNo;
            public int DataOffset;
            public int DataCount;
        }

        /// <summary>
        /// Turns time stamps into seconds from the file's start time; a time stamp lower than the
        /// one before it means the clock wrapped, which adds 2^32 ms from there on.
        /// </summary>
        private class TimeDecoder
        {
            private readonly double startTimeSecs;
            /// <summary>
            /// Each wrap found appends the sector index where it was seen.
            /// </summary>
            private readonly ArrayList rollOverSectors;
            private bool hasFirst;
            private uint lastTimeStamp;
            /// <summary>
            /// 2^32 ms added for each wrap seen so far.
            /// </summary>
            private double rollOverMs;
            private double firstTimeStampMs;
            public double FirstTimeStampSecs;

            public TimeDecoder(double startTimeSecs, ArrayList rollOverSectors)
            {
                this.startTimeSecs = startTimeSecs;
                this.rollOverSectors = rollOverSectors;
            }

            public double ToSecs(uint timeStamp, int sectorIndex)
            {
                // The first stamp becomes time zero, so startTimeSecs is the time of the first
                // telegram.
                if (!hasFirst)
                {
                    hasFirst = true;
                    firstTimeStampMs = timeStamp;
                    FirstTimeStampSecs = timeStamp / 1000.0;
                }
                else if (timeStamp < lastTimeStamp)
                {
                    // A single drop counts as one wrap: stamps 4294967000 then 200 mean 496 ms
                    // later, not a jump back.
                    rollOverMs += ROLL_OVER_MS;
                    rollOverSectors.Add(sectorIndex);
                }
                lastTimeStamp = timeStamp;
                // Start 10 s, first stamp 5000 and stamp 7500 give 10 + 2500 / 1000 = 12.5 s.
                return startTimeSecs + (timeStamp + rollOverMs - firstTimeStampMs) / 1000.0;
            }
        }

        private static ushort[] makeCrcTable()
        {
            ushort[] table = new ushort[256];
            for (int i = 0; i < 256; i++)
            {
                // Each entry is the register after shifting one byte through polynomial 0x1021,
                // most significant bit first.
                ushort crc = (ushort)(i << 8);
                for (int bit = 0; bit < 8; bit++)
                    crc = (crc & 0x8000) != 0 ? (ushort)((crc << 1) ^ 0x1021) : (ushort)(crc << 1);
                table[i] = crc;
            }
            return table;
        }

        private static byte[] readAt(Stream fs, long position, int length)
        {
            // A block that would reach past the end of the file is a format error rather than a
            // short read.
            if (position < 0 || length < 0 || position + length > fs.Length)
                throw new FileFormatException("The log file is shorter than its header says.");
            byte[] buf = new byte[length];
            fs.Position = position;
            // Read may return fewer bytes than asked, so it loops until the buffer is full.
            for (int read = 0; read < length; )
                read += fs.Read(buf, read, length - read);
            return buf;
        }

        private int roundUpToSectors(int length)
        {
            // 700 bytes with 512-byte sectors rounds up to 1024; 0 stays 0.
            return (length + lfi.SectorSize - 1) / lfi.SectorSize * lfi.SectorSize;
        }

        /// <summary>
        /// The configuration header, config data, parameter header, global parameter block and an
        /// empty extension block, up to where the data starts.
        /// </summary>
        private byte[] buildHeaders(int generatorId, ushort powerUpAction, int dataSize)
        {
            int ss = lfi.SectorSize;
            // A null blob is written as empty and takes no sectors.
            byte[] paramHeader = lfi.GlobalDataHeader ?? new byte[0];
            byte[] gblParams = lfi.GlobalParameterBlock ?? new byte[0];
            // Two header sectors come first, then each blob on a sector boundary, then the
            // extension block, then the data; 512-byte sectors and a 700-byte parameter header put
            // the global block at 2048.
            int offsetParamHeader = 2 * ss;
            int offsetGblParams = offsetParamHeader + roundUpToSectors(paramHeader.Length);
            int offsetExtnBlock = offsetGblParams + roundUpToSectors(gblParams.Length);
            int offsetData = offsetExtnBlock + ExtnBlock.EXTN_BLK_XFC300_SECTION_LENGTH;
            byte[] buf = new byte[offsetData];

            int o = 0;
            // Thirteen ints in the order readHeaders reads them: 0 for compression, and the config
            // data at offset ss with size ss, which is the second sector.
            foreach (int value in new int[] { FILE_TYPE_VERSION, generatorId, 0, ss, ss, offsetParamHeader, paramHeader.Length,
                offsetGblParams, gblParams.Length, ExtnBlock.EXTN_BLK_XFC300_SECTION_LENGTH, offsetExtnBlock, offsetData, dataSize })
                WriteValue(buf, value, ref o);
            // The CRC fills the sector's last two bytes, which leaves o at ss, the start of the
            // config data.
            o = ss - DataLoggerControl.SIZEOF_CRC16;
            WriteValue(buf, CalcCRC(buf, 0, o), ref o);

            // Field order matches what readHeaders reads from the config data.
            foreach (uint filter in new uint[] { lfi.TelegramType0Filter, lfi.TelegramType1Filter, lfi.TelegramType2Filter, lfi.TelegramType3Filter, lfi.TelegramType4Filter })
                WriteValue(buf, filter, ref o);
            foreach (ushort value in new ushort[] { lfi.TelegramType5FilterMinObjNo, lfi.TelegramType5FilterMaxObjNo, lfi.TelegramType6FilterMinObjNo,
                lfi.TelegramType6FilterMaxObjNo, lfi.TelegramType7Filter, powerUpAction, lfi.CyclicCommunication, lfi.FileNoWrap })
                WriteValue(buf, value, ref o);
            WriteValue(buf, lfi.ElectronicSerialNo, ref o);
            // The CG number is cut or zero-padded to CG_NUMBER_DIGITS bytes.
            byte[] cgNo = new byte[DataLoggerControl.CG_NUMBER_DIGITS];
            if (lfi.CGNumber != null)
                Array.Copy(lfi.CGNumber, cgNo, Math.Min(cgNo.Length, lfi.CGNumber.Length));
            WriteValue(buf, cgNo, ref o);
            // Length-prefixed, then the start date as DateTime.ToBinary; readHeaders checks that
            // the length leaves room for the date.
            byte[] sensorSerialNo = lfi.SensorSerialNo ?? new byte[0];
            WriteValue(buf, sensorSerialNo.Length, ref o);
            WriteValue(buf, sensorSerialNo, ref o);
            WriteValue(buf, BitConverter.GetBytes(lfi.StartLoggingDateTime.ToBinary()), ref o);
            o = 2 * ss - DataLoggerControl.SIZEOF_CRC16;
            // The second sector's CRC covers bytes ss to 2 * ss - 3.
            WriteValue(buf, CalcCRC(buf, ss, ss - DataLoggerControl.SIZEOF_CRC16), ref o);

            Array.Copy(paramHeader, 0, buf, offsetParamHeader, paramHeader.Length);
            Array.Copy(gblParams, 0, buf, offsetGblParams, gblParams.Length);
            return buf;
        }

        /// <summary>
        /// Reads the configuration header, config data and the two blobs into info; throws
        /// FileFormatException for a file that is not a log file and, with checkCrc,
        /// FailedCrcCheckException for a header sector that fails its CRC.
        /// </summary>
        private static void readHeaders(Stream fs, LogFileInfo info, bool checkCrc)
        {
            // The sector size comes from info, not from the file.
            int ss = info.SectorSize;
            if (fs.Length < 2 * ss)
                throw new FileFormatException("The file is too short to be a SYSALIX log file.");
            byte[] buf = readAt(fs, 0, ss);
            // The version check comes before the CRC check, so a file of another kind gets the
            // format message.
            if (BitConverter.ToInt32(buf, 0) != FILE_TYPE_VERSION)
                throw new FileFormatException("The file is not a SYSALIX log file, or of an unsupported version.");
            if (checkCrc && !CheckCrc(buf, 0, ss))
                throw new FailedCrcCheckException("The configuration header of the log file failed its CRC check.");

            info.FileTypeVersion = BitConverter.ToInt32(buf, 0);
            info.FileGeneratorId = BitConverter.ToInt32(buf, 4);
            info.DataCompressionMethod = BitConverter.ToInt32(buf, 8);
            info.Offset_ConfigData = BitConverter.ToInt32(buf, 12);
            info.Size_ConfigData = BitConverter.ToInt32(buf, 16);
            info.Offset_ParamHeader = BitConverter.ToInt32(buf, 20);
            info.Size_ParamHeader = BitConverter.ToInt32(buf, 24);
            info.Offset_GblParamBlock = BitConverter.ToInt32(buf, 28);
            info.Size_GblParamBlock = BitConverter.ToInt32(buf, 32);
            info.Size_ExtensionBlock = BitConverter.ToInt32(buf, 36);
            info.Offset_ExtensionBlock = BitConverter.ToInt32(buf, 40);
            info.Offset_SysalixData = BitConverter.ToInt32(buf, 44);
            info.Size_SysalixData = BitConverter.ToInt32(buf, DATA_SIZE_FIELD_OFFSET);
            // The data must start within the file and on a sector boundary.
            if (info.Offset_SysalixData > fs.Length || info.Offset_SysalixData % ss != 0)
                throw new FileFormatException("The data of the log file does not start where its header says.");

            buf = readAt(fs, info.Offset_ConfigData, ss);
            if (checkCrc && !CheckCrc(buf, 0, ss))
                throw new FailedCrcCheckException("The configuration data of the log file failed its CRC check.");
            info.TelegramType0Filter = BitConverter.ToUInt32(buf, 0);
            info.TelegramType1Filter = BitConverter.ToUInt32(buf, 4);
            info.TelegramType2Filter = BitConverter.ToUInt32(buf, 8);
            info.TelegramType3Filter = BitConverter.ToUInt32(buf, 12);
            info.TelegramType4Filter = BitConverter.ToUInt32(buf, 16);
            info.TelegramType5FilterMinObjNo = BitConverter.ToUInt16(buf, 20);
            info.TelegramType5FilterMaxObjNo = BitConverter.ToUInt16(buf, 22);
            info.TelegramType6FilterMinObjNo = BitConverter.ToUInt16(buf, 24);
            info.TelegramType6FilterMaxObjNo = BitConverter.ToUInt16(buf, 26);
            info.TelegramType7Filter = BitConverter.ToUInt16(buf, 28);
            info.PowerUpAction = BitConverter.ToUInt16(buf, 30);
            info.CyclicCommunication = BitConverter.ToUInt16(buf, 32);
            info.FileNoWrap = BitConverter.ToUInt16(buf, 34);
            info.ElectronicSerialNo = BitConverter.ToUInt32(buf, 36);
            // From byte 40: the CG number, a length-prefixed sensor serial number, then the
            // eight-byte start date.
            int o = 40;
            info.CGNumber = new byte[DataLoggerControl.CG_NUMBER_DIGITS];
            Array.Copy(buf, o, info.CGNumber, 0, info.CGNumber.Length);
            o += info.CGNumber.Length;
            int sensorSerialNoLength = BitConverter.ToInt32(buf, o);
            o += 4;
            if (sensorSerialNoLength < 0 || o + sensorSerialNoLength + 8 > ss - DataLoggerControl.SIZEOF_CRC16)
                throw new FileFormatException("The configuration data of the log file is not valid.");
            info.SensorSerialNo = new byte[sensorSerialNoLength];
            Array.Copy(buf, o, info.SensorSerialNo, 0, sensorSerialNoLength);
            o += sensorSerialNoLength;
            info.StartLoggingDateTime = DateTime.FromBinary(BitConverter.ToInt64(buf, o));

            // Both blobs are kept as raw bytes; readAt throws if either runs past the end of the
            // file.
            info.GlobalDataHeader = readAt(fs, info.Offset_ParamHeader, info.Size_ParamHeader);
            info.GlobalParameterBlock = readAt(fs, info.Offset_GblParamBlock, info.Size_GblParamBlock);
        }

        /// <summary>
        /// Reports progress in whole percent; true, with e.Cancel set, once cancel is asked.
        /// </summary>
        private static bool reportProgress(BackgroundWorker worker, DoWorkEventArgs e, long done, long total, string label)
        {
            if (worker.CancellationPending)
            {
                e.Cancel = true;
                return true;
            }
            // Reported only when the whole percent changes: with total 200, done 2 reports 1 % and
            // done 3, also 1 %, is skipped. Max with 1 avoids a division by zero.
            int percent = (int)(100 * done / Math.Max(total, 1));
            if (percent != (int)(100 * (done - 1) / Math.Max(total, 1)))
                worker.ReportProgress(percent, label);
            return false;
        }

        /// <summary>
        /// The data sectors that pass their CRC, in logging order: from the one with the lowest
        /// sector number to the end of the data, then round from its start (a wrapped card).
        /// </summary>
        private IEnumerable<byte[]> readDataSectors(Stream fs, BackgroundWorker worker, DoWorkEventArgs e)
        {
            int ss = lfi.SectorSize;
            long dataEnd = fs.Length;
            // A data size of 0, as real-time headers have until WriteDataSize, means the data runs
            // to the end of the file.
            if (lfi.Size_SysalixData > 0)
                dataEnd = Math.Min(dataEnd, (long)lfi.Offset_SysalixData + lfi.Size_SysalixData);
            // Only whole sectors count; a partial sector at the end is ignored.
            int count = (int)((dataEnd - lfi.Offset_SysalixData) / ss);
            // One buffer is reused and yielded for each sector, so a caller must use or copy a
            // sector before asking for the next.
            byte[] buf = new byte[ss];

            int first = -1;
            uint lowest = uint.MaxValue;
            fs.Position = lfi.Offset_SysalixData;
            for (int i = 0; i < count; i++)
            {
                fs.Read(buf, 0, ss);
                // The first pass finds the good sector with the lowest sector number, where
                // logging order starts; a tie keeps the earliest position.
                if (CheckCrc(buf, 0, ss) && BitConverter.ToUInt32(buf, 0) < lowest)
                {
                    lowest = BitConverter.ToUInt32(buf, 0);
                    first = i;
                }
                if (reportProgress(worker, e, i, count, "Searching for start of data"))
                    yield break;
            }

            lfi.SysalixDataStartIndex = first;
            // No good sector means no data; SysalixDataEndIndex then keeps its old value.
            if (first < 0)
                yield break;
            for (int n = 0; n < count; n++)
            {
                int i = (first + n) % count;
                // The stream is positioned at the start and again on wrapping round to sector 0;
                // other reads follow on.
                if (n == 0 || i == 0)
                    fs.Position = lfi.Offset_SysalixData + (long)i * ss;
                fs.Read(buf, 0, ss);
                if (CheckCrc(buf, 0, ss))
                {
                    // Ends as the position of the last good sector in logging order.
                    lfi.SysalixDataEndIndex = i;
                    yield return buf;
                }
                if (reportProgress(worker, e, n, count, "Reading data"))
                    yield break;
            }
        }

        private IEnumerable<Telegram> telegramsOf(byte[] sector)
        {
            int end = lfi.SectorSize - DataLoggerControl.SIZEOF_CRC16;
            // The telegram count is the ushort after the four-byte sector number.
            int count = BitConverter.ToUInt16(sector, 4);
            int o = DATA_SECTOR_HEADER_SIZE;
            // Stops at the count or when no full telegram header fits before the CRC.
            for (int i = 0; i < count && o + TELEGRAM_HEADER_SIZE <= end; i++)
            {
                Telegram t;
                t.TimeStamp = BitConverter.ToUInt32(sector, o);
                t.Type = sector[o + 4];
                t.ObjNo = BitConverter.ToUInt16(sector, o + 5);
                t.DataCount = sector[o + 7];
                t.DataOffset = o + TELEGRAM_HEADER_SIZE;
                // A telegram at 6 with 4 data bytes has its data at 14 to 17 and the next telegram
                // at 18.
                o = t.DataOffset + t.DataCount;
                // A telegram whose data would reach into the CRC ends the parsing of the sector.
                if (o > end)
                    yield break;
                yield return t;
            }
        }

        /// <summary>
        /// A cyclic object's data as one signed integer, or a broadcast value at its offset.
        /// </summary>
        private static bool tryGetStdValue(Parameter parameter, Telegram t, byte[] buf, out double value)
        {
            value = 0;
            // The object number must match first; the telegram type then picks cyclic or broadcast
            // decoding.
            if (parameter.ObjNo != t.ObjNo)
                return false;

            int o = t.DataOffset;
            if (parameter is CyclicParameter && t.Type == CYCLIC_TELEGRAM)
            {
                switch (t.DataCount)
                {
                    // Cyclic data of any size other than 1, 2 or 4 bytes gives no value.
                    case 1: value = (sbyte)buf[o]; return true;
                    case 2: value = BitConverter.ToInt16(buf, o); return true;
                    case 4: value = BitConverter.ToInt32(buf, o); return true;
                    default: return false;
                }
            }

            // A cyclic parameter meeting a broadcast telegram gets false here, as it is not a
            // BCastParameter.
            BCastParameter bcast = parameter as BCastParameter;
            if (bcast == null || t.Type != BROADCAST_TELEGRAM)
                return false;
            int size;
            switch (bcast.TypeCode)
            {
                case TypeCode.Byte: case TypeCode.SByte: size = 1; break;
                case TypeCode.Int16: case TypeCode.UInt16: size = 2; break;
                case TypeCode.Int32: case TypeCode.UInt32: case TypeCode.Single: size = 4; break;
                case TypeCode.Double: size = 8; break;
                default: return false;
            }
            // The value must lie wholly within the telegram's data; an Int32 at offset 6 needs at
            // least 10 data bytes.
            if (bcast.Offset + size > t.DataCount)
                return false;

            o += bcast.Offset;
            switch (bcast.TypeCode)
            {
                case TypeCode.Byte: value = buf[o]; break;
                case TypeCode.SByte: value = (sbyte)buf[o]; break;
                case TypeCode.Int16: value = BitConverter.ToInt16(buf, o); break;
                case TypeCode.UInt16: value = BitConverter.ToUInt16(buf, o); break;
                case TypeCode.Int32: value = BitConverter.ToInt32(buf, o); break;
                case TypeCode.UInt32: value = BitConverter.ToUInt32(buf, o); break;
                case TypeCode.Single: value = BitConverter.ToSingle(buf, o); break;
                // Double is the only type left after the size switch.
                default: value = BitConverter.ToDouble(buf, o); break;
            }
            return true;
        }

        /// <summary>
        /// Adds the telegram's value as a point to each trace whose parameter it carries, keeping
        /// the traces' min and max.
        /// </summary>
        private void addPoints(Parameter[] parameters, Telegram t, byte[] sector, double x)
        {
            for (int i = 0; i < parameters.Length; i++)
            {
                double value;
                if (parameters[i] == null || !tryGetStdValue(parameters[i], t, sector, out value))
                    continue;

                // Y, and with it the min and max, is in the parameter's selected unit.
                double y = ConvertFromStdUnits(value, parameters[i].Unit);
                DynFilteredPointList pl = lfi.PLists[i];
                // With OnlyShowPointIfValueChanges a repeat of the trace's last value adds no
                // point; min and max would not change anyway.
                if (lfi.OnlyShowPointIfValueChanges && pl.UnFilteredCount > 0 && pl.UnFilteredY[pl.UnFilteredCount - 1] == y)
                    continue;
                pl.Add(x, y);
                lfi.MinValues[i] = Math.Min(lfi.MinValues[i], y);
                lfi.MaxValues[i] = Math.Max(lfi.MaxValues[i], y);
            }
        }

        /// <summary>
        /// Converts a kept Y range from the unit it was set in to the parameter's current unit.
        /// </summary>
        private static void convertYRange(YAxisSettings axis, int origUnitId)
        {
            if (axis.Parameter == null || axis.Parameter.UnitList == null)
                return;
            // An unknown unit id leaves the range as it is.
            Unit origUnit = axis.Parameter.UnitList.GetUnitById(origUnitId);
            if (origUnit == null)
                return;
            // Converted through std units: from a unit with Factor 1000 to one with Factor 1, 500
            // becomes 0.5.
            axis.YAxisMin = ConvertFromStdUnits(ConvertToStdUnits(axis.YAxisMin, origUnit), axis.Parameter.Unit);
            axis.YAxisMax = ConvertFromStdUnits(ConvertToStdUnits(axis.YAxisMax, origUnit), axis.Parameter.Unit);
        }

        private static void writeCsvRow(StreamWriter sw, double time, string[] cells, string[] lastCells, bool padding, CultureInfo culture)
        {
            // Time comes first, then one cell per parameter; a missing value is left empty or,
            // with padding, repeats the column's last value.
            StringBuilder row = new StringBuilder(time.ToString(culture));
            string sep = culture.TextInfo.ListSeparator;
            for (int j = 0; j < cells.Length; j++)
            {
                row.Append(sep);
                if (cells[j] != null)
                    row.Append(cells[j]);
                else if (padding && lastCells[j] != null)
                    row.Append(lastCells[j]);
                // Each written value becomes the column's last value, and cells is cleared for the
                // next row.
                if (cells[j] != null)
                    lastCells[j] = cells[j];
                cells[j] = null;
            }
            sw.WriteLine(row);
        }

        #endregion
    }
}
