/*
 * Drives one bus adapter through the native driver. OpenSysalixDrv loads the driver and reads its
 * version, and GetAdapterInfos scans and caches the adapter list. SelectAdapter then starts
 * selecting one entry of that list; unless the driver refuses at once, the outcome comes later
 * from a driver event or a 15 second timer. StartReceive streams telegram batches, and
 * SendAcyclicRequest, which needs the adapter logged in, tracks one pending request that ends with
 * a response, a delay extension or a timeout. Native callbacks and timer ticks share
 * selectingAdapter and waitingForAcyclicResponse: whichever path clears a flag first reports the
 * result, and the others find it cleared. CloseSysalixDrv blocks further callbacks and posts the
 * driver unload and the state reset.
 */
using Jaldeto.BasicSYSALIX;
using System;
using System.Text;
using System.Threading;
using System.Timers;
using Timer = System.Timers.Timer;

namespace Jaldeto.BSysalixComs
{
    /// <summary>
    /// Wraps the native bus driver for one adapter. State changes and events are marshalled to the
    /// SynchronizationContext captured at construction or at OpenSysalixDrv.
    /// </summary>
    public sealed class SysalixAdapter
    {
        /// <summary>
        /// Filled by GetAdapterInfos and indexed by SelectAdapter with adapterIndex, so a scan must
        /// come first and the index must stay below the scanned count.
        /// </summary>
        AdapterInfoStruct[] adapterInfoList;

        /// <summary>
        /// Written on the context thread by onAcyclicResponse and copied out by
        /// ReadAcyclicResponse; a timeout does not touch it, so after ResponseTimeOut it still
        /// holds an earlier response.
        /// </summary>
        AcyclicResponse lastAcyclicResponse;
        AdapterInfoStruct selectedAdapterInfo;

        /// <summary>
        /// Limits how long a started selection waits for a driver event: 15000 ms, single shot once
        /// the constructor clears AutoReset.
        /// </summary>
        Timer selectAdapterTimer = new Timer(15000);
        /// <summary>
        /// Single shot; its interval is set per request to ResponseTimeout, or to ResponseTimeout
        /// plus the reported delay for a delayed response.
        /// </summary>
        Timer acyclicTimeoutTimer = new Timer();
        AutoResetEvent resetEvent = new AutoResetEvent(false);

        string bSysalixVersion;
        string adapterFirmwareVersion;

        bool isFirmwareLoaded;
        bool isSysalixConnected;
        bool acceptsToken;
        bool isAdapterLoggedIn;
        bool isUsbConnected;
        bool isSysalixDrvClosing;
        bool isSysalixDrvOpen;

        /// <summary>
        /// Milliseconds; the ResponseTimeout setter keeps it above zero.
        /// </summary>
        int acyclicResponseTimeout = 2000;
        /// <summary>
        /// Kept within 0 to 10 by AcyclicAttempts and handed to the driver whenever it changes.
        /// </summary>
        int acyclicAttempts;
        /// <summary>
        /// Set by SelectAdapter and passed to the native calls that address the adapter; before any
        /// selection it is 0.
        /// </summary>
        int threadIndex;
        /// <summary>
        /// Copied from the selected entry's hexPort in SelectAdapter and reset to -1 by the posted
        /// unload in CloseSysalixDrv.
        /// </summary>
        int hexSwitch;
        /// <summary>
        /// Passed to the driver only by StartReceive, so a change takes effect at the next
        /// StartReceive.
        /// </summary>
        int telegramsReceivedThreshold = 100;

        /// <summary>
        /// True from a started SelectAdapter until a terminal driver event or the timer; the code
        /// that clears it is the one that reports SelectAdapterCompleted.
        /// </summary>
        bool selectingAdapter;
        /// <summary>
        /// True while a request awaits its response; onAcyclicResponse drops callbacks while it is
        /// false, and the timeout reports only while it is still true.
        /// </summary>
        bool waitingForAcyclicResponse;
        /// <summary>
        /// Set when a response announced a delay, so the later final response is reported with
        /// isDelayedResponse true; SendAcyclicRequest resets it for each new request.
        /// </summary>
        bool isDelayedResponse;

        /// <summary>
        /// Receives every Post in this class, so it must be non-null before any callback or timer
        /// fires; that needs the constructor or OpenSysalixDrv to run on a thread with a current
        /// context.
        /// </summary>
        SynchronizationContext syncContext;

