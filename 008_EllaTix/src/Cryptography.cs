/*
 * Encrypts and decrypts strings with AES under a single key derived by PBKDF2 from constants when
 * the class is first used. Encrypt writes a random IV followed by the ciphertext and
 * Base64-encodes the result, and Decrypt reverses those steps, so the two methods depend on that
 * layout.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace EllaTix
{
    /// <summary>
    /// Reversible encryption of stored strings (passwords): AES with the application's key, a fresh IV in front of each text, Base64.
    /// </summary>
    public static class Cryptography
    {
        /// <summary>
        /// 32 bytes give an AES-256 key. The 1000-iteration derivation runs once per process.
        /// </summary>
        static readonly byte[] Key = new Rfc2898DeriveBytes("EllaTix.Cryptography", Encoding.UTF8.GetBytes("EllaTix.Salt"), 1000).GetBytes(32);

        public static string Encrypt(string value)
        {
            if (value == null)
                return null;

            using (Aes aes = Aes.Create())
            {
                aes.Key = Key;
                // A fresh IV means the same text encrypts differently each time. Writing the IV
                // first lets Decrypt recover it.
                aes.GenerateIV();
                using (MemoryStream ms = new MemoryStream())
                {
                    ms.Write(aes.IV, 0, aes.IV.Length);
                    // Disposing the CryptoStream writes the final padded block, so ToArray must
                    // come after this block closes.
                    using (CryptoStream cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        byte[] data = Encoding.UTF8.GetBytes(value);
                        cs.Write(data, 0, data.Length);
                    }
                    return Convert.ToBase64String(ms.ToArray());
                }
            }
        }

        public static string Decrypt(string value)
        {
            // Null or empty input is returned unchanged. Encrypt("") does not give "": it produces
            // a 16-byte IV plus one padding block, which is 32 bytes or 44 Base64 characters.
            if (string.IsNullOrEmpty(value))
                return value;

            byte[] data = Convert.FromBase64String(value);
            using (Aes aes = Aes.Create())
            {
                // BlockSize is 128 bits, so the IV takes the first 16 bytes.
                byte[] iv = new byte[aes.BlockSize / 8];
                Array.Copy(data, iv, iv.Length);
                aes.Key = Key;
                aes.IV = iv;
                using (MemoryStream ms = new MemoryStream())
                {
                    using (CryptoStream cs = new CryptoStream(ms, aes.CreateDecryptor(), CryptoStreamMode.Write))
                    {
                        // Only the bytes after the IV are ciphertext. Disposing the stream flushes
                        // the last block and strips its padding.
                        cs.Write(data, iv.Length, data.Length - iv.Length);
                    }
                    return Encoding.UTF8.GetString(ms.ToArray());
                }
            }
        }
    }
}
