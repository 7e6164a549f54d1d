/*
 * Native scan record that GetAdapterInfos copies into AdapterInfoStruct; usbName is marshalled as
 * a fixed 13-character inline field.
 */
using System.Runtime.InteropServices;

namespace Jaldeto.BasicSYSALIX
{
    internal struct AdapterInfo
    {
        public int usbNo;
        public int hexPort;
        public AdapterInterface type;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 13)]
        public string usbName;
    }
}
