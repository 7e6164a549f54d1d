/*
 * Public copy of one scanned adapter entry, filled by GetAdapterInfos.
 */
namespace Jaldeto.BSysalixComs
{
    public struct AdapterInfoStruct
    {
        public int hexPort;
        public int usbNo;
        public AdapterInterface type;
    }
}
