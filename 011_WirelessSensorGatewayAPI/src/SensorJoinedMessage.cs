/*
 * Reports whether a sensor joined by pairing its ID with a success flag. The packet constructor
 * decodes through ParseSensorJoined, and GetBytes encodes through BuildSensorJoined. The layout
 * matches the config-updated message except for the tag byte.
 */
namespace WirelessSensorGatewayAPI {
    public class SensorJoinedMessage : GatewayMessage {
        private long m_sensorID;
        private bool m_success;

        #region Constructors
        public SensorJoinedMessage(long sensorID, bool success) {
            MessageType = eMessageType.SensorJoined;
            SensorID = sensorID;
            Success = success;
        }

        public SensorJoinedMessage(byte[] packet) {
            long sensorID;
            bool success;
            // On a mismatched tag the parser returns ID 0 and false, and the object is still
            // created.
            ParseSensorJoined(packet, out sensorID, out success);
            MessageType = eMessageType.SensorJoined;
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

        public override byte[] GetBytes() {
            return BuildSensorJoined(SensorID, Success);
        }
    }
}
