using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace Base.Helper
{
    /// <summary>
    /// Byte search, hex text, path mapping, lenient number parsing and the CRC-32 that every IMU
    /// and demo-kit frame carries.
    /// </summary>
    public static class Safe
    {
        private static readonly uint[] Crc32Table = CreateCrc32Table();

        /// <summary>
        /// Index of the first occurrence of pattern at or after start; -1 when absent or when
        /// start is negative (the result of a failed search).
        /// </summary>
        public static int ByteIndexOf(byte[] src, byte[] pattern, int start)
        {
            if (src == null || pattern == null || pattern.Length == 0 || start < 0)
            {
                return -1;
            }
            for (int i = start; i <= src.Length - pattern.Length; i++)
            {
                int j = 0;
                while (j < pattern.Length && src[i + j] == pattern[j])
                {
                    j++;
                }
                if (j == pattern.Length)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// The bytes as upper-case hex pairs separated by one space, e.g. "AA 55 01".
        /// </summary>
        public static string GetHexStr(byte[] data)
        {
            if (data == null)
            {
                return string.Empty;
            }
            var sb = new StringBuilder(data.Length * 3);
            foreach (byte b in data)
            {
                if (sb.Length > 0)
                {
                    sb.Append(' ');
                }
                sb.Append(b.ToString("X2"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Maps a folder such as "/Data/" or "\\Data\\" to that folder under the program's base
        /// directory.
        /// </summary>
        public static string GetMapPath(string path)
        {
            string relative = SafeStr(path).Replace('\\', Path.DirectorySeparatorChar).Replace('/', Path.DirectorySeparatorChar).TrimStart(Path.DirectorySeparatorChar);
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, relative);
        }

        public static bool IsFloat(string str)
        {
            return double.TryParse(str, NumberStyles.Float, CultureInfo.CurrentCulture, out _);
        }

        public static bool IsInt(string str)
        {
            return int.TryParse(str, NumberStyles.Integer, CultureInfo.CurrentCulture, out _);
        }

        public static string SafeStr(object obj)
        {
            return obj == null ? string.Empty : obj.ToString();
        }

        /// <summary>
        /// The value parsed from text or converted from a number; 0 for null or unparsable input.
        /// </summary>
        public static int ToInt(object obj)
        {
            if (obj is IConvertible && !(obj is string))
            {
                try { return Convert.ToInt32(obj); } catch (Exception) { return 0; }
            }
            return int.TryParse(SafeStr(obj).Trim(), out int value) ? value : 0;
        }

        public static double ToDouble(object obj)
        {
            if (obj is IConvertible && !(obj is string))
            {
                try { return Convert.ToDouble(obj); } catch (Exception) { return 0; }
            }
            return double.TryParse(SafeStr(obj).Trim(), out double value) ? value : 0;
        }

        public static float ToFloat(object obj)
        {
            return (float)ToDouble(obj);
        }

        /// <summary>
        /// Table-driven CRC-32 (reflected polynomial 0xEDB88320) over the first len bytes of buf,
        /// continuing from crc, with no inversion before or after.
        /// </summary>
        public static uint crc_crc32(uint crc, byte[] buf, uint len)
        {
            for (uint i = 0; i < len; i++)
            {
                crc = Crc32Table[(crc ^ buf[i]) & 0xFF] ^ (crc >> 8);
            }
            return crc;
        }

        private static uint[] CreateCrc32Table()
        {
            var table = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++)
                {
                    c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                }
                table[n] = c;
            }
            return table;
        }
    }
}
