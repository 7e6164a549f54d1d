/*
 * Drives a DataLoggerControl through log-file round trips. Most tests build a log with the shared
 * helpers, then load or record it. They check the traces and the LogFileInfo reached through
 * FileIO, and then what a second, fresh control reads back from the file. Save, exports and
 * SD-card setup run through Save or through RunAction with a DLActionType and its arguments.
 * Dialogs are answered by handlers registered with WhenShown before the call that opens them.
 * Reloading into a new control shows what the file itself kept, not what the first control still
 * holds in memory.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DataLoggerApp;
using Xunit;
using ZedGraph;

namespace DataLogger.Tests
{
    /// <summary>
    /// The control's jobs on log files that the project's own code makes.
    /// </summary>
    public class LogFileTests : Gui
    {
        [Fact]
        public void RealTimeLogging_RecordsTheSectors_AndTheFileLoadsBackWithTheSamePoints()
        {
            DataLoggerControl control = NewControl();
            string file = Path.Combine(dir, "rt.dat");
            // 120 ticks are requested, and the asserts below expect 120 temperature points rising
            // 0.01 per tick: tick 119 gives 20.00 + 1.19 = 21.19.
            LogFile(control, file, 120);

            DynFilteredPointList temperature = Trace(control, 0);
            Assert.Equal(120, temperature.UnFilteredCount);
            Assert.Equal(20.00, temperature.UnFilteredY[0], 6);
            Assert.Equal(21.19, temperature.UnFilteredY[119], 6);
            Assert.Equal(3.19, Trace(control, 1).UnFilteredY[119], 5);     // pressure, bar
            Assert.Equal(60, Trace(control, 3).UnFilteredCount);             // speed on even ticks
            // X is elapsed seconds from the first tick, 0.02 s apart, so tick 119 lies at 119 ×
            // 0.02 = 2.38 s.
            double[] xs = temperature.UnFilteredX.ToArray();
            Assert.Equal(0, xs[0]);
            Assert.Equal(119 * 0.02, xs[119], 9);
            // The control is already in FileLoaded right after the helper returns, before any
            // explicit LoadData.
            Assert.Equal(DataLoggerState.FileLoaded, control.DLState);

            // Reloading from disk must give the same X values. The axis ranges come from the data:
            // the X maximum equals the stop time 2.38, and the temperature axis spans the extremes
            // 20.00 to 21.19.
            Assert.True(control.LoadData(file));
            Assert.Equal(DataLoggerState.FileLoaded, control.DLState);
            LogFileInfo lfi = FileIO(control).Lfi;
            Assert.Equal(xs, Trace(control, 0).UnFilteredX.ToArray());
            Assert.Equal(0, lfi.StartTime);
            Assert.Equal(119 * 0.02, lfi.StopTime, 9);
            Assert.Equal(lfi.StopTime, lfi.GraphPane.XAxis.Scale.Max, 9);
            Assert.Equal(20.00, lfi.ConvType.YAxesSettings[0].YAxisMin, 6);
            Assert.Equal(21.19, lfi.ConvType.YAxesSettings[0].YAxisMax, 6);
            // The CG number is read back with the file, and FileSaved holds after the load.
            Assert.Equal("CG21004711", System.Text.Encoding.ASCII.GetString(control.CGNumber));
            Assert.True(control.FileSaved);
        }
        [Fact]
        public void Save_KeepsTitleUnitsAndView_InTheExtensionBlock_AndAUnitChangeConvertsTheGraph()
        {
            DataLoggerControl control = NewControl();
            string file = Path.Combine(dir, "view.dat");
            LogFile(control, file, 200);
            Assert.True(control.LoadData(file));
            LogFileInfo lfi = FileIO(control).Lfi;

            // The scale object is kept and asserted again after the unit change, which shows the
            // change rescales this same axis object in place.
            Scale yScale = lfi.GraphPane.CurveList[0].GetYAxis(lfi.GraphPane).Scale;
            double yMaxCelsius = yScale.Max;
            // The handler is registered first so that it runs when SetupUnits shows the dialog.
            WhenShown<SetupUnitsDlg>(dlg =>
            {
                Find<ComboBox>(dlg, "comboBox_UnitGroup0").SelectedIndex = 1;     // temperature in degF
                Find<Button>(dlg, "button_OK").PerformClick();
            });
            control.SetupUnits();
            // 20 °C becomes 20 × 1.8 + 32 = 68 °F. The axis maximum goes through the same formula,
            // while pressure at tick 100 keeps its 3.0.
            Assert.Equal(68.0, Trace(control, 0).UnFilteredY[0], 6);
            Assert.Equal(yMaxCelsius * 1.8 + 32, yScale.Max, 6);
            Assert.Equal(3.0, Trace(control, 1).UnFilteredY[100], 5);          // pressure untouched

            WhenShown<EditTitleDlg>(dlg =>
            {
                Find<TextBox>(dlg, "textBox_Title").Text = "Run 7";
                Find<Button>(dlg, "button_OK").PerformClick();
            });
            control.EditTitle();
            Assert.Equal("Run 7", lfi.GraphPane.Title.Text);

            // The view is set to 1..3 s before Save, so the reload can show that the view was
            // stored.
            control.GoToTimeX(1, 3);
            control.Save();

            // A fresh control loads the file, so title, unit, converted values, Y scale and X view
            // must all come from the file.
            DataLoggerControl second = NewControl();
            Assert.True(second.LoadData(file));
            LogFileInfo loaded = FileIO(second).Lfi;
            Assert.True(loaded.HasValidExtnBlock);
            Assert.Equal("Run 7", loaded.GraphPane.Title.Text);
            Assert.Equal("°F", loaded.ConvType.YAxesSettings[0].Parameter.Unit.Name);
            // Values load already in °F (68.0), so the stored unit is applied on load, not only
            // remembered.
            Assert.Equal(68.0, Trace(second, 0).UnFilteredY[0], 6);
            Assert.Equal(yMaxCelsius * 1.8 + 32, loaded.GraphPane.CurveList[0].GetYAxis(loaded.GraphPane).Scale.Max, 6);
            Assert.Equal(1, loaded.GraphPane.XAxis.Scale.Min, 6);
            Assert.Equal(3, loaded.GraphPane.XAxis.Scale.Max, 6);
        }

        [Fact]
        public void ExportAsCsv_WritesHeaderAndRows_PaddedOrNot_WithinTheTimeRange()
        {
            DataLoggerControl control = NewControl();
            string file = Path.Combine(dir, "csv.dat"), csv = Path.Combine(dir, "out.csv");
            // Ten ticks 0.02 s apart. Temperature is 20.00 + 0.01 per tick on every tick; speed is
            // 1000 + tick on even ticks only.
            LogFile(control, file, 10);
            Assert.True(control.LoadData(file));
            SysalixLogFileIO io = FileIO(control);
            ParameterList parameters = io.Lfi.ConvType.ParamList;
            ExportAsCsvSettings settings = new ExportAsCsvSettings { DestFileName = csv, WholeTime = true };
            settings.ParamList.Add(parameters[0]);      // temperature, every tick
            settings.ParamList.Add(parameters[3]);      // speed, every other tick
            // Numbers and the field separator follow the current culture, so the expected rows are
            // built the same way instead of with fixed commas and dots.
            CultureInfo c = CultureInfo.CurrentCulture;
            string sep = c.TextInfo.ListSeparator;
            // Speed is passed as text so that an empty cell can be expected.
            Func<double, double, string, string> row = (t, temperature, speed) => t.ToString(c) + sep + temperature.ToString(c) + sep + speed;

            Assert.Equal(DLErrorCode.NoError, RunAction(io, DLActionType.ExportAsCsv, settings));
            string[] lines = File.ReadAllLines(csv);
            Assert.Equal("Source file" + sep + file, lines[0]);
            Assert.Equal("Converter" + sep + "Demo Flow Converter", lines[1]);
            Assert.StartsWith("Start date" + sep, lines[2]);
            Assert.Equal("Time [secs]" + sep + "Temperature [°C]" + sep + "Speed [rpm]", lines[3]);
            // Four header lines plus one row per tick give 4 + 10 = 14. Without padding, a row
            // where speed has no sample leaves that cell empty, as at tick 1.
            Assert.Equal(14, lines.Length);
            Assert.Equal(row(0, 20, "1000"), lines[4]);
            Assert.Equal(row(0.02, 20.01, ""), lines[5]);

            // The range 0.05..0.11 keeps ticks 3, 4 and 5 (0.06, 0.08, 0.10). With padding, tick 5
            // repeats 1004 from tick 4. Tick 3 stays empty, because the earlier sample at tick 2
            // (0.04 s) lies outside the range.
            settings.IncHeader = false;
            settings.DataPaddingOn = true;
            settings.WholeTime = false;
            settings.StartTime = 0.05;
            settings.StopTime = 0.11;
            Assert.Equal(DLErrorCode.NoError, RunAction(io, DLActionType.ExportAsCsv, settings));
            Assert.Equal(new[] { row(0.06, 20.03, ""), row(0.08, 20.04, "1004"), row(0.1, 20.05, "1004") }, File.ReadAllLines(csv));

            // The data ends at 0.18 s, so a 50..60 s range selects nothing and the action returns
            // NoDataToExport.
            settings.StartTime = 50;
            settings.StopTime = 60;
            Assert.Equal(DLErrorCode.NoDataToExport, RunAction(io, DLActionType.ExportAsCsv, settings));
        }

        [Fact]
        public void ExportAsLog_OfTheView_LoadsBackAtTheSameTimesWithTheSameView()
        {
            DataLoggerControl control = NewControl();
            string file = Path.Combine(dir, "whole.dat"), export = Path.Combine(dir, "part.dat");
            // 400 ticks at 0.02 s reach 7.98 s, so 3..5 s lies inside the data and 30..50 s beyond
            // it.
            LogFile(control, file, 400);
            Assert.True(control.LoadData(file));
            control.GoToTimeX(3, 5);
            SysalixLogFileIO io = FileIO(control);
            DynFilteredPointList source = Trace(control, 0);

            // The doubles are the time range and the string is the destination file, matching the
            // 3..5 view and the 30..50 miss.
            Assert.Equal(DLErrorCode.NoError, RunAction(io, DLActionType.ExportAsLog, 3.0, 5.0, export));
            Assert.Equal(DLErrorCode.NoDataToExport, RunAction(io, DLActionType.ExportAsLog, 30.0, 50.0, Path.Combine(dir, "none.dat")));

            DataLoggerControl second = NewControl();
            Assert.True(second.LoadData(export));
            DynFilteredPointList part = Trace(second, 0);
            // The exported file may begin up to 0.5 s before 3 s and end up to 0.5 s after 5 s, so
            // the edges are bounded rather than matched exactly.
            Assert.InRange(part.UnFilteredX[0], 2.5, 3.0);
            Assert.InRange(part.UnFilteredX[part.UnFilteredCount - 1], 5.0, 5.5);
            // The exported Y values are located in the source by the first exported time and
            // compared as one contiguous run, so nothing inside the range may be dropped or
            // altered.
            int first = source.UnFilteredX.FindIndex(x => Math.Abs(x - part.UnFilteredX[0]) < 1e-9);
            Assert.Equal(source.UnFilteredY.GetRange(first, part.UnFilteredCount), part.UnFilteredY);
            LogFileInfo loaded = FileIO(second).Lfi;
            // The export is recorded with generator id 2, and it keeps the 3..5 s view and the
            // source's title.
            Assert.Equal(2, loaded.FileGeneratorId);
            Assert.Equal(3, loaded.GraphPane.XAxis.Scale.Min, 6);
            Assert.Equal(5, loaded.GraphPane.XAxis.Scale.Max, 6);
            Assert.Equal(io.Lfi.GraphPane.Title.Text, loaded.GraphPane.Title.Text);

            // A block with a start time goes into the free sectors after one in use
            byte[] sectors = new byte[3 * 512];
            // Byte 0 is set on a buffer of three 512-byte sectors, leaving two after it free.
            sectors[0] = 1;
            loaded.ExtnBlock.WriteExtensionBlock(sectors, 2.5, loaded);
            // Byte 0 unchanged shows the write left the first sector alone, and reading the same
            // buffer back yields the start time 2.5.
            Assert.Equal(1, sectors[0]);
            Assert.True(loaded.ExtnBlock.ReadExtensionBlock(sectors, loaded));
            Assert.Equal(2.5, loaded.StartTimeSecs);
        }

        [Fact]
        public void DragOnTheChart_ZoomsToTheDraggedRange_AndWidensOneNarrowerThan0_3s()
        {
            DataLoggerControl control = NewControl();
            string file = Path.Combine(dir, "zoom.dat");
            LogFile(control, file, 200);
            Assert.True(control.LoadData(file));
            // zg1 is private and the mouse handlers are protected on Control, so both are reached
            // by reflection to feed events without a real pointer.
            ZedGraphControl zg1 = (ZedGraphControl)typeof(DataLoggerControl).GetField("zg1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(control);
            GraphPane pane = zg1.GraphPane;
            // y is the vertical middle of the chart rectangle, so every event lands inside the
            // plot area.
            int y = (int)(pane.Chart.Rect.Top + pane.Chart.Rect.Height / 2);
            Action<string, int> mouse = (name, x) => typeof(Control).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(zg1, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
            Action<double, double> drag = (from, to) =>
            {
                // Scale.Transform turns an axis value into a pixel x. The int cast truncates, so
                // the resulting range is checked only to one decimal.
                mouse("OnMouseDown", (int)pane.XAxis.Scale.Transform(from));
                mouse("OnMouseMove", (int)pane.XAxis.Scale.Transform(to));
                mouse("OnMouseUp", (int)pane.XAxis.Scale.Transform(to));
            };

            drag(1.0, 3.0);
            Assert.Equal(1.0, pane.XAxis.Scale.Min, 1);
            Assert.Equal(3.0, pane.XAxis.Scale.Max, 1);

            // A 0.1 s drag is narrower than 0.3 s, so the range is widened to exactly 0.3 s around
            // the drag's midpoint 2.05, about 1.9 to 2.2.
            drag(2.0, 2.1);
            Assert.Equal(0.3, pane.XAxis.Scale.Max - pane.XAxis.Scale.Min, 9);
            Assert.Equal(2.05, (pane.XAxis.Scale.Min + pane.XAxis.Scale.Max) / 2, 1);
        }

        [Fact]
        public void SetupSdCard_CreatesTheCardFile_WhichLoadsAsEmpty()
        {
            DataLoggerControl control = NewControl();
            control.New(Encoding.ASCII.GetBytes("CG21004711"), false);
            string card = Path.Combine(dir, "GDCLOG.dat");

            // The arguments are the card file, its size and the power-up action; a size of 2
            // yields 2 × 1048576 = 2097152 bytes.
            Assert.Equal(DLErrorCode.NoError, RunAction(FileIO(control), DLActionType.SetupSdCard, card, 2, (int)PowerUpActionType.Overwrite));
            byte[] bytes = File.ReadAllBytes(card);
            Assert.Equal(2 * 1048576, bytes.Length);
            // The header ints at offsets 44 and 48 must add up to the whole file size, and the
            // power-up action is read back from byte 30 of the second sector.
            Assert.Equal(0, BitConverter.ToInt32(bytes, 4));                    // generated for the card
            Assert.Equal((ushort)PowerUpActionType.Overwrite, BitConverter.ToUInt16(bytes, 512 + 30));
            Assert.Equal(bytes.Length, BitConverter.ToInt32(bytes, 44) + BitConverter.ToInt32(bytes, 48));

            // A freshly set-up card loads successfully, with zero points instead of an error.
            Assert.True(control.LoadData(card));
            Assert.Equal(DataLoggerState.FileLoaded, control.DLState);
            Assert.Equal(0, Trace(control, 0).UnFilteredCount);
        }

        [Fact]
        public void Load_StartsAWrappedCardAtItsOldestSector_AndCountsAClockRollOver()
        {
            DataLoggerControl control = NewControl();
            control.New(Encoding.ASCII.GetBytes("CG21004711"), false);
            string card = Path.Combine(dir, "GDCLOG.dat");
            Assert.Equal(DLErrorCode.NoError, RunAction(FileIO(control), DLActionType.SetupSdCard, card, 1, 1));
            DataSectorPacker packer = new DataSectorPacker();
            AddTelegrams(packer, 0, 80, uint.MaxValue - 100);                 // the clock wraps at tick 6
            var sectors = packer.TakeSectors();
            using (FileStream fs = new FileStream(card, FileMode.Open))
            {
                byte[] header = new byte[512];
                fs.Read(header, 0, 512);
                // The header int at offset 44 is used as the file position where the data sectors
                // begin.
                int data = BitConverter.ToInt32(header, 44);
                // The first three packed sectors, the oldest, go to slots 100..102 and the rest to
                // slots 0 onward, so the physical order starts with newer data.
                for (int i = 0; i < sectors.Count; i++)
                {
                    // Newest first at the start of the data, the oldest further on
                    int at = i < 3 ? 100 + i : i - 3;
                    fs.Position = data + 512 * at;
                    fs.Write(sectors[i], 0, 512);
                }
            }

            // Loading must start at the oldest sector and wrap around. X then runs 0, 0.02 … 1.58
            // straight across the clock wrap, with exactly one roll-over sector recorded.
            Assert.True(control.LoadData(card));
            DynFilteredPointList temperature = Trace(control, 0);
            Assert.Equal(80, temperature.UnFilteredCount);
            Assert.Equal(20.00, temperature.UnFilteredY[0], 6);
            for (int i = 0; i < 80; i++)
                Assert.Equal(0.02 * i, temperature.UnFilteredX[i], 6);
            Assert.Single(FileIO(control).Lfi.TimeStampRollOverSectors);
        }

        [Fact]
        public void Load_RefusesAHeaderThatFailsItsCrc_AndAFileThatIsNoLogFile()
        {
            DataLoggerControl control = NewControl();
            string file = Path.Combine(dir, "bad.dat"), text = Path.Combine(dir, "notes.txt");
            LogFile(control, file, 20);
            byte[] bytes = File.ReadAllBytes(file);
            // Flipping byte 8 corrupts the configuration header, so its CRC no longer matches.
            bytes[8] ^= 0xFF;
            File.WriteAllBytes(file, bytes);
            File.WriteAllText(text, "not a log file");

            // control.LoadData returns only a bool, so the load action is also run through
            // RunAction to see the error code. FileName is set on Lfi first for that direct call.
            SysalixLogFileIO io = FileIO(control);
            io.Lfi.FileName = file;
            Assert.Equal(DLErrorCode.FailedCrcCheck, RunAction(io, DLActionType.LoadData, true, DataLoggerControl.ALL_TRACES_MASK, false, null));
            // The failed load produces exactly one message, and it names the CRC failure.
            Assert.Contains("configuration header of the log file failed its CRC check", messages.Single());

            // A plain text file is refused through the control and, run directly, yields
            // FileFormatError.
            Assert.False(control.LoadData(text));
            io.Lfi.FileName = text;
            Assert.Equal(DLErrorCode.FileFormatError, RunAction(io, DLActionType.LoadData, true, DataLoggerControl.ALL_TRACES_MASK, false, null));
        }
    }
}
