/*
 * Offers two text transforms. Encrypt and Decrypt use Rijndael in CBC mode with a key derived from
 * a passphrase and produce or accept Base64, while Encrypt5700EPWD and Decrypt5700EPWD apply a
 * fixed 14-byte offset encoding. Each method only round-trips with its partner, and the first pair
 * only with the same passphrase. The offset pair uses ISO-8859-1 so every character maps to
 * exactly one byte and back.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace ProLink.Core.Client
{
    public class EncryptionDecryptions
    {
        /// <summary>
        /// Shared by Encrypt and Decrypt. With this fixed IV and no salt, the same plaintext and
        /// passphrase always give the same Base64 text.
        /// </summary>
        static readonly byte[] initVectorBytes = Encoding.ASCII.GetBytes("tu89geji340t89u2");
        const int keysize = 256;

        public static string Encrypt(string plainText, string passPhrase)
        {
            byte[] plainTextBytes = Encoding.UTF8.GetBytes(plainText);

            using (PasswordDeriveBytes password = new PasswordDeriveBytes(passPhrase, null))
            {
                byte[] keyBytes = password.GetBytes(keysize / 8);
                using (RijndaelManaged symmetricKey = new RijndaelManaged())
                {
                    symmetricKey.Mode = CipherMode.CBC;
                    using (ICryptoTransform encryptor = symmetricKey.CreateEncryptor(keyBytes, initVectorBytes))
                    {
                        using (MemoryStream memoryStream = new MemoryStream())
                        {
                            using (CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                            {
                                cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
                                // FlushFinalBlock writes the padded last block before the buffer
                                // is read. For example, the 5 UTF-8 bytes of "hello" pad to one
                                // 16-byte block, which is 24 Base64 characters.
                                cryptoStream.FlushFinalBlock();
                                return Convert.ToBase64String(memoryStream.ToArray());
                            }
                        }
                    }
                }
            }
        }

        public static string Decrypt(string cipherText, string passPhrase)
        {
            byte[] cipherTextBytes = Convert.FromBase64String(cipherText);
            using (PasswordDeriveBytes password = new PasswordDeriveBytes(passPhrase, null))
            {
                byte[] keyBytes = password.GetBytes(keysize / 8);
                using (RijndaelManaged symmetricKey = new RijndaelManaged())
                {
                    symmetricKey.Mode = CipherMode.CBC;
                    using (ICryptoTransform decryptor = symmetricKey.CreateDecryptor(keyBytes, initVectorBytes))
                    {
                        using (MemoryStream memoryStream = new MemoryStream(cipherTextBytes))
                        {
                            using (CryptoStream cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                            {
                                // Plaintext is never longer than the ciphertext, so this buffer
                                // always fits, and the loop keeps reading because CryptoStream may
                                // return fewer bytes per call. Bad Base64 throws FormatException,
                                // and a wrong passphrase typically fails the padding check with
                                // CryptographicException.
                                byte[] plainTextBytes = new byte[cipherTextBytes.Length];
                                int decryptedByteCount = 0;
                                int bytesRead;
                                while ((bytesRead = cryptoStream.Read(plainTextBytes, decryptedByteCount, plainTextBytes.Length - decryptedByteCount)) > 0)
                                    decryptedByteCount += bytesRead;
                                return Encoding.UTF8.GetString(plainTextBytes, 0, decryptedByteCount);
                            }
                        }
                    }
                }
            }
        }

        public static string Encrypt5700EPWD(string cipherText)
        {
            // Pads to at least 14 characters with trailing spaces but never truncates. Characters
            // past the 14th keep their bytes unchanged, and characters outside ISO-8859-1 become
            // '?'.
            Byte[] bytes = Encoding.GetEncoding("iso-8859-1").GetBytes(String.Format("{0,-14}", string.Format("{0}", cipherText)));

            //Pad the string with null char mand needed for prologix 5700E service port password control
            if (cipherText.Length < 14)
            {
                // The byte right after the text becomes NUL and marks where the decoder cuts,
                // while the rest of the padding stays spaces.
                bytes[cipherText.Length] = Convert.ToByte('\0');
            }
            //"Encrypt(Encode)" by adding the repeating offsets +2, -1, -2, +1 to the first 14 positions
            bytes[0] = bytes[0] += 2;
            // Byte arithmetic wraps: for "ab", the bytes 'a','b',NUL,space become 'c','a',254,'!'.
            bytes[1]--;
            bytes[2] = bytes[2] -= 2;
            bytes[3]++;
            bytes[4] = bytes[4] += 2;
            bytes[5]--;
            bytes[6] = bytes[6] -= 2;
            bytes[7]++;
            bytes[8] = bytes[8] += 2;
            bytes[9]--;
            bytes[10] = bytes[10] -= 2;
            bytes[11]++;
            bytes[12] = bytes[12] += 2;
            bytes[13]--;

            return Encoding.GetEncoding("iso-8859-1").GetString(bytes);
        }

        public static string Decrypt5700EPWD(string cipherText)
        {
            // Input must be at least 14 characters long, or the indexing below throws
            // IndexOutOfRangeException.
            Byte[] bytes = Encoding.GetEncoding("iso-8859-1").GetBytes(cipherText);

            bytes[0] = bytes[0] -= 2;
            bytes[1]++;
            bytes[2] = bytes[2] += 2;
            bytes[3]--;
            bytes[4] = bytes[4] -= 2;
            bytes[5]++;
            bytes[6] = bytes[6] += 2;
            bytes[7]--;
            bytes[8] = bytes[8] -= 2;
            bytes[9]++;
            bytes[10] = bytes[10] += 2;
            bytes[11]--;
            bytes[12] = bytes[12] -= 2;
            bytes[13]++;

            string epwd = Encoding.GetEncoding("iso-8859-1").GetString(bytes);
            //Remove the null padding added for service port password control
            int nullIndex = epwd.IndexOf('\0');
            // Cuts at the first NUL among the first 15 characters, so the "ab" example decodes
            // back to "ab". A 14-character original has no NUL and comes back whole.
            if (nullIndex >= 0 && nullIndex <= 14)
            {
                epwd = epwd.Substring(0, nullIndex);
            }
            return epwd;
        }
    }
}
