using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace CYVENIA.Communication
{
    /// <summary>
    /// Checksums and byte helpers shared by the links.
    /// </summary>
    internal static class Custom
    {
        /// <summary>
        /// CRC-8/SMBUS: polynomial 0x07, initial value 0, no reflection, no final XOR.
        /// </summary>
        public static int CRC08(byte[] data)
        {
            return CRC08(data, data.Length);
        }

        public static int CRC08(byte[] data, int count)
        {
            int crc = 0;
            for (int i = 0; i < count; i++)
            {
                crc ^= data[i];
                for (int bit = 0; bit < 8; bit++)
                    crc = (crc & 0x80) != 0 ? ((crc << 1) ^ 0x07) & 0xFF : (crc << 1) & 0xFF;
            }
            return crc;
        }

        /// <summary>
        /// The alternative 8-bit check that older blocks send: the byte sum modulo 256.
        /// </summary>
        public static int CRC08Wrong(byte[] data, int offset, int count)
        {
            int sum = 0;
            for (int i = offset; i < offset + count; i++)
                sum += data[i];
            return sum & 0xFF;
        }

        /// <summary>
        /// CRC-16/MODBUS: reflected polynomial 0xA001, initial value 0xFFFF, no final XOR.
        /// </summary>
        public static int CRC16(byte[] data)
        {
            return CRC16(data, 0, data.Length);
        }

        public static int CRC16(byte[] data, int count)
        {
            return CRC16(data, 0, count);
        }

        public static int CRC16(byte[] data, int offset, int count)
        {
            int crc = 0xFFFF;
            for (int i = offset; i < offset + count; i++)
            {
                crc ^= data[i];
                for (int bit = 0; bit < 8; bit++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xA001 : crc >> 1;
            }
            return crc;
        }

        /// <summary>
        /// Orders port names by their prefix, then by their trailing number as a number, so COM2
        /// comes before COM10.
        /// </summary>
        public static int ComparePortNames(string x, string y)
        {
            var mx = Regex.Match(x, @"^(.*?)(\d*)$");
            var my = Regex.Match(y, @"^(.*?)(\d*)$");
            int result = string.CompareOrdinal(mx.Groups[1].Value, my.Groups[1].Value);
            if (result != 0) return result;
            long nx, ny;
            long.TryParse(mx.Groups[2].Value, out nx);
            long.TryParse(my.Groups[2].Value, out ny);
            return nx.CompareTo(ny);
        }

        /// <summary>
        /// Appends a line to the log file; a log that cannot be written is skipped.
        /// </summary>
        public static void WriteLog(string file, string text)
        {
            try
            {
                File.AppendAllText(file, text + Environment.NewLine);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Drops the first n bytes.
        /// </summary>
        public static void Truncate(ref byte[] data, int n)
        {
            data = data.Skip(n).ToArray();
        }

        public static byte[] Concat(params byte[][] arrays)
        {
            return arrays.SelectMany(a => a).ToArray();
        }
    }
}
