using System;

namespace Belvador
{
    /// <summary>
    /// Firmware image being sent to a device through the bootloader commands, one 32 byte sector at a time.
    /// </summary>
    public static class GlobalUpdater
    {
        public const int SECTOR_SIZE = 32;

        public static Int64 ID = 0;                 // device being updated (0: none)
        public static UInt16 CurrentAddress = 0;    // sector number of the sector last handed out
        public static int WritesCompleted = 0;      // sectors the device reported written

        private static byte[] _Image = null;
        private static int _Sector = -1;

        public static void StartUpdater(Int64 id, byte[] image)
        {
            ID = id;
            _Image = image;
            _Sector = -1;
            CurrentAddress = 0;
            WritesCompleted = 0;
        }

        /// <summary>
        /// Moves on to the next sector of the image; null when the image is done.
        /// </summary>
        public static byte[] NextSector()
        {
            if (_Image == null)
                return null;

            _Sector++;
            return GetCurrnetSector();
        }

        /// <summary>
        /// The sector last handed out (sent again after a failed write); null when the image is done.
        /// </summary>
        public static byte[] GetCurrnetSector()
        {
            if (_Image == null || _Sector < 0 || _Sector * SECTOR_SIZE >= _Image.Length)
                return null;

            byte[] sector = new byte[SECTOR_SIZE];
            for (int i = 0; i < SECTOR_SIZE; i++)
                sector[i] = 0xFF;
            Array.Copy(_Image, _Sector * SECTOR_SIZE, sector, 0, Math.Min(SECTOR_SIZE, _Image.Length - _Sector * SECTOR_SIZE));

            CurrentAddress = (UInt16)_Sector;
            return sector;
        }

        public static void EndUpdater(String result)
        {
            RendaDex.WriteInfoToLog(null, String.Format("Firmware update of {0}: {1} ({2} sectors written)", ID, result, WritesCompleted));

            ID = 0;
            _Image = null;
            _Sector = -1;
        }
    }
}
