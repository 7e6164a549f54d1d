using System;
using System.IO;
using System.Linq;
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
            LogFile(control, file, 120);

            DynFilteredPointList temperature = Trace(control, 0);
            Assert.Equal(120, temperature.UnFilteredCount);
            Assert.Equal(20.00, temperature.UnFilteredY[0], 6);
            Assert.Equal(21.19, temperature.UnFilteredY[119], 6);
            Assert.Equal(3.19, Trace(control, 1).UnFilteredY[119], 5);     // pressure, bar
            Assert.Equal(60, Trace(control, 3).UnFilteredCount);             // speed on even ticks
            double[] xs = temperature.UnFilteredX.ToArray();
            Assert.Equal(0, xs[0]);
            Assert.Equal(119 * 0.02, xs[119], 9);
            Assert.Equal(DataLoggerState.FileLoaded, control.DLState);

            Assert.True(control.LoadData(file));
            Assert.Equal(DataLoggerState.FileLoaded, control.DLState);
            LogFileInfo lfi = FileIO(control).Lfi;
            Assert.Equal(xs, Trace(control, 0).UnFilteredX.ToArray());
            Assert.Equal(0, lfi.StartTime);
            Assert.Equal(119 * 0.02, lfi.StopTime, 9);
            Assert.Equal(lfi.StopTime, lfi.GraphPane.XAxis.Scale.Max, 9);
            Assert.Equal(20.00, lfi.ConvType.YAxesSettings[0].YAxisMin, 6);
            Assert.Equal(21.19, lfi.ConvType.YAxesSettings[0].YAxisMax, 6);
            Assert.Equal("CG21004711", System.Text.Encoding.ASCII.GetString(control.CGNumber));
            Assert.True(control.FileSaved);
        }
    }
}
