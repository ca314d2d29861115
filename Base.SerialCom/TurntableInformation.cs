/*
 * Holds one turntable status snapshot: an overall state byte, then for each of the inner and outer
 * axle a 16-bit state word and four byte flags.
 */
using System;

namespace Base.SerialCom
{
    public struct TurntableInformation
    {
        public Byte turntableState;
        public UInt16 InaxleState;
        public Byte InaxleEnable;
        public Byte InaxleArrive;
        public Byte InaxleError;
        public Byte InaxleOk;
        public UInt16 OutaxleState;
        public Byte OutaxleEnable;
        public Byte OutaxleArrive;
        public Byte OutaxleError;
        public Byte OutaxleOk;
    }

}
