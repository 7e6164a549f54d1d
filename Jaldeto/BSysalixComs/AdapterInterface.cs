/*
 * Public adapter interface codes, numbered like the native enum, so casts between them convert
 * directly.
 */
namespace Jaldeto.BSysalixComs
{
    public enum AdapterInterface
    {
        HEX = 0,
        EzUSB = 1,
        CyUSB = 2
    }
}
