/*
 * Declares the serial connection states and plain record classes named for a binary message
 * header, GNSS position, RawImu, CorrImu and PVA data. Every field is public and starts at zero,
 * so a new instance is an all-zero record until filled. Being classes, the records are shared by
 * reference, not copied on assignment.
 */
using System;
using Base.BLL;

namespace Base.SerialCom
{
    /// <summary>
    /// Wait is the zero value, so a fresh ComServer reports Wait; Invalid has no case in
    /// ComServer's status text and shows as not connected.
    /// </summary>
    public enum SeralState
    {
        Wait,
        Open,
        Close,
        Error,
        None,
        Invalid
    }
    public class MsgHeaderTypeDef
    {
        /// <summary>
        /// Each instance gets its own three-byte sync array, so changing one header's bytes doesn't
        /// affect another.
        /// </summary>
        public byte[] sync = new byte[] { 0xAA, 0x44, 0x12 };
        public byte headerLen=0;
        public UInt16 msgID=0;
        public byte msgType = 0;
        public byte portAdrr=0;
        public UInt16 msgLen=0;
        public UInt16 sequence = 0;
        public byte idleTime=0;
        public byte timeStatus=0;
        public UInt16 week=0;
        public UInt32 mSec=0;
        public UInt32 recvStatus=0;
        public UInt16 reserved=0;
        public UInt16 recvVersion=0;
    }
    public class BestGnssPosTypeDef
    {
        public UInt32 solstaus=0;
        public UInt32 postype=0;
        public double lat=0;
        public double lon=0;
        public double alt=0;
        public float undulation=0;
        public UInt32 datumid=0;
        public float latstd=0;
        public float lonstd=0;
        public float altstd=0;
        public float diffage=0;
        public float solage=0;
        public byte numstat=0;
        public byte numsolnstat=0;
        public byte numsolnl1stat=0;
        public byte numsolnmultistat=0;
        public byte reserved=0;
        public byte extsolstatus=0;
        public byte gagbsigmask=0;
        public byte gpglsigmask=0;
        public UInt32 crc=0;
        /// <summary>
        /// stationid is a four-byte array allocated for each instance, following the crc field.
        /// </summary>
        public byte[] stationid = new byte[4];
    }
    public class RawImuTypeDef
    {
        public UInt32 week=0;
        public double sec=0;
        public UInt32 imuStatus=0;
        /// <summary>
        /// Axes are listed Z, Y, X for both accelerometer and gyro, as signed 32-bit integers,
        /// unlike the double fields of CorrImuTypeDef.
        /// </summary>
        public Int32 accZ=0;
        public Int32 accY=0;
        public Int32 accX=0;
        public Int32 gyroZ=0;
        public Int32 gyroY=0;
        public Int32 gyroX=0;
        public UInt32 crc=0;
    }
    public class CorrImuTypeDef
    {
        public UInt32 week=0 ;
        public double sec=0;
        public double pitchRate=0;
        public double rollRate=0;
        public double yawRate=0;
        public double accLat=0;
        public double accLon=0;
        public double accAlt=0;
        public UInt32 crc=0;
    }
    public class PvaTypeDef
    {
        public UInt32 week=0;
        public double sec=0;
        public double lat=0;
        public double lon=0;
        public double alt=0;
        public double vn=0;
        public double ve=0;
        public double vu=0;
        public double roll=0;
        public double pitch=0;
        public double yaw=0;
        public UInt32 status=0;
        public UInt32 crc=0;
    }
    public class PvaXTypeDef
    {
        public UInt32 insStatus=0;
        public UInt32 posType=0;
        public double lat=0;
        public double lon=0;
        public double alt=0;
        /// <summary>
        /// Widths are mixed: position, velocity and attitude are double, undulation and the
        /// standard deviations are float, and timeUpdate is a UInt16 placed between two UInt32
        /// fields.
        /// </summary>
        public float undulation=0;
        public double vn=0;
        public double ve=0;
        public double vu=0;
        public double roll=0;
        public double pitch=0;
        public double yaw=0;
        public float latStd=0;
        public float lonStd=0;
        public float altStd=0;
        public float vnStd=0;
        public float veStd=0;
        public float vuStd=0;
        public float rollStd=0;
        public float pitchStd=0;
        public float yawStd=0;
        public UInt32 extSolStatus=0;
        public UInt16 timeUpdate=0;
        public UInt32 crc=0;
    }

}
