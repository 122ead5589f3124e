using System;
using System.Security.Cryptography;

namespace Belvador
{
    /// <summary>
    /// AES-128 in counter mode as the gateways use it: the 16-byte counter block starts at the IV
    /// (12 bytes of the gateway's session counter and 4 bytes sent with each packet) and counts up
    /// per block; encrypting and decrypting are the same operation.
    /// </summary>
    public static class GW_Encryption
    {
        public static byte[] Encrypt128(byte[] data, byte[] key, byte[] iv)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Mode = CipherMode.ECB;
                aes.Padding = PaddingMode.None;
                aes.Key = key;
                byte[] counter = (byte[])iv.Clone();
                byte[] block = new byte[16];
                byte[] result = new byte[data.Length];
                using (ICryptoTransform encryptor = aes.CreateEncryptor())
                {
                    for (int offset = 0; offset < data.Length; offset += 16)
                    {
                        encryptor.TransformBlock(counter, 0, 16, block, 0);
                        for (int i = 0; i < 16 && offset + i < data.Length; i++)
                            result[offset + i] = (byte)(data[offset + i] ^ block[i]);
                        for (int i = 15; i >= 0 && ++counter[i] == 0; i--) { }
                    }
                }
                return result;
            }
        }

        public static byte[] Decrypt128(byte[] data, byte[] key, byte[] iv)
        {
            return Encrypt128(data, key, iv);
        }

        /// <summary>A new random 128-bit session key.</summary>
        public static byte[] KeyGenerator()
        {
            return RandomBytes(16);
        }

        /// <summary>A new random counter block (its last 4 bytes are replaced per packet).</summary>
        public static byte[] IVGenerator()
        {
            return RandomBytes(16);
        }

        static byte[] RandomBytes(int count)
        {
            byte[] bytes = new byte[count];
            using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
                rng.GetBytes(bytes);
            return bytes;
        }
    }
}
