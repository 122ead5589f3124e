/*
 * Serves a small TCP command protocol for the gateway and pushes data to every connected client.
 * The constructor starts a listener and an asynchronous accept loop. Each accepted connection is
 * then served on the accept callback's thread: every read is treated as one command whose first
 * byte selects the action, and the reply goes back on the same stream. Clients are kept in a
 * shared list, guarded by locking the list itself. SendData walks that list to broadcast, and
 * Dispose empties it after stopping the listener.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Net;
using System.Diagnostics;
using System.Threading;
using System.Configuration;
using WirelessSensorGatewayAPI;
using EllaTix;

namespace GatewayService
{
    public class DataFeed : IDisposable
    {
        #region Variables

        WirelessSensorGateway _GatewayInstance;

        TcpListener _TcpListener;
        /// <summary>
        /// Every access locks on this list, because accept callbacks, SendData callers and Dispose
        /// all change it.
        /// </summary>
        volatile List<TcpClient> _RunningClients;

        #endregion Variables

        public DataFeed(WirelessSensorGateway instance, int listeningPort)
        {
            _GatewayInstance = instance;
            // commands here reset, re-form or redirect the gateway with no sign-in: only this machine is served,
            // unless StatusListenerAddress names another address to listen on (0.0.0.0: every one)
            _TcpListener = new TcpListener(IPAddress.Parse(ConfigurationManager.AppSettings["StatusListenerAddress"] ?? "127.0.0.1"), listeningPort);
            _RunningClients = new List<TcpClient>();
            // Start must come before BeginAcceptTcpClient; only one accept is pending at a time,
            // and each callback arms the next.
            _TcpListener.Start();
            _TcpListener.BeginAcceptTcpClient(new AsyncCallback(HandleTCPRequestAsync), _TcpListener);
        }

        public void Dispose()
        {
            // Stopping first ends the accept loop. Closing a client makes its read loop fail, and
            // its finally block then finds it gone from the list and only closes it again.
            _TcpListener.Stop();

            lock (_RunningClients)
            {
                foreach (TcpClient client in _RunningClients)
                { 
                    client.Close();
                }
                _RunningClients.Clear();
            }
        }

        private void HandleTCPRequestAsync(IAsyncResult ar)
        {
            try
            {
                TcpListener listener = (TcpListener)ar.AsyncState;
                TcpClient client = null;
                try
                {
                    // This throws when the listener was stopped or the accept failed, and client
                    // then stays null.
                    client = listener.EndAcceptTcpClient(ar);
                }
                catch (Exception ex)
                {
                    WirelessSensorGateway.Log("GatewayService.DataFeed.HandleTCPRequestAsync(IAsyncResult ar) -> TcpListener.EndAcceptTcpClient(ar): " + ex.Message, EventLogEntryType.Information, GatewayServiceEvent.Socket_Error);                                
                }
                
                //Accept the About to process a new client connection
                listener.BeginAcceptTcpClient(new AsyncCallback(HandleTCPRequestAsync), listener);
                // The next accept is armed before this client is served, because
                // HandleTCPClientComm runs on this thread until the client goes away; on a stopped
                // listener the re-arm throws and the outer catch logs it.
                if(client != null)
                    HandleTCPClientComm(client);
            }
            catch (Exception ex)
            {
                WirelessSensorGateway.Log("GatewayService.DataFeed.HandleTCPRequestAsync(IAsyncResult ar): " + ex.Message, EventLogEntryType.Information, GatewayServiceEvent.Socket_Error);
            }
        }

        private void HandleTCPClientComm(Object client)
        {
            TcpClient tcpClient = (TcpClient)client;
            NetworkStream stream = tcpClient.GetStream();

            try
            {
                WirelessSensorGateway.Log("Client added to list", EventLogEntryType.Information, GatewayServiceEvent.Other);
                lock (_RunningClients)
                    _RunningClients.Add(tcpClient);
                // The 10 second timeout bounds each Read call, while waiting for data is handled
                // by the polling loop below.
                stream.ReadTimeout = 10000;

                int iBytesRead;

                byte[] buffer = new byte[4096];

                while (true)
                {
                    try
                    {
                        iBytesRead = 0;

                        // This polls every 100 ms for up to 65 seconds; if no data arrives in that
                        // time, iBytesRead stays 0 and the connection is closed as stale.
                        DateTime startTime = DateTime.Now.AddSeconds(65);

                        while (DateTime.Now < startTime)
                        {
                            if (stream.DataAvailable)
                            {
                                iBytesRead = stream.Read(buffer, 0, 4096);
                                break;
                            }
                            Thread.Sleep(100); //Back off check for STALE KILL
                        }

                        // Read also returns 0 when the peer has closed the connection, so both
                        // idle and closed clients leave the loop here.
                        if (iBytesRead == 0)
                        {
                            break;
                        }    
                    }
                    catch //something unexpected has happened (50000 threads eliminated, again).
                    { 
                        break; //We need to exit this processing loop, client is indeterminate.
                    }
                    ///Create a new message buffer, before HandleMessage
                    byte[] reply_buffer = new byte[iBytesRead];
                    // The copy is sized to the bytes received, so the shared 4096-byte buffer can
                    // be reused by the next read.
                    Array.Copy(buffer, reply_buffer, iBytesRead);

                    TCPMessageType type = (TCPMessageType)reply_buffer[0];

                    byte[] return_buffer;
                    try
                    {
                        switch (type)
                        {
                            case TCPMessageType.GetStatus:
                                // This is true for Active, Loading_Sensor_List or
                                // Load_Sensor_List. Example: Active gives !(false && true), which
                                // is true.
                                bool running = !(_GatewayInstance.Status != USB_State.Active && _GatewayInstance.Status != USB_State.Loading_Sensor_List) || _GatewayInstance.Status == USB_State.Load_Sensor_List;
                                return_buffer = WirelessSensorGatewayAPI.GatewayMessage.BuildNetworkStatus(_GatewayInstance.GatewayID, _GatewayInstance.Channel, running, _GatewayInstance.DeviceCount);
                                // The check starts after the reply is built, so the reply reports
                                // the state from before it.
                                _GatewayInstance.CheckNetworkStatus();
                                break;
                            case TCPMessageType.SendData:
                                _GatewayInstance.SendData();
                                return_buffer = WirelessSensorGatewayAPI.GatewayMessage.BuildCommandAck(reply_buffer[0]);
                                break;
                            case TCPMessageType.UpdateList:
                                _GatewayInstance.LoadSensorIDsFromServer(true);
                                return_buffer = WirelessSensorGatewayAPI.GatewayMessage.BuildCommandAck(reply_buffer[0]);
                                break;
                            case TCPMessageType.ForceNewNetwork:
                                _GatewayInstance.ForceNewNetwork();
                                return_buffer = WirelessSensorGatewayAPI.GatewayMessage.BuildCommandAck(reply_buffer[0]);
                                break;
                            case TCPMessageType.ResetDefaults:
                                _GatewayInstance.ResetDefaults();
                                return_buffer = WirelessSensorGatewayAPI.GatewayMessage.BuildCommandAck(reply_buffer[0]);
                                break;
                            case TCPMessageType.SetServer:
                                {
                                    // Byte 0 is the type, bytes 1 and 2 are the port in host byte
                                    // order (0x50 0x00 gives 80 on a little-endian machine), and
                                    // the address starts at byte 3. A zero at byte 7 selects
                                    // ExtractIP at offset 3; any other value selects a
                                    // null-terminated string from offset 3 with limit 128. A
                                    // message shorter than 8 bytes throws and gets the error
                                    // reply.
                                    UInt16 port = BitConverter.ToUInt16(reply_buffer, 1);
                                    string ipString;
                                    if (reply_buffer[7] == 0)
                                        ipString = _GatewayInstance.ExtractIP(reply_buffer, 3);
                                    else
                                        ipString = _GatewayInstance.ExtractNullTermString(reply_buffer, 3, 128);

                                    _GatewayInstance.SetServerLocation(ipString, port);

                                    return_buffer = WirelessSensorGatewayAPI.GatewayMessage.BuildCommandAck(reply_buffer[0]);
                                }
                                break;
                            case TCPMessageType.SetHeartbeatTime:
                                {
                                    // The value is an unsigned 16-bit number, so the heartbeat
                                    // ranges from 0 to 65535 with no fraction.
                                    double heartbeatTime = (double)BitConverter.ToUInt16(reply_buffer, 1);
                                    _GatewayInstance.SetGatewayHeartbeat(heartbeatTime);

                                    return_buffer = WirelessSensorGatewayAPI.GatewayMessage.BuildCommandAck(reply_buffer[0]);
                                }
                                break;
                           default:
                                    // The error reply is 0xFF followed by the received type byte,
                                    // the same shape used when a command throws.
                                    return_buffer = new byte[] { 0xFF, (byte)type };
                                    break;
                        }
                    }
                    catch(Exception ex)
                    {
                        return_buffer = new byte[] { 0xFF, (byte)type };
                    }

                    stream.Write(return_buffer, 0, return_buffer.Length);
                    stream.Flush();
                }
            }
            catch(Exception ex)
            {
                WirelessSensorGateway.Log("GatewayService.DataFeed.HandleTCPClientComm(object client)" + ex.Message, EventLogEntryType.Error, GatewayServiceEvent.Socket_Error);
            }
            finally
            {
                // Contains is checked because SendData or Dispose may already have removed this
                // client. The lock covers only the if statement, and Close runs either way.
                lock (_RunningClients)
                if (_RunningClients.Contains(tcpClient))
                {
                    WirelessSensorGateway.Log(DateTime.Now.ToString() + " Client removed from list Thread: " + Thread.CurrentThread.ManagedThreadId + ", ClientHandle: " + tcpClient.Client.Handle.ToString(), EventLogEntryType.Information, GatewayServiceEvent.Socket_Error);
                    _RunningClients.Remove(tcpClient);
                }
                tcpClient.Close();        
            }
        }

        public void SendData(byte[] buffer)
        {
            try
            {
                lock (_RunningClients)
                for (int i = _RunningClients.Count - 1; i >= 0; --i)
                {
                    TcpClient tcpClient = _RunningClients[i];
                    try
                    {
                        NetworkStream NS = tcpClient.GetStream();
                        NS.Write(buffer, 0, buffer.Length);
                        NS.Flush();
                    }
                    catch (Exception ex)
                    {
                        WirelessSensorGateway.Log("GatewayService.DataFeed.SendData(byte[] buffer): " + ex.Message, EventLogEntryType.Warning, GatewayServiceEvent.Socket_Error);
                        WirelessSensorGateway.Log(DateTime.Now.ToString() + " Client removed from list Thread: " + Thread.CurrentThread.ManagedThreadId + ", ClientHandle: " + tcpClient.Client.Handle.ToString(), EventLogEntryType.Information, GatewayServiceEvent.Socket_Error);
                        _RunningClients.Remove(tcpClient);
                        tcpClient.Close();
                    }
                }
            }
            catch(Exception ex)
            {
                WirelessSensorGateway.Log("GatewayService.DataFeed.SendData(byte[] buffer): " + ex.Message, EventLogEntryType.Warning, GatewayServiceEvent.Other);
            }
        }
    }
}
