/*
 * The encrypt and decrypt paths share CreateAes, so one key string yields the same 32-byte key on
 * both sides, and the IV travels inside the blob, so a caller needs only that string to reverse
 * EncryptData.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace SelviTo.Security
{
    /// <summary>
    /// SHA-256 hashes as lower-case hex, and AES-256 encryption keyed by the SHA-256 of a key string.
    /// An encrypted blob is the random IV followed by the ciphertext.
    /// </summary>
    internal static class Cryptography
    {
        public static string HashString(string value)
        {
            return HashData(Encoding.UTF8.GetBytes(value));
        }

        public static string HashData(byte[] data)
        {
            using (var sha = SHA256.Create())
            {
                // BitConverter yields pairs such as "AB-01"; dropping the dashes and lowering
                // gives 64 hex characters for the 32-byte digest.
                return BitConverter.ToString(sha.ComputeHash(data)).Replace("-", "").ToLowerInvariant();
            }
        }

        public static byte[] EncryptData(string data, string key)
        {
            using (var aes = CreateAes(key))
            using (var output = new MemoryStream())
            {
                // A fresh IV on each call makes two encryptions of the same text differ.
                aes.GenerateIV();
                output.Write(aes.IV, 0, aes.IV.Length);

                // Disposing the CryptoStream writes the final padded block, so ToArray must run
                // only after this block closes.
                using (var crypto = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    var plain = Encoding.UTF8.GetBytes(data);
                    crypto.Write(plain, 0, plain.Length);
                }
                return output.ToArray();
            }
        }

        /// <summary>
        /// Throws CryptographicException when the data was not encrypted with this key.
        /// </summary>
        public static string DecryptData(byte[] data, string key)
        {
            using (var aes = CreateAes(key))
            {
                // AES blocks are 128 bits, so the first 16 bytes are read back as the IV.
                var iv = new byte[aes.BlockSize / 8];
                Buffer.BlockCopy(data, 0, iv, 0, iv.Length);
                aes.IV = iv;

                using (var decryptor = aes.CreateDecryptor())
                {
                    var plain = decryptor.TransformFinalBlock(data, iv.Length, data.Length - iv.Length);
                    return Encoding.UTF8.GetString(plain);
                }
            }
        }

        private static Aes CreateAes(string key)
        {
            var aes = Aes.Create();
            using (var sha = SHA256.Create())
            {
                // SHA-256 always gives 32 bytes, so a key string of any length becomes an AES-256
                // key.
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(key));
            }
            return aes;
        }
    }
}
