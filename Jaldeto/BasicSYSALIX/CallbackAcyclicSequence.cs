/*
 * Native cdecl signature delivering several acyclic responses at once; the marshaller sizes the
 * array from sequenceCount, the third parameter.
 */
using System;
using System.Runtime.InteropServices;

namespace Jaldeto.BasicSYSALIX
{
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void CallbackAcyclicSequence(IntPtr pt2Object, int index, int sequenceCount,
        [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.Struct, SizeParamIndex = 2)]
        AcyclicResponse[] response);
}
