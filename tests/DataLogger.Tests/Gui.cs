/*
 * Provides the base class for GUI tests that drive Windows Forms on the test's own thread. Each
 * instance makes its own temporary folder and installs a Windows Forms synchronization context. A
 * background timer polls every 100 ms for visible message boxes, records their text and closes
 * them, so code under test never blocks on one. Helpers pump messages while waiting, answer modal
 * dialogs through a UI timer, host controls in shown forms and build log files through
 * DataSectorPacker. Test parallelization is disabled because every test shares the one set of open
 * forms.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DataLogger;
using DataLoggerApp;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DataLogger.Tests
{
    /// <summary>
    /// Windows Forms on the test's thread: a message loop while waiting, message boxes closed and
    /// recorded, modal dialogs answered by the test, and log files made with the project's code.
    /// </summary>
    public abstract class Gui : IDisposable
    {
        /// <summary>
        /// The timer thread appends to this list under a lock on the list itself.
        /// </summary>
        protected readonly List<string> messages = new List<string>();
        /// <summary>
        /// Each instance gets its own folder, named with the GUID's 32 hex digits and no hyphens,
        /// so tests never share files.
        /// </summary>
        protected readonly string dir = Path.Combine(Path.GetTempPath(), "DataLoggerTests" + Guid.NewGuid().ToString("N"));
        private readonly System.Threading.Timer messageBoxCloser;
        private readonly List<Form> hosts = new List<Form>();

        protected Gui()
        {
            Directory.CreateDirectory(dir);
            // Work that components post back through this context returns to the test thread and
            // runs when that thread pumps messages.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            // The callback runs on a thread-pool thread, so it closes each box through BeginInvoke
            // on the box's own thread. It reads the private msgbox_text field when the box type
            // has one, and falls back to the form's caption otherwise.
            messageBoxCloser = new System.Threading.Timer(delegate
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
                    if (f.GetType().Name == "MessageBoxForm" && f.IsHandleCreated && f.Visible)
                    {
                        FieldInfo text = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                        lock (messages)
                            messages.Add(text != null ? (string)text.GetValue(f) : f.Text);
                        f.BeginInvoke((Action)f.Close);
                    }
            }, null, 100, 100);
        }

        public virtual void Dispose()
        {
            // The timer is disposed first, so no tick touches forms that are being disposed.
            messageBoxCloser.Dispose();
            foreach (Form f in hosts)
                f.Dispose();
            Directory.Delete(dir, true);
        }

        protected static void DoEventsUntil(Func<bool> done, int timeoutMs = 10000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!done())
            {
                // A failed assert throws, which ends the wait with "timed out" after the default
                // of 10 seconds.
                Assert.True(watch.ElapsedMilliseconds < timeoutMs, "timed out");
                Application.DoEvents();
                // The short sleep keeps the loop from spinning at full speed between pumps.
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Runs answer on the next dialog of type T once it is shown (modally, by the code under
        /// test).
        /// </summary>
        protected static void WhenShown<T>(Action<T> answer) where T : Form
        {
            // A Forms timer ticks on the UI thread, even inside the modal loop of ShowDialog. That
            // lets it find and answer the dialog after the code under test has blocked in it.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 50;
            timer.Tick += delegate
            {
                T dlg = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
                if (dlg == null)
                    return;
                // The timer is disposed before answer runs, so answer runs only once, even if it
                // pumps messages itself.
                timer.Dispose();
                answer(dlg);
            };
            timer.Start();
        }

        protected static TControl Find<TControl>(Control root, string name) where TControl : Control
        {
            // The search covers all descendants, and Single throws when there is no match or more
            // than one.
            return (TControl)root.Controls.Find(name, true).Single();
        }

        protected DataLoggerControl NewControl()
        {
            Form host = new Form();
            host.Size = new System.Drawing.Size(900, 600);
            DataLoggerControl control = new DataLoggerControl();
            control.Dock = DockStyle.Fill;
            host.Controls.Add(control);
            // Showing the host creates the window handles, and DoEvents lets the control finish
            // loading before use.
            host.Show();
            hosts.Add(host);
            Application.DoEvents();
            return control;
        }

        protected static SysalixLogFileIO FileIO(DataLoggerControl control)
        {
            // This reads the control's private fileIO field by reflection, so it fails if that
            // field is renamed.
            return (SysalixLogFileIO)typeof(DataLoggerControl).GetField("fileIO", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(control);
        }

        /// <summary>
        /// Runs an action of SysalixLogFileIO as the control does, through ShowProgressForm.
        /// </summary>
        protected static DLErrorCode RunAction(SysalixLogFileIO io, DLActionType action, params object[] args)
        {
            // ArgumentError is returned if none of the completion events fires.
            DLErrorCode result = DLErrorCode.ArgumentError;
            ShowProgressForm form = new ShowProgressForm(io, "test", action.ToString(), "", "");
            EventHandler<DLActionDoneEventArgs> done = (s, e) => result = e.ErrorCode;
            form.NotifyLoadedData += done;
            form.NotifyExportedCsv += done;
            form.NotifyExportedLog += done;
            form.NotifyDoneSetupSdCard += done;
            form.RunWorker(action, args);
            // The worker is started before the modal loop; ShowDialog returns once the progress
            // form closes, by which time result holds the code from whichever event fired.
            form.ShowDialog();
            return result;
        }

        /// <summary>
        /// Telegrams like the simulated converter's, every 20 ms from firstTimeStamp: temperature
        /// 2000 + i (0.01 degC, type 6 object 257), speed 1000 + i (type 6 object 258, on even i
        /// only) and the broadcast of object 512 (pressure 2 + i/100 bar, flow, voltage).
        /// </summary>
        protected static void AddTelegrams(DataSectorPacker packer, int from, int count, uint firstTimeStamp = 1000)
        {
            for (int i = from; i < from + count; i++)
            {
                // The time stamp wraps around; for example, firstTimeStamp 4294967280 with i = 1
                // gives 4.
                uint ts = unchecked(firstTimeStamp + (uint)(20 * i));
                packer.Add(ts, 6, 257, BitConverter.GetBytes((short)(2000 + i)));
                if (i % 2 == 0)
                    packer.Add(ts, 6, 258, BitConverter.GetBytes(1000 + i));
                byte[] bcast = new byte[8];
                // The 8-byte broadcast holds a 4-byte float at offset 0, a short at 4 and a ushort
                // at 6, all in machine byte order.
                BitConverter.GetBytes(2f + i / 100f).CopyTo(bcast, 0);
                BitConverter.GetBytes((short)(900 + i)).CopyTo(bcast, 4);
                BitConverter.GetBytes((ushort)2300).CopyTo(bcast, 6);
                packer.Add(ts, 7, 512, bcast);
            }
        }

        /// <summary>
        /// Logs count ticks through the control into fileName, as the program does, and stops.
        /// </summary>
        protected static void LogFile(DataLoggerControl control, string fileName, int count, uint firstTimeStamp = 1000)
        {
            Assert.Equal(DLErrorCode.NoError, control.New(System.Text.Encoding.ASCII.GetBytes("CG21004711"), false));
            control.SensorSerialNo = System.Text.Encoding.ASCII.GetBytes("SN-1");
            Assert.Equal(DLErrorCode.NoError, control.StartLogging(fileName));
            DataSectorPacker packer = new DataSectorPacker();
            // Ticks go in batches of 50 with a shorter last batch, so a count of 120 gives 50, 50
            // and 20. Each batch's sectors are taken at once, so every batch ends in a closed,
            // partly filled sector.
            for (int done = 0; done < count; done += 50)
            {
                AddTelegrams(packer, done, Math.Min(50, count - done), firstTimeStamp);
                foreach (byte[] sector in packer.TakeSectors())
                    control.AddDataSector(sector);
                control.UpdateGraph();
            }
            control.StopLogging();
        }

        protected static ZedGraph.DynFilteredPointList Trace(DataLoggerControl control, int i)
        {
            // Returns the point list of trace i from the control's log file data.
            return FileIO(control).Lfi.PLists[i];
        }
    }
}
