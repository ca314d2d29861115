using System;

namespace QuaneRo.Pages
{
    /// <summary>
    /// 协议头
    /// </summary>
    public static class DMKitMsgHead
    {
        
        
        /// <summary>
        /// 帧头，目前为A8 8A
        /// </summary>
        public static byte[] Head = new byte[2] { 0xA8, 0x8A };

        /// <summary>
        /// These are mutable static fields, not constants, so an assignment anywhere changes the ID
        /// for every user.
        /// </summary>
        public static UInt16 ImuMsgId=1;

        public static UInt16 DemoKitInfoMsgId=2;

        public static UInt16 DemoKitOutPutMsgId=3;

        public static UInt16 DemoKitStopOutPutMsgId=4;

    }

    /// <summary>
    /// Demo-kit frame header: command id, payload length, board and IMU ids, CRC.
    /// </summary>
    public struct DMKitMsg
    {
        public UInt16 CmdId;
        public UInt16 Len;
        public UInt16 BoardId;
        public UInt16 ImuId;
        public UInt32 Crc;
    }

    public struct DemoKitCmdMsgHead{
        public byte[] Head;
        public UInt16 Id;
        public UInt32 Crc;
        


        public DemoKitCmdMsgHead()
        {
            // Each instance gets its own header array with the same bytes as DMKitMsgHead.Head, so
            // editing one does not change the others.
            Head=new byte[2] { 0xA8, 0x8A };
            Id=0;
            Crc=0;
        }
    }
}
