/*
 * Decodes one raw navigation sample into public fields, choosing the decoder by kind, and can
 * append the result as a CSV row. The constructor sends the bytes to one of three decoders. Each
 * decoder fills the fields its format carries and sets the checksum flag. If decoding throws, the
 * flag becomes false, but the row is still written. The static DateSign and NumSign are shared by
 * all instances and form the file name, so NewSignNum must be called before later rows go to the
 * next numbered file. The three Get...Crc methods all return that same flag.
 */
using System;
using System.Text;
using Base.Helper;

namespace Base.BLL
{
    /// <summary>
    /// One decoded navigation sample. Kind 0, 1 and 2 are the 92-byte BD DB 0B frame (serial, TCP,
    /// CAN), 3 a $GPCHC sentence and 4 an AA 55 IMU frame. With isRecord the sample is appended to
    /// Data/NavData-yyyyMMdd-NNN.csv under FileHelper's navigation header.
    /// </summary>
    public class GroupNavData
    {
        /// <summary>
        /// Shared by all instances; it is the date part of every recorded file name, and NewSignNum
        /// moves it to today.
        /// </summary>
        public static DateTime DateSign = DateTime.Today;
        /// <summary>
        /// Sequence number in the file name, padded to three digits, so 7 is written as 007; only
        /// NewSignNum changes it.
        /// </summary>
        public static int NumSign = 1;

        public double Roll, Pitch, Yaw;
        public double Acc_x, Acc_y, Acc_z;
        public double Gyro_x, Gyro_y, Gyro_z;
        public double Altitude, VelocityE, VelocityN, VelocityU;
        public double imuTemp;
        /// <summary>
        /// Milliseconds of GNSS time; for IMU frames it is derived from the microsecond counter
        /// instead.
        /// </summary>
        public double gnssMillis;
        public uint imuUs;
        public string Longitude = string.Empty;
        public string Latitude = string.Empty;
        public string GpsSatelNum = string.Empty;
        public string Baseline = string.Empty;
        public int SysStatusPos, SysStatusSpeed, SysStatusAttitude, SysStatusHead;

        private double gnssSecond;
        private uint gnssWeek;
        private int pollType;
        private int rtkState;
        private double wheelSpeed;
        /// <summary>
        /// Set by each decoder from the frame's own checksum; forced to false when decoding throws.
        /// </summary>
        private bool crcOk;

        public GroupNavData()
        {
        }

        public GroupNavData(byte[] frame, bool isRecord, int kind)
        {
            try
            {
                // An unknown kind decodes nothing, so the row holds only defaults and crcOk stays
                // false.
                switch (kind)
                {
                    case 0:
                    case 1:
                    case 2:
                        DecodeNavFrame(frame);
                        break;
                    case 3:
                        DecodeGpchc(frame);
                        break;
                    case 4:
                        DecodeImuFrame(frame);
                        break;
                }
            }
            catch (Exception)
            {
                // Input too short for the offsets or fields being read throws and lands here;
                // fields decoded before the throw keep their values.
                crcOk = false;
            }
            // The row is written even when the checksum failed or decoding threw.
            if (isRecord)
            {
                new FileHelper().WriteTxt(ToCsvLine(), "NavData-" + DateSign.ToString("yyyyMMdd") + "-" + NumSign.ToString().PadLeft(3, '0') + ".csv", 1);
            }
        }

        public bool GetSerialCrc()
        {
            return crcOk;
        }

        public bool GetTcpCrc()
        {
            return crcOk;
        }

        public bool GetCanCrc()
        {
            return crcOk;
        }

        /// <summary>
        /// The next record number; a new day starts again at 1.
        /// </summary>
        public static void NewSignNum()
        {
            // Comparing dates means the first call on a later day restarts the count at 1 instead
            // of continuing it.
            if (DateSign.Date != DateTime.Today)
            {
                DateSign = DateTime.Today;
                NumSign = 1;
            }
            else
            {
                NumSign++;
            }
        }

