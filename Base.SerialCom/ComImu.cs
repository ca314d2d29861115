/*
 * Defines frame markers, message ids and value types for an IMU and for a board that holds up to
 * six IMU slots. The head structs preset a two-byte marker in ImuUserHead order plus id, length
 * and CRC fields. The calibration structs hold a bias vector and a 3×3 scale/rotation matrix for
 * both the accelerometer and the gyro. Only data and constructors are defined here; no method in
 * this file reads or writes bytes.
 */
using System;

namespace Base.SerialCom
{
    /// <summary>
    /// The two markers hold the same two bytes in opposite order; the head structs below preset
    /// Head to the ImuUserHead order.
    /// </summary>
    public static class ComImuMsgTypes
    {
        public static byte[] ImuHead = new byte[] { 0XAA,0X55};

        public static byte[] ImuUserHead = new byte[] { 0X55, 0XAA };

    }

    /// <summary>
    /// Some names share a value: MSG_AHRS and MSG_SET_SerialBaudRate are both 0x0002, so
    /// Enum.ToString may return either name, and a switch over this enum can't list both as
    /// separate case labels.
    /// </summary>
    public enum ImuMsgId : int
    {
        MSG_AHRS = 0X0002,
        MSG_GET_SYS_STATE = 0xFF,
        MSG_GET_PARAM = 0x7530,
        MSG_SET_PARM = 0x753D,
        MSG_USERCOMMAND = 0X0064,
        MSG_GET_CALIBRATE = 0X00C8,
        MSG_AHRS_EX = 0x0200,
        MSG_SPI = 0x0201,
        /// <summary>
        /// From here the MSG_SET_ ids run 0x0001 to 0x0009 and the MSG_GET_ ids run from 0x0100 to
        /// 0x0108 with gaps; the setter range overlaps MSG_AHRS at 0x0002.
        /// </summary>
        MSG_SET_OutMode = 0x0001,
        //串口波特率
        MSG_SET_SerialBaudRate = 0x0002,

        //输出数据的频率
        MSG_SET_OutFrequency = 0x0003,

        MSG_SET_Calibrate = 0x0004,

        //保存参数到flash中
        MSG_SET_SaveFlash = 0x0005,

        // imu重启
        MSG_SET_ImuRestart = 0x0006,

        // imu程序更新
        MSG_SET_ImuOTA = 0x0007,

        // 测试flash
        MSG_SET_TestFlash = 0x0008,

        // 设置虚拟轴系
        MSG_SET_Coordinates = 0x0009,

        // 获得输出模式
        MSG_GET_OutMode = 0x0100,

        // 波特率
        MSG_GET_SerialBaudRate = 0x0101,

        // 获得输出频率
        MSG_GET_OutFrequency = 0x0102,

        // 获得数据
        MSG_GET_OneAhrs = 0x0104,

        // 获得IMU系统的状态信息
        MSG_GET_ImuSysState = 0x105,

        // 获得校准值
        MSG_GET_Calibrate = 0x0107,

        // 获得虚拟轴系
        MSG_GET_Coordinates = 0x108,
    }

    // 消息头
    public struct ImuMsgHead
    {
        /// <summary>
        /// Head is an array, so copying the struct copies only the reference, and both copies see
        /// writes to its bytes.
        /// </summary>
        public Byte[] Head;
        public UInt16 Id;
        public UInt16 Len;
        public UInt32 Crc;

        /// <summary>
        /// A struct's parameterless constructor runs only on an explicit new ImuMsgHead();
        /// default(ImuMsgHead) and array elements skip it and leave Head null.
        /// </summary>
        public ImuMsgHead()
        {
            this.Head = new Byte[2] { 0x55, 0xAA };
            this.Id = 0;
            this.Len = 0;
            this.Crc = 0;
        }
    }

    public struct ImuSetMsgHead
    {
        public Byte[] Head;
        public UInt16 Id;
        public UInt16 Len;
        public UInt32 Crc;