        /// <summary>
        /// Set when the driver load returns the adapter-locking-disabled warning, and passed to
        /// BGDC_SelectAdapter.
        /// </summary>
        bool adapterLockDisabled = false;
        bool isGtsLoggingEnabled = false;
        /// <summary>
        /// The delegates are kept in fields so the function pointers handed to the native driver
        /// stay valid while this object lives; a delegate created only for the call could be
        /// collected while the driver still holds its pointer.
        /// </summary>
        CallbackSysalixEvent callbackSysalixEvent;
        CallbackMonitor callbackMonitor;
        CallbackAcyclic callbackAcyclic;

        #region Events
        public event EventHandler SysalixDrvClosed;
        public event EventHandler<AcyclicRequestCompletedEventArgs> AcyclicRequestCompleted;
        public event EventHandler<SelectAdapterCompletedEventArgs> SelectAdapterCompleted;
        public event EventHandler<TelegramsReceivedEventArgs> TelegramsReceived;
        public event EventHandler FirmwareLoading;
        public event EventHandler SysalixConnected;
        public event EventHandler SysalixDisconnected;
        public event EventHandler AdapterLoggedIn;
        public event EventHandler AdapterLoggedOut;
        public event EventHandler UsbDisconnected;
        #endregion

        #region Properties
        public string AdapterFirmwareVersion
        {
            get { return adapterFirmwareVersion; }
        }

        public bool IsAdapterLoggedIn
        {
            get { return isAdapterLoggedIn; }
        }

        public string BasicSysalixVersion
        {
            get { return bSysalixVersion; }
        }

        public int HexSwitch
        {
            get { return hexSwitch; }
        }

        public bool IsFirmwareLoaded
        {
            get { return isFirmwareLoaded; }
        }

        public int TelegramsReceivedThreshold
        {
            get { return telegramsReceivedThreshold; }
            set { telegramsReceivedThreshold = value; }
        }

        public bool AcceptsToken
        {
            get { return acceptsToken; }
            // Only a real change of value reaches the driver. Enabling sends SetToken only while
            // USB is connected and no close is pending, and disabling checks only the close. When
            // enabling is skipped, initialiseToken applies the stored value once the adapter
            // reports ready.
            set
            {
                if (acceptsToken == false && value == true)
                {
                    acceptsToken = true;
                    if (isUsbConnected && !isSysalixDrvClosing)
                        NativeMethods.BGDC_SetToken(threadIndex, 2, 3);
                }
                else if (acceptsToken == true && value == false)
                {
                    acceptsToken = false;
                    if (!isSysalixDrvClosing)
                        NativeMethods.BGDC_SetToken(threadIndex, 31, 31);
                }
            }
        }

        public int AcyclicAttempts
        {
            get { return acyclicAttempts; }
            // Equal values return before the range check, so assigning the current value never
            // throws; for example 11 throws ArgumentOutOfRangeException, while 3 is stored and
            // sent to the driver unless a close is pending.
            set
            {
                if (acyclicAttempts != value)
                {
                    if (value > 10 || value < 0)
                        throw new ArgumentOutOfRangeException();

                    acyclicAttempts = value;
                    if (!isSysalixDrvClosing)
                        NativeMethods.BGDC_SetAcyclicParameter(acyclicAttempts);
                }
            }
        }

        public bool IsSysalixDrvOpen
        {
            get { return isSysalixDrvOpen; }
        }

        public bool IsSysalixDrvClosing
        {
            get { return isSysalixDrvClosing; }
        }

        public bool IsSysalixConnected
        {
            get { return isSysalixConnected; }
        }

        public bool IsUsbConnected
        {
            get { return isUsbConnected; }
        }

        public int ResponseTimeout
        {
            get { return acyclicResponseTimeout; }
            set
            {
                // There is no upper bound; the new value applies from the next SendAcyclicRequest
                // or the next delayed response.
                if (value <= 0)
                    throw new ArgumentOutOfRangeException("ResponseTimeout cannot be less than or equal to zero.");

                acyclicResponseTimeout = value;
            }
        }

        public AdapterInfoStruct SelectedAdapterInfo
        {
            get { return selectedAdapterInfo; }
        }

        public bool IsGtsLoggingEnabled
        {
            get { return isGtsLoggingEnabled; }
            set { isGtsLoggingEnabled = value; }
        }

        #endregion

