/*
 * Wraps one bridge message as a byte frame, either copied from received bytes or built from a
 * command byte plus data, with options and a CRC added. The frame is a start byte, a length byte,
 * an options byte, the command and its data, then the CRC. Every getter reads its field at a fixed
 * offset from CommandIndex, which moves when the encryption option bit is set. TX_SHandler and
 * RX_SHandler turn a message into a timestamped log line. RX_SHandler also raises the matching
 * event for received status, data, acknowledgement and bootloader messages, so handlers must be
 * attached before it is called. Some received messages also write to GlobalAPN.
 */
using System;

namespace Belvador
{
    /// <summary>
    /// Holds a single message with no parsing state beyond the frame array and three override
    /// fields. Every property recomputes its value from frame on each call.
    /// </summary>
    public class MSAPI
    {
        #region Protocol Setup

        public const byte START_FRAME_DELIMINATOR = 0xC5; // message start byte is always 0xC5 - CRITICAL VALUE DO NOT CHANGE
        public const byte OPTIONS_NONE = 0x00;  // normal API message - never sensor message
        public const byte OPTIONS_ENCRYPTION = 0x01;  // encrypted message
        public const byte OPTIONS_URGENT = 0x02;  // API message or sensor message - bypass message queues and banding time
        public const byte OPTIONS_SENSORWAITING = 0x04;  // set by gateway for sensor command turn around on sensor message

        /// <summary>
        /// isAPNCommand groups six codes from this block, and ExtractCMDAddress returns 0 for them;
        /// 0x25 and 0x27 are not among the six.
        /// </summary>
        public const byte CMD_FORM_NETWORK_REQUEST = 0x20;
        public const byte CMD_UPDATE_NETWORK_STATE = 0x21;
        public const byte CMD_REGISTER_SENSOR_REQUEST = 0x22;
        public const byte CMD_NETWORK_STATUS_MESSAGE = 0x23;
        public const byte CMD_MESSAGE_QUEUED_NOTIFY = 0x24;
        public const byte CMD_SENSOR_STATUS_INTICATOR = 0x25;
        public const byte CMD_REGISTERED_SENSOR_REQUEST = 0x26;
        public const byte CMD_REGISTERED_SENSOR_RESPONSE = 0x27;
        /// <summary>
        /// Each request code is even and its response is the next odd code. isAck2Command pairs
        /// only the read, write and app command pairs; the bootloader pair is not matched there.
        /// </summary>
        public const byte CMD_READ_DATASECTOR_REQUEST = 0x70;
        public const byte CMD_READ_DATASECTOR_RESPONSE = 0x71;
        public const byte CMD_WRITE_DATASECTOR_REQUEST = 0x72;
        public const byte CMD_WRITE_DATASECTOR_RESPONSE = 0x73;
        public const byte CMD_APPCMD_REQUEST = 0x74;
        public const byte CMD_APPCMD_RESPONSE = 0x75;
        public const byte CMD_PARENT_MSG = 0x52;
        public const byte CMD_DATA_MESSAGE = 0x55;
        public const byte CMD_DATA_MESSAGE_DL = 0x56;
        public const byte CMD_BOOTLOADER_REQUEST = 0xD4;
        public const byte CMD_BOOTLOADER_RESPONSE = 0xD5;
        public const byte CMD_SPURIOUS_MESSAGE = 0x91;

        #endregion

        #region Explicit Fields
        /// <summary>
        /// Complete message bytes: [0] start delimiter, [1] length, [2] options, the command at
        /// CommandIndex, data after it, and the CRC at index frame[1]+2.
        /// </summary>
        public byte[] frame;
        /// <summary>
        /// Creation time in UTC. Plain data messages report it as their date, and GetMessageString
        /// prints it as DLTIME.
        /// </summary>
        private DateTime _MessageDate = DateTime.UtcNow;
        /// <summary>
        /// Int64.MinValue marks "not set". RX_SHandler passes the value unchanged to ProcessData as
        /// the gateway ID, so set APNID first if handlers need it.
        /// </summary>
        private Int64 _APNID = Int64.MinValue;
        /// <summary>
        /// Int32.MinValue marks "not set", which makes ProtocolVersion fall back to
        /// GlobalAPN.ProtocolVersion.
        /// </summary>
        private int _ProtocolVersion = Int32.MinValue;

        #endregion

        #region Construction Overloads
        /// <summary>
        /// Parse a framed RF Bridge message into the API object.
        /// </summary>
        /// <param name="formatted_frame">Byte Array containing all framing information for API message transport.</param>
        public MSAPI(byte[] formatted_frame)
        {
            if (formatted_frame == null) throw new Exception();  // null frame passed
            if (formatted_frame.Length < 5) throw new Exception(); // minimum frame size is 5
            // The CRC sits at index frame[1]+2, so the array needs at least frame[1]+3 bytes; for
            // example, a length byte of 7 needs 10 bytes. Any extra trailing bytes are copied but
            // ignored by the CRC and the getters.
            if (formatted_frame.Length < formatted_frame[1] + 3) throw new Exception(); // length byte exceeds frame size

            // initialize from passed frame
            frame = new byte[formatted_frame.Length];
            // Copies into a new array, so later changes to the caller's array do not alter this
            // message.
            Array.Copy(formatted_frame, frame, frame.Length);
        }

