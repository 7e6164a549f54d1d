/*
 * Runs the whole application window. It opens MainForm and finds its single DataLoggerControl,
 * then starts logging from the menu and waits until every trace holds data before stopping. It
 * then checks the converter details in the loaded log and reloads the temporary logging file into
 * a second control to compare points.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DataLoggerApp;
using Xunit;

namespace DataLogger.Tests
{
    /// <summary>
    /// The program's logging path on the stand-in driver, which simulates the adapter and the
    /// converter.
    /// </summary>
    public class MainFormTests : Gui
    {
        [Fact]
        public void StartAndStopLogging_RecordTheSimulatedConverter_InTheTracesAndTheTempFile()
        {
            MainForm form = new MainForm();
            form.Show();
            DataLoggerControl control = form.Controls.OfType<DataLoggerControl>().Single();
            // Items are flattened across every top-level menu's drop-down so that they can be
            // found by name.
            ToolStripItem[] items = form.MainMenuStrip.Items.Cast<ToolStripMenuItem>().SelectMany(m => m.DropDownItems.Cast<ToolStripItem>()).ToArray();
            // Converter types arrive while events are pumped, and logging starts only once at
            // least one is known.
            DoEventsUntil(() => control.ConverterTypes.Count > 0);

            items.Single(i => i.Name == "toolStripMenuItem_StartLogging").PerformClick();
            // The wait requires more than 150 points on each of the four traces, so every trace
            // has data when logging stops.
            DoEventsUntil(() => control.DLState == DataLoggerState.Logging && Enumerable.Range(0, 4).All(i => Trace(control, i).UnFilteredCount > 150));
            items.Single(i => i.Name == "toolStripMenuItem_StopLogging").PerformClick();

            Assert.Equal(DataLoggerState.FileLoaded, control.DLState);
            Assert.Equal("CG21004711", System.Text.Encoding.ASCII.GetString(control.CGNumber));
            SysalixLogFileIO io = FileIO(control);
            Assert.Equal(123456u, io.Lfi.ElectronicSerialNo);
            Assert.StartsWith("Demo Flow Converter (SN-004711) - ", io.Lfi.GraphPane.Title.Text);
            Assert.InRange(Trace(control, 0).UnFilteredY.Max(), 15, 25);        // degC
            int points = Trace(control, 0).UnFilteredCount;

            // The temporary logging file must hold the same points as the live traces; it is
            // deleted afterwards.
            string temp = io.CurrLoggingFileName;
            DataLoggerControl second = NewControl();
            Assert.True(second.LoadData(temp));
            Assert.Equal(points, Trace(second, 0).UnFilteredCount);
            Assert.Equal(Trace(control, 3).UnFilteredY, Trace(second, 3).UnFilteredY);
            File.Delete(temp);
            form.Dispose();
        }
    }
}
