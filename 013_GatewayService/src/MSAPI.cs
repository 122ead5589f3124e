/*
 * Wraps one serial mesh frame laid out as start delimiter, length byte, options byte, command
 * byte, payload and a trailing CRC, where the length counts options, command and payload. A
 * received frame is copied in after a bounds check. An outgoing frame is built from a command plus
 * payload and sealed with a CRC over options through payload, computed with CRC8.AddStep2CRC.
 * Properties and predicates read straight from the frame array, and the command offset moves when
 * the encryption option bit is set. ToString turns known response and data commands into readable
 * log text and returns an empty string for the rest.
 */
using System;
using System.Data;

namespace GatewayService
{
    #region Communication API
    
    public class MSAPI // Mesh Serial API
    {
        //Control Characters
        public const byte START_FRAME_DELIMINATOR = 0xC5;

        //Options
        public const byte OPTIONS_NONE = 0x00;
        /// <summary>
        /// Option bits are tested separately with masks, so several can be set in one options byte.
        /// </summary>
        public const byte OPTIONS_ENCRYPTION = 0x01;
        public const byte OPTIONS_URGENT = 0x02;
        public const byte OPTIONS_SENSOR_WAITING = 0x04;
  
        //Command IDs
        public const byte CMD_FORM_NETWORK_REQUEST = 0x20;
        public const byte CMD_UPDATE_NETWORK_STATE = 0x21;
        public const byte CMD_REGISTER_SENSOR_REQUEST = 0x22;
        public const byte CMD_NETWORK_STATUS_MESSAGE = 0x23;
        public const byte CMD_MESSAGE_QUEUED_NOTIFY = 0x24;
        public const byte CMD_SENSOR_STATUS_INTICATOR = 0x25;
		public const byte CMD_REGISTERED_SENSOR_REQUEST = 0x26;
		public const byte CMD_REGISTERED_SENSOR_RESPONSE = 0x27;
        /// <summary>
        /// These three requests are matched to their responses, each one above its request, by
        /// isAck2Command.
        /// </summary>
        public const byte CMD_READ_DATASECTOR_REQUEST = 0x70;
        public const byte CMD_READ_DATASECTOR_RESPONSE = 0x71;
        public const byte CMD_WRITE_DATASECTOR_REQUEST = 0x72;
        public const byte CMD_WRITE_DATASECTOR_RESPONSE = 0x73;
        public const byte CMD_APPCMD_REQUEST = 0x74;
        public const byte CMD_APPCMD_RESPONSE = 0x75;

        /// <summary>
        /// Printed by ToString as two 32-bit addresses joined by an arrow.
        /// </summary>
        public const byte CMD_PARENT_MSG = 0x52;
        public const byte CMD_DATA_MESSAGE = 0x55;
		/// <summary>
		/// Variant of the data message whose fields start four bytes later; ToString decodes both.
		/// </summary>
		public const byte CMD_DATA_MESSAGE_DL = 0x56;

        /// <summary>
        /// Only the response is decoded by ToString, and neither ID is paired in isAck2Command.
        /// </summary>
        public const byte CMD_BOOTLOADER_REQUEST = 0xD4;
        public const byte CMD_BOOTLOADER_RESPONSE = 0xD5;

        //Variables
        private DateTime _MessageDate = DateTime.UtcNow;
        /// <summary>
        /// Int64.MinValue marks a gateway ID that has not been assigned through GatewayID.
        /// </summary>
        private long _GatewayID = Int64.MinValue;
        /// <summary>
        /// Raw frame bytes; every property reads and writes this array directly, with no cached
        /// fields.
        /// </summary>
        public byte[] frame;

        // public constructor
        public MSAPI(byte[] formatted_frame)  // receiving message
        {
            // A frame needs at least delimiter, length, options, command and CRC (five bytes),
            // plus enough bytes for the CRC at index Length + 2 to exist; a length byte of 4 needs
            // seven bytes.
            if (formatted_frame == null) throw new Exception();
            if (formatted_frame.Length < 5) throw new Exception();
            if (formatted_frame.Length < formatted_frame[1] + 3) throw new Exception();

            // The caller's array is copied, so later changes to it do not reach this message.
            frame = new byte[formatted_frame.Length];
            Array.Copy(formatted_frame, frame, frame.Length);
        }

