/*
 * Combinable flags with distinct bits, so values can be OR-ed, e.g. 0x01 | 0x04 = 0x05.
 */
using System;

namespace Jaldeto.BSysalixComs
{
    [Flags]
    public enum ReadMode
    {
        AllTelegrams = 0x01,
        ValidTelegrams = 0x02,
        RemoveChecksum = 0x04
    }
}
