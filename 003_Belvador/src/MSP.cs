using System;
using System.Text;
/// <summary>
/// This file defines the messaging protocol used to enable messages via an radio or cell modem. A messages
/// is a succednt series of bytes placed in a packet to transmit to the end user. An example of a message 
/// is "Give me the firmware version" the reponse to that would be another messages that says "The firmware
/// version is x.x" Logged messages begin with "TX" for a transmitted message or "RX" for a received
/// message. That is followed by the message id and the packet number (ND).
/// </summary>
namespace Belvador
{
    public class MSP
    {
        #region Constants

        public const Byte MTYPE_ACK     = 0;     //Generic Message Acknowlegement
        public const Byte MTYPE_ERROR   = 0xff;  //Generic Message Error
        public const Byte MTYPE_RDATA   = 0x01;  //Message data read
        public const Byte MTYPE_WDATA   = 0x02;  //Message data write
        public const Byte MTYPE_SCFG    = 0x08;  //Secure Transfer (Provisioning)
        public const Byte MTYPE_STIME   = 0x10;  //Set APN time
        public const Byte MTYPE_SMODE   = 0x11;  //Set APN mode
        public const Byte MTYPE_WMSG    = 0x12;  //Waiting Message - Put a message in the waiting message queue on the server
        public const Byte MTYPE_MDF     = 0x27;  //Message Delivery Failed - server queue couldn't send a message, may or may not always work
        public const Byte MTYPE_STN     = 0x29;  //Spurious Traffic Notification - ack on a SOM/SDM that we don't want
        public const Byte MTYPE_ACTL    = 0x33;  //Action Control - DPower stuff
        public const Byte MTYPE_WCODE   = 0x45;  //Write code (for assemebler event block to AEB)
        public const Byte MTYPE_SOM     = 0x50;  //Start of Message - Orphan Message to AWARE
        public const Byte MTYPE_SDM     = 0x51;  //Start of Data Message - Stream Reading to Gateway/Server

        public const Byte MSPTYPE_MNP   = 0xa1;  //Belvador (Embedded) Network Protocol
        public const Byte MSPTYPE_RFMNP = 0xa5;  //Radio-Frequency Belvador Network Protocol

        #endregion

        #region Member Data

        private int MNPIdx;                                  // index of the MNP part within the packet
        public Byte[] msp = new Byte[64];                    // byte array to hold the message/packet bytes

        #endregion

        #region Constructors

        public MSP()
        {
        }

        public MSP(byte[] indata)
        {
            System.Array.Copy(indata, msp, msp.Length);
            SetMNPIdx();
        }

        public MSP(Byte Type, long SID, UInt16 NDesc, Byte[] mnppart)
        {
            msp[0] = Type;
            msp[1] = (Byte)(mnppart.Length + 8);
            SetMNPIdx();

            msp[MNPIdx + 1] = (Byte)(mnppart.Length - 1);

            System.Array.Copy(BitConverter.GetBytes(SID), 0, msp, MNPIdx + 2, 4);
            System.Array.Copy(BitConverter.GetBytes(NDesc), 0, msp, MNPIdx + 6, 2);

            System.Array.Copy(mnppart, 0, msp, MNPIdx + 8, mnppart.Length);
            msp[MNPIdx] = MSP_ReturnCRC();
        }

        #endregion

        #region MSP Handler Functions

        private void SetMNPIdx()
        {
               if (msp[0] == MSPTYPE_MNP) MNPIdx = 2;
            else if (msp[0] == MSPTYPE_RFMNP) MNPIdx = 4;
            else throw new Exception("MSP Type Not Supported");
        }

        public bool isSpecialSetTimeResponse()
        {
            if (msp[MNPIdx + 8] == MTYPE_ACK) //If this is an ACK
            {
                if (msp[MNPIdx + 9] == MTYPE_STIME) //And this is an ACK for STIME
                {
                    return true;
                }
            }

            return false;
        }

        public bool isSpuriousMessage()
        {
            if (msp[MNPIdx + 8] == MTYPE_SDM || msp[MNPIdx + 8] == MTYPE_SOM)
                return true;
            else
                return false;
        }

        public bool isMDFMessage()
        {
            if (this.msgID == GlobalAPN.SID && msp[MNPIdx + 8] == MTYPE_MDF)
            {
                if (MDFmsgID == 17)
                    return false; //HEURISTIC: Even though MDF says it failed, it usually succeeds because the APN doesn't recognize the {17} mode message.
                else
                    return true;
            }
            else return false;
        }

