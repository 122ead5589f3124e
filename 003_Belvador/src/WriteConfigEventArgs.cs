/*
 * Event data naming the sensor and the configuration section involved in a configuration write.
 * Unlike ReadConfigEventArgs, it carries no data bytes.
 */
using System;

namespace Belvador
{
    public class WriteConfigEventArgs : EventArgs
    {
        private long _SensorID;
        private int _ConfigSection;

        public long SensorID
        {
            get { return _SensorID; }
        }

        public int ConfigSection
        {
            get { return _ConfigSection; }
        }

        public WriteConfigEventArgs(long sensorID, int configSection)
        {
            _SensorID = sensorID;
            _ConfigSection = configSection;
        }
    }
}
