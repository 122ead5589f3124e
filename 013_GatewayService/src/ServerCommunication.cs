/*
 * Sends one request to the configured server over TCP and waits for a reply of at least 18 bytes,
 * which it parses into a ServerResponse. A request is a 16-byte header followed by the payload.
 * The header holds the gateway ID, a zero network ID, protocol 2, a zero time field, the command,
 * a more flag and a message count. AppendMessage adds a further message and raises the count. Host
 * and port are looked up in LocalConfiguration on each send, and a failed connection or a short or
 * missing reply gives null.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Diagnostics;
using EllaTix;

namespace GatewayService
{
    public class ServerCommunication
    {
        /// <summary>
        /// Looked up in configuration on every access rather than stored.
        /// </summary>
        private string Host { get { return LocalConfiguration.FindValue("HostAddress"); } }
        private int Port { get { return LocalConfiguration.FindValue("HostPort").ToInt(); } }


        public ServerCommunication()
        {

        }

        public ServerResponse SendMessage(byte[] buffer)
        {
            TcpClient client = new TcpClient();
            try
            {
                // Only the first address DNS returns is tried; a resolve or connect failure is
                // logged as a warning and gives null.
                IPEndPoint serverEndPoint = new IPEndPoint(Dns.GetHostAddresses(Host)[0], Port);
                client.Connect(serverEndPoint);
            }
            catch (Exception exc)
            {
                WirelessSensorGateway.Log("Could Not Connect to Server \r\n" + exc.Message, EventLogEntryType.Warning, GatewayServiceEvent.Server_Communication);
                client.Close();
                return null;
            }

            try
            {
                NetworkStream clientStream = client.GetStream();
                clientStream.Write(buffer, 0, buffer.Length);
                clientStream.Flush();

                byte[] data = new byte[4096];
                // Polls up to 60 times, sleeping one second after each empty poll, so the wait for
                // a reply is about a minute.
                int idx = 60;
                int size = 0;
                while ((client.Connected) && (size == 0) && (idx > 0))
                {
                    for (; idx > 0; idx--)
                    {
                        size = 0;
                        try
                        {
                            if (clientStream.DataAvailable)
                            {
                                size = clientStream.Read(data, 0, 4096);
                                // a reply split across TCP segments: read on while its rest follows
                                Thread.Sleep(100);
                                while (clientStream.DataAvailable && size < data.Length)
                                {
                                    size += clientStream.Read(data, size, data.Length - size);
                                    Thread.Sleep(100);
                                }
                            }
                        }
                        catch
                        {
                            // A read error ends this round of polling with size 0 and idx
                            // unchanged; the outer loop starts another round only while the socket
                            // still reports connected.
                            break;
                        }
                        if (size > 0)
                        {
                            break;
                        }
                        Thread.Sleep(1000);
                    }
                    // Replies shorter than the 18-byte response header are dropped and give null.
                    if (size >= 18)
                    {
                        return new ServerResponse(size, data);
                    }
                }
                return null;
            }
            finally
            {
                // The connection is closed on every exit, including when a response is returned.
                client.Close();
            }
        }

        public ServerResponse SendMessage(long gatewayID, eTCPCommand requestType)
        {
            // A gateway ID of zero or below gives null without opening a connection.
            if (gatewayID <= 0)
                return null;
            return SendMessage(BuildServerMessage(gatewayID, requestType));
        }

        public ServerResponse SendMessage(long gatewayID, eTCPCommand requestType, bool more, int count, byte[] payload)
        {
            if (gatewayID <= 0)
                return null;
            return SendMessage(BuildServerMessage(gatewayID, requestType, more, count, payload));
        }

        public static byte[] BuildServerMessage(long gatewayID, eTCPCommand requestType)
        {
            return GetHeaderForServer(gatewayID, requestType, false, 0);
        }

        public static byte[] BuildServerMessage(long gatewayID, eTCPCommand requestType, bool more, int count, byte[] payload)
        {
            byte[] serverMessage = GetHeaderForServer(gatewayID, requestType, more, count);

            // The payload is appended unchanged; more and count are only written into the header,
            // not checked against it.
            byte[] message = new byte[serverMessage.Length + payload.Length];
            Array.Copy(serverMessage, message, serverMessage.Length);
            Array.Copy(payload, 0, message, serverMessage.Length, payload.Length);

            return message;
        }

        public static byte[] AppendMessage(byte[] serverMessage, byte[] messageToAppend)
        {
            byte[] message = new byte[serverMessage.Length + messageToAppend.Length];
            Array.Copy(serverMessage, message, serverMessage.Length);
            Array.Copy(messageToAppend, 0, message, serverMessage.Length, messageToAppend.Length);

            // Increments the message count at offset 14. The field is read as signed, so stored
            // counts from 32767 to 65534 make Convert.ToUInt16 throw OverflowException.
            short count = BitConverter.ToInt16(message, 14);
            count++;
            Array.Copy(BitConverter.GetBytes(Convert.ToUInt16(count)), 0, message, 14, 2);

            return message;
        }

        private static byte[] GetHeaderForServer(long gatewayID, eTCPCommand requestType, bool more, int count)
        {
            byte[] retVal = new byte[16];
            // Convert.ToUInt32 throws OverflowException for IDs outside the 32-bit unsigned range.
            // Multi-byte fields use BitConverter and so follow the host byte order.
            Array.Copy(BitConverter.GetBytes(Convert.ToUInt32(gatewayID)), 0, retVal, 0, 4); // UInt32 GatewayID
            Array.Copy(BitConverter.GetBytes(Convert.ToUInt32(0)), 0, retVal, 4, 4); // UInt32 NetworkID
            Array.Copy(BitConverter.GetBytes(Convert.ToUInt16(2)), 0, retVal, 8, 2); // UInt16 Protocol (2)
            Array.Copy(BitConverter.GetBytes(Convert.ToUInt16(0)), 0, retVal, 10, 2); // UITime
            retVal[12] = (byte)requestType; // eTCPCommand
            retVal[13] = (more) ? ((byte)1) : ((byte)0); // Boolean (0x00 or 0x01)
            Array.Copy(BitConverter.GetBytes(Convert.ToUInt16(count)), 0, retVal, 14, 2); // Number of messages
            return retVal;
        }

        /// <summary>
        /// Overwrites the 16-bit message count at offset 14 in place.
        /// </summary>
        private static void SetCount(ref byte[] buffer, int count)
        {
            Array.Copy(BitConverter.GetBytes(Convert.ToUInt16(count)), 0, buffer, 14, 2);
        }

        /// <summary>
        /// Sets the more flag byte at offset 13 to 1 or 0.
        /// </summary>
        private static void SetMore(ref byte[] buffer, bool more)
        {
            buffer[13] = (more) ? (byte)1 : (byte)0;
        }

    }
}
