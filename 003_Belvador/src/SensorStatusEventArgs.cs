/*
 * Event data with an ID, a 16-bit sensor type and a status code, all set once in the constructor.
 */
using System;

namespace Belvador
{
    public class SensorStatusEventArgs : EventArgs
    {
        private long _ID;
        private ushort _SensorType;
        private int _Status;
        public long ID
        {
            get { return _ID; }
        }
        public ushort SensorType
        {
            get { return _SensorType; }
        }
        public int Status
        {
            get { return _Status; }
        }

        /// <summary>
        /// The parameter SensorType has the same name as the property. Inside the constructor that
        /// name refers to the parameter, which is the value stored in the field.
        /// </summary>
        public SensorStatusEventArgs(long id, ushort SensorType, int status)
        {
            _ID = id;
            _SensorType = SensorType;
            _Status = status;
        }
    }
}
