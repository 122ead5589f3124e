/*
 * Computes an 8-bit CRC with polynomial 0x97, starting value zero and no final XOR, feeding in
 * each byte most-significant bit first.
 */
namespace GatewayService
{
    public static class CRC8
    {
        public static byte ReturnCRC(byte[] p, int len)
        {
            byte crc = 0;

            for (int i = 0; i < len; i++)
                crc = AddStep2CRC(crc, p[i]);
            return crc;
        }

        public static byte AddStep2CRC(byte crc, byte NextByte)
        {
            crc ^= NextByte;
            for (int j = 8; j > 0; j--)
            {
                // Top bit set: shift it out and XOR in the polynomial.
                if ((crc & 0x80) == 0x80)
                    crc = (byte)((crc << 1) ^ 0x97);
                else
                    crc = (byte)(crc << 1);
            }
            return crc;
        }
    }
}
