/*
 * Holds the text-command counterpart of ComMsgTypes: most settings become strings that start with
 * "$", while stream heads, turntable frame markers and a few binary codes stay byte arrays.
 * NavHead, RawDataHead, SetOutParm, SetOBParm, SetHeadParm, SetZeroTime, SetAllParm, GroupNavData,
 * GyroType and SetCalibrate repeat the bytes of their ComMsgTypes namesakes. They are separate
 * arrays, though, so a change to one copy does not reach the other.
 */
using Base.Helper;

namespace Base.SerialCom
{
    public static class ComMsgTypesEx
    {
        /// <summary>
        /// Most strings are the bare command name with no argument or line ending; Debug_ON and
        /// Debug_OFF are the exceptions and carry their value after a space.
        /// </summary>
        public static string SetBaudRate = "$CFGBAUD";

        public static string SetRate = "$CFGODR";

        public static string SetGnssParm = "$CFGLEVER";

        public static string SetAntennaParm = "$CFGANA";

        public static string SetCenterParm = "$CFGCENTER";

        public static string SetChassisParm = "$CFGANGLE";

        public static string SetCoordinate = "$CFGAXIS";

        public static string SetBaseLength = "$CFGBASELINE";

        public static string SetDeviceVer = "$DEV";

        public static string CurePram = "$SAVE";

        public static string RestoreSetting = "$DEFAULT";

        /// <summary>
        /// ReadAllParm ends in a question mark, unlike the other read commands ReadVer and
        /// ReadDevId.
        /// </summary>
        public static string ReadAllParm = "$CFGSETTING?";

        public static string ReadVer = "$VERSION";

        public static string SetCalibgyro = "$CFGCALIBGYRO";

        public static string SetCalibacc = "$CFGCALIBACC";

        public static string SetIp = "$CFGIP";

        public static string SetNetMask = "$CFGNETMASK";

        public static string SetPort = "$CFGLOCALPORT";

        public static string SetMac = "$CFGMAC";

        public static string SetRemoteIp = "$CFGREMOTEIP";

        public static string SetRemotePort = "$CFGREMOTEPORT";

        public static string SetWriteProg = "$WRITECFGPROG";

        public static string SetTimeComp = "$CFGTIMECOMP";

        public static string SetDevicPort = "$CFGPORT";

        public static string SetTransfer = "$CFGPROTOCOL";

        public static string SetOutMode = "$CFGOUTMODE";

        public static string SetOutDataType = "$CFGOUTDATATYPE";

        public static string SetOuten = "$CFGOUTEN";

        public static string SetWorkmode = "$CFGWORKMODE";

        public static string Debug_ON = "$DEBUG 1";

        public static string Debug_OFF = "$DEBUG 0";

        public static string SetGpsType = "$CFGFUSION";

        public static string SetDebugOutType = "$CFGOUTTYPE";

        public static string SetNetType = "$CFGNETTYPE";

        public static string SetDevId = "$SETDEVICEID";

        public static string ReadDevId = "$READDEVICEID";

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

        public static byte[] SetOBParm = new byte[]
        {
            170,
            26
        };

        public static byte[] SetHeadParm = new byte[]
        {
            170,
            33
        };

        public static byte[] SetZeroTime = new byte[]
        {
            170,
            37
        };

        public static byte[] SetAllParm = new byte[]
        {
            170,
            243
        };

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

        public static string SensorData_ON = "NAVI_TEST_ON";

        public static string SensorData_OFF = "NAVI_TEST_OFF";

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
        /// The reply head here is a single byte, against two bytes in ComMsgTypes, and ReplyEnd is
        /// a different two-byte pair.
        /// </summary>
        public static byte[] ReplyHead = new byte[]
        {
            36
        };

        public static byte[] ReplyEnd = new byte[]
        {
            13,
            10
        };

        /// <summary>
        /// Its first byte, 170, is also the first byte of RawDataHead and of every binary command
        /// code, so only the second byte tells these apart.
        /// </summary>
        public static byte[] TurntablHead = new byte[]
        {
            170,
            85
        };

        public static byte[] TurntablEnd = new byte[]
        {
            254
        };

        public static byte[] SetCalibrate = new byte[]
        {
            170,
            48
        };
    }
}
