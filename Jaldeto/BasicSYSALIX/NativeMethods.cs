/*
 * Declares the native driver's exported functions for platform invoke. Each one uses the Cdecl
 * convention, and most return a SysalixEventCode. Callbacks are passed as delegates together with
 * a pointer that the driver hands back to them, and string-bearing calls marshal text as ANSI.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Jaldeto.BasicSYSALIX
{
    /// <summary>
    /// Entry points of the native driver. Cdecl, as its callbacks; bool crosses as a 4-byte int.
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// The name has no extension, so the runtime adds the platform's library suffix when it
        /// searches for the file.
        /// </summary>
        const string DriverName = "BasicSYSALIX";

        [DllImport(DriverName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        internal static extern SysalixEventCode BGDC_DriverLoad(int version, bool traceEnabled, string traceFile, CallbackSysalixEvent callback, IntPtr pt2Object);

        [DllImport(DriverName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        internal static extern SysalixEventCode BGDC_BasicSYSALIXVersion(StringBuilder version);

        [DllImport(DriverName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int BGDC_ScanUSB();

        [DllImport(DriverName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern SysalixEventCode BGDC_ScanAdapter(int count, [In, Out] AdapterInfo[] adapterInfos);

        [DllImport(DriverName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern SysalixEventCode BGDC_SelectAdapter(int threadIndex, AdapterInterface addressType, int adapterAddress, bool lockDisabled);

        [DllImport(DriverName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern SysalixEventCode BGDC_DriverUnload();

        [DllImport(DriverName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern SysalixEventCode BGDC_DriverStatus(int threadIndex, ref DriverStatus status);

        [DllImport(DriverName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern SysalixEventCode BGDC_SetToken(int threadIndex, int token, int tokenMode);

        [DllImport(DriverName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern SysalixEventCode BGDC_SetAcyclicParameter(int attempts);

        [DllImport(DriverName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int BGDC_RecordingStatus(int threadIndex);

        [DllImport(DriverName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern SysalixEventCode BGDC_SetMonitoringCallbackMode(int threadIndex, MonitorCallbackMode mode, int count);

        [DllImport(DriverName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern SysalixEventCode BGDC_StartMonitoring(int threadIndex, ref IntPtr application, bool gtsLogging, CallbackMonitor callback, IntPtr pt2Object);

        [DllImport(DriverName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern SysalixEventCode BGDC_StopMonitoring(int threadIndex);

        [DllImport(DriverName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern SysalixEventCode BGDC_ForceColdstart(int threadIndex);

        [DllImport(DriverName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern SysalixEventCode BGDC_SendAcyclicRequest(int threadIndex, ref AcyclicRequest request, CallbackAcyclic callback, IntPtr pt2Object);

        [DllImport(DriverName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int BGDC_IsAdapterReadyForUse(int threadIndex);

        [DllImport(DriverName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        internal static extern SysalixEventCode BGDC_AdapterFirmwareVersion(int threadIndex, StringBuilder version);

        [DllImport(DriverName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ushort VRFY_CRC_CCITT16(int size, byte[] buf, CrcType crcType);
    }
}