        /// <summary>
        /// Builds an outgoing frame from a command byte followed by its payload; an options byte
        /// with the encryption bit set is refused with an exception.
        /// </summary>
        public MSAPI(byte[] cmdNdata, byte options) // transmitting message
        {
            if (cmdNdata == null) throw new Exception();
            if (cmdNdata.Length == 0) throw new Exception();

            if ((options & OPTIONS_ENCRYPTION) == OPTIONS_NONE)
            {
                // Example: a 3-byte cmdNdata gives a 7-byte frame with length byte 4, options at
                // index 2, command at 3, payload at 4 and 5, and CRC at 6.
                frame = new byte[cmdNdata.Length + 4];
                frame[0] = START_FRAME_DELIMINATOR;
                frame[1] = (byte)(cmdNdata.Length + 1); // length of [command][payload][options
                frame[2] = options;
                Array.Copy(cmdNdata, 0, frame, 3, cmdNdata.Length); // add data to message frame
                // Must run after frame[1] is set, because both the CRC position and the range it
                // covers are taken from it.
                FrameCRC = CalcFrameCRC(); 
            }
            else
            {
                throw new Exception();
            }
        }

        public DateTime MessageDate
        {
            get
            {
                return _MessageDate;
            }
            set
            {
                _MessageDate = value;
            }
        }

        public long GatewayID
        {
            get
            {
                return _GatewayID;
            }
            set
            {
                _GatewayID = value;
            }
        }

        /// <summary>
        /// Length byte as stored: options plus command plus payload, not the whole frame. Setting
        /// it moves where FrameCRC reads and writes.
        /// </summary>
        public byte Length
        {
            get { return frame[1]; }
            set { frame[1] = value; }
        }

        public byte DataLength
        {
            get
            {
                int Len = Length;
                // Subtracts the options and command bytes, or ten bytes when the encryption bit is
                // set, to leave the payload size; a length smaller than that wraps around in the
                // byte cast.
                Len -= ((Options & OPTIONS_ENCRYPTION) == OPTIONS_NONE)?2:10;
                return (byte)Len;
            }
        }

        public byte Options
        {
            get { return frame[2]; }
        }

        public bool IsSensorWaiting
        {
            get
            {
                return ((Options & OPTIONS_SENSOR_WAITING) != OPTIONS_NONE);
            }
        }

        /// <summary>
        /// Plain frames have the command right after the options byte; with the encryption bit set
        /// it sits at index 10. All ToString offsets are relative to this index.
        /// </summary>
        public int CommandIndex
        {
            get {
                return ((Options & OPTIONS_ENCRYPTION) == OPTIONS_NONE) ? 3 : 10;
            }
        }

        public byte Command
        {
            get 
            {
                return frame[CommandIndex];
            }
        }

        /// <summary>
        /// Last byte of the frame, directly after the Length bytes that start at index 2.
        /// </summary>
        public byte FrameCRC
        {
            get
            {
                return frame[Length + 2];
            }
            set
            {
                frame[Length + 2] = value;
            }
        }

        /// <summary>
        /// Runs over Length bytes from index 2, covering options, command and payload but not the
        /// delimiter or length byte; this is the value the transmit constructor stores in FrameCRC.
        /// </summary>
        public byte CalcFrameCRC()
        {
            byte CRC = 0;
            for (int i = 2; i < frame[1] + 2; i++)
                CRC = CRC8.AddStep2CRC(CRC, frame[i]);
            return CRC;
        }