        public bool isAck2Command(MSP cmd)
        {
            if (msp[MNPIdx + 8] == MTYPE_ERROR) return true; //an ERROR is a response to any command (this may need to be revised)
            if (msp[MNPIdx + 10] == MTYPE_ERROR) return true;
            if (msp[MNPIdx + 8] != MTYPE_ACK) return false; //This isn't an ACK, its not a response to anything, so just return false

            if (!(msp[MNPIdx + 9] == cmd.msp[10])) return false; //This isn't for the right command

            switch (msp[MNPIdx + 9])
            {
                case MTYPE_RDATA:
                case MTYPE_WDATA:
                case MTYPE_SCFG:
                case MTYPE_ACTL:
                case MTYPE_WCODE:
                    if (msp[MNPIdx + 10] == cmd.msp[11]) return true; //If the sector numbers match up we have a response to this command
                    return false;
                case MTYPE_STIME:
                case MTYPE_SMODE:
                case MTYPE_WMSG:
                default:
                    return true; //These don't need any more accuracy, since they can only have one response
            }
        }

        /// <summary>
        /// This method describes this message as a TX message. It analyzes the bytes
        /// to determine the message type. This method is to be used to analyze 
        /// transmitted messages only.
        /// </summary>
        /// <remarks>The method is called whenever a message is transmitted.</remarks>
        /// <returns>The text describing the message, or an empty string for an unknown message type</returns>
        public string MSP_TX_SHandler()
        {
            string text = StartNaming(true); //Start the message string with the sender... and that its a TX

            switch (msp[MNPIdx + 8])
            {
                case MSP.MTYPE_RDATA:
                    text = text + "Request Read (Sector-" + msp[MNPIdx + 9].ToString() + ")";
                    break;
                case MSP.MTYPE_WDATA:
                    text = text + "Request Write (Sector-" + msp[MNPIdx + 9].ToString() + ")";
                    break;
                case MSP.MTYPE_STIME:
                    text = text + "Set APN time to - " + DateTime.Now.ToString("T") + " (code " + BitConverter.ToUInt16(msp, MNPIdx + 10).ToString();
                    text = text + ((msp[MNPIdx + 9] == 1) ? "PM)" : "AM)");
                    break;
                case MSP.MTYPE_SMODE:
                    if (msp[MNPIdx + 9] == 0) text += "APN Mode --> IDLE";
                    else if (msp[MNPIdx + 9] == 1) text += "APN Mode --> ACTIVE";
                    else text += "APN Mode --> TEST";
                    break;
                case MSP.MTYPE_WMSG:
                    if (msp[MNPIdx + 9] == 1) text = text + "Sending Waiting Message for " + BitConverter.ToUInt32(msp, MNPIdx + 10).ToString();
                    else text = text + "Sending No Waiting Message for " + BitConverter.ToUInt32(msp, MNPIdx + 10).ToString();
                    break;
                case MSP.MTYPE_ACTL:
                    if (msp[MNPIdx + 9]==0) //AWARE MODE
                    {
                        if(msp[MNPIdx+10]==0)text +="Activate";
                        else text +="Deactivate";
                        text +=" Sensor";
                    }
                    else if(msp[MNPIdx+9]==1) //TEST MODE
                    {
                        if (msp[MNPIdx + 10] == 0) text += "Deactivate";
                        else text += "Activate";
                        text += " Test Mode";
                    }
                    else if(msp[MNPIdx+9]==2) //DEPLOY MODE
                    {
                        if (msp[MNPIdx + 10] == 0) text += "Deactivate";
                        else text += "Activate";
                        text += " Aware Mode";
                    }
                    else text += "Unknown ACTL Command";
                    break;
                
                case MSP.MTYPE_SCFG:
                    text += "Secure Transfer ";
                    if (msp[MNPIdx + 9] == 0) text += "(Link Provisioning)";
                    else if (msp[MNPIdx + 9] == 1) text += "(Device Provisioning)";
                    else text += "(Gloabal Provisioning)";
                    break;

                default:
                    text = string.Empty;
                    break;
            }

            return text;
        }

