/*
 * Converts between byte arrays or text and hexadecimal strings; the text conversions use UTF-16
 * little-endian bytes.
 */
using System;
using System.Text;

namespace ProLink.Core.Common
{
    public static class StringExtensions
    {
        /// <summary>
        /// Reads two hex digits per byte, so "0A1F" gives {0x0A, 0x1F}. An odd-length string throws
        /// on the last pair.
        /// </summary>
        public static byte[] ToByteArray(this string hexString)
        {
            var numberChars = hexString.Length;
            var b = new byte[numberChars / 2];
            for (var i = 0; i < numberChars; i += 2)
                b[i / 2] = Convert.ToByte(hexString.Substring(i, 2), 16);
            return b;
        }

        /// <summary>
        /// Dashes are removed first, so ToHexString output decodes back to the same text. A
        /// trailing odd digit is ignored.
        /// </summary>
        public static string HexStringToNormalString(this string hexString)
        {
            var enc = new UnicodeEncoding();
            hexString = hexString.Replace("-", "");
            var num = new byte[(hexString.Length) / 2];
            for (var i = 0; i < num.Length; i++)
                num[i] = Convert.ToByte(hexString.Substring(i * 2, 2), 16);
            return enc.GetString(num);
        }

        /// <summary>
        /// Each character gives two bytes, so "A" becomes 41-00. A different separator replaces the
        /// dashes, and null input returns null.
        /// </summary>
        public static string ToHexString(this string convertingString, string separator = "-")
        {
            var enc = new UnicodeEncoding();
            string hex = null;

            if (convertingString != null)
            {
                hex = BitConverter.ToString(enc.GetBytes(convertingString));
                if (separator != "-")
                    hex = hex.Replace("-", separator);
            }
            return hex;
        }
    }
}
