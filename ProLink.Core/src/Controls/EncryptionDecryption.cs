/*
 * Offers two reversible string transforms. Encrypt and Decrypt use Rijndael in CBC mode with a
 * 256-bit key derived from the passphrase and a fixed IV, and carry the ciphertext as Base64, so a
 * string decrypts only with the passphrase that encrypted it. Encrypt5700EPWD and Decrypt5700EPWD
 * instead shift the first 14 Latin-1 bytes by a repeating +2, -1, -2, +1 pattern and undo it.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace ProLink.Controls
{
    public class EncryptionDecryption
    {
        // This constant is used to determine the keysize of the encryption algorithm in bits.
        // We divide this by 8 within the code below to get the equivalent number of bytes.
        private const int keysize = 256;

        public static string Encrypt(string plainText, string passPhrase)
        {
            // RijndaelManaged defaults to a 128-bit block, so the IV must be 16 bytes; Decrypt
            // builds it from the same string, and the two must match.
            byte[] InitVectorBytes = Encoding.ASCII.GetBytes("IV_PLACEHOLDER16");
            byte[] plainTextBytes = Encoding.UTF8.GetBytes(plainText);

            // With a null salt the key depends only on the passphrase, so Decrypt rebuilds the
            // same 32 bytes.
            using (PasswordDeriveBytes password = new PasswordDeriveBytes(passPhrase, null))
            {
                byte[] keyBytes = password.GetBytes(keysize / 8);
                using (RijndaelManaged symmetricKey = new RijndaelManaged())
                {
                    symmetricKey.Mode = CipherMode.CBC;
                    using (ICryptoTransform encryptor = symmetricKey.CreateEncryptor(keyBytes, InitVectorBytes))
                    {
                        using (MemoryStream memoryStream = new MemoryStream())
                        {
                            using (CryptoStream cryptoStream = new CryptoStream((Stream)memoryStream, encryptor, CryptoStreamMode.Write))
                            {
                                cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
                                // Writes the padded final block; reading the stream before this
                                // would miss it.
                                cryptoStream.FlushFinalBlock();
                                return Convert.ToBase64String(memoryStream.ToArray());
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Malformed Base64 throws FormatException; a wrong passphrase usually fails the padding
        /// check and throws.
        /// </summary>
        public static string Decrypt(string cipherText, string passPhrase)
        {
            byte[] InitVectorBytes = Encoding.ASCII.GetBytes("IV_PLACEHOLDER16");
            byte[] cipherTextBytes = Convert.FromBase64String(cipherText);

            using (PasswordDeriveBytes password = new PasswordDeriveBytes(passPhrase, null))
            {
                byte[] keyBytes = password.GetBytes(keysize / 8);
                using (RijndaelManaged symmetricKey = new RijndaelManaged())
                {
                    symmetricKey.Mode = CipherMode.CBC;
                    using (ICryptoTransform decryptor = symmetricKey.CreateDecryptor(keyBytes, InitVectorBytes))
                    {
                        using (MemoryStream memoryStream = new MemoryStream(cipherTextBytes))
                        {
                            using (CryptoStream cryptoStream = new CryptoStream((Stream)memoryStream, decryptor, CryptoStreamMode.Read))
                            {
                                // Padding keeps the plaintext shorter than the ciphertext, so 32
                                // cipher bytes hold at most 31 plain bytes.
                                byte[] plainTextBytes = new byte[cipherTextBytes.Length];
                                int decryptedByteCount = 0;
                                int bytesRead;
                                // Read may return fewer bytes than asked, so the loop runs until
                                // it returns 0, and only the counted bytes are decoded.
                                while ((bytesRead = cryptoStream.Read(plainTextBytes, decryptedByteCount, plainTextBytes.Length - decryptedByteCount)) > 0)
                                    decryptedByteCount += bytesRead;
                                return Encoding.UTF8.GetString(plainTextBytes, 0, decryptedByteCount);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Pads the input with spaces to 14 characters and marks the end of a shorter input with a
        /// NUL. The first 14 bytes are then shifted, wrapping within 0 to 255, and any characters
        /// past the 14th pass through unchanged. A null input throws at the Length check.
        /// </summary>
        public static string Encrypt5700EPWD(string cipherText)
        {
            string newCipherText;
            byte[] plainTextBytes = Encoding.GetEncoding("iso-8859-1").GetBytes(string.Format("{0,-14}",string.Format("{0}",cipherText)));
            if (cipherText.Length < 14)
                    plainTextBytes[cipherText.Length] = Convert.ToByte('\0');
            // Example: ab becomes a, b, NUL and eleven spaces, and the first three bytes then
            // become 99 (c), 97 (a) and 254, because 0 minus 2 wraps.
            plainTextBytes[0] = (byte)(plainTextBytes[0] + 2);
            plainTextBytes[1] = (byte)(plainTextBytes[1] - 1);
            plainTextBytes[2] = (byte)(plainTextBytes[2] - 2);
            plainTextBytes[3] = (byte)(plainTextBytes[3] + 1);
            plainTextBytes[4] = (byte)(plainTextBytes[4] + 2);
            plainTextBytes[5] = (byte)(plainTextBytes[5] - 1);
            plainTextBytes[6] = (byte)(plainTextBytes[6] - 2);
            plainTextBytes[7] = (byte)(plainTextBytes[7] + 1);
            plainTextBytes[8] = (byte)(plainTextBytes[8] + 2);
            plainTextBytes[9] = (byte)(plainTextBytes[9] - 1);
            plainTextBytes[10] = (byte)(plainTextBytes[10] - 2);
            plainTextBytes[11] = (byte)(plainTextBytes[11] + 1);
            plainTextBytes[12] = (byte)(plainTextBytes[12] + 2);
            plainTextBytes[13] = (byte)(plainTextBytes[13] - 1);
            newCipherText = Encoding.GetEncoding("iso-8859-1").GetString(plainTextBytes);							

			return newCipherText;
        }

        /// <summary>
        /// Applies the opposite shifts to bytes 0 to 13 and cuts at the first NUL, so c, a, 254
        /// come back as ab. The input needs at least 14 characters or the indexing throws, and a
        /// 14-character password has no NUL, so it is returned whole.
        /// </summary>
        public static string Decrypt5700EPWD(string cipherText)
        {
            string newCipherText;
            byte[] plainTextBytes = Encoding.GetEncoding("iso-8859-1").GetBytes(cipherText);
            plainTextBytes[0] = (byte)(plainTextBytes[0] - 2);
            plainTextBytes[1] = (byte)(plainTextBytes[1] + 1);
            plainTextBytes[2] = (byte)(plainTextBytes[2] + 2);
            plainTextBytes[3] = (byte)(plainTextBytes[3] - 1);
            plainTextBytes[4] = (byte)(plainTextBytes[4] - 2);
            plainTextBytes[5] = (byte)(plainTextBytes[5] + 1);
            plainTextBytes[6] = (byte)(plainTextBytes[6] + 2);
            plainTextBytes[7] = (byte)(plainTextBytes[7] - 1);
            plainTextBytes[8] = (byte)(plainTextBytes[8] - 2);
            plainTextBytes[9] = (byte)(plainTextBytes[9] + 1);
            plainTextBytes[10] = (byte)(plainTextBytes[10] + 2);
            plainTextBytes[11] = (byte)(plainTextBytes[11] - 1);
            plainTextBytes[12] = (byte)(plainTextBytes[12] - 2);
            plainTextBytes[13] = (byte)(plainTextBytes[13] + 1);
            newCipherText = Encoding.GetEncoding("iso-8859-1").GetString(plainTextBytes);
            //drop out trailing 00 from encrypted passwords <15 characters
            if (newCipherText.IndexOf('\0') >= 0 && newCipherText.IndexOf('\0') <= 14)
                newCipherText = newCipherText.Substring(0, newCipherText.IndexOf('\0'));                

			return newCipherText;
        }
    }
}
