/*
 * Interop layout of one response received by reference in the acyclic callback; delay is added to
 * the timeout interval, and only dataCount of the 128 inline bytes are read.
 */
using System.Runtime.InteropServices;

namespace Jaldeto.BasicSYSALIX
{
    internal struct AcyclicResponse
    {
        public SysalixEventCode error;
        public int objectNo;
        public int subNo;
        public int controlByte;
        public int delay;
        public int dataCount;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128, ArraySubType = UnmanagedType.U1)]
        public byte[] data;
    }
}
