/*
 * Represents a reply about a command sent to a sensor: the sensor's ID, the command byte it
 * answers and whether it succeeded. One constructor takes the values directly; the other decodes a
 * received packet through ParseSensorCommandResponse. GetBytes re-encodes through
 * BuildSensorCommandResponse into the 7-byte layout.
 */
namespace WirelessSensorGatewayAPI {
    public class SensorCommandResponseMessage : GatewayMessage {
        private long m_sensorID;
        private int m_command;
        private bool m_success;

        #region Constructors
        public SensorCommandResponseMessage(long sensorID, int command, bool success) {
            MessageType = eMessageType.SensorCommandResponse;
            SensorID = sensorID;
            Command = command;
            Success = success;
        }

        public SensorCommandResponseMessage(byte[] packet) {
            long sensorID;
            int command;
            bool success;
            // A packet with another tag yields ID 0, command 0 and failure, and the object is
            // still created.
            ParseSensorCommandResponse(packet, out sensorID, out command, out success);
            MessageType = eMessageType.SensorCommandResponse;
            SensorID = sensorID;
            Command = command;
            Success = success;
        }
        #endregion


        #region Properties
        public long SensorID {
            get { return m_sensorID; }
            set { m_sensorID = value; }
        }

        /// <summary>
        /// Only the low byte of Command survives encoding, because BuildSensorCommandResponse casts
        /// it to a byte.
        /// </summary>
        public int Command {
            get { return m_command; }
            set { m_command = value; }
        }

        public bool Success {
            get { return m_success; }
            set { m_success = value; }
        }
        #endregion

        public override byte[] GetBytes() {
            return BuildSensorCommandResponse(SensorID, Command, Success);
        }
    }
}
