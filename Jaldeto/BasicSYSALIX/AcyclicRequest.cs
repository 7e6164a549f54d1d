/*
 * Interop layout of one acyclic request passed by reference to the native send call; data is
 * marshalled inline as a fixed 128-byte field, with dataCount telling how many bytes are used.
 */
using System.Runtime.InteropServices;

namespace Jaldeto.BasicSYSALIX
{
    internal struct AcyclicRequest
    {
        public AcyclicRequestType type;
        public int objectNo;
        public int subNo;
        public int controlByte; //Command or response type
        public int dataCount;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128, ArraySubType = UnmanagedType.U1)]
        public byte[] data; //Activity or login type
    }
}