        /// <summary>
        /// Captures the creating thread's context, which may be null off a UI thread;
        /// OpenSysalixDrv retries the capture. Both timers are made single shot, so each Start
        /// produces at most one Elapsed.
        /// </summary>
        public SysalixAdapter()
        {
            syncContext = SynchronizationContext.Current;

            callbackSysalixEvent = onSysalixEvent;
            callbackMonitor = onMonitor;
            callbackAcyclic = onAcyclicResponse;

            acyclicTimeoutTimer.AutoReset = false;
            acyclicTimeoutTimer.Elapsed += acyclicTimeoutTimer_Elapsed;

            selectAdapterTimer.AutoReset = false;
            selectAdapterTimer.Elapsed += selectAdapterTimer_Elapsed;
        }

        public void OpenSysalixDrv()
        {
            if (syncContext == null)
                syncContext = SynchronizationContext.Current;

            // A close that is still pending is refused before the driver is loaded again.
            if (isSysalixDrvClosing)
                throw new UnauthorizedAccessException("The underlying SYSALIX driver is closing");

            try
            {
                // Any result other than OK or the locking-disabled warning throws
                // ArgumentException; a missing library or entry point surfaces as
                // IncompatibleSysalixDrvException instead of the interop exception.
                SysalixEventCode ret = NativeMethods.BGDC_DriverLoad(1, false, "", callbackSysalixEvent, IntPtr.Zero);
                if (ret != SysalixEventCode.SYSALIX_OK)
                {
                    if (ret == SysalixEventCode.SYSALIX_WARNING_ADAPTER_LOCKING_DISABLED)
                        adapterLockDisabled = true;
                    else
                        throw new ArgumentException("Failed to load SYSALIX driver.");
                }
            }
            catch (DllNotFoundException)
            {
                throw new IncompatibleSysalixDrvException();
            }
            catch (EntryPointNotFoundException)
            {
                throw new IncompatibleSysalixDrvException();
            }

            // The open flag is set only after a successful load, so a failed load leaves
            // IsSysalixDrvOpen false; a failed version read below still throws after the flag is
            // set.
            isSysalixDrvOpen = true;
            isSysalixDrvClosing = false;

            // The initial text only gives the builder capacity for the native call to write into;
            // after an OK result its content is the version string.
            StringBuilder tempStr = new StringBuilder("1234567"); //set length
            SysalixEventCode versionResult = NativeMethods.BGDC_BasicSYSALIXVersion(tempStr);
            if (versionResult != SysalixEventCode.SYSALIX_OK)
                throw new ArgumentException("Failed to read SYSALIX version. " + versionResult.ToString());

            bSysalixVersion = tempStr.ToString();
        }

        /// <summary>
        /// Get information about the available adapters.
        /// </summary>
        public AdapterInfoStruct[] GetAdapterInfos()
        {
            // The count from BGDC_ScanUSB sizes both the native buffer and the cached list,
            // replacing any earlier scan; with a count of 0 BGDC_ScanAdapter is skipped and an
            // empty array is returned.
            int count = NativeMethods.BGDC_ScanUSB();
            AdapterInfo[] tempAdapterInfos = new AdapterInfo[count];
            adapterInfoList = new AdapterInfoStruct[count];

            if (count > 0)
            {
                if(NativeMethods.BGDC_ScanAdapter(count, tempAdapterInfos) != SysalixEventCode.SYSALIX_OK)
                    throw new ArgumentException("Failed to call ScanAdapter. Check arguments.");

                // Copies field by field into the public struct and drops usbName; the type carries
                // over by cast because both AdapterInterface enums use the same numbers.
                for (int i = 0; i < adapterInfoList.Length; i++)
                {
                    adapterInfoList[i].hexPort = tempAdapterInfos[i].hexPort;
                    adapterInfoList[i].type = (AdapterInterface)tempAdapterInfos[i].type;
                    adapterInfoList[i].usbNo = tempAdapterInfos[i].usbNo;
                }
            }

            // The returned array is the cached field itself, so a caller that edits it changes
            // what SelectAdapter copies later.
            return adapterInfoList;
        }