        /// <summary>
        /// Presets Id 3 and Len 24, unlike ImuMsgHead, whose id and length start at zero.
        /// </summary>
        public ImuSetMsgHead()
        {
            this.Head = new Byte[2] { 0x55, 0xAA };
            this.Id = 3;
            this.Len = 24;
            this.Crc = 0;
        }
    }

    public struct ImuCalibrate
    {
        public Byte[] Head;
        public UInt16 Id;
        public UInt16 Len;
        public UInt32 Crc;
    
        /// <summary>
        /// Presets Id 4 and Len 196; for comparison, ImuCalibratePayLoad holds 24 doubles, which is
        /// 192 bytes.
        /// </summary>
        public ImuCalibrate()
        {
            this.Head = new Byte[2] { 0x55, 0xAA };
            this.Id = 4;
            this.Len = 196;
            this.Crc = 0;

        }
    }

    // 加速度
    public struct ImuCalibratePayLoad
    {
        /// <summary>
        /// The accelerometer block comes first: bias x, y, z, then a 3×3 matrix in row order whose
        /// diagonal holds scale_accx, scale_accy and scale_accz, and where rotation_accAB sits in
        /// row A, column B. The gyro block repeats this layout, giving 24 values in all.
        /// </summary>
        public double bias_accx;
        public double bias_accy;
        public double bias_accz;

        public double scale_accx;
        public double rotation_accxy;
        public double rotation_accxz;

        public double rotation_accyx;
        public double scale_accy;
        public double rotation_accyz;

        public double rotation_acczx;
        public double rotation_acczy;
        public double scale_accz;

        // 陀螺
        public double bias_gyrx;
        public double bias_gyry;
        public double bias_gyrz;

        public double scale_gyrx;
        public double rotation_gyrxy;
        public double rotation_gyrxz;

        public double rotation_gyryx;
        public double scale_gyry;
        public double rotation_gyryz;

        public double rotation_gyrzx;
        public double rotation_gyrzy;
        public double scale_gyrz;
    }

    public struct ImuParameter
    {
        public float Param1;
        public float Param2;
        public UInt32 Param3;
        public UInt32 Param4;

        public int Param5;
        public int Param6;

        /// <summary>
        /// Sets every field to zero, which is also what default(ImuParameter) gives, so both ways
        /// of creating it agree.
        /// </summary>
        public ImuParameter()
        {
           this.Param1 = 0.0f;
           this.Param2 = 0.0f;
           this.Param3 = 0;
           this.Param4 = 0;
           this.Param5 = 0;
           this.Param6 = 0;

        }
    }
    public struct ImuSysState
    {
        public UInt32 ImuSoftwareVer; // 软件版本号
        public string strImuSoftwareVer;
        public UInt32 ImuHardwareVer; // 硬件版本号
        public string strImuHardwareVer;
        public UInt16 rev;
        public UInt32 Sn0;
        public string strSn0;
        public UInt32 Sn1;
        public string strSn1;
        public UInt32 Sn2;
        public string strSn2;
        public UInt16 ImuBoardVersion;
        public string strImuBoardVersion;
        public Byte[] Rev;
        /// <summary>
        /// Each numeric field has a string counterpart, left null here. Rev gets 16 zeroed bytes,
        /// while the lowercase rev is a separate UInt16.
        /// </summary>
        public ImuSysState()
        {
           this.ImuSoftwareVer = 0;
           this.ImuHardwareVer = 0;
                this.rev = 0;
                this.Sn0 = 0;
                this.Sn1 = 0;
                this.Sn2 = 0;
                this.ImuBoardVersion = 0;
                this.Rev = new Byte[16];
            strImuSoftwareVer = null;
            strImuHardwareVer = null;
            strSn0 = null;
            strSn1 = null;
            strSn2 = null;
            strImuBoardVersion = null;



        }
    }

