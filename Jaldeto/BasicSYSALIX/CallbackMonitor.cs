/*
 * Native cdecl signature for one telegram batch; the marshaller builds the array with
 * telegramArraySize, the third parameter, as its length.
 */
using System;
using System.Runtime.InteropServices;

namespace Jaldeto.BasicSYSALIX
{
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void CallbackMonitor(IntPtr pt2Object, int index, int telegramArraySize,
        [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.Struct, SizeParamIndex = 2)]
        SysalixTelegram[] telegramArray);
}
