/*
 * Computes a 16-bit CRC over a byte array using a 256-entry lookup table built once in the
 * constructor. Each input byte is processed most significant bit first, starting from the chosen
 * initial value, with no final XOR.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace QuaneRo.Pages
{
    public enum InitialCrcValue
    {
        Zeros = 0,
        NonZero1 = 0xffff,
        NonZero2 = 0x1D0F
    }

    public class Crc16Ccitt
    {
        /// <summary>
        /// 4129 is 0x1021 in hex.
        /// </summary>
        const ushort poly = 4129;
        ushort[] table = new ushort[256];
        ushort initialValue;

        public ushort ComputeChecksum(byte[] bytes)
        {
            // Empty input returns the initial value unchanged.
            ushort crc = this.initialValue;
            for (int i = 0; i < bytes.Length; ++i)
            {
                // The table index is the CRC's high byte XOR the data byte, and the ushort cast
                // drops the bits shifted out. For example, starting from Zeros with the single
                // byte 0x01, the index is 1 and the result is table[1] = 0x1021.
                crc = (ushort)((crc << 8) ^ table[((crc >> 8) ^ (0xff & bytes[i]))]);
            }

            return crc;
        }

        public byte[] ComputeChecksumBytes(byte[] bytes)
        {
            ushort crc = ComputeChecksum(bytes);
            // The bytes come out in the machine's byte order, which puts the low byte first on
            // little-endian hardware.
            return BitConverter.GetBytes(crc);
        }

        public Crc16Ccitt(InitialCrcValue initialValue)
        {
            this.initialValue = (ushort)initialValue;
            ushort temp, a;
            for (int i = 0; i < table.Length; ++i)
            {
                temp = 0;
                a = (ushort)(i << 8);
                for (int j = 0; j < 8; ++j)
                {
                    // The XOR tests the top bit of the running remainder combined with the next
                    // message bit. For i = 1, a reaches 0x8000 only on the eighth pass, so
                    // table[1] = 0 ^ poly = 0x1021.
                    if (((temp ^ a) & 0x8000) != 0)
                    {
                        temp = (ushort)((temp << 1) ^ poly);
                    }
                    else
                    {
                        temp <<= 1;
                    }
                    a <<= 1;
                }
                table[i] = temp;
            }
        }
    }
}