    public struct DemoKitInformation
    {
        public Byte bId;                 // 编号
        public Byte bOnLine;
        public UInt32 nDKSoftwareVer;      // DK软件版本号
        public string strDKSoftwareVer;
        public UInt32 nDKHardwareVer;      // DK硬件版本号
        public string strDKHardwareVer;
        public UInt32 nSn;
        public string strSn;
        public Byte bIp_Param1;
        public Byte bIp_Param2;
        public Byte bIp_Param3;
        public Byte bIp_Param4;
        public UInt32 nPort;
        /// <summary>
        /// Holds six entries only when the constructor runs; default(DemoKitInformation) leaves it
        /// null.
        /// </summary>
        public DK_ImuInformation[] ImuInfo;
        public string strIp;
        public DateTime RecvMsgTime;
        /// <summary>
        /// RecvMsgTime becomes new DateTime(), which is DateTime.MinValue, and all numeric fields
        /// start at zero.
        /// </summary>
        public DemoKitInformation()
        {
            strDKSoftwareVer = null;
            strDKHardwareVer = null;
            strSn = null;
            bIp_Param1 = 0;
            bIp_Param2 = 0;
            bIp_Param3 = 0;
            bIp_Param4 = 0;
            nPort = 0;
            strIp = null;
                RecvMsgTime = new DateTime();
                // The elements are structs, so they are assigned in place through the array; slot
                // i gets bId i + 1 (ImuInfo[3].bId is 4), and every slot starts offline and
                // unselected.
                ImuInfo = new DK_ImuInformation[6];
            bId = 0;
               bOnLine = 0;
                nDKSoftwareVer = 0;
                nDKHardwareVer = 0;
                nSn = 0;
                ImuInfo[0].bId = 1;
                ImuInfo[0].bOnLine = 0;
                ImuInfo[0].bSelect = false;
                ImuInfo[1].bId = 2;
                ImuInfo[1].bOnLine = 0;
                ImuInfo[1].bSelect = false;
                ImuInfo[2].bId = 3;
                ImuInfo[2].bOnLine = 0;
                ImuInfo[2].bSelect = false;
                ImuInfo[3].bId = 4;
                ImuInfo[3].bOnLine = 0;
                ImuInfo[3].bSelect = false;
                ImuInfo[4].bId = 5;
                ImuInfo[4].bOnLine = 0;
                ImuInfo[4].bSelect = false;
                ImuInfo[5].bId = 6;
                ImuInfo[5].bOnLine = 0;
                ImuInfo[5].bSelect = false;
        }

    }

    /// <summary>
    /// Uses the same 24-coefficient order as ImuCalibratePayLoad, preceded by three private fields
    /// that only the struct itself can set.
    /// </summary>
    public struct DK_ImuCalibrate
    {
        private Byte id;
        private UInt32 week;
        private UInt32 second;

        // 加速度
        public double bias_accx;
        public double bias_accy;
        public double bias_accz;

        public double scale_accx;
        public double rotation_accxy;
        public double rotation_accxz;

        public double rotation_accyx;
        public double scale_accy;
        public double rotation_accyz;

        public double rotation_acczx;
        public double rotation_acczy;
        public double scale_accz;

        // 陀螺
        public double bias_gyrx;
        public double bias_gyry;
        public double bias_gyrz;

        public double scale_gyrx;
        public double rotation_gyrxy;
        public double rotation_gyrxz;

        public double rotation_gyryx;
        public double scale_gyry;
        public double rotation_gyryz;

        public double rotation_gyrzx;
        public double rotation_gyrzy;
        public double scale_gyrz;
    }

    public struct DK_ImuInformation
    {
        /// <summary>
        /// bId is a UInt32 here, while DemoKitInformation.bId is a Byte; the parent constructor
        /// assigns the values 1 to 6.
        /// </summary>
        public UInt32 bId;
        public Byte bOnLine;
        public bool bSelect;
        public Byte bEnable;
        public UInt32 nImuSoftwareVer;
        public string strImuSoftwareVer;
        public UInt32 nImuHardwareVer;
        public string strImuHardwareVer;
        public string strBoardVer;
        public UInt32 nSn;
        public string strSn;
        public UInt32 nSn1;
        public string strSn1;
        public UInt32 nSn2;
        public string strSn2;
        public DateTime RecvMsgTime;
        public bool bWriteCalibrate;
        public bool bWriteFlash;
    }

}
