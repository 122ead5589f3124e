/*
 * Computes an 8-bit checksum over a byte buffer, starting from 0 and passing each byte in order
 * through AddStep2CRC.
 */
namespace Belvador
{
    public static class CRC8
    {
        /// <summary>
        /// Only the first len bytes are read. A len larger than p.Length throws, and a len of zero
        /// or less returns 0. For the single byte 0x01 the result is 0x97.
        /// </summary>
        public static byte ReturnCRC(byte[] p, int len)
        {
            byte rtnValue = 0;
            for (int i = 0; i < len; i++)
                rtnValue = AddStep2CRC(rtnValue, p[i]);

            return rtnValue;
        }

        public static byte AddStep2CRC(byte crc, byte NextByte)
        {
            crc ^= NextByte;
            // The eight shifts work from the most significant bit first. For example, 0x01 reaches
            // 0x80 after seven shifts, and the eighth shifts out the top bit and XORs in 0x97.
            for (int i = 8; i > 0; --i)
            {
                if ((crc & 0x80) == 0x80)
                    crc = (byte)((crc << 1) ^ 0x97);
                else
                    crc <<= 1;
            }
            return crc;
        }
    }
}