        /// <summary>
        /// Format a framed RF Bridge message off given command and data.
        /// </summary>
        /// <param name="cmdNdata">byte[1] containing CMD Byte, byte[2...n] containing all data options</param>
        /// <param name="options">OPTIONS byte for additional command handling on destination RF Bridge.</param>
        public MSAPI(byte[] cmdNdata, byte options)
        {
            if (cmdNdata == null) throw new Exception();  // empty msgdata passed
            if (cmdNdata.Length == 0) throw new Exception();  // empty msg data passed

            if ((options & OPTIONS_ENCRYPTION) == 0)    // encryption not yet supported
            {
                // Example: a command plus 5 data bytes (cmdNdata of 6) gives a 10-byte frame. The
                // length byte is 7, options go at [2], cmdNdata fills [3..8] and the CRC goes at
                // [9].
                frame = new byte[cmdNdata.Length + 4];   // header[3] + length bytes + cmdNdata + CRC byte
                frame[0] = START_FRAME_DELIMINATOR;     	// Start of Frame:[0]
                // The length counts options, command and data, but not the start, length or CRC
                // bytes. FrameCRC and CalcFrameCRC both index from this value.
                frame[1] = (byte)(cmdNdata.Length + 1);     // Length: Options[1]
                frame[2] = options;     	                // Options:[2] (note frame[1] does not count these 2 bytes)
                Array.Copy(cmdNdata, 0, frame, 3, cmdNdata.Length);  // msg starts at frame[3]

                // Must run after the payload copy, since the CRC covers options, command and data.
                // FrameCRC stores it at index Length+2.
                FrameCRC = CalcFrameCRC();
            }
            else throw new Exception(); // no encryption options for API commands
        }
        #endregion

        #region Detail Getters/Setters - EXTERNAL API INTERFACE
        /// <summary>
        /// Timestamp of API message defaults to time of message creation.  Only of use on processed data messages.
        /// </summary>
        public DateTime MessageDate { set { _MessageDate = value; } get { return _MessageDate; } }

        /// <summary>
        /// Extract APNID - APN ID is ALWAYS of type uint - cast to long for external processing
        /// Sidestep the clunky user interface by returning a plain OLE64 type (can handle uint with greater dignity)
        /// </summary>
        public Int64 APNID { set { _APNID = value; } get { return _APNID; } }

        /// <summary>
        /// Extract Protocol version
        /// </summary>
        public int ProtocolVersion {
            set { _ProtocolVersion = value; }
            // Until a value is set, returns the shared GlobalAPN.ProtocolVersion. RX_SHandler uses
            // this to choose between 32-byte and 16-byte sector data.
            get { if (_ProtocolVersion == Int32.MinValue) return GlobalAPN.ProtocolVersion; else return _ProtocolVersion; }
        }

        #endregion

        #region QUERY & INTERNAL HELP
        /// <summary>
        /// Reads and writes frame[1] only; setting it neither moves the CRC nor resizes frame.
        /// </summary>
        private byte Length { set { frame[1] = value; } get { return frame[1]; } }
        private byte DataLength
        {
            get
            {
                int lgth = this.Length;
                // Counts the bytes after the command byte. For plain frames the options and
                // command are removed, so a length of 7 gives 5. With the encryption bit set, 10
                // is subtracted instead. The result is cast to byte.
                lgth -= ((Options & 0x01) == 0) ? 2 : 10;
                return (byte)lgth;
            }
        }
        private byte Options { get { return frame[2]; } }
        public bool IsSensorWaiting { get { return ((Options & OPTIONS_SENSORWAITING) != 0); } }
        /// <summary>
        /// For plain frames the command sits at [3], right after options, and at [10] with the
        /// encryption bit. Every field offset in this class is relative to it.
        /// </summary>
        private int CommandIndex { get { return ((Options & 0x01) == 0) ? 3 : 10; } } // variable length APN field
        public byte Command { get { return frame[this.CommandIndex]; } }
        /// <summary>
        /// The CRC sits right after the last counted byte, at index 1 + Length + 1; for a length
        /// byte of 7 that is 9.
        /// </summary>
        public byte FrameCRC { set { frame[1 + Length + 1] = value; } get { return (frame[1 + Length + 1]); } }
        public byte CalcFrameCRC()
        {
            // Starts at 0 and folds in each byte from frame[2] through frame[Length+1] with CRC8,
            // so the start and length bytes are excluded. The result is only returned; compare it
            // with FrameCRC to check a received frame.
            byte CalcCRC = 0;

            // step through everything after START_FRAME and before the CRC
            for (int i = 2; i < (frame[1] + 2); i++)
                CalcCRC = CRC8.AddStep2CRC(CalcCRC, frame[i]);

            return CalcCRC;

        }
        /// <summary>
        /// True for six codes of the network block. ExtractCMDAddress returns 0 for these instead
        /// of reading a device ID. Sensor status (0x25) and the registered sensor response (0x27)
        /// return false.
        /// </summary>
        public bool isAPNCommand()
        {
            byte cmd = this.Command;
            switch (cmd)
            {
                case MSAPI.CMD_UPDATE_NETWORK_STATE:
                    return true;
                case MSAPI.CMD_NETWORK_STATUS_MESSAGE:
                    return true;
                case MSAPI.CMD_FORM_NETWORK_REQUEST:
                    return true;
                case MSAPI.CMD_REGISTER_SENSOR_REQUEST:
                    return true;
                case MSAPI.CMD_MESSAGE_QUEUED_NOTIFY:
                    return true;
                case MSAPI.CMD_REGISTERED_SENSOR_REQUEST:
                    return true;
                default:
                    return false;
            }
        }
        /// <summary>
        /// Called on one message with another as cmdmsg. It is true only when this message is a
        /// read, write or app command response and cmdmsg is the matching request. Device IDs are
        /// not compared.
        /// </summary>
        public bool isAck2Command(MSAPI cmdmsg)
        {
            byte cmd = this.Command;
            switch (cmd)
            {
                case MSAPI.CMD_READ_DATASECTOR_RESPONSE:
                    if (cmdmsg.Command == MSAPI.CMD_READ_DATASECTOR_REQUEST) return true;
                    return false;
                case MSAPI.CMD_WRITE_DATASECTOR_RESPONSE:
                    if (cmdmsg.Command == MSAPI.CMD_WRITE_DATASECTOR_REQUEST) return true;
                    return false;
                case MSAPI.CMD_APPCMD_RESPONSE:
                    if (cmdmsg.Command == MSAPI.CMD_APPCMD_REQUEST) return true;
                    return false;
                default:
                    return false;
            }
        }
        /// <summary>
        /// Tests the status byte at CommandIndex+7 of a sensor status message. Value 2 is the one
        /// RX_SHandler logs as a handled queued message notification.
        /// </summary>
        public bool isQueuedNotificationResponse()
        {
            if ((Command == MSAPI.CMD_SENSOR_STATUS_INTICATOR) && (frame[CommandIndex + 7] == 2)) return true;

            return false;
        }
        /// <summary>
        /// Tests the same status byte; value 4 is the one RX_SHandler logs as "message not
        /// delivered".
        /// </summary>
        public bool isUndelivered()
        {
            if ((Command == MSAPI.CMD_SENSOR_STATUS_INTICATOR) && (frame[CommandIndex + 7] == 4)) return true;

            return false;
        }
        /// <summary>
        /// Returns the 32-bit device ID right after the command byte, read in host byte order by
        /// BitConverter, or 0 for isAPNCommand codes.
        /// </summary>
        public uint ExtractCMDAddress()
        {
            if (isAPNCommand()) return 0;

            return BitConverter.ToUInt32(frame, CommandIndex + 1);

        }
        #endregion

