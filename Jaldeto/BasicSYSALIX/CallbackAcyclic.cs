/*
 * Native cdecl signature delivering one acyclic response by reference.
 */
using System;
using System.Runtime.InteropServices;

namespace Jaldeto.BasicSYSALIX
{
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void CallbackAcyclic(IntPtr pt2Object, int index, ref AcyclicResponse response);
}
