/*
 * Checks GroupNavData's decoding of the 92-byte nav frame, of three IMU layouts and of the GPCHC
 * sentence, its CRC and XOR checks, the CSV row it records and the day-based counter that numbers
 * record files. Frames come from TestFrames, and each decoded field is compared with the value
 * written into the frame, with a tolerance where integer or float scaling loses precision. The
 * assembly attribute turns off parallel runs for the whole test assembly. This keeps tests that
 * set the static DateSign and NumSign, or write into the shared Data folder, from running at the
 * same time.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Base.BLL;
using Base.Helper;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QuaneRo.Tests
{
    public class GroupNavDataTests
    {
        [Fact]
        public void NavFrameDecodesAndARecordedLineReplaysItsPosition()
        {
            // Today's date and 901 fix the record file name to NavData-<today>-901.csv.
            GroupNavData.DateSign = DateTime.Today;
            GroupNavData.NumSign = 901;
            string file = Path.Combine(TestFrames.DataDir, "NavData-" + DateTime.Today.ToString("yyyyMMdd") + "-901.csv");
            File.Delete(file);

            // The second argument true makes the sample be recorded, which writes the file read
            // below.
            var nav = new GroupNavData(TestFrames.Nav(45, 31.2345678, 121.4567891, 0x05, 17), true, 1);

            Assert.True(nav.GetTcpCrc());
            // Roll 45 is stored as 45 * 32768 / 360 = 4096 and decodes back exactly. Latitude and
            // longitude are stored as degrees times 10^7.
            Assert.Equal(45, nav.Roll, 2);
            Assert.Equal(31.2345678, Safe.ToDouble(nav.Latitude), 6);
            Assert.Equal(121.4567891, Safe.ToDouble(nav.Longitude), 6);
            // Altitude comes from the integer 12345 at byte 29 and gnssMillis from the uint
            // 345678000 at byte 52, where TestFrames.Nav writes them.
            Assert.Equal(12.345, nav.Altitude, 6);
            Assert.Equal(50, nav.VelocityU, 6);
            // Status 0x05 sets bits 0 and 2; the expected statuses are 1 for position and attitude
            // and 0 for speed and heading.
            Assert.Equal(new[] { 1, 0, 1, 0 }, new[] { nav.SysStatusPos, nav.SysStatusSpeed, nav.SysStatusAttitude, nav.SysStatusHead });
            Assert.Equal(345678000d, nav.gnssMillis);
            Assert.Equal("17", nav.GpsSatelNum);
            Assert.Equal(1.5, Safe.ToDouble(nav.Baseline));

            // A header plus one row, both 26 columns wide, so a header change has to keep the
            // column count.
            string[] lines = TestFrames.ReadLines(file);
            Assert.Equal(2, lines.Length);
            Assert.Equal(26, lines[0].Split(',').Length);
            string[] row = lines[1].Split(',');
            Assert.Equal(26, row.Length);
            // MainWindow's replay reads column 9 as longitude and 10 as latitude.
            Assert.Equal(121.4567891, Safe.ToDouble(row[9]), 6);
            Assert.Equal(31.2345678, Safe.ToDouble(row[10]), 6);
        }

        [Fact]
        public void ImuFramesDecodeTheirThreeLayouts()
        {
            float[] v = { 1.5f, -2.5f, 90f, 0.1f, 0.2f, 9.8f, 3f, 4f, 5f, 36.5f };
            // The 512 layout fills attitude, accelerations, gyro rates and temperature, but leaves
            // Longitude empty and the satellite count "0".
            var f512 = new GroupNavData(TestFrames.Imu(512, TestFrames.Imu512Payload(1234567, v)), false, 4);
            Assert.True(f512.GetSerialCrc());
            Assert.Equal(1234567u, f512.imuUs);
            Assert.Equal(new double[] { 1.5, -2.5, 90 }, new[] { f512.Pitch, f512.Roll, f512.Yaw });
            // 9.8 is not exact in float, so only four decimals are compared.
            Assert.Equal(9.8, f512.Acc_z, 4);
            Assert.Equal(5, f512.Gyro_z);
            Assert.Equal(36.5, f512.imuTemp);
            Assert.Equal("", f512.Longitude);
            Assert.Equal("0", f512.GpsSatelNum);

            // Id 2: the same fields one byte earlier (no status byte in front of them).
            byte[] p2 = TestFrames.Imu512Payload(7, v).Concat(new byte[] { 0 }).ToArray();
            byte[] frame2 = TestFrames.Imu(2, p2);
            // Keeps bytes 0 to 5 and drops byte 6, so the payload starts one byte earlier. A zero
            // is then appended, so once sealed the frame has the same 56 bytes as frame2.
            byte[] shifted = frame2.Take(6).Concat(frame2.Skip(7).Take(p2.Length)).Concat(new byte[] { 0 }).ToArray();
            // Reseals with the CRC32 seeded with 1 over the 52 bytes before it, as TestFrames.Imu
            // does.
            shifted = shifted.Concat(BitConverter.GetBytes(Safe.crc_crc32(1, shifted, (uint)shifted.Length))).ToArray();
            var f2 = new GroupNavData(shifted, false, 4);
            Assert.Equal(7u, f2.imuUs);
            Assert.Equal(36.5, f2.imuTemp);

            // The 513 layout is seven floats: temperature, then gyro x/y/z, then acceleration
            // x/y/z. It carries no attitude, so Pitch stays 0.
            var p513 = new float[] { 25f, 1f, 2f, 3f, 4f, 5f, 6f }.SelectMany(BitConverter.GetBytes).ToArray();
            var f513 = new GroupNavData(TestFrames.Imu(513, p513), false, 4);
            Assert.Equal(25, f513.imuTemp);
            Assert.Equal(new double[] { 1, 2, 3, 4, 5, 6 }, new[] { f513.Gyro_x, f513.Gyro_y, f513.Gyro_z, f513.Acc_x, f513.Acc_y, f513.Acc_z });
            Assert.Equal(0, f513.Pitch);
        }

        [Fact]
        public void GpchcSentenceDecodesAndChecksItsXor()
        {
            // After GPCHC come the week 2300 and the time 345678.50 s. The yaw 123.45 is field 3,
            // the roll -2.5 field 5, the longitude field 13, and the satellite counts 10 and 12
            // are fields 19 and 20.
            string body = "GPCHC,2300,345678.50,123.45,1.25,-2.5,0.1,0.2,0.3,0.01,0.02,1.0,31.1234567,121.7654321,12.5,1.1,2.2,-0.3,2.5,10,12,42,0,0";
            byte x = 0;
            foreach (char c in body) x ^= (byte)c;
            string sentence = "$" + body + "*" + x.ToString("X2") + "\r\n";

            var nav = new GroupNavData(Encoding.ASCII.GetBytes(sentence), false, 3);
            Assert.True(nav.GetSerialCrc());
            Assert.Equal(123.45, nav.Yaw);
            Assert.Equal(-2.5, nav.Roll);
            // The longitude is kept as the sentence's text, with all seven decimals.
            Assert.Equal("121.7654321", nav.Longitude);
            // 22 is the sum of the two satellite fields, 10 + 12.
            Assert.Equal("22", nav.GpsSatelNum);
            // 345678.50 seconds become 345678500 milliseconds.
            Assert.Equal(345678500d, nav.gnssMillis);
            Assert.Equal(new[] { 4, 4, 2, 2 }, new[] { nav.SysStatusPos, nav.SysStatusSpeed, nav.SysStatusAttitude, nav.SysStatusHead });

            // One digit of the body changes but the old checksum is kept, so the XOR check has to
            // fail.
            string bad = sentence.Replace("123.45", "123.46");
            Assert.False(new GroupNavData(Encoding.ASCII.GetBytes(bad), false, 3).GetSerialCrc());
        }

        [Fact]
        public void ACorruptedByteFailsTheFrameCheck()
        {
            byte[] nav = TestFrames.Nav(1, 0, 0, 0, 0);
            // Byte 10 lies in the first 88 bytes, which the CRC covers.
            nav[10] ^= 0xFF;
            Assert.False(new GroupNavData(nav, false, 2).GetCanCrc());

            byte[] imu = TestFrames.Imu(512, TestFrames.Imu512Payload(1, new float[10]));
            // Byte 9 is the third payload byte, inside the part the CRC covers.
            imu[9] ^= 1;
            Assert.False(new GroupNavData(imu, false, 4).GetSerialCrc());
        }

        [Fact]
        public void NewSignNumCountsOnTheSameDayAndRestartsOnANewDay()
        {
            GroupNavData.DateSign = DateTime.Today;
            GroupNavData.NumSign = 4;
            GroupNavData.NewSignNum();
            Assert.Equal(5, GroupNavData.NumSign);

            GroupNavData.DateSign = DateTime.Today.AddDays(-1);
            GroupNavData.NewSignNum();
            Assert.Equal(1, GroupNavData.NumSign);
            Assert.Equal(DateTime.Today, GroupNavData.DateSign);
        }
    }
}
