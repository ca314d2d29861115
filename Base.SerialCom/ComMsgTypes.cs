/*
 * Holds the fixed byte sequences for a binary command set: a three-byte message head with a
 * one-byte end, a two-byte reply head and end, stream heads, and command codes. Every command code
 * begins with 170 and is told apart by its second byte; a third byte, where present, carries the
 * option value. The arrays are public static and not readonly, so a write to any element changes
 * it for every user.
 */
namespace Base.SerialCom
{
    public static class ComMsgTypes
    {
        public static byte[] MsgHead = new byte[]
        {
            175,
            85,
            250
        };

        /// <summary>
        /// byte.MaxValue is 255, a single end byte, whereas ReplyEnd is two bytes that end in 255.
        /// </summary>
        public static byte MsgEnd = byte.MaxValue;

        public static byte[] ReplyHead = new byte[]
        {
            250,
            85
        };

        public static byte[] ReplyEnd = new byte[]
        {
            0,
            byte.MaxValue
        };

        public static byte[] NavHead = new byte[]
        {
            189,
            219,
            11
        };
        public static byte[] RawDataHead = new byte[]
        {
            170,
            238
        };

        public static byte[] SetOutParm = new byte[]
        {
            170,
            17
        };

        public static byte[] SetBaudRate = new byte[]
        {
            170,
            19
        };

        public static byte[] SetRate = new byte[]
        {
            170,
            20
        };

        public static byte[] SetWorkmode = new byte[]
        {
            170,
            38
        };

        public static byte[] SetGnssParm = new byte[]
        {
            170,
            24
        };

        public static byte[] SetAntennaParm = new byte[]
        {
            170,
            25
        };

        public static byte[] SetOBParm = new byte[]
        {
            170,
            26
        };

        public static byte[] SetChassisParm = new byte[]
        {
            170,
            27
        };

        public static byte[] SetHeadParm = new byte[]
        {
            170,
            33
        };

        public static byte[] SetCoordinate = new byte[]
        {
            170,
            30
        };

        public static byte[] SetZeroTime = new byte[]
        {
            170,
            37
        };

        public static byte[] SetBaseLength = new byte[]
        {
            170,
            32
        };

        public static byte[] SetTransfer = new byte[]
        {
            170,
            204
        };

        public static byte[] CurePram = new byte[]
        {
            170,
            241
        };

        public static byte[] RestoreSetting = new byte[]
        {
            170,
            242
        };

        public static byte[] SetAllParm = new byte[]
        {
            170,
            243
        };

        public static byte[] ReadAllParm = new byte[]
        {
            170,
            244
        };

        public static byte[] ReadVer = new byte[]
        {
            170,
            245
        };

        /// <summary>
        /// The trailing byte is 0 for ON and 1 for OFF, the opposite of Debug_ON and Debug_OFF
        /// below, where 1 turns debug on.
        /// </summary>
        public static byte[] GroupNavData_ON = new byte[]
        {
            170,
            16,
            0
        };

        public static byte[] GroupNavData_OFF = new byte[]
        {
            170,
            16,
            1
        };

        /// <summary>
        /// These toggles are strings, not byte codes, so only the string overload of
        /// ComServer.SendMsg can send them as they stand.
        /// </summary>
        public static string SensorData_ON = "NAVI_TEST_ON";

        public static string SensorData_OFF = "NAVI_TEST_OFF";

        public static byte[] Debug_ON = new byte[]
        {
            170,
            193,
            1
        };

        public static byte[] Debug_OFF = new byte[]
        {
            170,
            193,
            0
        };

        public static byte[] GyroType_MEMS = new byte[]
        {
            170,
            194,
            0
        };

        public static byte[] GyroType_FOG = new byte[]
        {
            170,
            194,
            1
        };
        /// <summary>
        /// SetGpsType and SetOutputType are two-byte codes with no value byte, unlike the
        /// three-byte 193 and 194 toggles above.
        /// </summary>
        public static byte[] SetGpsType = new byte[]
        {
            170,
            195
        };

        public static byte[] SetOutputType = new byte[]
        {
            170,
            196
        };

        public static byte[] SetCalibrate = new byte[]
        {
            170,
            48
        };
    }
}
