/*
 * Combinable G722 option bits; None is zero, other members are distinct powers of two.
 */
using System;

namespace RTPProtocol
{
    [Flags]
    public enum G722Flags
    {
        None = 0,
        SampleRate8000 = 1,
        Packed = 2
    }
}
