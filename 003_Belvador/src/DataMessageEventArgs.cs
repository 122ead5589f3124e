/*
 * Bundles one sensor reading as event data: the sensor and gateway IDs, the voltage, the signal
 * strength and link quality, the state, the raw payload bytes and the message time. The
 * constructor fixes every value, and the class reads them back only through get-only properties.
 */
using System;

namespace Belvador
{
    public class DataMessageEventArgs : EventArgs
    {
        private long _SensorID;
        private double _Voltage;
        private int _SignalStrength;
        private int _LinkQuality;
        private int _State;
        private long _GatewayID;
        /// <summary>
        /// Holds the caller's array itself, because the constructor stores the reference without
        /// copying it. Changes the sender makes afterwards are visible to handlers.
        /// </summary>
        private Byte[] _Data;
        private DateTime _MessageDate;

        public long SensorID
        {
            get { return _SensorID; }
        }

        public Double Voltage
        {
            get { return _Voltage; }
        }

        public int SignalStrength
        {
            get { return _SignalStrength; }
        }

        public int LinkQuality
        {
            get { return _LinkQuality; }
        }

        public int State
        {
            get { return _State; }
        }

        public long GatewayID
        {
            get { return _GatewayID; }
        }

        public Byte[] Data
        {
            get { return _Data; }
        }

        public DateTime MessageDate
        {
            get { return _MessageDate; }
        }

        /// <summary>
        /// The arguments are positional, and several share a type: sensorID and gatewayID are both
        /// long, and signalStrength, linkQuality and state are all int. Passing them in the wrong
        /// order still compiles and gives no error.
        /// </summary>
        public DataMessageEventArgs(long sensorID, double voltage, int signalStrength, int linkQuality, int state, long gatewayID, Byte[] data, DateTime messageDate)
        {
            _SensorID = sensorID;
            _Voltage = voltage;
            _SignalStrength = signalStrength;
            _LinkQuality = linkQuality;
            _State = state;
            _GatewayID = gatewayID;
            _Data = data;
            _MessageDate = messageDate;
        }
    }
}