        public void CloseSysalixDrv()
        {
            // A second call before the posted unload has run throws.
            if (isSysalixDrvClosing)
                throw new UnauthorizedAccessException("The underlying SysalixDriverClass object is closing");

            // Setting this first makes onSysalixEvent, onMonitor and onAcyclicResponse drop
            // callbacks, and keeps the AcceptsToken and AcyclicAttempts setters from calling the
            // driver.
            isSysalixDrvClosing = true;

            // With both pending flags cleared and the timers stopped, a timer tick that is already
            // queued finds nothing to report, so no completion event follows the close.
            waitingForAcyclicResponse = false;
            selectingAdapter = false;

            acyclicTimeoutTimer.Stop();
            selectAdapterTimer.Stop();

            // Only a connected adapter is touched: when bit value 2 of BGDC_RecordingStatus is
            // set, monitoring is stopped, and an accepted token is released with the same
            // arguments as the AcceptsToken setter.
            if (isUsbConnected)
            {
                if ((NativeMethods.BGDC_RecordingStatus(threadIndex) & 2) != 0)
                    NativeMethods.BGDC_StopMonitoring(threadIndex);

                if (acceptsToken)
                    NativeMethods.BGDC_SetToken(threadIndex, 31, 31);
            }

            // The unload runs on the context thread after earlier queued notifications, and
            // isSysalixDrvClosing is cleared only at the end.
            syncContext.Post(delegate
            {
                // selectingAdapter and waitingForAcyclicResponse were cleared earlier; here the
                // connection flags, versions and hexSwitch are reset, while AcceptsToken,
                // AcyclicAttempts, ResponseTimeout and the scanned list keep their values for the
                // next open.
                isSysalixDrvOpen = false;

                NativeMethods.BGDC_DriverUnload();
                isUsbConnected = false;
                isFirmwareLoaded = false;
                isSysalixConnected = false;
                isAdapterLoggedIn = false;
                bSysalixVersion = string.Empty;
                adapterFirmwareVersion = string.Empty;
                hexSwitch = -1;
                isSysalixDrvClosing = false;

                if (SysalixDrvClosed != null)
                    SysalixDrvClosed(this, EventArgs.Empty);
            }, null);
        }

        #region Adapter selection
        public void SelectAdapter(int threadIndex, int adapterIndex, AdapterInterface addressType, int adapterAddress)
        {
            // Stored before the native call, so later calls use this index even when the selection
            // is refused.
            this.threadIndex = threadIndex;

            // Any code not listed here, including unknown ones, is treated as a started selection.
            // The final result then arrives through onSysalixEvent or the 15 second timer.
            switch (NativeMethods.BGDC_SelectAdapter(threadIndex, (BasicSYSALIX.AdapterInterface)addressType, adapterAddress, adapterLockDisabled))
            {
                // Each of these refusals is reported as AdapterMissing through a posted event,
                // without starting the timer or changing the connection flags.
                case SysalixEventCode.SYSALIX_ERROR_UNKNOWN_HEX_ADDRESS:
                case SysalixEventCode.SYSALIX_ERROR_UNKNOWN_USB_ADDRESS:
                case SysalixEventCode.SYSALIX_ERROR_ADAPTER_ALREADY_IN_USE:
                case SysalixEventCode.SYSALIX_ERROR_AMBIGUOUS_HEX_ADDRESS:
                case SysalixEventCode.SYSALIX_ERROR_ADAPTER_BLOCKED_BY_RECORD:
                case SysalixEventCode.SYSALIX_ERROR_ADAPTER_BLOCKED_BY_DOWNLOAD:
                case SysalixEventCode.SYSALIX_ERROR_INVALID_THREAD_INDEX:
                case SysalixEventCode.SYSALIX_ERROR_OUT_OF_RANGE:
                    notifySelectAdapterCompleted(SelectAdapterResult.AdapterMissing);
                    break;
                // A locked adapter gets its own result; as with the refusals above, nothing is
                // stored.
                case SysalixEventCode.SYSALIX_WARNING_ADAPTER_LOCKED:
                    notifySelectAdapterCompleted(SelectAdapterResult.AdapterLocked);
                    break;
                case SysalixEventCode.SYSALIX_OK:
                default:
                    // isUsbConnected turns true as soon as selection starts, before the adapter is
                    // ready. adapterIndex must index the list from the last GetAdapterInfos call;
                    // an index outside it throws IndexOutOfRangeException.
                    isUsbConnected = true;
                    selectedAdapterInfo = adapterInfoList[adapterIndex];
                    hexSwitch = adapterInfoList[adapterIndex].hexPort;
                    selectingAdapter = true;
                    // Unless onSysalixEvent stops it on a terminal event,
                    // selectAdapterTimer_Elapsed reports AdapterMissing after 15 seconds.
                    selectAdapterTimer.Start();
                    break;
            }
        }
        #endregion

        public void Debug_PrintAdapterInfo()
        {
            DriverStatus drvStatus = new DriverStatus();
            NativeMethods.BGDC_DriverStatus(threadIndex, ref drvStatus);
        }

