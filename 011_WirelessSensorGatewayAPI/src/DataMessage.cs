/*
 * Holds one sensor reading (a sensor ID, a UTC timestamp, a status value and a payload) and
 * converts it to and from the byte layout defined by the static helpers on GatewayMessage. The
 * packet constructor leaves all decoding to ParseDataMessage, and GetBytes leaves encoding to
 * BuildDataMessage, so the byte offsets are defined in a single place.
 */
using System;

namespace WirelessSensorGatewayAPI {
    public class DataMessage : GatewayMessage {
        private long m_sensorID;
        private DateTime m_utcTime;
        private int m_status;
        private byte[] m_data;


        #region Constructors
        public DataMessage(long sensorID, DateTime utcTime, int status, byte[] data) {
            MessageType = eMessageType.DataMessage;
            SensorID = sensorID;
            UtcTime = utcTime;
            Status = status;
            Data = data;
        }

        public DataMessage(byte[] packet) {
            long sensorID;
            DateTime utcTime;
            int status;
            byte[] data;

            // A packet whose first byte is not the DataMessage tag still produces an object, with
            // ID 0, DateTime.MinValue, status 0xff and an empty payload.
            ParseDataMessage(packet, out sensorID, out utcTime, out status, out data);
            MessageType = eMessageType.DataMessage;
            SensorID = sensorID;
            UtcTime = utcTime;
            Status = status;
            Data = data;
        }
        #endregion


        #region Properties
        /// <summary>
        /// Gets or sets the sensor ID.
        /// </summary>
        /// <value>The sensor ID.</value>
        public long SensorID {
            get { return m_sensorID; }
            set { m_sensorID = value; }
        }

        /// <summary>
        /// Gets or sets the m_utc time.
        /// </summary>
        /// <value>The m_utc time.</value>
        public DateTime UtcTime {
            get { return m_utcTime; }
            set { m_utcTime = value; }
        }

        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        /// <value>The status.</value>
        public int Status {
            get { return m_status; }
            set { m_status = value; }
        }

        /// <summary>
        /// The setter keeps the array reference it is given. GetBytes needs a non-null array
        /// because BuildDataMessage reads its Length.
        /// </summary>
        public byte[] Data {
            get { return m_data; }
            set { m_data = value; }
        }

        #endregion

        /// <summary>
        /// Encoding keeps only the low 32 bits of SensorID, and one byte each for Status and the
        /// payload length.
        /// </summary>
        public override byte[] GetBytes() {
            return BuildDataMessage(SensorID, UtcTime, Status, Data);
        }
    }
}
