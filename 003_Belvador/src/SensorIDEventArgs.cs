/*
 * Event data holding only an ID, set in the constructor and read through SID.
 */
using System;

namespace Belvador
{
    public class SensorIDEventArgs : EventArgs
    {
        private long _SID;
        public long SID
        {
            get { return _SID; }
        }

        public SensorIDEventArgs(long sid)
        {
            _SID = sid;
        }
    }
}
