namespace WirelessSensorGatewayAPI {
    public class NetworkStatusMessage : GatewayMessage {
        private long m_gatewayID;
        private int m_channel;
        private bool m_activeGateway;
        private int m_deviceCount;

        #region Constructors
        public NetworkStatusMessage(long gatewayID, int channel, bool active, int deviceCount) {
            MessageType = eMessageType.NetworkStatus;
            GatewayID = gatewayID;
            Channel = channel;
            Active = active;
            DeviceCount = deviceCount;
        }

        public NetworkStatusMessage(byte[] packet) {
            long gatewayID;
            int channel;
            bool active;
            int deviceCount;
            ParseNetworkStatus(packet, out gatewayID, out channel, out active, out deviceCount);
            MessageType = eMessageType.NetworkStatus;
            GatewayID = gatewayID;
            Channel = channel;
            Active = active;
            DeviceCount = deviceCount;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the gateway ID.
        /// </summary>
        /// <value>The gateway ID.</value>
        public long GatewayID {
            get { return m_gatewayID; }
            set { m_gatewayID = value; }
        }

        /// <summary>
        /// Gets or sets the channel.
        /// </summary>
        /// <value>The channel.</value>
        public int Channel {
            get { return m_channel; }
            set { m_channel = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="NetworkStatusMessage"/> is active.
        /// </summary>
        /// <value><c>true</c> if active; otherwise, <c>false</c>.</value>
        public bool Active {
            get { return m_activeGateway; }
            set { m_activeGateway = value; }
        }

        /// <summary>
        /// Gets or sets the device count.
        /// </summary>
        /// <value>The device count.</value>
        public int DeviceCount {
            get { return m_deviceCount; }
            set { m_deviceCount = value; }
        }

        #endregion

        public override byte[] GetBytes() {
            return BuildNetworkStatus(GatewayID, Channel, Active, DeviceCount);
        }
    }
}
