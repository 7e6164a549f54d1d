using System.Runtime.InteropServices;

namespace Jaldeto.BasicSYSALIX
{
    /// <summary>
    /// One monitored bus telegram. It must stay blittable (no arrays or strings), since the driver
    /// hands an array of them to the monitor callback.
    /// </summary>
    public unsafe struct SysalixTelegram
    {
        public uint timeStamp; //ms of the adapter's free-running clock
        public int type;
        public int objectNo;
        public int dataCount;
        public fixed byte data[16];

        /// <summary>
        /// A copy of the dataCount valid bytes.
        /// </summary>
        public byte[] Data
        {
            get
            {
                byte[] bytes = new byte[dataCount];
                fixed (byte* p = data)
                    Marshal.Copy((System.IntPtr)p, bytes, 0, dataCount);
                return bytes;
            }
        }
    }
}
