using System;
using System.Collections.Generic;
using System.IO;
using Base.Helper;

namespace QuaneRo.Tests
{
    /// <summary>
    /// Builds frames from the documented layouts.
    /// </summary>
    internal static class TestFrames
    {
        public static string DataDir => Safe.GetMapPath("/Data/");

        /// <summary>
        /// Device-to-host IMU frame: AA 55, id, status byte, length, payload, CRC32.
        /// </summary>
        public static byte[] Imu(ushort id, byte[] payload, byte status = 0)
        {
            var bytes = new List<byte> { 0xAA, 0x55 };
            bytes.AddRange(BitConverter.GetBytes(id));
            bytes.Add(status);
            bytes.AddRange(BitConverter.GetBytes((ushort)payload.Length));
            bytes.AddRange(payload);
            bytes.AddRange(BitConverter.GetBytes(Safe.crc_crc32(1, bytes.ToArray(), (uint)bytes.Count)));
            return bytes.ToArray();
        }

        /// <summary>
        /// Payload of a 512 nav sample: time, pitch, roll, yaw, acc x/y/z, gyro x/y/z, temperature.
        /// </summary>
        public static byte[] Imu512Payload(uint us, params float[] values)
        {
            var bytes = new List<byte>(BitConverter.GetBytes(us));
            foreach (float v in values)
            {
                bytes.AddRange(BitConverter.GetBytes(v));
            }
            return bytes.ToArray();
        }

        /// <summary>
        /// The 92-byte BD DB 0B frame with the given roll (deg), latitude/longitude (deg),
        /// status byte and satellites; the CRC is sealed.
        /// </summary>
        public static byte[] Nav(double roll, double lat, double lng, byte status, byte satellites)
        {
            var f = new byte[92];
            f[0] = 0xBD; f[1] = 0xDB; f[2] = 0x0B;
            BitConverter.GetBytes((short)Math.Round(roll * 32768 / 360)).CopyTo(f, 3);
            BitConverter.GetBytes((int)Math.Round(lat * 1e7)).CopyTo(f, 21);
            BitConverter.GetBytes((int)Math.Round(lng * 1e7)).CopyTo(f, 25);
            BitConverter.GetBytes(12345).CopyTo(f, 29);
            BitConverter.GetBytes((short)(-16384)).CopyTo(f, 37);
            f[39] = status;
            BitConverter.GetBytes(345678000u).CopyTo(f, 52);
            BitConverter.GetBytes(2300u).CopyTo(f, 58);
            f[64] = satellites;
            BitConverter.GetBytes(1.5f).CopyTo(f, 68);
            BitConverter.GetBytes(Safe.crc_crc32(1, f, 88)).CopyTo(f, 88);
            return f;
        }

        public static string[] ReadLines(string path)
        {
            return File.Exists(path) ? File.ReadAllLines(path, System.Text.Encoding.Default) : new string[0];
        }
    }
}
