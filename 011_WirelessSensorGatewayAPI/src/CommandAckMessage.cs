/*
 * Represents the two-byte acknowledgement message. One constructor takes a request type directly;
 * the other reads it from a received packet through ParseCommandAck. GetBytes turns the stored
 * value back into bytes with BuildCommandAck.
 */
namespace WirelessSensorGatewayAPI {
    public class CommandAckMessage : GatewayMessage {
        private int m_requestType;

        #region Constructors
        public CommandAckMessage(int requestType) {
            MessageType = eMessageType.CommandAck;
            RequestType = requestType;
        }

        public CommandAckMessage(byte[] packet) {
            MessageType = eMessageType.CommandAck;
            int requestType;
            // If the packet's first byte is not the CommandAck tag, ParseCommandAck returns the
            // NetworkStatus request value (0) instead of throwing.
            ParseCommandAck(packet, out requestType);
            RequestType = requestType;
        }
        #endregion


        #region Properties
        /// <summary>
        /// Gets or sets the type of the request.
        /// </summary>
        /// <value>The type of the request.</value>
        public int RequestType {
            get { return m_requestType; }
            set { m_requestType = value; }
        }

        #endregion

        public override byte[] GetBytes() {
            return BuildCommandAck(RequestType);
        }
    }
}
