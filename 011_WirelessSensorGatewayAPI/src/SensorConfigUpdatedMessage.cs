/*
 * Carries a sensor ID and a success flag for a sensor configuration update. The values come either
 * from the caller or from a received packet through ParseSensorConfigUpdated. GetBytes writes them
 * back out in the 6-byte layout of BuildSensorConfigUpdated.
 */
namespace WirelessSensorGatewayAPI {
    public class SensorConfigUpdatedMessage : GatewayMessage {
        private long m_sensorID;
        private bool m_success;

        #region Constructors
        public SensorConfigUpdatedMessage(long sensorID, bool success) {
            MessageType = eMessageType.SensorConfigUpdated;
            SensorID = sensorID;
            Success = success;
        }

        public SensorConfigUpdatedMessage(byte[] packet) {
            long sensorID;
            bool success;
            // A mismatched tag gives ID 0 and false rather than an exception.
            ParseSensorConfigUpdated(packet, out sensorID, out success);
            MessageType = eMessageType.SensorConfigUpdated;
            SensorID = sensorID;
            Success = success;
        }
        #endregion


        #region Properties
        public long SensorID {
            get { return m_sensorID; }
            set { m_sensorID = value; }
        }

        public bool Success {
            get { return m_success; }
            set { m_success = value; }
        }
        #endregion

        /// <summary>
        /// Only the low 32 bits of SensorID survive encoding.
        /// </summary>
        public override byte[] GetBytes() {
            return BuildSensorConfigUpdated(SensorID, Success);
        }
    }
}
