// Stand-in for the USB-CAN adapter's structures: the fields PageCanConnect fills and reads,
// laid out for Marshal.StructureToPtr / PtrToStructure.
using System;
using System.Runtime.InteropServices;

namespace ZLGCAN
{
    [StructLayout(LayoutKind.Sequential)]
    public struct ZCAN_CHANNEL_CANFD_INIT_CONFIG
    {
        public byte mode;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct ZCAN_CHANNEL_INIT_CONFIG
    {
        public uint can_type;
        public ZCAN_CHANNEL_CANFD_INIT_CONFIG canfd;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct canfd_frame
    {
        public uint can_id;
        public byte len;
        public byte flags;
        /// <summary>
        /// zlgcan.dll puts two reserved bytes before data; this stub has none.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public byte[] data;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct ZCAN_TransmitFD_Data
    {
        public canfd_frame frame;
        public uint transmit_type;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct ZCAN_ReceiveFD_Data
    {
        public canfd_frame frame;
        public ulong timestamp;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct ZCAN_CHANNEL_ERROR_INFO
    {
        public uint error_code;
    }
}