        /// <summary>
        /// True for network-level commands 0x20 to 0x26, which ExtractCMDAddress treats as having
        /// no device address; 0x27 is not included.
        /// </summary>
        public bool isAPNCommand()
        {
            switch (Command)
            {
                case CMD_FORM_NETWORK_REQUEST:
                case CMD_UPDATE_NETWORK_STATE:
                case CMD_REGISTER_SENSOR_REQUEST:
                case CMD_NETWORK_STATUS_MESSAGE:
                case CMD_MESSAGE_QUEUED_NOTIFY:
                case CMD_SENSOR_STATUS_INTICATOR:
				case CMD_REGISTERED_SENSOR_REQUEST:
					return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Called on a received message with the request it may answer. Returns true only when this
        /// is a read, write or application-command response and the other message carries the
        /// matching request ID.
        /// </summary>
        public bool isAck2Command(MSAPI cmdmsg)
        {
            switch (Command)
            {
                case CMD_READ_DATASECTOR_RESPONSE:
                    if (cmdmsg.Command == CMD_READ_DATASECTOR_REQUEST) return true;
                    else return false;
                case CMD_WRITE_DATASECTOR_RESPONSE:
                    if (cmdmsg.Command == CMD_WRITE_DATASECTOR_REQUEST) return true;
                    else return false;
                case CMD_APPCMD_RESPONSE:
                    if (cmdmsg.Command == CMD_APPCMD_REQUEST) return true;
                    else return false;
                default:
                    return false;
            }
        }

        public bool isQueuedNotificationResponse()
        {
            // The status byte sits seven bytes past the command, after a 4-byte device address and
            // two more bytes; 2 is the status that ToString reports as a handled queued message
            // notification.
            if ((Command == CMD_SENSOR_STATUS_INTICATOR) && (frame[CommandIndex + 7] == 0x02))
                return true;
            return false;
        }

        public bool isUndelivered()
        {
            // Status 4 is the code that ToString reports as message not delivered.
            if ((Command == CMD_SENSOR_STATUS_INTICATOR) && (frame[CommandIndex + 7] == 0x04))
                return true;
            return false;
        }

        public bool isUrgent()
        {
            // Reads the options byte directly, the same byte that Options returns.
            return ((frame[2] & MSAPI.OPTIONS_URGENT) == MSAPI.OPTIONS_URGENT);
        }
 
        /// <summary>
        /// The device address is the 32-bit value right after the command, read in BitConverter's
        /// host byte order; network-level commands return 0 instead.
        /// </summary>
        public UInt32 ExtractCMDAddress()
        {
            if (isAPNCommand())
                return 0;
            else
                return BitConverter.ToUInt32(frame, CommandIndex + 1);
        }

        public string NetworkStateDecode(int State)
        {
            string retVal = String.Empty;

            // Labels come back wrapped in double quotes, and any state other than 0, 1 or 2 gets
            // the unknown label.
            if (State == 0)
                retVal += "\"RESET/IDLE\"";
            else if (State == 1)
                retVal += "\"ACTIVE/RESUME\"";
            else if (State == 2)
                retVal += "\"FACTORY/FULLFILLMENT\"";
            else
                retVal += "\"!!!UNKNOWN STATE!!!\"";
            return retVal;
        }

        /// <summary>
        /// Formats the bytes from idx up to but not including end as two uppercase hex digits plus
        /// a space each, after a single 0x prefix: bytes 0x0A and 0xFF give "0x0A FF ".
        /// </summary>
        public string HexPrint(int idx, int end)
        {
            string retVal = "0x";
            while (idx < end)
            {
                // Dividing by 16 and taking the remainder give the high and low nibble, each
                // printed as one digit.
                retVal += (frame[idx] / 16).ToString("X1") + (frame[idx] % 16).ToString("X1") + " ";
                idx++;
            }
            return retVal;
        }

        public override string ToString()
        {
            string str = string.Empty;
            int Mode;
            Int64 devID;
            int Channel, NetID;
            Int64 GatewayID;
            int Volts, Volts2;
            double Voltage;
            int SensorType;
            int STS;
            int Devcnt;
            byte[] SensorData;

            // Offsets below count from CommandIndex, and most device addresses are the 32-bit
            // value at +1.
            switch (Command)
            {
                case CMD_NETWORK_STATUS_MESSAGE:
                    // The low nibble of the byte ten past the command is the status: 1 means a new
                    // network is being formed, 0 means the fields are valid, and anything else is
                    // printed as an error code.
                    if ((frame[CommandIndex + 10] & 0xf) == 1)
                    {
                        str = "Network Status: No network found, forming new network";
                    }
                    else
                    {
                        Mode = Convert.ToInt32(frame[CommandIndex + 9]);

                        // Layout after the command: gateway ID (4 bytes), device count (2),
                        // channel, network ID, mode.
                        GatewayID = BitConverter.ToUInt32(frame, CommandIndex + 1);
                        Channel = (int)frame[CommandIndex + 7];
                        NetID = (int)frame[CommandIndex + 8];
                        Devcnt = (int)BitConverter.ToUInt16(frame, CommandIndex + 5);

                        str += "Network Status: ";
                        if ((frame[CommandIndex + 10] & 0xf) == 0)
                        {
                            str += "GatewayID: " + GatewayID.ToString();
                            str += ", Network_Device_Count: " + Devcnt;
                            str += ", Channel: " + Channel.ToString();
                            str += ", NetID: " + NetID.ToString();
                            str += ", MODE: " + NetworkStateDecode(Mode);
                        }
                        else
                        {
                            str += "ERROR [" + frame[CommandIndex + 10].ToString() + "]";
                        }
                    }
                    break;
                case CMD_SENSOR_STATUS_INTICATOR:
                    str += "Status Indication: ";
                    str += "Device: " + BitConverter.ToUInt32(frame, CommandIndex + 1);
                    // Codes 0 to 4 match the checks in isQueuedNotificationResponse and
                    // isUndelivered; any other code leaves just the device in the text.
                    if (frame[CommandIndex + 7] == 0)
                        str += " has joined network";
                    else if (frame[CommandIndex + 7] == 1)
                        str += " has failed to join network";
                    else if (frame[CommandIndex + 7] == 2)
                        str += " has handled queued message notification";
                    else if (frame[CommandIndex + 7] == 3)
                        str += " address not found in network";
                    else if (frame[CommandIndex + 7] == 4)
                        str += " message not delivered";
                    break;
				case CMD_REGISTERED_SENSOR_RESPONSE:
                    // One byte of list index, then four 32-bit addresses covering +2 to +17.
                    str += "RSL Response Index[" + frame[CommandIndex + 1] + "]: ";
					str += BitConverter.ToUInt32( frame, CommandIndex + 2 ) + ", ";
					str += BitConverter.ToUInt32( frame, CommandIndex + 6 ) + ", ";
					str += BitConverter.ToUInt32( frame, CommandIndex + 10 ) + ", ";
					str += BitConverter.ToUInt32( frame, CommandIndex + 14 ) + ", ";
					break;
                case CMD_READ_DATASECTOR_RESPONSE:
                    str += "Read: Device: " + BitConverter.ToUInt32(frame, CommandIndex + 1);
                    str += ", Sector: " + frame[CommandIndex + 5];
                    str += ", Status: ";
                    if (frame[CommandIndex + 6] != 0)
                        str += "Failed!";
                    else
                    {
                        str += "Success, Data: ";
                        // Sectors 0 to 3 are shown as 16 ASCII characters, and other sectors as 16
                        // hex bytes.
                        if ((frame[CommandIndex + 5] == 0) ||
                            (frame[CommandIndex + 5] == 1) ||
                            (frame[CommandIndex + 5] == 2) ||
                            (frame[CommandIndex + 5] == 3))
                            str += System.Text.Encoding.ASCII.GetString(frame, (CommandIndex + 7), 16);
                        else
                            str += HexPrint(CommandIndex + 7, (CommandIndex + 7) + 16);
                    }
                    break;
                case CMD_WRITE_DATASECTOR_RESPONSE:
                    str += "Write: Device: " + BitConverter.ToUInt32(frame, CommandIndex + 1);
                    str += " Sector: " + frame[CommandIndex + 5];
                    if (frame[CommandIndex + 6] == 0) 
                        str += " Status: Success";
                    else
                        str += " Status: Failed (" + frame[CommandIndex + 6] + ")";
                    break;
                case CMD_APPCMD_RESPONSE:
                    str += "AppCommand: Device: " + BitConverter.ToUInt32(frame, CommandIndex + 1);
                    str += " Command: " + frame[CommandIndex + 5];
                    if (frame[CommandIndex + 6] == 0)
                        str += " Status: Success ";
                    else
                        str += " Status: Failed (" + frame[CommandIndex + 6] + ") ";
                    // Six bytes follow the command before any data: device (4), command and
                    // status. Only the bytes past those are printed, so a DataLength of 9 prints 3
                    // bytes.
                    if (DataLength > 6)
                        str += "Data: " + HexPrint(CommandIndex + 7, (CommandIndex + 7) + (DataLength - 6));
                    break;
                case CMD_BOOTLOADER_RESPONSE:
                    str += "BLCommand: Device: " + BitConverter.ToUInt32(frame, CommandIndex + 1);
                    str += " Command: " + frame[CommandIndex + 5];
                    str += " Sector: " + BitConverter.ToUInt16(frame, CommandIndex + 6);
                    // Bootloader status is at +8, after the device, the command and a 16-bit
                    // sector number.
                    if (frame[CommandIndex + 8] == 0)
                        str += " Status: Success ";
                    else
                        str += " Status: Failed (" + frame[CommandIndex + 8] + ") ";
                    break;
                case CMD_PARENT_MSG:
                    str += "Parent-Link: " + BitConverter.ToUInt32(frame, CommandIndex + 1) + " --> " + BitConverter.ToUInt32(frame, CommandIndex + 5);
                    break;
                case CMD_DATA_MESSAGE:
                    devID = BitConverter.ToUInt32(frame, CommandIndex + 1);
                    int RSSI, LQI;
                    RSSI = Convert.ToInt32(frame[CommandIndex + 5]);
                    // RSSI and LQI are signed bytes, so a raw 200 becomes -56.
                    if (RSSI > 127) RSSI -= 256;
                    LQI = Convert.ToInt32(frame[CommandIndex + 6]);
                    if (LQI > 127) LQI -= 256;
                    Volts = Convert.ToInt32(frame[CommandIndex + 7]);
                    // Voltage is stored with an offset of 150 hundredths: raw 150 gives 3.0 V, and
                    // raw 0 gives 1.5 V.
                    Voltage = Convert.ToDouble(Volts + 150) / 100;
                    SensorType = Convert.ToInt32(BitConverter.ToUInt16(frame, CommandIndex + 8));
                    STS = Convert.ToInt32(frame[CommandIndex + 10]);
                    // Ten fixed bytes follow the command (device 4, RSSI, LQI, volts, sensor type
                    // 2, STS); the rest of the payload is sensor data starting at +11.
                    SensorData = new byte[DataLength - 10];
                    Array.Copy(frame, CommandIndex + 11, SensorData, 0, SensorData.Length);

                    str += "Device: " + devID;
                    str += " SensorType: " + SensorType;
					str += string.Format( " RSSI: {0} / {1}", RSSI, LQI );
                    str += ", Volts: " + Voltage;
                    str += "V, STS: " + STS;
                    // BitConverter.ToString separates bytes with dashes; removing them gives one
                    // continuous hex string.
                    str += ", Sensor Data: " + BitConverter.ToString(SensorData).Replace("-", ""); 
                    break;
				case CMD_DATA_MESSAGE_DL:
                    devID = BitConverter.ToUInt32( frame, CommandIndex + 1 );
                    // Same fields as the plain data message but four bytes later, with bytes +5 to
                    // +8 skipped.
                    RSSI = Convert.ToInt32( frame[CommandIndex + 9] );
                    if( RSSI > 127 ) RSSI -= 256;
                    LQI = Convert.ToInt32( frame[CommandIndex + 10] );
                    if( LQI > 127 ) LQI -= 256;
                    Volts2 = Convert.ToInt32( frame[CommandIndex + 11] );
                    Voltage = Convert.ToDouble( Volts2 + 150 ) / 100;
                    SensorType = Convert.ToInt32( BitConverter.ToUInt16( frame, CommandIndex + 12 ) );
                    STS = Convert.ToInt32( frame[CommandIndex + 14] );
                    // Fourteen fixed bytes come before the sensor data here, so it starts at +15.
                    SensorData = new byte[DataLength - 14];
                    Array.Copy( frame, CommandIndex + 15, SensorData, 0, SensorData.Length );

					str += "Device: " + devID;
					str += " SensorType: " + SensorType;
					str += string.Format( " RSSI: {0} / {1}", RSSI, LQI );
					str += ", Volts: " + Voltage;
					str += "V, STS: " + STS;
					str += ", Sensor Data: " + BitConverter.ToString( SensorData ).Replace( "-", "" );
					break;
                default:
                    // Requests and other undecoded commands have no text form and give an empty
                    // string.
                    str = string.Empty;
                    break;
            }

            return str;
        }

    }
    #endregion
}