        /// <summary>
        /// This method describes this message as an RX message. It analyzes the bytes
        /// to determine the message type. This method is to be used to analyze 
        /// received messages only. It will not work with transmitted messages.
        /// </summary>
        /// <remarks>The method is called whenever a message is received.</remarks>
        /// <returns>The text describing the message, or an empty string if the CRC fails, the ack type is unknown or the data length does not fit the packet</returns>
        public string MSP_RX_SHandler()
        {
            if (msp[MNPIdx] != MSP_ReturnCRC()) return string.Empty;
            string text = StartNaming(false); //Start the message string with the sender... and that its an RX
            int RSSI = Convert.ToInt32(msp[2]);
            if (RSSI >= 0x80) RSSI -= 0x100;

            switch (msp[MNPIdx + 8])
            {
                case MTYPE_ACK:

                    switch (msp[MNPIdx + 9])
                    {
                        case MTYPE_RDATA: //Data Request

                            text = text + "Read Sector- " + msp[MNPIdx + 10].ToString() + ": ";

                            switch(msp[MNPIdx + 10])
                            {
                                case 00: //Configuration Info
                                case 01: //Configuration Info
                                case 02: //Configuration Info
                                case 03: //Configuration Info
                                    text += Encoding.ASCII.GetString(msp, MNPIdx + 11, 32);
                                    break;
                                default:
                                    text += MSP_HexPrint(MNPIdx + 11, MNPIdx + 11 + 32);
                                    break;
                            }
                            
                            if (msp[MNPIdx + 10] == 0x0a)
                                GlobalAPN.CID = BitConverter.ToUInt32(msp, MNPIdx + 15);

                            try
                            {
                                byte[] ReadData = new byte[32];
                                Array.Copy(msp, MNPIdx + 11, ReadData, 0, 32);
                                OnReadDataAck(System.Convert.ToInt64(msgID), Convert.ToInt32(msp[MNPIdx + 10]), ReadData);
                            }
                            catch (Exception e) 
                            {
                                text += String.Format("\r\nError Reporting Sector Read - SID:{0} Sector:{1}", msgID, msp[MNPIdx + 10].ToString());
                                RendaDex.WriteExceptionToLog(this, e);
                            }
                            break;

                        case MTYPE_WDATA: //Write Event

                            text = text + "Written Sector- " + msp[MNPIdx + 10].ToString() + ": ";

                            try
                            {
                                OnWriteDataAck(System.Convert.ToInt64(msgID), Convert.ToInt32(msp[MNPIdx + 10]));
                            }
                            catch (Exception e)
                            {
                                text += String.Format("\r\nError Reporting Sector Written - SID:{0} Sector:{1}", msgID, msp[MNPIdx + 10].ToString());
                                RendaDex.WriteExceptionToLog(this, e);
                            }
                                break;

                        case MTYPE_SCFG: //Secure Transfer acknowledged

                            text += "Secure Transfer Ack ";
                            if (msp[MNPIdx + 10] == 0) text += "(Link Provisioning)";
                            else if (msp[MNPIdx + 10] == 1) text += "(Device Provisioning)";
                            else text += "(Gloabal Provisioning)";
                            break;

                        case MTYPE_STIME: //A request to Set the Time has been successfully recieved

                            GlobalAPN.SID = BitConverter.ToUInt32(msp, MNPIdx + 2);

                            text += "APN Time Set";
                            try
                            {
                                OnTimeSetAck(GlobalAPN.SID);
                            }
                            catch (Exception e)
                            {
                                text += String.Format("\r\nError Reporting Time Set - SID:{0}", msgID);
                                RendaDex.WriteExceptionToLog(this, e);
                            }
                                break;

                        case MTYPE_SMODE: //A request to Change the APN Mode has been recieved

                            if (msp[MNPIdx + 10] < 253) // APN Supported Modes
                                text += "APN Mode Changed";
                            else
                                text = text + "APN Mode Request Failed! (" + msp[MNPIdx + 10].ToString() + ")";

                            try
                            {
                                OnModeSetAck(Convert.ToInt32(msp[MNPIdx + 10]));
                            }
                            catch (Exception e)
                            {
                                text += String.Format("\r\nError Reporting Mode Set - Mode:{0}", msp[MNPIdx + 10]);
                                RendaDex.WriteExceptionToLog(this, e);
                            }
                                break;

                        case MTYPE_WMSG: //A request to Put A Message in the Queue has been recieved
                            text += string.Format("Waiting Message {0}SUCCESSFULLY enqueued.",
                                (msp[MNPIdx + 10] == 0) ? "FAILED to be " : "has been ");
                            break;

                        case MTYPE_ACTL: //A request to use Action Control for DPower Compliance

                            text += string.Format("ACTL change {0}", (msp[MNPIdx + 11] == 0) ? "successful" : "failed!");

                            try
                            {
                                if (msp[MNPIdx + 11] == 0)
                                    OnACTLAck(Convert.ToInt64(msgID), 0);
                            }
                            catch (Exception e)
                            {
                                text += String.Format("\r\nError Reporting Sector Read - SID:{0} Sector:{1}", msgID, msp[MNPIdx + 10].ToString());
                                RendaDex.WriteExceptionToLog(this, e);
                            }
                            break;

                        case MTYPE_WCODE: //Request to write an ASM Event Block

                            text = text + "Write Code Sector: " + msp[MNPIdx + 10].ToString();
                            break;

                        default:
                            text = string.Empty;
                            return text;
                    }
                    break;
                case MSP.MTYPE_STN:
                    text = text + "Spurious Traffic Notification Was Received" + msp[MNPIdx+8].ToString("X2");
                    break;

                case MSP.MTYPE_SOM:     //An orphan message
                    text = text + "Orphan Message- CNTR: " + BitConverter.ToUInt16(msp, MNPIdx + 9).ToString();
                    text = text + ", CCID: " + BitConverter.ToUInt32(msp, MNPIdx + 11).ToString();
                    text = text + ", PWR: " + msp[MNPIdx + 15].ToString();
                    text = text + ", STATE: " + msp[MNPIdx + 16].ToString();
                    if ((msp[MNPIdx + 16] & 0x01) == 0x01) text += " Test Mode Active";
                    if ((msp[MNPIdx + 16] & 0x02) == 0x02) text += " Aware Mode Active";
                    break;

                case MSP.MTYPE_SDM:     //A spurious message--stream reads after an orphan or reading message
                    long sid = BitConverter.ToUInt32(msp, MNPIdx + 2);
                    int actualBattVolts = Convert.ToInt32(msp[MNPIdx + 11]);
                    int effectiveVoltage = Convert.ToInt32(msp[MNPIdx + 12]);
                    if (effectiveVoltage >= 128) effectiveVoltage -= 256;
                    int state = Convert.ToInt32(msp[MNPIdx + 14]);
                    DateTime messageDate = DateTime.UtcNow; //The APN has no date, and so doesnt, and shouldnt track reading messages, this will be fixed at the server.
                    int dataLength = System.Convert.ToInt32(msp[1]) - 17; //The Data is the message length -17, which is 8 (mnp header) + 8 (sdm header) + 1 (checksum)
                    if (dataLength < 0 || MNPIdx + 15 + dataLength > msp.Length)
                        return string.Empty;
                    byte[] data = new byte[dataLength];

                    Array.Copy(msp, MNPIdx + 15, data, 0, data.Length);
                    
                    text = text + "SDM- CNTR: " + BitConverter.ToUInt16(msp, MNPIdx + 9).ToString();
                    text = text + ", PWR: " + actualBattVolts.ToString(); //battery voltage
                    text = text + ", RSSI: " + RSSI.ToString(); //rssi as measured by modem
                    text = text + ", STS: " + state.ToString();
                    text = text + ", Data: " + BitConverter.ToString(data).Replace("-", string.Empty);

                    try
                    {
                        OnProcessData(sid, actualBattVolts, RSSI, effectiveVoltage, state, GlobalAPN.SID, data, messageDate);
                    }
                    catch (Exception e)
                    {
                        text = "ERROR processing SDM: " + text;
                        RendaDex.WriteInfoToLog(this, "ERROR SDM: " + MSP_HexPrint(0, msp.Length));
                        RendaDex.WriteExceptionToLog(this, e);
                    }
                    break;

                case MSP.MTYPE_MDF:     //A message that the server was unable to send was recieved

                    text = text + "Message Delivery Failure for " + MDFmsgID.ToString();
                    break;

                default:
                    text = text + "Unknown Message Type" + msp[MNPIdx + 8].ToString("X");
                    break;

            }

            if (msp[0] == MSPTYPE_RFMNP)
            {
                text = text + " (" + RSSI.ToString() + ")";
            }

            return text;
        }