        #region Send/receive functions
        public void StartReceive()
        {
            // The callback mode and threshold are set before monitoring starts, so batch sizes
            // follow TelegramsReceivedThreshold as it stands at this call.
            NativeMethods.BGDC_SetMonitoringCallbackMode(threadIndex, MonitorCallbackMode.INDEX_BASED, telegramsReceivedThreshold);
            
            IntPtr application = IntPtr.Zero;
            NativeMethods.BGDC_StartMonitoring(threadIndex, ref application, isGtsLoggingEnabled, callbackMonitor, IntPtr.Zero);
        }

        public void StopReceive()
        {
            NativeMethods.BGDC_StopMonitoring(threadIndex);
        }

        public void ColdStart()
        {
            NativeMethods.BGDC_ForceColdstart(threadIndex);
        }

        public void WarmStart()
        {
            // Sent as a broadcast through the same acyclic callback but without setting
            // waitingForAcyclicResponse or the timer, so onAcyclicResponse handles a reply only
            // while a SendAcyclicRequest is pending; no login check is made.
            AcyclicRequest request = new AcyclicRequest();
            request.controlByte = 0x03;
            request.objectNo = 0x0001;
            request.subNo = 0x00;
            request.type = AcyclicRequestType.BROADCAST;

            NativeMethods.BGDC_SendAcyclicRequest(threadIndex, ref request, callbackAcyclic, IntPtr.Zero);
        }

        public void SendAcyclicRequest(AcyclicTelegram at)
        {
            // isAdapterLoggedIn is updated on the context thread by the login and logout driver
            // events, and reset on USB disconnect and close.
            if (!isAdapterLoggedIn)
                throw new InvalidOperationException("Adapter not logged in.");

            AcyclicRequest request = new AcyclicRequest();
            request.controlByte = at.ControlByte;
            request.objectNo = at.ObjectNumber;
            request.subNo = at.SubNumber;
            request.type = AcyclicRequestType.STANDARD_REQUEST;

            // With null Data the request goes out with dataCount 0 and no data array. Otherwise
            // the payload is copied into a zero-padded 128-byte buffer matching the marshalled
            // size: 3 bytes give dataCount 3 followed by 125 zero bytes, and 129 bytes throw.
            if (at.Data != null)
            {
                if (at.Data.Length > 128)
                    throw new ArgumentOutOfRangeException("Object " + at.ObjectNumber.ToString() + "." + at.SubNumber.ToString() + " has too much data.");

                request.data = new byte[128];

                Array.Copy(at.Data, request.data, at.Data.Length);
                request.dataCount = at.Data.Length;
            }

            // If the adapter is not ready, the request cannot be written and completes with
            // UsbWriteError.
            if (NativeMethods.BGDC_IsAdapterReadyForUse(threadIndex) != 1)
            {
                notifyAcyclicRequestCompleted(AcyclicRequestResult.UsbWriteError, false);
                return;
            }

            // These flags are set before the send, so a response that the driver delivers before
            // the call returns is not dropped by onAcyclicResponse.
            waitingForAcyclicResponse = true;
            isDelayedResponse = false;

            // The timer starts before the send, so ResponseTimeout includes the time spent inside
            // BGDC_SendAcyclicRequest.
            acyclicTimeoutTimer.Interval = acyclicResponseTimeout;
            acyclicTimeoutTimer.Start();

            SysalixEventCode retVal = NativeMethods.BGDC_SendAcyclicRequest(threadIndex, ref request, callbackAcyclic, IntPtr.Zero);
            // A rejected send undoes the pending state and throws with the driver's code, so no
            // completion event follows for this request.
            if (retVal != SysalixEventCode.SYSALIX_OK)
            {
                waitingForAcyclicResponse = false;
                acyclicTimeoutTimer.Stop();
                throw new InvalidOperationException(retVal.ToString());
            }
        }

        /// <summary>
        /// Copies the latest response stored by onAcyclicResponse into the caller's telegram. Data
        /// gets exactly dataCount bytes, e.g. dataCount 4 copies data[0] to data[3]; before any
        /// response every field is zero and Data is empty.
        /// </summary>
        public void ReadAcyclicResponse(AcyclicTelegram at)
        {
            at.ObjectNumber = (ushort)lastAcyclicResponse.objectNo;
            at.SubNumber = (byte)lastAcyclicResponse.subNo;
            at.ControlByte = (byte)lastAcyclicResponse.controlByte;

            at.Data = new byte[lastAcyclicResponse.dataCount];
            if (lastAcyclicResponse.dataCount > 0)
                Array.Copy(lastAcyclicResponse.data, at.Data, at.Data.Length);
                
        }
        #endregion

