/*
 * Checks Safe's CRC32, its byte-pattern search and its parse and format helpers, which return
 * zero, false or empty text on bad input instead of throwing.
 */
using System;
using System.Text;
using Base.Helper;
using Xunit;

namespace QuaneRo.Tests
{
    public class SafeTests
    {
        [Fact]
        public void Crc32MatchesTheStandardCheckValueAndSealsAFrame()
        {
            byte[] text = Encoding.ASCII.GetBytes("123456789");
            // Seeded with 0xFFFFFFFF and inverted afterwards, the routine gives 0xCBF43926, the
            // standard CRC-32 check value. Frames use seed 1 and no inversion.
            Assert.Equal(0xCBF43926u, Safe.crc_crc32(0xFFFFFFFF, text, 9) ^ 0xFFFFFFFF);

            byte[] frame = TestFrames.Imu(261, new byte[] { 1, 2, 3 });
            uint stored = BitConverter.ToUInt32(frame, frame.Length - 4);
            // The last four bytes of a frame hold the CRC of everything before them.
            Assert.Equal(stored, Safe.crc_crc32(1, frame, (uint)(frame.Length - 4)));
        }

        [Fact]
        public void ByteIndexOfHandlesFailedStartsEndsAndStraddlingPatterns()
        {
            byte[] src = { 1, 2, 3, 0xAA, 0x55, 9, 0xAA };
            byte[] head = { 0xAA, 0x55 };
            // The AA 55 pair sits at index 3. A search starting at 3 still finds it, while one
            // starting at 4 meets only the lone AA at 6, which has no 55 after it.
            Assert.Equal(3, Safe.ByteIndexOf(src, head, 0));
            Assert.Equal(3, Safe.ByteIndexOf(src, head, 3));
            // A negative start, or one past the end, gives -1 instead of throwing.
            Assert.Equal(-1, Safe.ByteIndexOf(src, head, -1));
            Assert.Equal(-1, Safe.ByteIndexOf(src, head, 4));
            Assert.Equal(-1, Safe.ByteIndexOf(src, head, 100));
            // AA at the last index with its 55 not yet received.
            Assert.Equal(-1, Safe.ByteIndexOf(src, new byte[] { 0xAA, 0x55 }, 5));
        }

        [Fact]
        public void ParseHelpersGiveZeroOrFalseOnBadText()
        {
            Assert.Equal(0, Safe.ToInt("abc"));
            Assert.Equal(0, Safe.ToInt(null));
            // Surrounding spaces are accepted.
            Assert.Equal(12, Safe.ToInt(" 12 "));
            Assert.Equal(0d, Safe.ToDouble("1.2.3"));
            Assert.Equal(36.5, Safe.ToDouble(36.5));
            // This only shows that ToFloat returns a float for bad text; the value itself is not
            // checked.
            Assert.Equal(4, BitConverter.GetBytes(Safe.ToFloat("x")).Length);
            Assert.False(Safe.IsFloat("1,2e"));
            Assert.True(Safe.IsFloat("-0.5"));
            Assert.False(Safe.IsInt("3.5"));
            Assert.Equal("", Safe.SafeStr(null));
            // Hex is upper case, two digits per byte, separated by single spaces.
            Assert.Equal("AA 55 01", Safe.GetHexStr(new byte[] { 0xAA, 0x55, 1 }));
        }
    }
}
