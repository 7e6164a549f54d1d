/*
 * Native cdecl signature reporting one integer status for an index.
 */
using System;
using System.Runtime.InteropServices;

namespace Jaldeto.BasicSYSALIX
{
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void CallbackStatus(IntPtr pt2Object, int index, int status);
}
