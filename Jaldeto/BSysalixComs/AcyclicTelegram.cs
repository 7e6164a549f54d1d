namespace Jaldeto.BSysalixComs
{
    /// <summary>
    /// An acyclic request to, or response from, one object of the converter.
    /// </summary>
    public class AcyclicTelegram
    {
        public byte ControlByte;
        public ushort ObjectNumber;
        public byte SubNumber;
        public byte[] Data;
    }
}
