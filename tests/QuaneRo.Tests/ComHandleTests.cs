/*
 * Drives ComHandle's decode methods with frames built by TestFrames and checks what reaches its
 * three events, its static counters and the CSV files it writes, then checks ComServer's states on
 * a port that does not exist. Each test makes a fresh Subscribed and feeds bytes straight into a
 * decode method, so no port is opened. Nav results are awaited with a timeout through WaitNav,
 * while the Other and Turntable lists are read as soon as the decode call returns. Static counters
 * are compared with values read just before the call, because every handle shares them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Base.BLL;
using Base.Helper;
using Base.SerialCom;
using Xunit;

namespace QuaneRo.Tests
{
    /// <summary>
    /// ComHandle with its three events subscribed as MainWindow subscribes them.
    /// </summary>
    internal sealed class Subscribed
    {
        public readonly ComHandle Handle = new ComHandle { IsRecord = false };
        public readonly List<SerialPortEvents> Other = new List<SerialPortEvents>();
        public readonly List<SerialPortEvents> Turntable = new List<SerialPortEvents>();
        public GroupNavData Nav;
        /// <summary>
        /// Set by the nav handler and waited on by WaitNav, so a test can block until a nav event
        /// has been raised instead of polling Nav.
        /// </summary>
        private readonly ManualResetEventSlim navArrived = new ManualResetEventSlim();

        public Subscribed()
        {
            Handle.OnDataReceived += e => Other.Add(e);
            Handle.OnTurntableDataReceived += e => Turntable.Add(e);
            Handle.OnNavDataReceived += e => { Nav = e.NavData; navArrived.Set(); };
            // Nav events are rate-limited from the handle's creation on.
            Thread.Sleep(120);
        }

        /// <summary>
        /// Fails the test if no nav event arrives within 3000 ms, then returns Nav; a later nav
        /// event before this read would have replaced it.
        /// </summary>
        public GroupNavData WaitNav()
        {
            Assert.True(navArrived.Wait(3000), "no nav event");
            return Nav;
        }
    }

    public class ComHandleTests
    {
        /// <summary>
        /// The ten floats follow the 512 payload order: pitch, roll, yaw, three accelerations,
        /// three gyro rates, temperature. Sample[1] (-2.5) is therefore the roll and Sample[9]
        /// (36.5) the temperature, and both are exact in float, so the asserts compare them without
        /// a tolerance.
        /// </summary>
        private static readonly float[] Sample = { 1.5f, -2.5f, 90f, 0.1f, 0.2f, 9.8f, 3f, 4f, 5f, 36.5f };

        [Fact]
        public void ImuNavSampleSplitAcrossTwoReadsRaisesTheDecodedSample()
        {
            var s = new Subscribed();
            // 55 bytes: a 7-byte header, a 44-byte payload (4-byte time plus ten floats) and a
            // 4-byte CRC.
            byte[] frame = TestFrames.Imu(512, TestFrames.Imu512Payload(4242, Sample));

            // The first 20 bytes stop inside the payload, so the handle has to keep them and join
            // them with the remaining 35 before the frame can be checked.
            s.Handle.DecodeImuMsg(frame.Take(20).ToArray());
            s.Handle.DecodeImuMsg(frame.Skip(20).ToArray());

            GroupNavData nav = s.WaitNav();
            Assert.Equal(4242u, nav.imuUs);
            Assert.Equal(-2.5, nav.Roll);
            Assert.Equal(36.5, nav.imuTemp);
        }

        [Fact]
        public void ImuRepliesAreRaisedWithTheirIdAndBadCrcsAreCounted()
        {
            var s = new Subscribed();
            // Id 261 with a 4-byte payload and status 1 gives a 4 + 11 = 15-byte frame; BufferData
            // holds that whole frame, not just the payload.
            s.Handle.DecodeImuMsg(TestFrames.Imu(261, new byte[] { 1, 2, 3, 4 }, 1));
            Assert.Single(s.Other);
            Assert.Equal(261, s.Other[0].MsgID);
            Assert.Equal(15, s.Other[0].BufferData.Length);

            // Serial_Crc_Count is static, so the test checks the increase rather than an absolute
            // value.
            int before = ComHandle.Serial_Crc_Count;
            byte[] bad = TestFrames.Imu(512, TestFrames.Imu512Payload(1, Sample));
            // Flipping the last byte leaves the header and payload intact and alters only the
            // stored CRC.
            bad[bad.Length - 1] ^= 0xFF;
            s.Handle.DecodeImuMsg(bad);
            Assert.Equal(before + 1, ComHandle.Serial_Crc_Count);
        }

        [Fact]
        public void TurntableFramesAreCutOnlyWhileTurntableDecodingIsOn()
        {
            var frame = new byte[55];
            // Only the AA 55 head, byte 9 and the last byte are set; the other 51 bytes are zero.
            frame[0] = 0xAA; frame[1] = 0x55; frame[9] = 3; frame[54] = 0xFE;

            var on = new Subscribed();
            // With turntable decoding on, the whole 55-byte frame is raised on
            // OnTurntableDataReceived.
            on.Handle.SetEnableTurntable(true);
            on.Handle.DecodeImuMsg(frame);
            Assert.Single(on.Turntable);
            Assert.Equal(55, on.Turntable[0].BufferData.Length);

            // A new handle starts with turntable decoding off, and the same bytes raise no
            // turntable event.
            var off = new Subscribed();
            off.Handle.DecodeImuMsg(frame);
            Assert.Empty(off.Turntable);
        }

        [Fact]
        public void DemoKitRepliesCarryTheBoardAndImuIds()
        {
            var s = new Subscribed();
            // An 11-byte frame with an empty payload; the board id 3 and IMU id 5 passed in are
            // put on the event beside the frame's own id 4.
            s.Handle.DecodeDemoKitImuMsg(TestFrames.Imu(4, new byte[0], 1), 3, 5);
            Assert.Single(s.Other);
            Assert.Equal(new[] { 4, 3, 5 }, new int[] { s.Other[0].MsgID, s.Other[0].BoardID, s.Other[0].ImuID });
        }

        [Fact]
        public void TcpDecodesNavFramesRepliesAndGpsLines()
        {
            var s = new Subscribed();
            // The GPS file is named by today's date, so it is deleted first to make the line count
            // below start from zero.
            string gpsFile = Path.Combine(TestFrames.DataDir, "Gps" + DateTime.Now.ToString("yyyyMMdd") + ".csv");
            File.Delete(gpsFile);
            // This 6-byte FA 55 reply goes between the nav frame and the GPS line, so one buffer
            // carries three kinds of message back to back.
            byte[] reply = { 0xFA, 0x55, 0x13, 0x01, 0x00, 0xFF };
            byte[] gps = Encoding.ASCII.GetBytes("#navgps,1,2,3,4,5,6,7,8,9,10\r\n");

            s.Handle.DecodeMsgTcp(TestFrames.Nav(10, 22.5, 113.9, 1, 9).Concat(reply).Concat(gps).ToArray());

            Assert.Equal(113.9, Safe.ToDouble(s.WaitNav().Longitude), 6);
            Assert.Single(s.Other);
            Assert.Equal(EvtMsgTypes.DevParm, s.Other[0].MsgType);
            Assert.Equal(reply, s.Other[0].BufferData);
            // Two lines are expected: a first line, then the sentence's fields with the "#navgps,"
            // tag and the line ending removed.
            string[] lines = TestFrames.ReadLines(gpsFile);
            Assert.Equal(2, lines.Length);
            Assert.Equal("1,2,3,4,5,6,7,8,9,10", lines[1]);
        }

        [Fact]
        public void CanDecodesNavFramesAndDollarReplies()
        {
            var s = new Subscribed();
            // The event is expected to carry this '$' reply byte for byte, CRLF included.
            byte[] reply = Encoding.ASCII.GetBytes("$CFGODR,100*OK\r\n");
            s.Handle.DecodeMsgCan(TestFrames.Nav(-20, 30, 120, 0, 5).Concat(reply).ToArray());

            // Roll -20 is stored as round(-20 * 32768 / 360) = -1820, which reads back as about
            // -19.995, hence one decimal of precision.
            Assert.Equal(-20, s.WaitNav().Roll, 1);
            Assert.Single(s.Other);
            Assert.Equal(EvtMsgTypes.DevParm, s.Other[0].MsgType);
            Assert.Equal(reply, s.Other[0].BufferData);
        }

        [Fact]
        public void SerialDecodersHandleTheirOwnFrames()
        {
            var plain = new Subscribed();
            // DecodeMsg gets a nav frame followed by a 6-byte FA 55 reply and should raise one
            // event for each.
            plain.Handle.DecodeMsg(TestFrames.Nav(5, 1, 2, 0, 0).Concat(new byte[] { 0xFA, 0x55, 7, 1, 0, 0xFF }).ToArray());
            Assert.Equal(5, plain.WaitNav().Roll, 1);
            Assert.Single(plain.Other);

            var ex = new Subscribed();
            // Serial_Ok_Count is static; DecodeMsgEx is expected to add one for the "$SAVE OK"
            // reply.
            int ok = ComHandle.Serial_Ok_Count;
            ex.Handle.DecodeMsgEx(TestFrames.Nav(6, 1, 2, 0, 0).Concat(Encoding.ASCII.GetBytes("$SAVE OK\r\n")).ToArray());
            Assert.Equal(6, ex.WaitNav().Roll, 1);
            Assert.Equal(ok + 1, ComHandle.Serial_Ok_Count);
            Assert.Equal("$SAVE OK\r\n", Encoding.ASCII.GetString(ex.Other.Single().BufferData));

            var gpchc = new Subscribed();
            // Field 3 (45.5) is the yaw, and fields 19 and 20 (5 and 6) add up to the satellite
            // count "11".
            string body = "GPCHC,2300,100.00,45.5,0,0,0,0,0,0,0,1,30,120,10,0,0,0,0,5,6,42,0,0";
            byte x = 0;
            // The checksum is the XOR of every character between '$' and '*', written as two
            // upper-case hex digits.
            foreach (char c in body) x ^= (byte)c;
            gpchc.Handle.DecodeMsgGpchc(Encoding.ASCII.GetBytes("$" + body + "*" + x.ToString("X2") + "\r\n"));
            GroupNavData nav = gpchc.WaitNav();
            Assert.Equal(45.5, nav.Yaw);
            Assert.Equal("11", nav.GpsSatelNum);
        }

        [Fact]
        public void CanExWritesPvaMessagesAndDropsOnesOfTheWrongSize()
        {
            var s = new Subscribed();
            // NumSign is padded to three digits, e.g. 7 gives PvaType-007.csv. It is static, so
            // its value depends on whichever test set it last.
            string file = Path.Combine(TestFrames.DataDir, "PvaType-" + GroupNavData.NumSign.ToString().PadLeft(3, '0') + ".csv");
            File.Delete(file);

            // Same id 507 and the same field bytes, but a declared body of 40 bytes, so only the
            // size differs from the accepted message below.
            s.Handle.DecodeMsgCanEx(CanExMessage(507, 40));
            Assert.False(File.Exists(file));

            // With an 88-byte body the message is written out: a header line, then a row starting
            // with the week, seconds and latitude stored at bytes 28, 32 and 40.
            s.Handle.DecodeMsgCanEx(CanExMessage(507, 88));
            string[] lines = TestFrames.ReadLines(file);
            Assert.Equal(2, lines.Length);
            Assert.StartsWith("week,sec,lat,lon", lines[0]);
            Assert.StartsWith("2300,1.5,31.25,", lines[1]);
        }

        /// <summary>
        /// AA 44 12 message: 28-byte header (id at 4, body length at 8), body, 4 CRC bytes.
        /// </summary>
        private static byte[] CanExMessage(ushort id, ushort bodyLength)
        {
            // The total is 28 header bytes + body + 4 trailing bytes, e.g. 120 for an 88-byte
            // body. The week and seconds are always written, so a bodyLength below 8 leaves the
            // array too short and CopyTo throws.
            var m = new byte[28 + bodyLength + 4];
            // Byte 3 holds the header length, 28.
            m[0] = 0xAA; m[1] = 0x44; m[2] = 0x12; m[3] = 28;
            BitConverter.GetBytes(id).CopyTo(m, 4);
            BitConverter.GetBytes(bodyLength).CopyTo(m, 8);
            BitConverter.GetBytes(2300u).CopyTo(m, 28);
            BitConverter.GetBytes(1.5).CopyTo(m, 32);
            // The latitude sits at body offset 12, after the uint week and the double seconds, and
            // is written only when the body is at least 24 bytes long.
            if (bodyLength >= 24)
            {
                BitConverter.GetBytes(31.25).CopyTo(m, 40);
            }
            return m;
        }
    }

    public class ComServerTests
    {
        [Fact]
        public void OpeningAMissingPortFailsWithErrorAndClosingAnUnopenedPortReportsWait()
        {
            // The port name points at a device that does not exist, so opening has to fail. Parity
            // is set so the test can see it reach the inner SerialPort.
            var server = new ComServer { PortName = "/dev/quanero-no-such-port", BaudRate = 115200, Parity = Parity.Even };
            var states = new List<SeralState>();
            server.SendSerialEvent += e => states.Add(e.State);

            Assert.False(server.OpenPort());
            Assert.Equal(SeralState.Error, server.State);
            // Reads the private field sp by reflection. If that field is renamed, GetField returns
            // null and this line throws.
            var port = (SerialPort)typeof(ComServer).GetField("sp", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(server);
            Assert.Equal(Parity.Even, port.Parity);
            Assert.True(server.ClosePort());
            // A failed open raises Error, and closing a port that never opened still returns true
            // and raises Wait.
            Assert.Equal(new[] { SeralState.Error, SeralState.Wait }, states.ToArray());
        }
    }
}