        public static ushort CalcCrc(byte[] buf, int index, int size)
        {
            return NativeMethods.VRFY_CRC_CCITT16(size, buf, CrcType.CRC_SYSALIX);
        }

        #region Private
        /// <summary>
        /// Runs on each ready event and reconciles the driver's token state with AcceptsToken: a
        /// token value of 2 counts as enabled, and SetToken is sent only when the two differ, with
        /// the same argument pairs as the property setter.
        /// </summary>
        void initialiseToken()
        {
            DriverStatus stat = new DriverStatus();
            NativeMethods.BGDC_DriverStatus(threadIndex, ref stat);

            bool isTokenEnabled = (stat.token == 2);
            if (acceptsToken && !isTokenEnabled)
            {
                NativeMethods.BGDC_SetToken(threadIndex, 2, 3);
            }
            else if (!acceptsToken && isTokenEnabled)
            {
                NativeMethods.BGDC_SetToken(threadIndex, 31, 31);
            }
        }

        #region Timers
        /// <summary>
        /// Elapsed fires on a thread-pool thread; the posted check reports AdapterMissing only if
        /// no driver event has ended the selection by the time it runs on the context.
        /// </summary>
        void selectAdapterTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            syncContext.Post(delegate
            {
                if (selectingAdapter)
                {
                    selectingAdapter = false;
                    notifySelectAdapterCompleted(SelectAdapterResult.AdapterMissing);
                }
            }, null);
        }

