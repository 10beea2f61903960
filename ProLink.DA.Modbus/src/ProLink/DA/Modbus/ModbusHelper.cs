using System;

namespace ProLink.DA.Modbus
{
    /// <summary>
    /// Checksums and conversions between binary (RTU) frames and their hex text (ASCII) form.
    /// </summary>
    public static class ModbusHelper
    {
        /// <summary>
        /// The RTU CRC-16 (polynomial 0xA001, start 0xFFFF) of count bytes from offset. The low
        /// byte of the CRC, which goes first on the line, is returned in the high byte, so callers
        /// write the value high byte first and read it back with ConvertRtuToInt.
        /// </summary>
        public static int ModbusComputeRTUCRC(byte[] buffer, int offset, int count)
        {
            int crc = 0xFFFF;
            for (int i = offset; i < offset + count; i++)
            {
                crc ^= buffer[i];
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 0x0001) != 0 ? (crc >> 1) ^ 0xA001 : crc >> 1;
                }
            }
            return ((crc & 0xFF) << 8) | (crc >> 8);
        }

        /// <summary>
        /// The ASCII LRC over count hex characters from offset: the two's complement of the sum of
        /// the bytes those character pairs stand for.
        /// </summary>
        public static int ModbusComputeASCIILRC(byte[] buffer, int offset, int count)
        {
            int sum = 0;
            for (int i = offset; i + 1 < offset + count; i += 2)
            {
                sum += ConvertASCIIToByte(buffer, i, 2);
            }
            return (-sum) & 0xFF;
        }

        /// <summary>
        /// The byte that count (1 or 2) hex characters from offset stand for, e.g. "1F" gives 0x1F.
        /// </summary>
        public static byte ConvertASCIIToByte(byte[] buffer, int offset, int count)
        {
            return (byte)ConvertHexToInt(buffer, offset, count);
        }

        /// <summary>
        /// Hex text to binary: count characters from offset give count / 2 bytes.
        /// </summary>
        public static byte[] ConvertAsciiToRtu(byte[] buffer, int offset, int count)
        {
            byte[] result = new byte[count / 2];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = ConvertASCIIToByte(buffer, offset + 2 * i, 2);
            }
            return result;
        }

        /// <summary>
        /// Binary to upper-case hex text: count bytes from offset give 2 * count characters.
        /// </summary>
        public static byte[] ConvertRtuToAscii(byte[] buffer, int offset, int count)
        {
            const string digits = "0123456789ABCDEF";
            byte[] result = new byte[count * 2];
            for (int i = 0; i < count; i++)
            {
                result[2 * i] = (byte)digits[buffer[offset + i] >> 4];
                result[2 * i + 1] = (byte)digits[buffer[offset + i] & 0x0F];
            }
            return result;
        }

        /// <summary>
        /// The big-endian value of count bytes from offset, e.g. { 0x01, 0x02 } gives 0x0102.
        /// </summary>
        public static int ConvertRtuToInt(byte[] buffer, int offset, int count)
        {
            int value = 0;
            for (int i = offset; i < offset + count; i++)
            {
                value = (value << 8) | buffer[i];
            }
            return value;
        }

        private static int ConvertHexToInt(byte[] buffer, int offset, int count)
        {
            int value = 0;
            for (int i = offset; i < offset + count; i++)
            {
                char c = (char)buffer[i];
                int digit = Uri.IsHexDigit(c) ? Uri.FromHex(c) : throw new FormatException("Not a hex digit: " + c);
                value = (value << 4) | digit;
            }
            return value;
        }
    }
}