        #region To TX and From RX printers
        /// <summary>
        /// Uses local time with milliseconds, unlike the UTC MessageDate, followed by a "TX: " or
        /// "RX: " tag.
        /// </summary>
        private string StartNaming(bool isTX) {
            string s = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss.fff: ");
            if (isTX) s += "TX: ";
            else s += "RX: ";
            return s;
        }
        
        /// <summary>
        /// Internal helper to translate network state code into simple string.
        /// </summary>
        /// <param name="State">Network State Code</param>
        /// <returns>Network State String</returns>
        private string NetworkStateDecode(int State)
        {
            // Maps codes 0, 1 and 2 to quoted names; any other code gives the quoted unknown text.
            string s = string.Empty;

            if (State == 0) s += "\"RESET/IDLE\"";
            else if (State == 1) s += "\"ACTIVE/RESUME\"";
            else if (State == 2) s += "\"FACTORY/FULLFILLMENT\"";
            else s += "\"!!!UNKNOWN STATE!!!\"";

            return s;
        }
        /// <summary>
        /// Prints frame[idx] up to end (exclusive) as two hex digits each, high nibble first,
        /// space-separated, after a single "0x". For example, bytes 0x0A and 0xFF give "0x0A FF ".
        /// If idx &gt;= end, only "0x" is returned.
        /// </summary>
        private string HexPrint(int idx, int end) {
            string s = "0x";
            while (idx < end) {
                s += (frame[idx] / 16).ToString("X1") + (frame[idx] % 16).ToString("X1") + " ";
                idx++;
            }
            return s;
        }
        /// <summary>
        /// Decode a TX message for PC side log file tracking
        /// </summary>
        /// <returns>A formatted string describing message contents</returns>
        public string TX_SHandler()
        {
            // Builds text only for the outgoing request codes listed below. Any other code returns
            // an empty string, so the timestamp prefix is dropped and callers can tell there is
            // nothing to log.
            string s = StartNaming(true);

            switch (this.Command)
            {
                case MSAPI.CMD_UPDATE_NETWORK_STATE:
                    s += "Set Network State to " + NetworkStateDecode(frame[CommandIndex + 1]);
                    break;
                case MSAPI.CMD_FORM_NETWORK_REQUEST:
                    // Reads a 32-bit channel mask at +1, printed as 8 hex digits, then the
                    // requested network ID byte at +5, where 0 prints as Random.
                    s += "Form Network Request: ChanMask: 0x" + BitConverter.ToUInt32(frame, CommandIndex + 1).ToString("X8");
                    s += " Requested Network ID: ";
                    if (frame[CommandIndex + 5] == 0x00) s += "Random";
                    else s += frame[CommandIndex + 5].ToString();
                    break;
                case MSAPI.CMD_REGISTER_SENSOR_REQUEST:
                    s += "Add Device to Network: " + BitConverter.ToUInt32(frame, CommandIndex + 1).ToString();
                    break;
                case MSAPI.CMD_MESSAGE_QUEUED_NOTIFY:
                    // A byte of 1 at +5 selects the waiting wording; any other value gives the
                    // no-waiting wording. The device ID is at +1.
                    if (frame[CommandIndex + 5] == 0x01) s += "Sending Waiting Message for " + BitConverter.ToUInt32(frame, CommandIndex + 1).ToString();
                    else s += "Sending No Waiting Message for " + BitConverter.ToUInt32(frame, CommandIndex + 1).ToString();
                    break;
                case MSAPI.CMD_REGISTERED_SENSOR_REQUEST:
                    s += "Sending RSL Request to Index " + frame[CommandIndex + 1].ToString();
                    break;
                case MSAPI.CMD_READ_DATASECTOR_REQUEST:
                    s += "Request Read (Device: " + BitConverter.ToUInt32(frame, CommandIndex + 1).ToString();
                    s += " Sector: " + frame[CommandIndex + 5].ToString() + ")";
                    break;
                case MSAPI.CMD_WRITE_DATASECTOR_REQUEST:
                    s += "Request Write (Device: " + BitConverter.ToUInt32(frame, CommandIndex + 1).ToString();
                    s += " Sector: " + frame[CommandIndex + 5].ToString() + ")";
                    break;
                case MSAPI.CMD_APPCMD_REQUEST:
                    s += "Application Command Request (Device: " + BitConverter.ToUInt32(frame, CommandIndex + 1).ToString();
                    s += " Type: " + frame[CommandIndex + 5].ToString() + ")";
                    // The type byte is at +5. Hex data is printed only when DataLength exceeds 6,
                    // starting at +6 and covering DataLength-6 bytes.
                    if (DataLength > 6) s += " Data: " + HexPrint(CommandIndex + 6, CommandIndex + 6 + (DataLength - 6));
                    break;
                case MSAPI.CMD_BOOTLOADER_REQUEST:
                    s += "Bootloader Command Request (Device: " + BitConverter.ToUInt32(frame, CommandIndex + 1).ToString();
                    s += " Command: " + frame[CommandIndex + 5].ToString();
                    // The command byte is at +5, followed by a 16-bit sector at +6 in host byte
                    // order.
                    s += " Sector: " + BitConverter.ToUInt16(frame, CommandIndex + 6).ToString() + ")";
                    break;
                default:
                    s = string.Empty; // data messages are console logged - not doublesorted to file...
                    break;
            }
            return s;
        }
        /// <summary>
        /// Decode a RX message for PC side and gateway tracking
        /// Decoding RX messages is the least used decoder, so rather than put the overhead of a class off on an object creation for each
        /// RX message so it will be a simple long-form function.
        /// </summary>
        /// <returns>A formatted string describing message contents</returns>
        public string RX_SHandler()
        {
            // Each case decodes the message and raises its event. Handler exceptions are caught
            // per case, appended to the text and logged, so the log line is still returned. The
            // data message case is the one that discards them silently.
            string s = StartNaming(false);

            switch (this.Command)
            {
                case MSAPI.CMD_NETWORK_STATUS_MESSAGE:
                    {
                        // The low nibble of the status byte at +10 decides the outcome. A value of
                        // 1 replaces the whole string, timestamp included, and raises
                        // NoNetworkFound instead of NetworkStatus. A value of 0 prints the network
                        // fields. Any other value prints as ERROR with the nibble.
                        if ((frame[CommandIndex + 10] & 0x0F) == 1)
                        {
                            s = "Network Status: No network found, forming new network";
                            OnNoNetworkFound();
                        }
                        else
                        {
                            s += "Network Status: ";
                            if ((frame[CommandIndex + 10] & 0x0F) == 0)
                            {
                                s += "APN: " + BitConverter.ToUInt32(frame, CommandIndex + 1).ToString();
                                s += ", NetCNT: " + BitConverter.ToUInt16(frame, CommandIndex + 5).ToString();
                                s += ", Channel: " + frame[CommandIndex + 7].ToString();
                                s += ", NetID: " + frame[CommandIndex + 8].ToString();
                                s += ", MODE: " + NetworkStateDecode(frame[CommandIndex + 9]);
                            }
                            else
                            {
                                s += "ERROR [" + (frame[CommandIndex + 10] & 0x0F).ToString() + "]";
                            }

                            try
                            {
                                // Raised for every status except 1, errors included. It receives
                                // the full status byte rather than the low nibble, and the field
                                // bytes are read even when the status reports an error.
                                OnNetworkStatus(Convert.ToInt64(BitConverter.ToUInt32(frame, CommandIndex + 1)),
                                                Convert.ToInt32(BitConverter.ToUInt16(frame, CommandIndex + 5)),
                                                Convert.ToInt32(frame[CommandIndex + 7]),
                                                Convert.ToInt32(frame[CommandIndex + 8]),
                                                Convert.ToInt32(frame[CommandIndex + 9]),
                                                Convert.ToInt32(frame[CommandIndex + 10]));
                            }
                            catch (Exception ex)
                            {
                                s += string.Format("\r\nError Reporting Network Status - SID:{0} Status:{1}", BitConverter.ToUInt32(frame, CommandIndex + 1).ToString(), frame[CommandIndex + 10].ToString());
                                RendaDex.WriteExceptionToLog(this, ex);
                            }
                        }
                    }
                    break;
                case MSAPI.CMD_SENSOR_STATUS_INTICATOR:
                    {
                        s += "Status Indication: ";
                        s += "Device: " + BitConverter.ToUInt32(frame, CommandIndex + 1).ToString();
                        // Status values above 4 add no wording but are still passed to
                        // SensorStatus.
                        if (frame[CommandIndex + 7] == 0) s += " has joined network";
                        else if (frame[CommandIndex + 7] == 1) s += " has failed to join network";
                        else if (frame[CommandIndex + 7] == 2) s += " has handled queued message notification";
                        else if (frame[CommandIndex + 7] == 3) s += " address not found in network";
                        else if (frame[CommandIndex + 7] == 4) s += " message not delivered";

                        try
                        {
                            // The 16-bit field at +5 is passed as the sensor type; the status byte
                            // is at +7.
                            OnSensorStatus(Convert.ToInt64(BitConverter.ToUInt32(frame, CommandIndex + 1)),
                                           BitConverter.ToUInt16(frame, CommandIndex + 5),
                                           Convert.ToInt32(frame[CommandIndex + 7]));
                        }
                        catch (Exception ex)
                        {
                            s += string.Format("\r\nError Reporting Sensor Status - SID:{0} Status:{1}", BitConverter.ToUInt32(frame, CommandIndex + 1).ToString(), frame[CommandIndex + 7].ToString());
                            RendaDex.WriteExceptionToLog(this, ex);
                        }
                    }
                    break;
                case MSAPI.CMD_REGISTERED_SENSOR_RESPONSE:
                    {
                        // Reads an index byte at +1, then four 32-bit device IDs at +2, +6, +10
                        // and +14. No event is raised for this message.
                        s += "RSL Response Index[" + frame[CommandIndex + 1].ToString() + "]: ";
                        s += BitConverter.ToUInt32(frame, CommandIndex + 2).ToString() + ", ";
                        s += BitConverter.ToUInt32(frame, CommandIndex + 6).ToString() + ", ";
                        s += BitConverter.ToUInt32(frame, CommandIndex + 10).ToString() + ", ";
                        s += BitConverter.ToUInt32(frame, CommandIndex + 14).ToString() + ", ";
                    }
                    break;
                case MSAPI.CMD_PARENT_MSG:
                    {
                        // The sensor ID is at +1 and its parent ID at +5.
                        s += "Parent-Link: " + BitConverter.ToUInt32(frame, CommandIndex + 1).ToString() + " --> " + BitConverter.ToUInt32(frame, CommandIndex + 5).ToString();
                        try
                        {
                            OnParentMsg(Convert.ToInt64(BitConverter.ToUInt32(frame, CommandIndex + 1)),
                                        Convert.ToInt64(BitConverter.ToUInt32(frame, CommandIndex + 5)));
                        }
                        catch (Exception ex)
                        {
                            s += string.Format("\r\nError Reporting Parent Message - SID:{0} PID:{1}", BitConverter.ToUInt32(frame, CommandIndex + 1).ToString(), BitConverter.ToUInt32(frame, CommandIndex + 5).ToString());
                            RendaDex.WriteExceptionToLog(this, ex);
                        }
                    }
                    break;
                case MSAPI.CMD_DATA_MESSAGE:
                case MSAPI.CMD_DATA_MESSAGE_DL:
                    {
                        // GetMessageString appends to the timestamp prefix. The event then
                        // receives the DM_ fields, APNID as the gateway ID and DM_MessageDate as
                        // the date.
                        s = GetMessageString(s);
                        // Any handler exception is discarded here without being logged.
                        try
                        {
                            OnProcessData(this.DM_SensorID, this.DM_Voltage, this.DM_RssiInbound, this.DM_RssiOutbound, this.DM_State, this.APNID, this.DM_RawData, this.DM_MessageDate);
                        }
                        catch { }
                    }
                    break;
                case MSAPI.CMD_READ_DATASECTOR_RESPONSE:
                    {
                        s += "Read: Device: " + BitConverter.ToUInt32(frame, CommandIndex + 1).ToString();
                        s += ", Sector: " + frame[CommandIndex + 5].ToString();
                        s += ", Status: ";
                        // A nonzero status byte at +6 means failure. Data starting at +7 is
                        // printed only on success.
                        if (frame[CommandIndex + 6] != 0) s += "Failed!";
                        else
                        {
                            // Below protocol version 2 a sector carries 32 data bytes; from
                            // version 2 on it carries 16. The same split sizes the event array
                            // below.
                            if (this.ProtocolVersion < 2)
                            {
                                s += "Success, Data: ";
                                // Sectors 0 to 3 print as ASCII text; all other sectors print as
                                // hex.
                                if ((frame[CommandIndex + 5] == 0x00) || (frame[CommandIndex + 5] == 0x01) || (frame[CommandIndex + 5] == 0x02) || (frame[CommandIndex + 5] == 0x03))
                                    s += System.Text.Encoding.ASCII.GetString(frame, CommandIndex + 7, 32);
                                else
                                    s += HexPrint(CommandIndex + 7, CommandIndex + 7 + 32);

                                // Under the older protocol, reading sector 10 stores the 32-bit
                                // value found 4 bytes into the sector data in GlobalAPN.CID. The
                                // newer protocol does the same for sector 20. This is shared state
                                // outside the message.
                                if (frame[CommandIndex + 5] == 10)
                                {
                                    GlobalAPN.CID = BitConverter.ToUInt32(this.frame, CommandIndex + 7 + 4);
                                }
                            }
                            else
                            {
                                s += "Success, Data: ";
                                if ((frame[CommandIndex + 5] == 0x00) || (frame[CommandIndex + 5] == 0x01) || (frame[CommandIndex + 5] == 0x02) || (frame[CommandIndex + 5] == 0x03))
                                    s += System.Text.Encoding.ASCII.GetString(frame, CommandIndex + 7, 16);
                                else
                                    s += HexPrint(CommandIndex + 7, CommandIndex + 7 + 16);

                                if (frame[CommandIndex + 5] == 20)
                                {
                                    GlobalAPN.CID = BitConverter.ToUInt32(this.frame, CommandIndex + 7 + 4);
                                }
                            }
                        }
                        try
                        {
                            // ReadDataAck fires only on success and receives a copy of the sector
                            // bytes rather than frame itself.
                            if (ProtocolVersion < 2)
                            {
                                byte[] dataBytes = new byte[32];

                                if (frame[CommandIndex + 6] == 0)
                                {
                                    Array.Copy(frame, CommandIndex + 7, dataBytes, 0, 32);
                                    OnReadDataAck(Convert.ToInt64(BitConverter.ToUInt32(frame, CommandIndex + 1)), Convert.ToInt32(frame[CommandIndex + 5]), dataBytes);
                                }
                            }
                            else
                            {
                                byte[] dataBytes = new byte[16];

                                if (frame[CommandIndex + 6] == 0)
                                {
                                    Array.Copy(frame, CommandIndex + 7, dataBytes, 0, 16);
                                    OnReadDataAck(Convert.ToInt64(BitConverter.ToUInt32(frame, CommandIndex + 1)), Convert.ToInt32(frame[CommandIndex + 5]), dataBytes);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            s += string.Format("\r\nError Reporting Sector Read - SID:{0} Sector:{1}", BitConverter.ToUInt32(frame, CommandIndex + 1).ToString(), frame[CommandIndex + 5].ToString());
                            RendaDex.WriteExceptionToLog(this, ex);
                        }
                    }
                    break;
                case MSAPI.CMD_WRITE_DATASECTOR_RESPONSE:
                    {
                        s += "Write: Device: " + BitConverter.ToUInt32(frame, CommandIndex + 1).ToString();
                        s += " Sector: " + frame[CommandIndex + 5].ToString();
                        // The status byte is at +6: 0 means success, any other value is printed as
                        // a failure code. WriteDataAck fires only on success.
                        if (frame[CommandIndex + 6] == 0) s += " Status: Success";
                        else
                            s += " Status: Failed (" + frame[CommandIndex + 6].ToString() + ")";

                        try
                        {
                            if (frame[CommandIndex + 6] == 0)
                            {
                                OnWriteDataAck(Convert.ToInt64(BitConverter.ToUInt32(frame, CommandIndex + 1)), Convert.ToInt32(frame[CommandIndex + 5]));
                            }
                        }
                        catch (Exception ex)
                        {
                            s += string.Format("\r\nError Reporting Sector Written - SID:{0} Sector:{1}", BitConverter.ToUInt32(frame, CommandIndex + 1).ToString(), frame[CommandIndex + 5].ToString());
                            RendaDex.WriteExceptionToLog(this, ex);
                        }
                    }
                    break;
                case MSAPI.CMD_APPCMD_RESPONSE:
                    {
                        s += "AppCommand: Device: " + BitConverter.ToUInt32(frame, CommandIndex + 1).ToString();
                        s += " Command: " + frame[CommandIndex + 5].ToString();

                        // The status byte is at +6. The app command event fires for both success
                        // and failure, with isSuccess true only for 0.
                        if (frame[CommandIndex + 6] == 0) s += " Status: Success ";
                        else
                            s += " Status: Failed (" + frame[CommandIndex + 6].ToString() + ") ";

                        if (DataLength > 6) s += "Data: " + HexPrint(CommandIndex + 7, CommandIndex + 7 + (DataLength - 6));

                        // The event data is the DataLength-6 bytes after the status byte. For
                        // example, DataLength 9 gives the 3 bytes from +7 to +9, and DataLength 6
                        // gives an empty array.
                        byte[] dataBytes = new byte[DataLength - 6];
                        Array.Copy(frame, CommandIndex + 7, dataBytes, 0, dataBytes.Length);
                        try
                        {
                            // The command byte is converted to text and parsed back, which yields
                            // the same integer.
                            this.OnACTLAck(Convert.ToInt64(BitConverter.ToUInt32(frame, CommandIndex + 1)), Convert.ToInt32(frame[CommandIndex + 5].ToString()), frame[CommandIndex + 6] == 0 ? true : false, dataBytes);
                        }
                        catch (Exception ex)
                        {
                            s += string.Format("\r\nError Reporting Action/Control Command - SID:{0}", BitConverter.ToUInt32(frame, CommandIndex + 1).ToString());
                            RendaDex.WriteExceptionToLog(this, ex);
                        }
                    }
                    break;
                case MSAPI.CMD_BOOTLOADER_RESPONSE:
                    {
                        s += "BLCommand: Device: " + BitConverter.ToUInt32(frame, CommandIndex + 1).ToString();
                        s += " Command: " + frame[CommandIndex + 5].ToString();
                        // The command byte is at +5, a 16-bit sector at +6 and the status at +8.
                        // The bootloader event fires for any status.
                        s += " Sector: " + BitConverter.ToUInt16(frame, CommandIndex + 6).ToString();

                        if (frame[CommandIndex + 8] == 0) s += " Status: Success ";
                        else
                            s += " Status: Failed (" + frame[CommandIndex + 8].ToString() + ") ";

                        try
                        {
                            this.OnBootloaderAck(Convert.ToInt64(BitConverter.ToUInt32(frame, CommandIndex + 1)), frame[CommandIndex + 5], BitConverter.ToUInt16(frame, CommandIndex + 6), frame[CommandIndex + 8]);
                        }
                        catch (Exception ex)
                        {
                            s += string.Format("\r\nError Reporting Bootloader Command - SID:{0}", BitConverter.ToUInt32(frame, CommandIndex + 1).ToString());
                            RendaDex.WriteExceptionToLog(this, ex);
                        }
                    }
                    break;
                case MSAPI.CMD_SPURIOUS_MESSAGE:
                    {
                        // Valid or InValid reflects only the sensor-waiting option bit.
                        s += "Suprious Message Detected!: " + ((IsSensorWaiting) ? "Valid" : "InValid");
                    }
                    break;
                default:
                    // Unhandled codes return an empty string, which drops the timestamp prefix.
                    s = string.Empty;
                    break;
            }
            return s;
        }

        /// <summary>
        /// Returns the sensor ID after the command byte for both data message kinds, widened to
        /// Int64, and 0 for other commands.
        /// </summary>
        public Int64 DM_SensorID
        {
            get
            {
                if ((Command == MSAPI.CMD_DATA_MESSAGE) || (Command == MSAPI.CMD_DATA_MESSAGE_DL)) return BitConverter.ToUInt32(frame, CommandIndex + 1);
                else return 0;
            }
        }
        public int DM_RssiInbound
        {
            get
            {
                int RSSI = 0;
                if (Command == MSAPI.CMD_DATA_MESSAGE) RSSI = Convert.ToInt32(frame[CommandIndex + 5]);
                else if (Command == MSAPI.CMD_DATA_MESSAGE_DL) RSSI = Convert.ToInt32(frame[CommandIndex + 9]);
                // The byte is read as two's complement, so 128..255 become -128..-1; for example,
                // 196 gives -60. Inbound RSSI is at +5 for plain messages and at +9 for the DL
                // kind, because the DL kind inserts a 4-byte timestamp at +5.
                if (RSSI >= 128) RSSI -= 256;
                return RSSI;
            }
        }
        public int DM_RssiOutbound
        {
            get
            {
                int RSSI = 0;
                // The outbound byte sits right after the inbound one, at +6 or +10.
                if (Command == MSAPI.CMD_DATA_MESSAGE) RSSI = Convert.ToInt32(frame[CommandIndex + 6]);
                else if (Command == MSAPI.CMD_DATA_MESSAGE_DL) RSSI = Convert.ToInt32(frame[CommandIndex + 10]);
                if (RSSI >= 128) RSSI -= 256;
                return RSSI;
            }
        }
        public double DM_Voltage
        {
            get
            {
                int volt = 0;
                if (Command == MSAPI.CMD_DATA_MESSAGE) volt = frame[CommandIndex + 7];
                else if (Command == MSAPI.CMD_DATA_MESSAGE_DL) volt = frame[CommandIndex + 11];
                // A raw 0 returns 0.0. Otherwise volts = (raw + 150) / 100, so 180 gives 3.30.
                if (volt == 0)
                    return 0.0d;
                else
                    return Convert.ToDouble(volt + 150) / 100.0d;

            }
        }
        /// <summary>
        /// A 16-bit value at +8 or +12. GetMessageString logs it as SensorType and switches to a
        /// special data format for one value.
        /// </summary>
        public int DM_NodeDesc
        {
            get
            {
                if (Command == MSAPI.CMD_DATA_MESSAGE) return Convert.ToInt32(BitConverter.ToUInt16(frame, CommandIndex + 8));
                else if (Command == MSAPI.CMD_DATA_MESSAGE_DL) return Convert.ToInt32(BitConverter.ToUInt16(frame, CommandIndex + 12));
                else return 0;
            }
        }
        /// <summary>
        /// The state byte at +10 or +14 is the last header byte before the payload.
        /// </summary>
        public int DM_State
        {
            get
            {
                if (Command == MSAPI.CMD_DATA_MESSAGE) return Convert.ToInt32(frame[CommandIndex + 10]);
                else if (Command == MSAPI.CMD_DATA_MESSAGE_DL) return Convert.ToInt32(frame[CommandIndex + 14]);
                else return 0;
            }
        }
        public DateTime DM_MessageDate
        {
            get
            {
                if (Command == MSAPI.CMD_DATA_MESSAGE) return MessageDate;
                else if (Command == MSAPI.CMD_DATA_MESSAGE_DL) return new DateTime(2010, 01, 01).AddSeconds(Convert.ToDouble(BitConverter.ToUInt32(frame, CommandIndex + 5)));
                else return DateTime.MinValue;
            }
        }
        public byte[] DM_RawData
        {
            get
            {
                byte[] rawdata = null;

                // Plain messages have 10 header bytes after the command, so the payload starts at
                // +11 and holds DataLength-10 bytes; DataLength 16 gives 6. The DL kind adds 4
                // timestamp bytes, so it starts at +15 with DataLength-14 bytes. Returns null for
                // other commands, and each call allocates a new copy.
                if (Command == MSAPI.CMD_DATA_MESSAGE)
                {
                    rawdata = new byte[DataLength - 10];
                    Array.Copy(frame, CommandIndex + 11, rawdata, 0, rawdata.Length);
                }
                else if (Command == MSAPI.CMD_DATA_MESSAGE_DL)
                {
                    rawdata = new byte[DataLength - 14];
                    Array.Copy(frame, CommandIndex + 15, rawdata, 0, rawdata.Length);
                }

                return rawdata;

            }
        }

        /// <summary>
        /// Only for data messages: with any other command DM_RawData is null and BitConverter
        /// throws. Each DM_ property is recomputed from frame on every use.
        /// </summary>
        public string GetMessageString(string s)
        {

            s += "Sensor Data: Device: " + DM_SensorID.ToString();
            s += ", SensorType: " + DM_NodeDesc;
            s += ", RSSI: " + DM_RssiInbound.ToString();
            s += "dBm, Volts: " + DM_Voltage.ToString() + "V";
            s += ", STS: 0x" + DM_State.ToString("X2");

            // For node description 34, the payload is read as three signed 16-bit values in host
            // byte order, so it must be at least 6 bytes. The first is divided by 10 and shown as
            // degrees C, e.g. 235 gives 23.5; the others print as ppm and ppm-TWA. Other node
            // types print hex without separators.
            if (DM_NodeDesc == 34)
                s += string.Format(", Data: {0:#0.#° C}, {1} ppm, {2} ppm-TWA", Convert.ToDouble(BitConverter.ToInt16(DM_RawData, 0)) / 10.0d, BitConverter.ToInt16(DM_RawData, 2), BitConverter.ToInt16(DM_RawData, 4));
            else
                s += ", Data: " + BitConverter.ToString(DM_RawData).Replace("-", string.Empty);

            // For the DL kind, appends MessageDate rather than DM_MessageDate.
            if (Command == MSAPI.CMD_DATA_MESSAGE_DL) s += ", DLTIME: " + MessageDate.ToString("MM/dd/yyyy HH:mm:ss");

            return s;
        }
        #endregion

        #region Object Events

        /// <summary>
        /// Event signaling the arrival of a Sensor DataMessage
        /// </summary>
        public event EventHandler<DataMessageEventArgs> ProcessData;
        /// <summary>
        /// Event signaling the arrival of a Sensor ID Relationship
        /// </summary>
        public event EventHandler<ParentMessageEventArgs> ParentMsg;
        /// <summary>
        /// Event signaling the arrival of a Sensor DataSector Write Response
        /// </summary>
        public event EventHandler<WriteConfigEventArgs> WriteDataAck;
        /// <summary>
        /// Event signaling the arrival of a Sensor DataSector Read Response
        /// </summary>
        public event EventHandler<ReadConfigEventArgs> ReadDataAck;
        /// <summary>
        /// Event signaling the arrival of a Sensor Action/Control Response
        /// </summary>
        public event EventHandler<ActionCtrlEventArgs> ACTLAck;
        /// <summary>
        /// Event signaling the arrival of a Sensor Bootloader Response
        /// </summary>
        public event EventHandler<BootloaderEventArgs> BLoaderAck;
        /// <summary>
        /// Event signaling the arrival of a Sensor Status Responce
        /// </summary>
        public event EventHandler<SensorStatusEventArgs> SensorStatus;
        /// <summary>
        /// Event signaling the arrival of a Gateway Status Response
        /// </summary>
        public event EventHandler<NetworkStatusEventArgs> NetworkStatus;
        /// <summary>
        /// Event signaling the arrival of a Gateway Status Response but with the NOT FOUND networkt setting which implies factory fresh fullfillment mode
        /// </summary>
        public event EventHandler<EventArgs> NoNetworkFound;

        /// <summary>
        /// Each On method raises its event only when handlers are attached, with this message as
        /// sender. RX_SHandler is the only caller in this class, and a subclass may override these.
        /// Inbound RSSI arrives as signalStrength and outbound RSSI as linkQuality.
        /// </summary>
        protected virtual void OnProcessData(long sensorID, double voltage, int signalStrength, int linkQuality, int state, long gatewayID, byte[] data, DateTime messageDate)
        {
            if (ProcessData != null)
                ProcessData(this, new DataMessageEventArgs(sensorID, voltage, signalStrength, linkQuality, state, gatewayID, data, messageDate));
        }
        protected virtual void OnParentMsg(long sensorID, long parentID)
        {
            if (ParentMsg != null)
                ParentMsg(this, new ParentMessageEventArgs(sensorID, parentID));
        }
        protected virtual void OnWriteDataAck(long sensorID, int configSection)
        {
            if (WriteDataAck != null)
                WriteDataAck(this, new WriteConfigEventArgs(sensorID, configSection));
        }
        protected virtual void OnReadDataAck(long sensorID, int configSection, byte[] data)
        {
            if (ReadDataAck != null)
                ReadDataAck(this, new ReadConfigEventArgs(sensorID, configSection, data));
        }
        protected virtual void OnACTLAck(long sensorID, int actionCommand, bool isSuccess, byte[] data)
        {
            if (ACTLAck != null)
                ACTLAck(this, new ActionCtrlEventArgs(sensorID, actionCommand, isSuccess, data));
        }
        /// <summary>
        /// cmd is passed a byte from the frame, which widens to UInt16.
        /// </summary>
        protected virtual void OnBootloaderAck(long sid, UInt16 cmd, UInt16 sector, int status)
        {
            if (BLoaderAck != null)
                BLoaderAck(this, new BootloaderEventArgs(sid, cmd, sector, status));
        }
        protected virtual void OnSensorStatus(long sensorID, UInt16 sensorType, int status)
        {
            if (SensorStatus != null)
                SensorStatus(this, new SensorStatusEventArgs(sensorID, sensorType, status));
        }
        /// <summary>
        /// status is the full byte from the frame, not the masked nibble that RX_SHandler compared.
        /// </summary>
        protected virtual void OnNetworkStatus(long apsid, int devcount, int chan, int nid, int mode, int status)
        {
            if (NetworkStatus != null)
                NetworkStatus(this, new NetworkStatusEventArgs(apsid, devcount, chan, nid, mode, status));
        }
        /// <summary>
        /// Raised only when the low nibble of the network status is 1; NetworkStatus is not raised
        /// in that case.
        /// </summary>
        protected virtual void OnNoNetworkFound()
        {
            if (NoNetworkFound != null)
                NoNetworkFound(this, new EventArgs());
        }

        #endregion
    }
}
