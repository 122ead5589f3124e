/*
 * Event data pairing a sensor ID with its parent ID, both fixed by the constructor.
 */
using System;

namespace Belvador
{
    public class ParentMessageEventArgs : EventArgs
    {
        private long _SensorID;
        private long _ParentID;

        public long SensorID
        {
            get { return _SensorID; }
        }

        public long ParentID
        {
            get { return _ParentID; }
        }

        /// <summary>
        /// Both parameters are long, so passing them in reverse order still compiles.
        /// </summary>
        public ParentMessageEventArgs(long sensorID, long parentID)
        {
            _SensorID = sensorID;
            _ParentID = parentID;
        }
    }
}
