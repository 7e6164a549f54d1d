/*
 * Native cdecl signature for driver events, each passed by reference as a SysalixEvent.
 */
using System;
using System.Runtime.InteropServices;

namespace Jaldeto.BasicSYSALIX
{
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void CallbackSysalixEvent(IntPtr pt2Object, ref SysalixEvent sysalixEvent);
}
