/*
 * Exercises SysalixAdapter against a simulated adapter and converter: opening and closing the
 * driver, selecting and logging in, receiving telegrams, and acyclic request and response round
 * trips. A PumpContext is installed as the thread's SynchronizationContext before the adapter is
 * built. Work posted to it runs only while a test calls RunUntil or RunFor, on the test's thread.
 * Each test gets a new adapter with the driver open, and Dispose closes it unless the test already
 * started closing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Jaldeto.BasicSYSALIX;
using Jaldeto.BSysalixComs;
using Xunit;

namespace Jaldeto.Tests
{
    /// <summary>
    /// SysalixAdapter on the stand-in driver of stubs/BasicSYSALIX, one simulated adapter and
    /// converter.
    /// </summary>
    public class SysalixAdapterTests : IDisposable
    {
        readonly PumpContext context = new PumpContext();
        readonly SysalixAdapter adapter;
        readonly List<AcyclicRequestCompletedEventArgs> completions = new List<AcyclicRequestCompletedEventArgs>();

        public SysalixAdapterTests()
        {
            // This is set before the adapter is created, so that posted adapter work reaches this
            // context.
            SynchronizationContext.SetSynchronizationContext(context);
            adapter = new SysalixAdapter();
            adapter.AcyclicRequestCompleted += (s, e) => completions.Add(e);
            adapter.OpenSysalixDrv();
        }

        public void Dispose()
        {
            // A second close throws, so Dispose skips the close when a test already started one.
            // Otherwise it pumps until the driver reports closed.
            if (adapter.IsSysalixDrvOpen && !adapter.IsSysalixDrvClosing)
            {
                adapter.CloseSysalixDrv();
                context.RunUntil(() => !adapter.IsSysalixDrvOpen);
            }
            SynchronizationContext.SetSynchronizationContext(null);
        }

        void login()
        {
            AdapterInfoStruct info = adapter.GetAdapterInfos()[0];
            adapter.SelectAdapter(0, 0, info.type, info.usbNo);
            Assert.True(context.RunUntil(() => adapter.IsAdapterLoggedIn));
        }

        AcyclicRequestCompletedEventArgs request(byte controlByte, ushort objectNo, byte[] data = null)
        {
            // The list is cleared per call. After the first completion the queue is pumped another
            // 100 ms, so a duplicate completion would make Assert.Single fail.
            completions.Clear();
            adapter.SendAcyclicRequest(new AcyclicTelegram { ControlByte = controlByte, ObjectNumber = objectNo, Data = data });
            Assert.True(context.RunUntil(() => completions.Count > 0, 4000));
            context.RunFor(100);
            Assert.Single(completions);
            return completions[0];
        }

        byte[] readResponse()
        {
            AcyclicTelegram at = new AcyclicTelegram();
            adapter.ReadAcyclicResponse(at);
            return at.Data;
        }

        [Fact]
        public void OpenAndClose_ReadsVersion_RaisesClosed_RefusesSecondClose()
        {
            Assert.Equal("0.9-sim", adapter.BasicSysalixVersion);
            Assert.True(adapter.IsSysalixDrvOpen);
            bool closed = false;
            adapter.SysalixDrvClosed += (s, e) => closed = true;

            adapter.CloseSysalixDrv();
            // A close while the first one is still under way is refused with
            // UnauthorizedAccessException. SysalixDrvClosed arrives only once posted work is
            // pumped.
            Assert.Throws<UnauthorizedAccessException>(() => adapter.CloseSysalixDrv());

            Assert.True(context.RunUntil(() => closed));
            Assert.False(adapter.IsSysalixDrvOpen);
        }

        [Fact]
        public void ScanAndSelect_LogsIn_OrReportsAnUnknownAddressMissing()
        {
            List<string> events = new List<string>();
            adapter.SelectAdapterCompleted += (s, e) => events.Add(e.Result.ToString());
            adapter.SysalixConnected += (s, e) => events.Add("connected");
            adapter.AdapterLoggedIn += (s, e) => events.Add("loggedIn");

            AdapterInfoStruct[] infos = adapter.GetAdapterInfos();
            Assert.Single(infos);
            // USB number 7 matches no scanned adapter, so only AdapterMissing is reported, with no
            // connect or login.
            adapter.SelectAdapter(0, 0, Jaldeto.BSysalixComs.AdapterInterface.CyUSB, 7);
            Assert.True(context.RunUntil(() => events.Count == 1));
            Assert.Equal("AdapterMissing", events[0]);

            events.Clear();
            // The scanned adapter reports Successful, then connected, then loggedIn, in this
            // order.
            adapter.SelectAdapter(0, 0, infos[0].type, infos[0].usbNo);
            Assert.True(context.RunUntil(() => events.Count == 3));
            Assert.Equal(new[] { "Successful", "connected", "loggedIn" }, events);
            Assert.Equal("SIM-2.1", adapter.AdapterFirmwareVersion);
        }

        [Fact]
        public void Receive_DeliversTheConverterTelegrams_UntilStopped()
        {
            login();
            List<SysalixTelegram> telegrams = new List<SysalixTelegram>();
            adapter.TelegramsReceived += (s, e) => telegrams.AddRange(e.Telegrams);
            adapter.TelegramsReceivedThreshold = 6;

            adapter.StartReceive();
            Assert.True(context.RunUntil(() => telegrams.Count >= 12));
            adapter.StopReceive();
            // A 100 ms pump after StopReceive drains work already posted, and the count must then
            // stay unchanged over 300 ms more.
            context.RunFor(100);
            int count = telegrams.Count;
            context.RunFor(300);
            Assert.Equal(count, telegrams.Count);

            // Type 6 object 257 carries an Int16, and type 7 object 512 carries 8 bytes starting
            // with a float. Both are checked only against ranges.
            SysalixTelegram temperature = telegrams.First(t => t.type == 6 && t.objectNo == 257);
            Assert.InRange(BitConverter.ToInt16(temperature.Data, 0), 1500, 2500);
            SysalixTelegram bcast = telegrams.First(t => t.type == 7 && t.objectNo == 512);
            Assert.Equal(8, bcast.dataCount);
            Assert.InRange(BitConverter.ToSingle(bcast.Data, 0), 1.5f, 2.5f);
            Assert.True(telegrams.Last().timeStamp >= telegrams.First().timeStamp);
        }

        [Fact]
        public void Acyclic_ReadsWritesAndReportsEachOutcome()
        {
            // Before login a request throws at once instead of completing.
            Assert.Throws<InvalidOperationException>(() => adapter.SendAcyclicRequest(new AcyclicTelegram { ControlByte = 1, ObjectNumber = 0x10 }));
            login();

            Assert.Equal(AcyclicRequestResult.ResponseOK, request(0x01, 0x10).Result);
            Assert.Equal("CG21004711", Encoding.ASCII.GetString(readResponse()));

            // A write to object 0x20 is read back byte for byte.
            Assert.Equal(AcyclicRequestResult.ResponseOK, request(0x02, 0x20, new byte[] { 0x34, 0x12 }).Result);
            request(0x01, 0x20);
            Assert.Equal(new byte[] { 0x34, 0x12 }, readResponse());

            // An unknown object number completes with ControlByteError rather than timing out.
            Assert.Equal(AcyclicRequestResult.ControlByteError, request(0x01, 0x99).Result);

            // For object 0x30 the completion is flagged as delayed, and the response data is still
            // readable.
            AcyclicRequestCompletedEventArgs delayed = request(0x01, 0x30);
            Assert.Equal(AcyclicRequestResult.ResponseOK, delayed.Result);
            Assert.True(delayed.IsDelayedResponse);
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, readResponse());

            Assert.Equal(AcyclicRequestResult.ResponseOK, request(0x01, 0x13).Result);      // answered before the send returns
            Assert.Equal(new byte[] { 0x2A, 0 }, readResponse());

            // Object 0x31 gets no answer within the lowered ResponseTimeout, so the request ends
            // as ResponseTimeOut.
            adapter.ResponseTimeout = 300;
            Assert.Equal(AcyclicRequestResult.ResponseTimeOut, request(0x01, 0x31).Result);

            // Selected again, the adapter is not ready for use until its firmware has loaded
            AdapterInfoStruct info = adapter.GetAdapterInfos()[0];
            adapter.SelectAdapter(0, 0, info.type, info.usbNo);
            // A request sent right after the new SelectAdapter fails with UsbWriteError.
            Assert.Equal(AcyclicRequestResult.UsbWriteError, request(0x01, 0x10).Result);
        }

        [Fact]
        public void TokenAttemptsAndCrc()
        {
            login();
            DriverStatus status = new DriverStatus();
            // AcceptsToken changes the token in the driver status: 2 when it is set, 31 when it is
            // cleared.
            adapter.AcceptsToken = true;
            NativeMethods.BGDC_DriverStatus(0, ref status);
            Assert.Equal(2, status.token);
            adapter.AcceptsToken = false;
            NativeMethods.BGDC_DriverStatus(0, ref status);
            Assert.Equal(31, status.token);

            // AcyclicAttempts rejects 11 and -1 and accepts 10.
            Assert.Throws<ArgumentOutOfRangeException>(() => adapter.AcyclicAttempts = 11);
            Assert.Throws<ArgumentOutOfRangeException>(() => adapter.AcyclicAttempts = -1);
            adapter.AcyclicAttempts = 10;
            Assert.Equal(10, adapter.AcyclicAttempts);

            // CalcCrc over all nine bytes of the ASCII text "123456789" yields 0x29B1.
            Assert.Equal(0x29B1, SysalixAdapter.CalcCrc(Encoding.ASCII.GetBytes("123456789"), 0, 9));
        }
    }
}