        #endregion

        #region Message Methods

        #region Data Processing Methods Left for AEB Later
        public event EventHandler<DataMessageEventArgs> ProcessData; //Recieved an unexpected (spurious) data message (Stream Read or Orphan)
        public event EventHandler<WriteConfigEventArgs> WriteDataAck; //Recieved an ack for a write request
        public event EventHandler<ReadConfigEventArgs> ReadDataAck; //Recieved an ack for a read request
        #endregion

        public event EventHandler<SensorIDEventArgs> TimeSetAck; //Recieved an ack for a set time request
        public event EventHandler<ModeSetEventArgs> ModeSetAck; //Recieved an ack for a set mode request
        public event EventHandler<ActionCtrlEventArgs> ACTLAck; //Recieved an ack for an action control message (DPow)

        protected virtual void OnProcessData(long sensorID, double voltage, int rssiInbound, int rssiOutbound, int state, long gatewayID, byte[] data, DateTime messageDate)
        {
            if (ProcessData != null)
                ProcessData(this, new DataMessageEventArgs(sensorID, voltage, rssiInbound, rssiOutbound, state, gatewayID, data, messageDate));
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

        protected virtual void OnTimeSetAck(long sensorID)
        {
            if (TimeSetAck != null)
                TimeSetAck(this, new SensorIDEventArgs(sensorID));
        }

        protected virtual void OnModeSetAck(int mode)
        {
            if (ModeSetAck != null)
                ModeSetAck(this, new ModeSetEventArgs(mode));
        }

        protected virtual void OnACTLAck(long sensorID, int actionCommand)
        {
            if (ACTLAck != null)
                ACTLAck(this, new ActionCtrlEventArgs(sensorID, actionCommand, true, new byte[0]));
        }

        public uint msgID
        {
            get { return BitConverter.ToUInt32(msp, MNPIdx + 2); }
        }

        public uint MDFmsgID
        {
            get { return BitConverter.ToUInt32(msp, MNPIdx + 9); }
        }

        public UInt16 msgND
        {
            get { return BitConverter.ToUInt16(msp, MNPIdx + 6); }
        }

        private string StartNaming(bool isTX)
        {
            string text = System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss.fff: ");
            if (isTX)  text += "TX[";
            else text += "RX[";

            text = text + msgID.ToString() + "] ";
            text = text + "[" + msgND.ToString() + "]: ";
            return text;
        }

        /// <summary>
        /// Calculate the 8 bit CRC using the 8 bit CRC algorithm for the current message.
        /// </summary>
        /// <remarks>The Method is called whenever a message about to be transmitted is formatted or combined.</remarks>
        /// <returns>The crc value is returned to the calling method from this method.</returns>
        public Byte MSP_ReturnCRC()
        {
            Byte crc = 0;
            int last = Math.Min((msp[1] + MNPIdx) - 1, msp.Length - 1);
            for (int i = MNPIdx + 1; i <= last; i++)
                crc = CRC8.AddStep2CRC(crc, msp[i]);
            return crc;
        }
        
        /// <summary>
        /// This method prints the message bytes in the given range as hexadecimal text.
        /// </summary>
        /// <remarks>The method is called whenever a debug message is created and the message has a hexadecimal value that you want to be able to read.</remarks>
        /// <param name="idx">The index of the first byte to print</param>
        /// <param name="end">The index after the last byte to print</param>
        /// <returns>The hexadecimal text of the bytes</returns>
        private string MSP_HexPrint(int idx, int end)
        {
            string text = "0x";
            while (idx < end)
            {
                text = text + ((int)(msp[idx] / 16)).ToString("X1") + (msp[idx] % 16).ToString("X1") + " ";
                idx++;
            }
            return text;
        }

        /// <summary>
        /// This method computes an initialization vector for the AES encryption from the two "helping" bytes
        /// that the caller has already loaded into the message tail.
        /// </summary>
        /// <remarks>Each byte of the 16 byte vector is derived with the 8 bit CRC step from the two bytes before it.
        /// Note: this implementation does not produce a fully random IV.</remarks>
        /// <param name="help1">The first helping byte</param>
        /// <param name="help2">The second helping byte</param>
        /// <returns>The initialization vector is returned to the caller</returns>
        public static byte[] GenerateAESIV(Byte help1, Byte help2)
        {
            byte[] ret = new byte[16];
            ret[0] = CRC8.AddStep2CRC(help1, help2);
            ret[1] = CRC8.AddStep2CRC(help2, ret[0]);
            
            for (int i = 2; i < 16; i++)
            {
                ret[i] = CRC8.AddStep2CRC(ret[i-2],ret[i-1]);
            }
            return ret;
        }

        #endregion

        #region Crypt Keys

        public static byte[] CryptSTKey = new byte[] {  0x00, 0x00, 0x00, 0x00, 
                                                        0x00, 0x00, 0x00, 0x00, 
                                                        0x00, 0x00, 0x00, 0x00,
                                                        0x00, 0x00, 0x00, 0x00};

        public static byte[] CryptGLKey = new byte[] {  0x00, 0x00, 0x00, 0x00, 
                                                        0x00, 0x00, 0x00, 0x00, 
                                                        0x00, 0x00, 0x00, 0x00, 
                                                        0x00, 0x00, 0x00, 0x00};

        public static byte[] CryptCLKey = new byte[] {  0x00, 0x00, 0x00, 0x00, 
                                                        0x00, 0x00, 0x00, 0x00, 
                                                        0x00, 0x00, 0x00, 0x00, 
                                                        0x00, 0x00, 0x00, 0x00};
        #endregion
    }
}
