/*
 * CRC variants for the native CRC routine; CalcCrc always passes CRC_SYSALIX.
 */
namespace Jaldeto.BasicSYSALIX
{
    public enum CrcType
    {
        CRC_SYSALIX = 0,
        CRC_MODBUS,
    }
}
