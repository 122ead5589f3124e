/*
 * Defines the message type tags and the shared binary codec for gateway messages. Every message
 * starts with a one-byte type tag. The Build helpers lay out fixed fields after it, using
 * BitConverter (platform byte order) for multi-byte integers, and the Parse helpers read the same
 * offsets back. A receive path calls NextPacket to cut one message off the front of a buffer, then
 * passes it to ParseGatewayPacket, which chooses the subclass by tag; each subclass constructor
 * then calls the matching Parse helper.
 */
using System;
using System.Text;

namespace WirelessSensorGatewayAPI {
    /// <summary>
    /// These values are written as the first byte of every packet and drive both framing in
    /// NextPacket and dispatch in ParseGatewayPacket.
    /// </summary>
    public enum eMessageType { 
        CommandAck     = 0x00,
        DataMessage    = 0x01,
        NetworkStatus  = 0x02,
        SensorConfigUpdated = 0x03,
        SensorCommandResponse =0x04,
        SensorJoined    = 0x05
    }

    public abstract class GatewayMessage {
        private eMessageType sMsgType;

        #region Abstract Methods
        public abstract byte[] GetBytes();
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the type of the message.
        /// </summary>
        /// <value>The type of the message.</value>
        public eMessageType MessageType {
            get { return sMsgType; }
            // The setter is internal, so only code in this assembly, such as each subclass
            // constructor, can fix the tag.
            internal set { sMsgType = value; }
        }


        #endregion
        
        #region Helper methods used to build the message byte array
        /// <summary>
        /// Layout is [0] = tag and [1] = request type, and the request type is truncated to its low
        /// byte.
        /// </summary>
        public static byte[] BuildCommandAck(int requestType) {
            byte[] ret = new byte[2];

            ret[0] = (byte)eMessageType.CommandAck;
            ret[1] = (byte)requestType;

            return ret;
        }