        private void DecodeNavFrame(byte[] f)
        {
            // Signed 16-bit full scale maps to ±360 degrees, so a raw 8192 gives 8192*360/32768 =
            // 90.
            Roll = BitConverter.ToInt16(f, 3) * 360.0 / 32768;
            Pitch = BitConverter.ToInt16(f, 5) * 360.0 / 32768;
            Yaw = BitConverter.ToInt16(f, 7) * 360.0 / 32768;
            // Same scaling with 300 for rates and 12 for the accelerations below, so a raw 16384
            // gives 150 and 6.
            Gyro_x = BitConverter.ToInt16(f, 9) * 300.0 / 32768;
            Gyro_y = BitConverter.ToInt16(f, 11) * 300.0 / 32768;
            Gyro_z = BitConverter.ToInt16(f, 13) * 300.0 / 32768;
            Acc_x = BitConverter.ToInt16(f, 15) * 12.0 / 32768;
            Acc_y = BitConverter.ToInt16(f, 17) * 12.0 / 32768;
            Acc_z = BitConverter.ToInt16(f, 19) * 12.0 / 32768;
            // Degrees times 10^7, kept as text: a raw 312345678 becomes 31.2345678.
            Latitude = (BitConverter.ToInt32(f, 21) * 1e-7).ToString();
            Longitude = (BitConverter.ToInt32(f, 25) * 1e-7).ToString();
            Altitude = BitConverter.ToInt32(f, 29) * 1e-3;
            VelocityN = BitConverter.ToInt16(f, 33) * 100.0 / 32768;
            VelocityE = BitConverter.ToInt16(f, 35) * 100.0 / 32768;
            // The up component is negated, so a positive raw value reads as a negative VelocityU.
            VelocityU = -BitConverter.ToInt16(f, 37) * 100.0 / 32768;
            byte status = f[39];
            // Each flag is one bit of byte 39: 0b1011 (11) gives position 1, speed 1, attitude 0,
            // heading 1.
            SysStatusPos = status & 1;
            SysStatusSpeed = (status >> 1) & 1;
            SysStatusAttitude = (status >> 2) & 1;
            SysStatusHead = (status >> 3) & 1;
            gnssMillis = BitConverter.ToUInt32(f, 52);
            // gnssMillis is a double, so this is real division: 1500 becomes 1.5.
            gnssSecond = gnssMillis / 1000;
            pollType = f[56];
            gnssWeek = BitConverter.ToUInt32(f, 58);
            imuTemp = BitConverter.ToInt16(f, 62) * 200.0 / 32768;
            GpsSatelNum = f[64].ToString();
            rtkState = f[65];
            wheelSpeed = BitConverter.ToInt16(f, 66) * 100.0 / 32768;
            Baseline = BitConverter.ToSingle(f, 68).ToString();
            // The CRC-32 seeded with 1 over bytes 0-87 must equal the uint at byte 88, and any
            // frame length other than 92 fails the check.
            crcOk = f.Length == 92 && BitConverter.ToUInt32(f, 88) == Safe.crc_crc32(1, f, 88);
        }

        private void DecodeImuFrame(byte[] f)
        {
            ushort id = BitConverter.ToUInt16(f, 2);
            // An IMU frame carries no satellites; "0" also lets the temperature curve advance.
            GpsSatelNum = "0";
            // Id 513 carries temperature, rates and accelerations only; every other id uses the
            // attitude layout below.
            if (id == 513)
            {
                imuTemp = BitConverter.ToSingle(f, 7);
                Gyro_x = BitConverter.ToSingle(f, 11);
                Gyro_y = BitConverter.ToSingle(f, 15);
                Gyro_z = BitConverter.ToSingle(f, 19);
                Acc_x = BitConverter.ToSingle(f, 23);
                Acc_y = BitConverter.ToSingle(f, 27);
                Acc_z = BitConverter.ToSingle(f, 31);
            }
            else
            {
                // Id 2 has no status byte, so its fields sit one byte earlier than in 512 and 260.
                int o = id == 2 ? -1 : 0;
                imuUs = BitConverter.ToUInt32(f, 7 + o);
                Pitch = BitConverter.ToSingle(f, 11 + o);
                Roll = BitConverter.ToSingle(f, 15 + o);
                Yaw = BitConverter.ToSingle(f, 19 + o);
                Acc_x = BitConverter.ToSingle(f, 23 + o);
                Acc_y = BitConverter.ToSingle(f, 27 + o);
                Acc_z = BitConverter.ToSingle(f, 31 + o);
                Gyro_x = BitConverter.ToSingle(f, 35 + o);
                Gyro_y = BitConverter.ToSingle(f, 39 + o);
                Gyro_z = BitConverter.ToSingle(f, 43 + o);
                imuTemp = BitConverter.ToSingle(f, 47 + o);
                // Microseconds to milliseconds, so 2500000 becomes 2500.
                gnssMillis = imuUs / 1000.0;
            }
            // The last four bytes hold the CRC-32 of everything before them, which lets the frame
            // length differ between ids.
            crcOk = BitConverter.ToUInt32(f, f.Length - 4) == Safe.crc_crc32(1, f, (uint)(f.Length - 4));
        }

