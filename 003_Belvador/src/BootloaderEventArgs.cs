/*
 * Packages a bootloader report as event data: an ID, a command, a sector and a status. The
 * constructor sets all four values once, and the class offers only read access afterwards.
 */
using System;
using System.Management;

namespace Belvador
{
    public class BootloaderEventArgs : EventArgs
    {
        private long _SID;
        private ushort _Command;
        private ushort _Sector;
        private int _Status;
        public long SID
        {
            get { return _SID; }
        }
        public ushort Command
        {
            get { return _Command; }
        }
        public ushort Sector
        {
            get { return _Sector; }
        }
        public int Status
        {
            get { return _Status; }
        }

        /// <summary>
        /// Command and sector take 16-bit unsigned values from 0 to 65535. Status is a plain int
        /// with no range check.
        /// </summary>
        public BootloaderEventArgs(long sid, ushort cmd, ushort sector, int status)
        {
            _SID = sid;
            _Command = cmd;
            _Sector = sector;
            _Status = status;
        }
    }
}
