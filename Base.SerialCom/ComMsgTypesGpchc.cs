/*
 * Holds the six-byte start marker and two-byte end marker that bound one navigation frame, as
 * shared mutable arrays.
 */
using System;

namespace Base.SerialCom
{
    public static class ComMsgTypesGpchc
    {
        public static Byte[] NavHead = new Byte[]
        {
            36,
            71,
            80,
            67,
            72,
            67
        };

        public static Byte[] NavEnd = new Byte[]
        {
            13,
            10
        };
    }
}