        private void DecodeGpchc(byte[] f)
        {
            string text = Encoding.ASCII.GetString(f).TrimEnd('\r', '\n');
            // Without a '*', star is -1: the XOR loop does nothing, crcOk is false and the whole
            // text is split.
            int star = text.IndexOf('*');
            byte check = 0;
            // XOR of every character after the first one, up to but not including the '*'.
            for (int i = 1; i < star; i++)
            {
                check ^= (byte)text[i];
            }
            // Compared as two hex digits, ignoring case: a check of 0x3A matches "3A" or "3a".
            crcOk = star > 0 && text.Substring(star + 1).Trim().Equals(check.ToString("X2"), StringComparison.OrdinalIgnoreCase);
            // Field 0 is the sentence name, so data starts at index 1; a sentence with fewer than
            // 22 fields throws on a later index and is caught by the constructor.
            string[] v = text.Substring(0, star > 0 ? star : text.Length).Split(',');
            gnssWeek = (uint)Safe.ToInt(v[1]);
            gnssSecond = Safe.ToDouble(v[2]);
            gnssMillis = gnssSecond * 1000;
            Yaw = Safe.ToDouble(v[3]);
            Pitch = Safe.ToDouble(v[4]);
            Roll = Safe.ToDouble(v[5]);
            Gyro_x = Safe.ToDouble(v[6]);
            Gyro_y = Safe.ToDouble(v[7]);
            Gyro_z = Safe.ToDouble(v[8]);
            Acc_x = Safe.ToDouble(v[9]);
            Acc_y = Safe.ToDouble(v[10]);
            Acc_z = Safe.ToDouble(v[11]);
            Latitude = v[12];
            Longitude = v[13];
            Altitude = Safe.ToDouble(v[14]);
            VelocityE = Safe.ToDouble(v[15]);
            VelocityN = Safe.ToDouble(v[16]);
            VelocityU = Safe.ToDouble(v[17]);
            // Fields 19 and 20 are summed into one satellite count; unparsable text counts as 0.
            GpsSatelNum = (Safe.ToInt(v[19]) + Safe.ToInt(v[20])).ToString();
            // Padding makes a one-digit status such as "4" read as "04", giving position and speed
            // 0, attitude and heading 4.
            string status = v[21].PadLeft(2, '0');
            SysStatusPos = SysStatusSpeed = status[0] - '0';
            SysStatusAttitude = SysStatusHead = status[1] - '0';
        }

        /// <summary>
        /// One CSV row in the column order of FileHelper's navigation header; what the frame does
        /// not carry is written as 0.
        /// </summary>
        private string ToCsvLine()
        {
            // 26 columns whose order must match FileHelper's header, so a change here needs the
            // same change there.
            object[] columns =
            {
                Roll, Pitch, Yaw, Gyro_x, Gyro_y, Gyro_z, Acc_x, Acc_y, Acc_z,
                ZeroIfEmpty(Longitude), ZeroIfEmpty(Latitude), Altitude, VelocityE, VelocityN, VelocityU,
                SysStatusPos, SysStatusSpeed, SysStatusAttitude, SysStatusHead,
                gnssSecond, gnssWeek, pollType, imuTemp, ZeroIfEmpty(GpsSatelNum), wheelSpeed, rtkState
            };
            return string.Join(",", columns);
        }

        private static string ZeroIfEmpty(string value)
        {
            // Empty text is written as 0, so every column of a row has a value.
            return string.IsNullOrEmpty(value) ? "0" : value;
        }
    }
}