        /// <summary>
        /// Layout: tag, 4-byte sensor ID at 1, 4-byte seconds since the fixed UTC epoch at 5,
        /// status at 9, payload length at 10, payload from 11. For example, a 3-byte payload gives
        /// a 14-byte array. Convert.ToUInt32 rounds the seconds and throws OverflowException for a
        /// time before the epoch.
        /// </summary>
        public static byte[] BuildDataMessage(long sensorID, DateTime utcTime, int status, byte[] sensorData) {
            byte[] ret = new byte[11 + sensorData.Length];

            ret[0] = (byte)eMessageType.DataMessage;
            Array.Copy(BitConverter.GetBytes((UInt32)sensorID), 0, ret, 1, 4);
            Array.Copy(BitConverter.GetBytes(Convert.ToUInt32(utcTime.Subtract(new DateTime(2010, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds)), 0, ret, 5, 4);
            ret[9] = (byte)status;
            ret[10] = (byte)sensorData.Length;
            Array.Copy(sensorData, 0, ret, 11, sensorData.Length);

            return ret;
        }

        /// <summary>
        /// Builds a request rather than a message: byte 0 is an eRequestType value (NetworkStatus,
        /// 0), followed by the current time as 4-byte seconds since the same epoch, for 5 bytes in
        /// total.
        /// </summary>
        public static byte[] BuildNetworkStatusRequest() {
            byte[] ret = new byte[5];

            ret[0] = (byte)eRequestType.NetworkStatus;
            Array.Copy(BitConverter.GetBytes(Convert.ToUInt32(DateTime.UtcNow.Subtract(new DateTime(2010, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds)), 0, ret, 1, 4);

            return ret;
        }

        /// <summary>
        /// Layout: tag, 4-byte gateway ID at 1, channel byte at 5, active flag (1 or 0) at 6, and
        /// 2-byte device count at 7, for 9 bytes.
        /// </summary>
        public static byte[] BuildNetworkStatus(long gatewayID, int channel, bool gatewayActive, int deviceCount) {
            byte[] ret = new byte[9];

            ret[0] = (byte)eMessageType.NetworkStatus;
            Array.Copy(BitConverter.GetBytes((UInt32)gatewayID), 0, ret, 1, 4);
            ret[5] = (byte)channel;
            ret[6] = (byte)((gatewayActive) ? 0x01 : 0x00);
            Array.Copy(BitConverter.GetBytes((UInt16)deviceCount), 0, ret, 7, 2);

            return ret;
        }

        /// <summary>
        /// Layout: tag, 4-byte sensor ID at 1, and success flag at 5, for 6 bytes.
        /// BuildSensorJoined uses the same shape with a different tag.
        /// </summary>
        public static byte[] BuildSensorConfigUpdated(long sensorID, bool success) {
            byte[] ret = new byte[6];

            ret[0] = (byte)eMessageType.SensorConfigUpdated;
            Array.Copy(BitConverter.GetBytes((UInt32)sensorID), 0, ret, 1, 4);
            ret[5] = (byte)((success) ? 0x01 : 0x00);

            return ret;
        }

        /// <summary>
        /// Same shape as the config-updated layout with a command byte added at 5, which moves the
        /// success flag to 6, for 7 bytes.
        /// </summary>
        public static byte[] BuildSensorCommandResponse(long sensorID, int command, bool success) {
            byte[] ret = new byte[7];

            ret[0] = (byte)eMessageType.SensorCommandResponse;
            Array.Copy(BitConverter.GetBytes((UInt32)sensorID), 0, ret, 1, 4);
            ret[5] = (byte)command;
            ret[6] = (byte)((success) ? 0x01 : 0x00);

            return ret;
        }

        public static byte[] BuildSensorJoined(long sensorID, bool success) {
            byte[] ret = new byte[6];

            ret[0] = (byte)eMessageType.SensorJoined;
            Array.Copy(BitConverter.GetBytes((UInt32)sensorID), 0, ret, 1, 4);
            ret[5] = (byte)((success) ? 0x01 : 0x00);

            return ret;
        }
        #endregion

        #region Helper Methods used to Parse incoming byte array packets
        /// <summary>
        /// Cuts one message off the front of a buffer that may hold several back-to-back messages
        /// or only part of one. The message length comes from the tag, and an unknown tag takes the
        /// whole buffer. On success, packet is reassigned to the bytes after the message, or to an
        /// empty array. If the message is incomplete, an empty array is returned and packet is
        /// unchanged, so the caller can append the next read and call again. An empty buffer throws
        /// on packet[0].
        /// </summary>
        public static byte[] NextPacket(ref byte[] packet) {
            int packetLength;
            byte[] ret;
            byte[] remainder;
            int remainderLength;

            switch (packet[0]) {
                case (byte)eMessageType.CommandAck:
                    packetLength = 2;
                    break;
                case (byte)eMessageType.DataMessage:
                    // The payload length is unknown until index 10 arrives, so 11 is used as the
                    // minimum, and a shorter buffer is reported as incomplete below. For example,
                    // if byte 10 is 3, the length is 14.
                    if (packet.Length > 10) {
                        int sensorDataLength = (int)packet[10];
                        packetLength = 11 + sensorDataLength;
                    } else
                        packetLength = 11;
                    break;
                case (byte)eMessageType.NetworkStatus:
                    packetLength = 9;
                    break;
                case (byte)eMessageType.SensorConfigUpdated:
                    packetLength = 6;
                    break;
                case (byte)eMessageType.SensorCommandResponse:
                    packetLength = 7;
                    break;
                case (byte)eMessageType.SensorJoined:
                    packetLength = 6;
                    break;
                default:
                    packetLength = (int)packet.Length;
                    break;
            }
            if (packetLength > packet.Length)
                return new byte[0]; // the rest has not arrived yet: packet is left whole for the next read
            ret = new byte[packetLength];
            remainderLength = packet.Length - packetLength;

            Array.Copy(packet, ret, packetLength);

            if (remainderLength > 0) {
                remainder = new byte[remainderLength];
                Array.Copy(packet, packetLength, remainder, 0, remainderLength);
                packet = remainder;
            } else
                packet = new byte[0];

            return ret;
        }

        /// <summary>
        /// Chooses the subclass constructor from the tag byte, and that constructor decodes the
        /// fields. An unknown tag throws ArgumentOutOfRangeException. The input should be a single
        /// message, such as one returned by NextPacket.
        /// </summary>
        public static GatewayMessage ParseGatewayPacket(byte[] packet) {
            switch ((eMessageType)packet[0]) {
                case eMessageType.CommandAck:
                    return new CommandAckMessage(packet);
                case eMessageType.DataMessage:
                    return new DataMessage(packet);
                case eMessageType.NetworkStatus:
                    return new NetworkStatusMessage(packet);
                case eMessageType.SensorConfigUpdated:
                    return new SensorConfigUpdatedMessage(packet);
                case eMessageType.SensorCommandResponse:
                    return new SensorCommandResponseMessage(packet);
                case eMessageType.SensorJoined:
                    return new SensorJoinedMessage(packet);
                default:
                    throw new ArgumentOutOfRangeException("packet", packet[0], "value not an expected message type");
            }
        }

        /// <summary>
        /// Called by the CommandAckMessage packet constructor. A mismatched tag falls back to the
        /// NetworkStatus request value instead of throwing.
        /// </summary>
        public static void ParseCommandAck(byte[] packet, out int requestType) {
            if (packet[0] != (byte)eMessageType.CommandAck)
                requestType = (int)eRequestType.NetworkStatus;
            else
                requestType = (int)packet[1];
        }

        /// <summary>
        /// A wrong tag yields fallback values (ID 0, DateTime.MinValue, status 0xff, empty payload)
        /// instead of an exception.
        /// </summary>
        public static void ParseDataMessage(byte[] packet, out long sensorID, out DateTime utcTime, out int status, out byte[] sensorData) {
            if (packet[0] != (byte)eMessageType.DataMessage) {
                sensorID = 0;
                utcTime = DateTime.MinValue;
                status = 0xff;
                sensorData = new byte[] { };
            } else {
                sensorID = BitConverter.ToUInt32(packet, 1);
                // Reverses the timestamp encoding by adding the stored seconds to the same fixed
                // UTC epoch that the Build helpers use.
                utcTime = new DateTime(2010, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(Convert.ToDouble(BitConverter.ToUInt32(packet, 5)));
                status = (int)packet[9];
                // The declared payload length is clamped to the bytes actually present, so a
                // truncated packet gives a shorter payload. For example, a declared 5 in a 14-byte
                // packet gives 3.
                int dataLen = Math.Min((int)packet[10], packet.Length - 11);
                sensorData = new byte[dataLen];
                Array.Copy(packet, 11, sensorData, 0, sensorData.Length);
            }
        }

        /// <summary>
        /// Reads the offsets written by BuildNetworkStatus, and any nonzero byte at 6 counts as
        /// active.
        /// </summary>
        public static void ParseNetworkStatus(byte[] packet, out long gatewayID, out int channel, out bool gatewayActive, out int deviceCount) {
            if (packet[0] != (byte)eMessageType.NetworkStatus) {
                gatewayID = 0;
                channel = 0;
                gatewayActive = false;
                deviceCount = 0;
            } else {
                gatewayID = (long)BitConverter.ToUInt32(packet, 1);
                channel = (int)packet[5];
                gatewayActive = ((int)packet[6] > 0) ? true : false;
                deviceCount = (int)BitConverter.ToUInt16(packet, 7);
            }
        }

        public static void ParseSensorConfigUpdated(byte[] packet, out long sensorID, out bool success) {
            if (packet[0] != (byte)eMessageType.SensorConfigUpdated) {
                sensorID = 0;
                success = false;
            } else {
                sensorID = (long)BitConverter.ToUInt32(packet, 1);
                // Only exactly 1 counts as success here, whereas ParseNetworkStatus treats any
                // nonzero byte as active.
                success = packet[5] == (byte)0x01;
            }
        }

        /// <summary>
        /// The fixed-offset reads need all 7 bytes, and a shorter array throws from BitConverter or
        /// the indexer.
        /// </summary>
        public static void ParseSensorCommandResponse(byte[] packet, out long sensorID, out int command, out bool success) {
            if (packet[0] != (byte)eMessageType.SensorCommandResponse) {
                sensorID = 0;
                command = 0;
                success = false;
            } else {
                sensorID = (long)BitConverter.ToUInt32(packet, 1);
                command = packet[5];
                success = packet[6] == (byte)0x01;
            }
        }

        public static void ParseSensorJoined(byte[] packet, out long sensorID, out bool success) {
            if (packet[0] != (byte)eMessageType.SensorJoined) {
                sensorID = 0;
                success = false;
            } else {
                sensorID = (long)BitConverter.ToUInt32(packet, 1);
                success = packet[5] == (byte)0x01;
            }
        }
        #endregion
    }
}