        /// <summary>
        /// A response or a close that clears waitingForAcyclicResponse before this posted check
        /// runs turns a late tick into a no-op; a timed-out delayed response is reported with
        /// isDelayedResponse false.
        /// </summary>
        void acyclicTimeoutTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            syncContext.Post(delegate
            {
                if (waitingForAcyclicResponse)
                {
                    waitingForAcyclicResponse = false;
                    notifyAcyclicRequestCompleted(AcyclicRequestResult.ResponseTimeOut, false);
                }
            }, null);
        }
        #endregion

        #region Event Notifications
        void notifyFirmwareLoading()
        {
            syncContext.Post(delegate
            {
                if (FirmwareLoading != null)
                    FirmwareLoading(this, EventArgs.Empty);
            }, null);
        }

        /// <summary>
        /// The handler list is read when the posted item runs on the context, not when it is
        /// posted.
        /// </summary>
        void notifySelectAdapterCompleted(SelectAdapterResult result)
        {
            syncContext.Post(delegate
            {
                if (SelectAdapterCompleted != null)
                    SelectAdapterCompleted(this, new SelectAdapterCompletedEventArgs(result));
            }, null);
        }

        /// <summary>
        /// The flag check on the context thread collapses repeated disconnect reports, such as a
        /// USB disconnect and a not-ready event, into one UsbDisconnected per connection.
        /// </summary>
        void notifyUsbDisconnected()
        {
            syncContext.Post(delegate
            {
                if (isUsbConnected)
                {
                    isUsbConnected = false;
                    if (UsbDisconnected != null)
                        UsbDisconnected(this, EventArgs.Empty);
                }
            }, null);
        }

        /// <summary>
        /// Raises an event only on a change of state. After a USB disconnect has already cleared
        /// isSysalixConnected on the driver thread, a following disconnect event raises nothing.
        /// </summary>
        void notifySysalixConnected(bool connected)
        {
            syncContext.Post(delegate
            {
                if (isSysalixConnected != connected)
                {
                    isSysalixConnected = connected;

                    if (connected)
                    {
                        if (SysalixConnected != null)
                            SysalixConnected(this, EventArgs.Empty);
                    }
                    else if (SysalixDisconnected != null)
                        SysalixDisconnected(this, EventArgs.Empty);
                }
            }, null);
        }

        /// <summary>
        /// Only a change raises AdapterLoggedIn or AdapterLoggedOut; a USB disconnect clears
        /// isAdapterLoggedIn directly, so no AdapterLoggedOut follows it.
        /// </summary>
        void notifyAdapterLoggedIn(bool loggedIn)
        {
            syncContext.Post(delegate
            {
                if (isAdapterLoggedIn != loggedIn)
                {
                    isAdapterLoggedIn = loggedIn;

                    if (loggedIn)
                    {
                        if (AdapterLoggedIn != null)
                            AdapterLoggedIn(this, EventArgs.Empty);
                    }
                    else if(AdapterLoggedOut != null)
                        AdapterLoggedOut(this, EventArgs.Empty);
                }
            }, null);
        }

        /// <summary>
        /// The parameter hides the field of the same name, so the event carries the value given at
        /// this call, not the field's value when the post runs.
        /// </summary>
        void notifyAcyclicRequestCompleted(AcyclicRequestResult result, bool isDelayedResponse)
        {
            syncContext.Post(delegate
            {
                if (AcyclicRequestCompleted != null)
                    AcyclicRequestCompleted(this, new AcyclicRequestCompletedEventArgs(result, isDelayedResponse));
            }, null);
        }
        #endregion

        #region BasicSYSALIX callbacks
        void onSysalixEvent(IntPtr pt2Object, ref SysalixEvent sysalixEvent)
        {
            // Native callbacks arrive on driver threads. Dropping them during close stops events
            // after CloseSysalixDrv.
            if (isSysalixDrvClosing)
                return;

            // Codes not listed are ignored. Each failure code ends a pending selection with its
            // own result; outside a selection, the in-use, not-ready and driver-missing codes
            // report UsbDisconnected and the other failure codes are dropped.
            switch ((SysalixEventCode)sysalixEvent.sysalixEventCode)
            {
                case SysalixEventCode.SYSALIX_ERROR_BASIC_SYSALIX_FIRMWARE:
                case SysalixEventCode.SYSALIX_ERROR_INCOMPATIBLE_BGDC_FIRMWARE:
                    if (selectingAdapter)
                    {
                        selectingAdapter = false;
                        selectAdapterTimer.Stop();
                        notifySelectAdapterCompleted(SelectAdapterResult.IncorrectFirmware);
                    }
                    break;
                case SysalixEventCode.SYSALIX_ERROR_ADAPTER_ALREADY_IN_USE:
                case SysalixEventCode.SYSALIX_ERROR_ADAPTER_NOT_READY:
                    if (selectingAdapter)
                    {
                        selectingAdapter = false;
                        selectAdapterTimer.Stop();
                        notifySelectAdapterCompleted(SelectAdapterResult.AdapterMissing);
                    }
                    else
                        notifyUsbDisconnected();
                    break;
                case SysalixEventCode.SYSALIX_ERROR_CYPRESS_DRIVER_MISSING:
                    if (selectingAdapter)
                    {
                        selectingAdapter = false;
                        selectAdapterTimer.Stop();
                        notifySelectAdapterCompleted(SelectAdapterResult.UsbDriverMissing);
                    }
                    else
                        notifyUsbDisconnected();
                    break;
                case SysalixEventCode.SYSALIX_SYSTEM_ADAPTER_FIRMWARE_LOADING:
                    notifyFirmwareLoading();
                    break;
                // Ready ends a pending selection successfully, but the firmware flag, token setup
                // and version read run on every ready event, also after selection has finished.
                case SysalixEventCode.SYSALIX_SYSTEM_ADAPTER_READY_FOR_USE:
                    if (selectingAdapter)
                    {
                        selectingAdapter = false;
                        selectAdapterTimer.Stop();
                        notifySelectAdapterCompleted(SelectAdapterResult.Successful);
                    }

                    isFirmwareLoaded = true;

                    initialiseToken();
                    // As in OpenSysalixDrv, the initial text only provides capacity for the native
                    // call to write the firmware version into.
                    StringBuilder tempStr = new StringBuilder("1234567"); //set length
                    NativeMethods.BGDC_AdapterFirmwareVersion(threadIndex, tempStr);
                    adapterFirmwareVersion = tempStr.ToString();
                    break;
                case SysalixEventCode.SYSALIX_SYSTEM_SYSALIX_CONNECT:
                    notifySysalixConnected(true);
                    break;
                case SysalixEventCode.SYSALIX_SYSTEM_SYSALIX_DISCONNECT:
                    notifySysalixConnected(false);
                    break;
                case SysalixEventCode.SYSALIX_SYSTEM_ADAPTER_LOGIN:
                    notifyAdapterLoggedIn(true);
                    break;
                case SysalixEventCode.SYSALIX_SYSTEM_ADAPTER_LOGOUT:
                    notifyAdapterLoggedIn(false);
                    break;
                // These flags are cleared here on the driver thread, while isUsbConnected is
                // cleared later by notifyUsbDisconnected on the context thread, so its check there
                // still passes and UsbDisconnected is raised.
                case SysalixEventCode.SYSALIX_SYSTEM_USB_DISCONNECT:
                    if (!isSysalixDrvClosing && isUsbConnected)
                    {
                        isSysalixConnected = false;
                        isAdapterLoggedIn = false;
                        isFirmwareLoaded = false;

                        notifyUsbDisconnected();
                    }
                    break;
                case SysalixEventCode.SYSALIX_ERROR_ADAPTER_FIRMWARE:
                    if (selectingAdapter)
                    {
                        selectingAdapter = false;
                        selectAdapterTimer.Stop();
                        notifySelectAdapterCompleted(SelectAdapterResult.FirmwareMissing);
                    }
                    break;
                case SysalixEventCode.SYSALIX_ERROR_INVALID_USB_HANDLE:
                    if (selectingAdapter)
                    {
                        selectingAdapter = false;
                        selectAdapterTimer.Stop();
                        notifySelectAdapterCompleted(SelectAdapterResult.UsbPortError);
                    }
                    break;
            }
        }

        void onMonitor(IntPtr pt2Object, int index, int telegramArraySize, SysalixTelegram[] telegramArray)
        {
            if (isSysalixDrvClosing)
                return;
            // An empty batch posts nothing; otherwise the batch is cloned before posting, so the
            // handler gets its own array rather than the one passed to the callback.
            if (telegramArraySize == 0)
                return;

            SysalixTelegram[] telegrams = (SysalixTelegram[])telegramArray.Clone();

            syncContext.Post(delegate
            {
                if (TelegramsReceived != null)
                    TelegramsReceived(this, new TelegramsReceivedEventArgs(telegrams));
            }, null);
        }

        void onAcyclicResponse(IntPtr pt2Object, int index, ref AcyclicResponse response)
        {
            // Responses with no pending request are dropped, and so is every response during a
            // close.
            if (isSysalixDrvClosing || !waitingForAcyclicResponse)
                return;

            // Clearing the flag and stopping the timer here, on the driver thread, keeps a queued
            // timer tick from also reporting this request.
            waitingForAcyclicResponse = false;
            acyclicTimeoutTimer.Stop();

            // The ref struct is copied into a local and passed as the Post state, so the posted
            // code works on this copy after the callback has returned.
            AcyclicResponse newResponse = response;

            syncContext.Post(delegate(object resp)
            {
                lastAcyclicResponse = (AcyclicResponse)resp;

                AcyclicRequestResult tempResult;

                // OK gives ResponseOK and the two listed codes give ResponseError; any other code
                // is judged by the control byte. Top two bits 10 with nonzero low six bits give
                // ControlByteError, e.g. 0x85 (0x85 & 0xC0 = 0x80, 0x85 & 0x3F = 0x05); 0x80 and
                // 0xC5 give ResponseError.
                switch (lastAcyclicResponse.error)
                {
                    case SysalixEventCode.SYSALIX_OK:
                        tempResult = AcyclicRequestResult.ResponseOK;
                        break;
                    case SysalixEventCode.SYSALIX_ERROR_EXCLUSIVE_ACCESS:
                    case SysalixEventCode.SYSALIX_ERROR_OLD_FIRMWARE:
                        tempResult = AcyclicRequestResult.ResponseError;
                        break;
                    default:
                        if ((lastAcyclicResponse.controlByte & 0xC0) == 0x80 &&
                           (lastAcyclicResponse.controlByte & 0x3F) != 0)
                            tempResult = AcyclicRequestResult.ControlByteError;
                        else
                            tempResult = AcyclicRequestResult.ResponseError;
                        break;
                }

                // A positive delay is not reported: the request returns to waiting with the timer
                // extended, e.g. timeout 2000 and delay 500 give 2500 ms, tempResult is discarded,
                // and the next response is reported with isDelayedResponse true.
                if (lastAcyclicResponse.delay > 0)
                {
                    waitingForAcyclicResponse = true;
                    isDelayedResponse = true;

                    acyclicTimeoutTimer.Interval = acyclicResponseTimeout + lastAcyclicResponse.delay;
                    acyclicTimeoutTimer.Start();
                }
                else
                    notifyAcyclicRequestCompleted(tempResult, isDelayedResponse);
            }, newResponse);
        }
        #endregion
        #endregion
    }
}
