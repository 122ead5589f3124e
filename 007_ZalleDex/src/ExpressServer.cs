/*
 * Receives gateway packets on one TCP listener and one UDP socket, reads the 16-byte header,
 * decrypts with the gateway's session key when the header asks for it, and answers with a 16-byte
 * header plus a body chosen by the packet's response code. The async accept and receive callbacks
 * hand each read or datagram to HandleTCPClientComm or HandleUDPSocketComm, which find the gateway
 * and pass the packet to ProcessPacket. ProcessPacket records the gateway message, builds the
 * reply and writes it back over the same transport. Sensor data frames are parsed on separate
 * threads and passed to the Desktop instance. Start opens the sockets; Stop clears _IsRunning,
 * closes them and waits up to about 30 seconds for handlers counted in _RunningClients.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.IO;
using EllaTix;
using Belvador;

namespace ZalleDex
{
	/// <summary>
	/// One instance owns one TCP listener and one UDP socket at a time, plus the running flag and
	/// client counter that its callbacks read from thread-pool threads.
	/// </summary>
	public class ExpressServer
	{
		/// <summary>
		/// Receives gateway and sensor refreshes, gateway messages and data messages from the
		/// worker threads started below, so its methods are called concurrently.
		/// </summary>
		private Desktop DesktopInstance;

		/// <summary>
		/// These initial config reads are replaced by Start's arguments before any socket is
		/// opened, so the sockets bind to the ports passed to Start.
		/// </summary>
		private int TCPPort = ConfigData.FindValue("TCPPort").ToInt();
		private int UDPPort = ConfigData.FindValue("UDPPort").ToInt();
		/// <summary>
		/// Kept so Stop can close every listener it opened.
		/// </summary>
		private List<TcpListener> _TcpListeners = new List<TcpListener>();
		/// <summary>
		/// Holds the raw Socket under each UdpClient. A replacement UdpClient created after a
		/// receive error is appended, and the closed one is not removed.
		/// </summary>
		private List<Socket> _UdpSockets = new List<Socket>();
		private byte[] _UdpBuffer;
		/// <summary>
		/// Read by the accept and receive callbacks; once it is false they stop re-arming, so no
		/// new connections or datagrams are taken.
		/// </summary>
		private bool _IsRunning;
		/// <summary>
		/// Number of TCP connections and UDP datagrams being handled right now. It is changed only
		/// through Interlocked and polled by Stop.
		/// </summary>
		private volatile int _RunningClients;
		private object padlock = new object();
		/// <summary>
		/// Guards ActiveUDPConnections, which UDP handlers on different threads read and change.
		/// </summary>
		private object UdpConLock = new object();
		/// <summary>
		/// UDP packets currently being processed, used to drop a datagram with the same APNID and
		/// Sequence as one still in progress. The list is static, so it is shared by all instances,
		/// and entries older than 15 seconds are pruned.
		/// </summary>
		private static List<Belvador.InboundPacket> ActiveUDPConnections = new List<Belvador.InboundPacket>();

		/// <summary>
		/// Keeps the Desktop that later receives gateway, sensor and data-message updates.
		/// </summary>
		public ExpressServer(Desktop instance)
		{
			DesktopInstance = instance;
		}

		/// <summary>
		/// _IsRunning is set before the sockets open because the first callbacks test it.
		/// StartTCPListeners catches and logs its own errors, but StartUDPSockets does not, so a
		/// UDP bind failure throws out of Start after TCP is already listening.
		/// </summary>
		public void Start(int tcpPort, int udpPort)
		{
			TCPPort = tcpPort;
			UDPPort = udpPort;
			
			_IsRunning = true;
			_RunningClients = 0;

			StartTCPListeners();
			StartUDPSockets();
		}

		/// <summary>
		/// Clearing _IsRunning first makes the callbacks fired by the closes below return without
		/// re-arming.
		/// </summary>
		public void Stop()
		{
			_IsRunning = false;
			foreach (var tcpListener in _TcpListeners)
			{
				tcpListener.Stop();
			}

			foreach (var udpSocket in _UdpSockets)
			{
				udpSocket.Close();
			}

			// The wait is 30 sleeps of one second. Example: if the last handler finishes after 4
			// seconds, Stop returns after about 5; if handlers are still counted after 30 seconds,
			// Stop returns anyway.
			var i = 30;
			while (_RunningClients > 0 && i > 0)
			{
				System.Threading.Thread.Sleep(1000);
				i--;
			}
		}

		#region TCP

		/// <summary>
		/// Binds to every local address on TCPPort and issues the first asynchronous accept. On
		/// failure the error is logged with netstat instructions, and the server keeps running
		/// without TCP because nothing retries.
		/// </summary>
		private void StartTCPListeners()
		{
			try
			{
				TcpListener tcpListener = new TcpListener(IPAddress.Any, TCPPort);
				_TcpListeners.Add(tcpListener);
				tcpListener.Start();
				tcpListener.BeginAcceptTcpClient(HandleTCPRequestAsync, tcpListener);
			}
			catch (Exception ex)
			{
				ex.Log(String.Format("ExpressServer.StartTCPListeners():\\r\\n something might be running on port 3000 you can try to find what PID is using the port by\\r\\n \r\n" +
                                     "                                       1. Windows xp click start open up click on run type in CMD click ok then copy and past in\\r\\n \r\n" +
                                     "                                          netstat -a -o\\r\\n \r\n" +
                                     "                                       2. windows vista/7 click start then type in cmd into the search copy and past in\\r\\n \r\n" +
                                     "                                          netstat -a -o\\r\\n \r\n" +
                                     "                                       3. windows 8 open up the metro ui by using the windows key then type in cmd click on the application then copy and past in\\r\\n \r\n" +
                                     "                                          netstat -a -o\\r\\n \r\n" +
                                     "                                          you can then determin what application is using port 3000 and then turn it off."));
			}
		}

		/// <summary>
		/// Runs on a thread-pool thread for each completed accept. When _IsRunning is false,
		/// EndAcceptTcpClient is not called and no new accept is issued, which ends the accept
		/// chain after Stop.
		/// </summary>
		private void HandleTCPRequestAsync(IAsyncResult ar)
		{
			try
			{
				TcpListener tcpListener = (TcpListener)ar.AsyncState;
				if (_IsRunning)
				{
					TcpClient tcpClient = null;
					try
					{
						// A failed accept is only logged; tcpClient stays null, and the next
						// accept below is still issued.
						tcpClient = tcpListener.EndAcceptTcpClient(ar);
					}
					catch (Exception ex)
					{
						Desktop.Log("ExpressServer.HandleTCPRequestAsync(IAsyncResult ar) -> TcpListener.EndAcceptTcpClient(ar)||" + ex.ToString());
					}
					// The next accept is issued before the client is served because
					// HandleTCPClientComm blocks this thread for the whole life of the connection;
					// issued after it, only one gateway could connect at a time.
					tcpListener.BeginAcceptTcpClient(HandleTCPRequestAsync, tcpListener);
					if (tcpClient != null) HandleTCPClientComm(tcpClient);
				}
			}
			catch (Exception ex)
			{
				Desktop.Log("ExpressServer.HandleTCPRequestAsync(IAsyncResult ar)||" + ex.ToString());
			}
		}

		/// <summary>
		/// Serves one TCP connection in a read loop. Each successful Read is treated as one
		/// complete packet with the header in its first 16 bytes. The loop ends on disconnect, on a
		/// read error or timeout, or on an unhandled exception, and the finally block then closes
		/// the client.
		/// </summary>
		private void HandleTCPClientComm(object client)
		{
			TcpClient tcpClient = (TcpClient)client;
			NetworkStream clientStream = tcpClient.GetStream();

			try
			{
				// Counted so Stop can wait for this connection to finish.
				Interlocked.Increment(ref _RunningClients);

				// A gateway silent for 30 seconds makes Read throw, which ends the loop and closes
				// the connection.
				clientStream.ReadTimeout = 30 * 1000;

				byte[] readBuffer = new byte[4096];

				while (true)
				{
					int readNum = 0;

					try
					{
						// The read may return fewer bytes than the gateway sent, or several
						// packets at once; the result is parsed as a single packet either way.
						readNum = clientStream.Read(readBuffer, 0, 4096);
					}
					catch {
						break;
					}
					// Read returns 0 only when the remote side has closed its end.
					if (readNum == 0)
					{
						//client disconnected
						break;
					}
					// Reads shorter than the header are skipped with no reply, and the loop waits
					// for the next read.
					if (readNum < 16)
					{
						continue;
						//message not long enough to contain header or appropriate response
					}

					// The packet is copied into an array of the exact length because DecryptPacket
					// and ProcessMessages use the array's Length as the message end.
					byte[] ResponseBuffer = new byte[readNum];
					Array.Copy(readBuffer, ResponseBuffer, readNum);

					Gateway gateway = null;
					InboundPacket packet = new InboundPacket();
					packet.ReceivedDate = DateTime.UtcNow;

					// Byte 8 is the protocol version and byte 9 the sequence; both are echoed in
					// the reply by ResponseHeader.
					packet.Version = ResponseBuffer[8]; //first version was 0 so was never sent down
					packet.Sequence = (int)ResponseBuffer[9];

					// In version 1, bytes 0-3 hold the CSNetID and bytes 4-7 the APNID. Later
					// versions put the APNID at 0-3 and the Security word at 4-7. An APNID of
					// 4294967295 (UInt32.MaxValue) skips the lookup by ID.
					if (packet.Version == 1)
					{
						packet.CSNetID = System.BitConverter.ToUInt32(ResponseBuffer, 0);
						packet.APNID = System.BitConverter.ToUInt32(ResponseBuffer, 4);

						if (packet.APNID < 4294967295)
							gateway = Gateway.Load(packet.APNID);
					}
					else
					{
						packet.APNID = BitConverter.ToUInt32(ResponseBuffer, 0);
						packet.Security = BitConverter.ToUInt32(ResponseBuffer, 4);

						if (packet.APNID < 4294967295)
							gateway = Gateway.Load(packet.APNID);

						// A nonzero Security word means bytes 10 onward are encrypted. If
						// decryption throws, the reply uses response code 11 with Security
						// cleared, so the header goes out in the clear with a new key, and the
						// loop reads the next packet.
						if (packet.Security > 0 && gateway != null)
						{
							try
							{
								ResponseBuffer = DecryptPacket(gateway, ResponseBuffer);
							}
							catch
							{
								packet.Response = 11;
								packet.Security = 0;
								byte[] buffer = ReturnStartupPacket(gateway, ResponseHeader(packet));
								clientStream.Write(buffer, 0, buffer.Length);
								clientStream.Flush();
								continue;
							}
						}
						else if (gateway != null && gateway.GatewayType?.StaticEncryptionKey != null && ResponseBuffer[12] != 11)
						{
							// a gateway that encrypts sends only its startup request in the clear: anything else gets a new key
							packet.Response = 11;
							byte[] buffer = ReturnStartupPacket(gateway, ResponseHeader(packet));
							clientStream.Write(buffer, 0, buffer.Length);
							clientStream.Flush();
							continue;
						}
					}

					// These fields are read only after decryption because DecryptPacket leaves
					// bytes 0-9 in the clear and decrypts from byte 10: power is at 10-11,
					// response at 12, the more flag at 13 and the message count at 14-15.
					packet.Power = BitConverter.ToUInt16(ResponseBuffer, 10);
					packet.Response = ResponseBuffer[12];
					packet.More = ResponseBuffer[13].ToBool();
					packet.MessageCount = BitConverter.ToUInt16(ResponseBuffer, 14);

					// Message keeps the whole packet, header included; ProcessMessages and the MAC
					// lookup index into it from byte 16.
					packet.Message = ResponseBuffer;

					// An unassigned gateway (APNID UInt32.MaxValue), unencrypted, with response 7,
					// is found by the six bytes at 16-21 printed as hex without dashes. Example:
					// 00 1A 2B 3C 4D 5E looks up "001A2B3C4D5E".
					if (packet.APNID == 4294967295 && packet.Security == 0 && packet.Response == 7)
						gateway = Belvador.Gateway.LoadByMAC(BitConverter.ToString(packet.Message, 16, 6).Replace("-", ""));

					// On TCP the gateway must exist, not be deleted and have a CSNetID above 0.
					// Otherwise no reply is sent, and the packet is logged only when
					// LogUnknownGatewaysAsException is on.
					if (gateway != null && !gateway.IsDeleted && gateway.CSNetID > 0)
					{
						// Version 1 data is parsed here because ProcessPacket starts
						// ProcessMessages only for later versions. It is skipped when the gateway
						// ignores data or repeats its last sequence; sequence 0 is parsed every
						// time.
						if (packet.Version == 1 && !gateway.IgnoreData && (packet.Sequence == 0 || gateway.LastSequence != packet.Sequence))
						{
							switch (packet.Response)
							{
								case 0:
								case 1:
								case 2:
									// The worker thread's culture is fixed to en-US so number and
									// date formatting downstream does not depend on the host's
									// settings.
									new System.Threading.Thread(ProcessMessages) { CurrentCulture = System.Globalization.CultureInfo.GetCultureInfo("en-US") }.Start(packet);
									break;
							}
						}

						// Stored as "remote -> local" on the in-memory gateway; it is persisted by
						// the next gateway.Save, such as the one in ProcessPacket for a packet
						// that is not a resend.
						gateway.LastInboundIPAddress = string.Format("{0} -> {1}", tcpClient.Client.RemoteEndPoint, tcpClient.Client.LocalEndPoint);
						ProcessPacket(packet, gateway, clientStream);
					}
					else
					{
						if (LogUnknownGatewaysAsException)
							Desktop.Log("ExpressServer.HandleTCPClientComm||" + String.Format("GatewayID: {0} Not Found! Received at: {2} From IP: {1}", packet.APNID, tcpClient.Client.RemoteEndPoint.ToString(), tcpClient.Client.LocalEndPoint.ToString()));
					}
				}
			}
			catch (Exception ex)
			{
				Desktop.Log("ExpressServer.HandleTCPClientComm(object client)||" + ex.ToString());
			}
			finally
			{
				// Runs on every exit from the try, so the counter taken above is always released
				// and the socket closed.
				Interlocked.Decrement(ref _RunningClients);
				tcpClient.Close();
			}
		}

		#endregion

		#region UDP

		/// <summary>
		/// Binds one UdpClient to every local address on UDPPort, records its Socket for Stop, and
		/// issues the first receive. Errors here are not caught.
		/// </summary>
		private void StartUDPSockets()
		{
			_UdpBuffer = new byte[4096];
			UdpClient udpSocket = new UdpClient(new IPEndPoint(IPAddress.Any, UDPPort));
			_UdpSockets.Add(udpSocket.Client);

			udpSocket.BeginReceive(HandleUDPRequestAsync, udpSocket);
		}

		/// <summary>
		/// Completes one datagram receive on a thread-pool thread. The local endpoint is read
		/// before EndReceive so that a replacement client can bind to the same address if the
		/// receive fails.
		/// </summary>
		private void HandleUDPRequestAsync(IAsyncResult ar)
		{
			try
			{
				UdpClient udpListener = (UdpClient)ar.AsyncState;
				IPEndPoint localEP = (IPEndPoint)udpListener.Client.LocalEndPoint;

				if (_IsRunning)
				{
					// Filled by EndReceive with the sender's address; replies go back to it with
					// SendTo.
					IPEndPoint clientEP = new IPEndPoint(IPAddress.Any, 0);
					byte[] message = null;
					try
					{
						// A failed receive is logged, then this client is closed and a new one is
						// bound to the same endpoint and armed. The datagram is lost, but the
						// receive chain continues.
						message = udpListener.EndReceive(ar, ref clientEP);
					}
					catch (Exception ex)
					{
						Desktop.Log("ExpressServer.HandleUDPRequestAsync(IAsyncResult ar) -> UdpSocket.EndReceiveFrom(ar, ref clientEP)||" + ex.ToString());
						
						//workaround: creats a new listener when sent a RST packet
						udpListener.Close();
						var newUdpListener = new UdpClient(localEP);
						_UdpSockets.Add(newUdpListener.Client);
						newUdpListener.BeginReceive(HandleUDPRequestAsync, newUdpListener);
						return;
					}
					// The next receive is issued before this datagram is handled, so later
					// datagrams are processed in parallel on other threads.
					udpListener.BeginReceive(HandleUDPRequestAsync, udpListener);

					HandleUDPSocketComm(message, clientEP, udpListener);
				}
			}
			catch (Exception ex)
			{
				Desktop.Log("ExpressServer.HandleUDPRequestAsync(IAsyncResult ar)||" + ex.ToString());
			}
		}

		/// <summary>
		/// Handles one datagram as one packet. Unlike TCP, the header is always read in the later
		/// layout (APNID at 0, Security at 4) whatever the version byte says, and no version-1
		/// message thread is started here.
		/// </summary>
		private void HandleUDPSocketComm(byte[] Message, IPEndPoint clientEndPoint, UdpClient udpListener)
		{
			try
			{
				// Counted so Stop waits for this datagram; the finally block releases it, even on
				// the early returns.
				Interlocked.Increment(ref _RunningClients);

				var messageLength = Message.Length;
				// Short datagrams are ignored, except the exact ASCII text "UDPTest", which gets
				// "Success" back as a reachability check.
				if (messageLength < 16)
				{
					if (System.Text.Encoding.ASCII.GetString(Message) == "UDPTest")
					{
						byte[] responseBuffer = System.Text.Encoding.ASCII.GetBytes("Success");

						udpListener.Client.SendTo(responseBuffer, clientEndPoint);
					}
					return;
				}

				Gateway gateway = null;
				InboundPacket packet = new InboundPacket();
				packet.ReceivedDate = DateTime.UtcNow;

				packet.Version = Message[8]; //first version was 0 so was never sent down
				packet.Sequence = (int)Message[9];
				packet.APNID = BitConverter.ToUInt32(Message, 0);
				packet.Security = BitConverter.ToUInt32(Message, 4);

				if (packet.APNID < 4294967295)
					gateway = Gateway.Load(packet.APNID);

				// Same decryption rule as TCP: on failure the sender gets a clear response-11
				// packet with a new key, and the datagram is dropped.
				if (packet.Security > 0 && gateway != null)
				{
					try
					{
						Message = DecryptPacket(gateway, Message);
					}
					catch
					{
						packet.Response = 11;
						packet.Security = 0;
						byte[] buffer = ReturnStartupPacket(gateway, ResponseHeader(packet));
						udpListener.Client.SendTo(buffer, clientEndPoint);
						return;
					}
				}
				else if (gateway != null && gateway.GatewayType?.StaticEncryptionKey != null && Message[12] != 11)
				{
					// a gateway that encrypts sends only its startup request in the clear: anything else gets a new key
					packet.Response = 11;
					byte[] buffer = ReturnStartupPacket(gateway, ResponseHeader(packet));
					udpListener.Client.SendTo(buffer, clientEndPoint);
					return;
				}

				// These header fields are read after decryption, as on TCP, because only bytes 0-9
				// stay in the clear.
				packet.Power = BitConverter.ToUInt16(Message, 10);
				packet.Response = Message[12];
				packet.More = Message[13].ToBool();
				packet.MessageCount = BitConverter.ToUInt16(Message, 14);

				packet.Message = Message;

				// Drops a repeat of a packet still being processed. Example: if packet APNID 500,
				// sequence 7 is in ActiveUDPConnections, a second datagram with 500/7 gets no
				// reply and is not processed.
				bool packetAlreadyBeingProcessed = false;
				bool lockTaken = false;
				try
				{
					// Passing lockTaken by ref lets the finally release the lock only if it was
					// acquired.
					Monitor.Enter(UdpConLock,ref lockTaken);
					foreach (var pac in ActiveUDPConnections)
					{
						if (pac.APNID == packet.APNID && pac.Sequence == packet.Sequence)
						{
							packetAlreadyBeingProcessed = true;
							break;
						}
					}

					if (!packetAlreadyBeingProcessed)
						ActiveUDPConnections.Add(packet);
				}
				finally
				{
					if (lockTaken) Monitor.Exit(UdpConLock);
				}

				if (!packetAlreadyBeingProcessed)
				{
					// Same MAC lookup as TCP for an unassigned gateway sending response 7.
					if (packet.APNID == 4294967295 && packet.CSNetID == 0 && packet.Response == 7)
						gateway = Belvador.Gateway.LoadByMAC(BitConverter.ToString(packet.Message, 16, 6).Replace("-", ""));

					// The UDP path needs only an existing gateway that is not deleted; it does not
					// check CSNetID as the TCP path does.
					if (gateway != null && !gateway.IsDeleted)
					{
						gateway.LastInboundIPAddress = string.Format("{0} -> {1}", clientEndPoint, udpListener.Client.LocalEndPoint);
						ProcessPacket(packet, gateway, clientEndPoint, udpListener);
					}
					else
					{
						if (LogUnknownGatewaysAsException)
							Desktop.Log("ExpressServer.HandleUDPSocketComm||" + String.Format("GatewayID: {0} Not Found! Received at: {2} From IP: {1}", packet.APNID, clientEndPoint.ToString(), udpListener.Client.LocalEndPoint.ToString()));
					}

					// After processing, this packet leaves the duplicate list and stale entries
					// are pruned under the same lock.
					bool lockTaken2 = false;
					try
					{
						Monitor.Enter(UdpConLock,ref lockTaken2);
						ActiveUDPConnections.Remove(packet);
						// The loop runs from the end so RemoveAt does not shift entries that are
						// still to be checked. Example: an entry received 20 seconds ago is
						// removed, one received 10 seconds ago stays.
						for (var i = ActiveUDPConnections.Count; i > 0; i--)
						{
							if (ActiveUDPConnections[i-1].ReceivedDate < DateTime.UtcNow.AddSeconds(-15))
								ActiveUDPConnections.RemoveAt(i - 1);
						}
					}
					finally
					{
						if (lockTaken2) Monitor.Exit(UdpConLock);
					}
				}
			}
			catch (Exception ex)
			{
				Desktop.Log("ExpressServer.HandleUDPSocketComm(byte[] Message, IPEndPoint clientEndPoint, UdpClient udpListener)||" + ex.ToString());
			}
			finally
			{
				Interlocked.Decrement(ref _RunningClients);
			}
		}

		#endregion

		/// <summary>
		/// Read from the app settings on every access, with "False" passed as the fallback value.
		/// </summary>
		private bool LogUnknownGatewaysAsException { get { return ConfigData.AppSettings("LogUnknownGatewaysAsException", "False").ToBool(); } }
		#region Packet Processing stuff

		/// <summary>
		/// TCP form: the reply goes to the stream, and the UDP arguments are null.
		/// </summary>
		private void ProcessPacket(Belvador.InboundPacket packet, Belvador.Gateway sensorGateway, NetworkStream clientStream)
		{
			ProcessPacket(packet, sensorGateway, clientStream, null, null);
		}

		/// <summary>
		/// UDP form: the stream is null, which makes the shared method reply with SendTo.
		/// </summary>
		private void ProcessPacket(Belvador.InboundPacket packet, Belvador.Gateway sensorGateway, IPEndPoint clientEndPoint, UdpClient udpListener)
		{
			ProcessPacket(packet, sensorGateway, null, clientEndPoint, udpListener);
		}
		
		/// <summary>
		/// A packet with a nonzero sequence equal to gateway.LastSequence is a resend. Example:
		/// LastSequence 5 and sequence 5 is a resend; sequence 0 never is. A resend still gets a
		/// reply, but no GatewayMessage is saved, the gateway state is not updated, no worker
		/// threads are started, and DataProcessing is not called.
		/// </summary>
		private void ProcessPacket(Belvador.InboundPacket packet, Belvador.Gateway sensorGateway, NetworkStream clientStream, IPEndPoint clientEndPoint, UdpClient udpListener)
		{
			try
			{
				// The header echoes the packet's identity, version, sequence and response code.
				// Builders below may overwrite byte 14 with their own command, and byte 15 with a
				// more flag.
				byte[] ResponseHeader = ExpressServer.ResponseHeader(packet);
				byte[] ResponseBuffer = null;

				Belvador.GatewayMessage message = new Belvador.GatewayMessage();

				bool resendPacket = (packet.Sequence != 0 && sensorGateway.LastSequence == packet.Sequence);
				if (!resendPacket)
				{
					message.GatewayID = sensorGateway.GatewayID;
					message.Power = packet.Power;
					message.MessageType = packet.Response;
					message.MessageCount = packet.MessageCount;
					message.ReceivedDate = DateTime.UtcNow;
					// The message is saved before the gateway so the gateway's new LastSequence is
					// stored only after the message record exists.
					message.Save();

					sensorGateway.CurrentPower = packet.Power;
					sensorGateway.LastCommunicationDate = DateTime.UtcNow;
					sensorGateway.LastSequence = packet.Sequence;

					if (sensorGateway.GatewayTypeID == 1)
						sensorGateway.GatewayTypeID = 2;

					sensorGateway.Save();

					// The worker thread gets its own copy because the original is changed below
					// (its MessageCount is set to 0 for response 0) and is also passed to
					// DataProcessing on this thread.
					Belvador.GatewayMessage messageCopy = new Belvador.GatewayMessage();
					messageCopy.GatewayID = message.GatewayID;
					messageCopy.Power = message.Power;
					messageCopy.MessageType = message.MessageType;
					messageCopy.MessageCount = message.MessageCount;
					messageCopy.ReceivedDate = message.ReceivedDate;

					ParameterizedThreadStart procGatewayMessageStarter = new ParameterizedThreadStart(
						(gatewayMessage)=> 
						{
							DesktopInstance.ProcessGatewayMessage(gatewayMessage as Belvador.GatewayMessage);
						});

					Thread gatewayMessageThread = new Thread(procGatewayMessageStarter);
					gatewayMessageThread.CurrentCulture = System.Globalization.CultureInfo.GetCultureInfo("en-US");
					gatewayMessageThread.Start(messageCopy);
				}

				switch (packet.Response)
				{
					// Only versions above 1 are answered here. When the gateway says more is
					// coming, an empty acknowledgment asks for the next packet. Otherwise the
					// response byte becomes 1 and MessageCount is zeroed, so the downstream page
					// starts at the first pending message.
					case 0:
						if (packet.Version > 1)
						{
							if (!resendPacket)
							{
								ParameterizedThreadStart procMessageStarter = new ParameterizedThreadStart(
									(p)=> { ProcessMessages(p); });

								Thread processMessagesThread = new Thread(procMessageStarter);
								processMessagesThread.CurrentCulture = System.Globalization.CultureInfo.GetCultureInfo("en-US");
								processMessagesThread.Start(packet);
							}
							if (packet.More)
							{
								ResponseBuffer = ReturnEmptyAck(ResponseHeader);
							}
							else
							{
								UpdateResponse(ResponseHeader, 1);
								message.MessageCount = 0;
								ResponseBuffer = SendDownMessages(message, sensorGateway, ResponseHeader, ResponseBuffer, clientStream, packet.Version);
							}
						}
						break;
					case 1:
						// The gateway's MessageCount acts as a paging offset: RetrieveMessages
						// skips that many pending messages. Example: a count of 3 skips the first
						// three and sends from the fourth.
						ResponseBuffer = SendDownMessages(message, sensorGateway, ResponseHeader, ResponseBuffer, clientStream, packet.Version);
						break;
					case 2:
						// Payload bytes 0-2 are stored as device count, network ID and channel.
						// Types 17 and 18 also send signal strength, cell network type and mobile
						// IP availability in bytes 3-5.
						ResponseBuffer = SensorIDList(sensorGateway, packet, ResponseHeader);
						if (packet.Version > 1 && packet.Payload.Length > 0)
						{
							sensorGateway.LastKnownDeviceCount = (int)packet.Payload[0];
							sensorGateway.LastKnownNetworkID = (int)packet.Payload[1];
							sensorGateway.LastKnownChannel = (int)packet.Payload[2];
							if (packet.Payload.Length > 3 && (sensorGateway.GatewayTypeID == 17 || sensorGateway.GatewayTypeID == 18))
							{
								sensorGateway.CurrentSignalStrength = (int)packet.Payload[3];
								sensorGateway.CellNetworkType = (int)packet.Payload[4];
								sensorGateway.MobileIPAvaliable = packet.Payload[5].ToBool();
							}

							sensorGateway.Save();

							DesktopInstance.UpdateGatewayFromDatabase(sensorGateway.GatewayID);
						}
						break;
					case 3:
						// The gateway confirms a configuration, so it is marked clean and
						// GatewayUpdates stops sending the configuration page.
						sensorGateway.MarkClean();
						ResponseBuffer = ReturnZeroAck(ResponseHeader);
						break;
					case 4:
						// Clears the reset request so GetNetworkResetCommand is not sent again.
						sensorGateway.ClearResetNetworkRequest();
						ResponseBuffer = ReturnZeroAck(ResponseHeader);
						break;
					case 5:
						// A gateway set to ignore data with a reset pending gets the reset
						// command; any other gets reset to defaults.
						if (sensorGateway.IgnoreData && sensorGateway.SendResetNetworkRequest)
							ResponseBuffer = GetNetworkResetCommand(ResponseHeader);
						else
							ResponseBuffer = SetGatewayToDefault(sensorGateway, ResponseHeader);
						break;
					case 7:
						ResponseBuffer = WIFIInfo(ResponseHeader, sensorGateway);
						break;
					case 8:
						ResponseBuffer = SaveGatewayConfiguration(sensorGateway, ResponseHeader, packet.Message, packet.Version);
						break;
					case 10:
						ResponseBuffer = ReturnEmptyAck(ResponseHeader);
						break;
					case 11:
						// The startup payload is stored first, then a new session key is issued to
						// the gateway.
						RecordGatewayStartup(sensorGateway, packet);
						ResponseBuffer = ReturnStartupPacket(sensorGateway, ResponseHeader);
						break;
					// These codes get no reply. The early return also skips the DataProcessing
					// call at the end.
					case 6:
					case 9:
					case 250:
					case 251:
						return;
					default:
						ResponseBuffer = ReturnZeroAck(ResponseHeader);
						break;
				}

				if (ResponseBuffer != null)
				{
					// A reply is encrypted only when the incoming packet was encrypted and is
					// version 2 or later. Response 11 after a failed decrypt had Security cleared,
					// so that reply stays clear.
					if (packet.Version > 1 && packet.Security > 0)
						ResponseBuffer = EncryptPacket(sensorGateway, ResponseBuffer);

					if (clientStream != null)
					{
						clientStream.Write(ResponseBuffer, 0, ResponseBuffer.Length);
						clientStream.Flush();
					}
					else
					{
						udpListener.Client.SendTo(ResponseBuffer, clientEndPoint);
					}
				}

				if (!resendPacket)
				{
					// Runs after the reply has been written, so the gateway is answered first.
					Belvador.DataProcessing.ProcessGatewayMessage(message, sensorGateway, packet);
				}
			}
			catch (Exception ex)
			{
				Desktop.Log("ExpressServer.ProcessPacket(InboundPacket packet, Gateway sensorGateway, NetworkStream clientStream, IPEndPoint clientEndPoint, UdpClient udpListener)||" + ex.ToString());
			}
		}

		#endregion

		/// <summary>
		/// The first 10 header bytes stay clear. The rest plus random padding are encrypted, with
		/// the padding sized so the encrypted part is a multiple of 16 and ends with the original
		/// total length as Int16. Example: an 18-byte reply has 8 bytes after the header, so 8
		/// padding bytes make 16, and the last two hold 18. A remainder of 15 would give 1 padding
		/// byte, which is raised to 17.
		/// </summary>
		private static byte[]  EncryptPacket(Belvador.Gateway sensorGateway, byte[] responseBuffer)
		{
			try
			{
				byte[] randomPadding = new byte[16 - (responseBuffer.Length - 10) % 16];
				if (randomPadding.Length < 2)
					randomPadding = new byte[randomPadding.Length + 16];

				var rngPadding = new System.Security.Cryptography.RNGCryptoServiceProvider();
				rngPadding.GetBytes(randomPadding);

				Array.Copy(BitConverter.GetBytes(System.Convert.ToInt16(responseBuffer.Length)), 0, randomPadding, randomPadding.Length - 2, 2);

				byte[] toEncrypted = new byte[responseBuffer.Length + randomPadding.Length - 10];
				Array.Copy(responseBuffer, 10, toEncrypted, 0, responseBuffer.Length - 10);
				Array.Copy(randomPadding, 0, toEncrypted, (responseBuffer.Length - 10), randomPadding.Length);

				// Bytes 12-15 of the IV are replaced with 4 random bytes. The same bytes are
				// written into header bytes 4-7 (the Security word), so the receiver can rebuild
				// the IV.
				var iv = sensorGateway.CurrentEncryptionIVCounter;
				var ivExtention = new byte[4];
				rngPadding.GetBytes(ivExtention);
				rngPadding.Dispose();
				Array.Copy(ivExtention, 0, iv, 12, 4);
				Array.Copy(ivExtention, 0, responseBuffer, 4, 4);

				var rawEncryptedMessage = GW_Encryption.Encrypt128(toEncrypted, sensorGateway.CurrentEncryptionKey, iv);

				var messageWithoutPadding = new byte[rawEncryptedMessage.Length + 10];
				Array.Copy(responseBuffer, messageWithoutPadding, 10);
				Array.Copy(rawEncryptedMessage, 0, messageWithoutPadding, 10, rawEncryptedMessage.Length);

				// The result is 10 clear bytes plus the ciphertext. If encryption fails, the
				// unencrypted reply is returned and sent.
				return messageWithoutPadding;
			}
			catch (Exception ex)
			{
				Desktop.Log("TCPServer.EncryptPacket(Gateway sensorGateway, byte[] responseBuffer)||" + ex.ToString());
				return responseBuffer;
			}
		}

		/// <summary>
		/// Reverses EncryptPacket: IV bytes 12-15 come from header bytes 4-7, bytes 10 onward are
		/// decrypted, and the Int16 in the last two decrypted bytes gives the original length.
		/// Example: a trailer of 18 yields the 10 header bytes plus the first 8 decrypted bytes.
		/// Errors are logged and rethrown so the callers can answer with a new key.
		/// </summary>
		private static byte[] DecryptPacket(Belvador.Gateway sensorGateway, byte[] originalPacket)
		{
			try
			{
				var iv = sensorGateway.CurrentEncryptionIVCounter;
				Array.Copy(originalPacket, 4, iv, 12, 4);

				var encryptedMessage = new byte[originalPacket.Length - 10];
				Array.Copy(originalPacket, 10, encryptedMessage, 0, encryptedMessage.Length);

				var decryptedMessages = GW_Encryption.Decrypt128(encryptedMessage, sensorGateway.CurrentEncryptionKey, iv);

				int messageLength = BitConverter.ToInt16(decryptedMessages, decryptedMessages.Length - 2);

				var messageWithoutPadding = new byte[messageLength];
				Array.Copy(originalPacket, 0, messageWithoutPadding, 0, 10);
				Array.Copy(decryptedMessages, 0, messageWithoutPadding, 10, messageLength - 10);

				return messageWithoutPadding;
			}
			catch (Exception ex)
			{
				Desktop.Log("TCPServer.DecryptPacket(Gateway sensorGateway, byte[] originalPacket)||" + ex.ToString());
				throw ex;
			}
		}

		/// <summary>
		/// Gateway-level commands come first. If there are none, version 1 gets every pending
		/// sensor message written straight to the TCP stream and a null result, so ProcessPacket
		/// writes nothing more; later versions get one page in the return value.
		/// </summary>
		private byte[] SendDownMessages(Belvador.GatewayMessage message, Belvador.Gateway sensorGateway, byte[] Header, byte[] ResponseBuffer, NetworkStream clientStream, int version)
		{
			ResponseBuffer = GatewayUpdates(sensorGateway, Header, version);
			if (ResponseBuffer == null)
			{
				if (version == 1)
					SendAllDownMessages(sensorGateway, Header, clientStream);
				else
					ResponseBuffer = RetrieveMessages(sensorGateway, message, Header);
			}

			return ResponseBuffer;
		}

		/// <summary>
		/// The reply is the header plus a zero count in bytes 16-17, with byte 14 forced to 0, so
		/// the response code is not echoed.
		/// </summary>
		private byte[] ReturnZeroAck(byte[] header)
		{
			byte[] retBuffer = new byte[header.Length + 2];
			Array.Copy(header, 0, retBuffer, 0, header.Length);
			Array.Copy(BitConverter.GetBytes(Convert.ToUInt16(0)), 0, retBuffer, header.Length, 2);
			retBuffer[14] = Convert.ToByte(0);
			return retBuffer;
		}

		/// <summary>
		/// Same 18-byte size as ReturnZeroAck, but byte 14 keeps the header's response code.
		/// </summary>
		private byte[] ReturnEmptyAck(byte[] header)
		{
			byte[] retBuffer = new byte[header.Length + 2];
			Array.Copy(header, 0, retBuffer, 0, header.Length);
			return retBuffer;
		}

		/// <summary>
		/// A new session key and IV counter are created and saved before the reply is built, so the
		/// next encrypted packet must use them. The reply is 16 header bytes, a 2-byte zero count
		/// and 48 bytes, which stay zero when the gateway type has no static key.
		/// </summary>
		private byte[] ReturnStartupPacket(Belvador.Gateway gateway, byte[] header)
		{
			gateway.CurrentEncryptionKey = GW_Encryption.KeyGenerator();
			gateway.CurrentEncryptionIVCounter = GW_Encryption.IVGenerator();
			gateway.Save();
			DesktopInstance.UpdateGatewayFromDatabase(gateway.GatewayID);

			byte[] retBuffer = new byte[header.Length + 2 + 48];
			Array.Copy(header, 0, retBuffer, 0, header.Length);
			Array.Copy(BitConverter.GetBytes(Convert.ToUInt16(0)), 0, retBuffer, header.Length, 2);

			// The 32 bytes to encrypt are the 16-byte key, the first 12 IV bytes, and bytes 12-15
			// of the static key. They are encrypted under the static key with a fresh IV, and that
			// IV follows in the clear, filling the 48 bytes.
			if (gateway.GatewayType.StaticEncryptionKey != null)
			{
				var staticIV = GW_Encryption.IVGenerator();

				var toEncrypt = new byte[32];

				Array.Copy(gateway.CurrentEncryptionKey, 0, toEncrypt, 0, 16);
				Array.Copy(gateway.CurrentEncryptionIVCounter, 0, toEncrypt, 16, 12);

				Array.Copy(gateway.GatewayType.StaticEncryptionKey, 12, toEncrypt, 28, 4);

				var encryptedBytes = GW_Encryption.Encrypt128(toEncrypt, gateway.GatewayType.StaticEncryptionKey, staticIV);

				Array.Copy(encryptedBytes, 0, retBuffer, header.Length + 2, 32);
				Array.Copy(staticIV, 0, retBuffer, header.Length + 2 + 32, 16);
			}

			return retBuffer;
		}

		/// <summary>
		/// Type 3 is switched to type 5 before the reset; the gateway is then marked clean, so no
		/// configuration page is pending. The reply is the header plus a zero count.
		/// </summary>
		private byte[] SetGatewayToDefault(Belvador.Gateway gateway, byte[] header)
		{
			if (gateway.GatewayTypeID == 3) gateway.GatewayTypeID = 5;
			gateway.ResetToDefault();
			gateway.MarkClean();

			byte[] retBuffer = new byte[header.Length + 2];
			Array.Copy(header, 0, retBuffer, 0, header.Length);
			Array.Copy(BitConverter.GetBytes(Convert.ToUInt16(0)), 0, retBuffer, header.Length, 2);
			return retBuffer;
		}

		/// <summary>
		/// Pages through the network's sensors, leaving out type 4 and ordered by ID. It skips the
		/// first packet.MessageCount sensors and takes up to 200. Example: with 450 sensors and a
		/// count of 200, IDs 201-400 go out with hasMore set; a count of 400 then returns the last
		/// 50.
		/// </summary>
		private byte[] SensorIDList(Belvador.Gateway gateway, Belvador.InboundPacket packet, byte[] header)
		{
			var hasMore = false;
			var messageCount = 0;
			List<Belvador.Sensor> pageOfSensors = new List<Belvador.Sensor>();

			var network = Belvador.CSNet.Load(gateway.CSNetID);
			// A holding-only network returns an empty list with a zero count.
			if (!network.HoldingOnlyNetwork)
			{
				foreach (var sensor in network.Sensors.ToList().Where(s => s.SensorTypeID != 4).OrderBy(s => s.SensorID))
				{
					messageCount++;
					if (messageCount > packet.MessageCount)
					{
						pageOfSensors.Add(sensor);
						if (pageOfSensors.Count > 199)
						{
							hasMore = true;
							break;
						}
					}
				}
			}

			// The body is a 2-byte sensor count followed by 4-byte sensor IDs, starting at byte
			// 18.
			byte[] retBuffer = new byte[header.Length + 2 + (pageOfSensors.Count * 4)];
			Array.Copy(header, 0, retBuffer, 0, header.Length);
			Array.Copy(BitConverter.GetBytes(Convert.ToUInt16(pageOfSensors.Count)), 0, retBuffer, header.Length, 2);
			int start = (header.Length + 2);
			foreach (var sen in pageOfSensors)
			{
				Array.Copy(BitConverter.GetBytes(Convert.ToUInt32(sen.SensorID)), 0, retBuffer, start, 4);
				start += 4;
			}

			Version gwFirmware;
			if (Version.TryParse(gateway.APNFirmwareVersion, out gwFirmware) && gwFirmware >= new Version("2.2.0.0"))
			{
				retBuffer[15] = Convert.ToByte(hasMore);
			}

			return retBuffer;
		}

		/// <summary>
		/// The reply is the header, a 2-byte zero count, then CSNetID, GatewayID and SensorID as
		/// UInt32 values at bytes 18, 22 and 26.
		/// </summary>
		private byte[] WIFIInfo(byte[] header, Belvador.Gateway sensorGateway)
		{
			byte[] retBuffer = new byte[header.Length + 2 + 12];
			Array.Copy(header, 0, retBuffer, 0, header.Length);
			Array.Copy(BitConverter.GetBytes(Convert.ToUInt32(sensorGateway.CSNetID)), 0, retBuffer, (header.Length + 2), 4);
			Array.Copy(BitConverter.GetBytes(Convert.ToUInt32(sensorGateway.GatewayID)), 0, retBuffer, (header.Length + 6), 4);
			Array.Copy(BitConverter.GetBytes(Convert.ToUInt32(sensorGateway.SensorID)), 0, retBuffer, (header.Length + 10), 4);
			return retBuffer;
		}

		#region Gateway Configuration

		/// <summary>
		/// The first pending gateway command wins, in this order. A reset request goes ahead of
		/// everything when the gateway has a SensorID, and otherwise only after the bootloader,
		/// config-page and configuration checks. Null means nothing is pending, and
		/// SendDownMessages then sends sensor messages.
		/// </summary>
		private byte[] GatewayUpdates(Belvador.Gateway gateway, byte[] header, int commVersion)
		{
			if (gateway.SensorID > 0 && gateway.SendResetNetworkRequest)
				return GetNetworkResetCommand(header);
			else if (gateway.ForceToBootloader)
				return GetBootloaderCommand(gateway, header);
			else if (gateway.RequestConfigPage)
				return GetRequestConfigCommand(header);
			else if (gateway.IsDirty)
				return GetGatewayConfiguration(gateway, header, commVersion);
			else if (gateway.SendResetNetworkRequest)
				return GetNetworkResetCommand(header);
			else if (gateway.RetreiveNetworkInfo)
				return GetReadNetworkSettingsCommand(gateway, header);

			return null;
		}

		/// <summary>
		/// Reads a configuration page uploaded by the gateway, starting after the 16-byte header,
		/// with a layout chosen by gateway type and, for types 3-6, by protocol version. Intervals
		/// arrive in seconds and are stored in minutes; for example, 600 becomes 10. A type with no
		/// case here has no fields read, but the flags are still reset and saved.
		/// </summary>
		private byte[] SaveGatewayConfiguration(Belvador.Gateway gateway, byte[] header, byte[] configurationPage, int commVersion)
		{
			int index = 16;
			// settings saved while their page was asked for: only the server address comes from the page, the rest goes down as entered
			Belvador.Gateway entered = gateway.IsDirty && gateway.RequestConfigPage ? Belvador.Gateway.Load(gateway.GatewayID) : null;

			switch (gateway.GatewayTypeID)
			{
				case 2:
					gateway.ChannelMask = BitConverter.ToUInt32(configurationPage, index + 4);
					gateway.NetworkIDFilter = BitConverter.ToUInt16(configurationPage, index + 8);
					gateway.Port = BitConverter.ToUInt16(configurationPage, index + 10);
					gateway.ReportInterval = BitConverter.ToUInt32(configurationPage, index + 12).ToDouble() / 60;
					gateway.NetworkListInterval = BitConverter.ToUInt32(configurationPage, index + 32).ToDouble() / 60;
					gateway.ObserveAware = BitConverter.ToUInt16(configurationPage, index + 36).ToBool();
					// Byte 276 is the fifth byte of the field at 16 + 256. Zero there means the
					// field holds a 4-byte IP address; otherwise it holds a null-terminated host
					// name.
					if (configurationPage[276] == 0)
						gateway.ServerHostAddress = ExtractIP(configurationPage, index + 256);
					else
						gateway.ServerHostAddress = ExtractNullTermString(configurationPage, index + 256, 200);
					break;
				case 3:
				case 4:
				case 5:
				case 6:
					if (commVersion == 1)
					{
						gateway.ChannelMask = BitConverter.ToUInt32(configurationPage, index + 4);
						gateway.NetworkIDFilter = BitConverter.ToUInt16(configurationPage, index + 8);
						gateway.Port = BitConverter.ToUInt16(configurationPage, index + 10);
						gateway.ReportInterval = BitConverter.ToUInt32(configurationPage, index + 12).ToDouble() / 60;
						gateway.GatewayIP = ExtractIP(configurationPage, index + 16);
						gateway.GatewaySubnet = ExtractIP(configurationPage, index + 20);
						gateway.GatewayDNS = ExtractIP(configurationPage, index + 24);
						gateway.DefaultRouterIP = ExtractIP(configurationPage, index + 28);
						gateway.NetworkListInterval = BitConverter.ToUInt32(configurationPage, index + 32).ToDouble() / 60;
						gateway.ObserveAware = BitConverter.ToUInt16(configurationPage, index + 36).ToBool();
						if (configurationPage[276] == 0)
							gateway.ServerHostAddress = ExtractIP(configurationPage, index + 256);
						else
							gateway.ServerHostAddress = ExtractNullTermString(configurationPage, index + 256, 200);
					}
					else
					{
						gateway.ChannelMask = BitConverter.ToUInt32(configurationPage, index + 4);
						gateway.NetworkIDFilter = BitConverter.ToUInt16(configurationPage, index + 8);
						gateway.ObserveAware = BitConverter.ToUInt16(configurationPage, index + 10).ToBool();
						gateway.ReportInterval = BitConverter.ToUInt32(configurationPage, index + 12).ToDouble() / 60;
						gateway.GatewayIP = ExtractIP(configurationPage, index + 16);
						gateway.GatewaySubnet = ExtractIP(configurationPage, index + 20);
						gateway.GatewayDNS = ExtractIP(configurationPage, index + 24);
						gateway.SecondaryDNS = ExtractIP(configurationPage, index + 28);
						gateway.DefaultRouterIP = ExtractIP(configurationPage, index + 32);
						gateway.NetworkListInterval = BitConverter.ToUInt32(configurationPage, index + 36).ToDouble() / 60;
						gateway.Port = BitConverter.ToUInt16(configurationPage, index + 40);
						gateway.Port2 = BitConverter.ToUInt16(configurationPage, index + 42);
						// Byte 84 is the fifth byte of the field at 16 + 64, tested the same way.
						if (configurationPage[84] == 0)
							gateway.ServerHostAddress = ExtractIP(configurationPage, index + 64);
						else
							gateway.ServerHostAddress = ExtractNullTermString(configurationPage, index + 64, 200);
						if (configurationPage[276] == 0)
							gateway.ServerHostAddress2 = ExtractIP(configurationPage, index + 256);
						else
							gateway.ServerHostAddress2 = ExtractNullTermString(configurationPage, index + 256, 200);
					}
					break;
				case 7:
					gateway.ChannelMask = BitConverter.ToUInt32(configurationPage, index + 4);
					gateway.NetworkIDFilter = BitConverter.ToUInt16(configurationPage, index + 8);
					gateway.GatewayIP = ExtractIP(configurationPage, index + 12);
					gateway.GatewaySubnet = ExtractIP(configurationPage, index + 16);
					gateway.GatewayDNS = ExtractIP(configurationPage, index + 20);
					gateway.SecondaryDNS = ExtractIP(configurationPage, index + 24);
					gateway.DefaultRouterIP = ExtractIP(configurationPage, index + 28);
					gateway.SingleQueueExpiration = BitConverter.ToUInt32(configurationPage, index + 32).ToDouble() / 60;
					gateway.ServerInterfaceActive = Convert.ToBoolean(configurationPage[index + 36]);
					gateway.RealTimeInterfaceActive = Convert.ToBoolean(configurationPage[index + 37]);
					gateway.ModbusInterfaceActive = Convert.ToBoolean(configurationPage[index + 38]);
					// Byte 39 packs eight flags, one per bit: bit 0 is SNMP interface 1, bit 1 is
					// trap 1, and so on up to bit 7 for trap 4.
					gateway.SNMPInterface1Active = Convert.ToBoolean(configurationPage[index + 39] & 1);
					gateway.SNMPTrap1Active = Convert.ToBoolean(configurationPage[index + 39] & 2);
					gateway.SNMPInterface2Active = Convert.ToBoolean(configurationPage[index + 39] & 4);
					gateway.SNMPTrap2Active = Convert.ToBoolean(configurationPage[index + 39] & 8);
					gateway.SNMPInterface3Active = Convert.ToBoolean(configurationPage[index + 39] & 16);
					gateway.SNMPTrap3Active = Convert.ToBoolean(configurationPage[index + 39] & 32);
					gateway.SNMPInterface4Active = Convert.ToBoolean(configurationPage[index + 39] & 64);
					gateway.SNMPTrap4Active = Convert.ToBoolean(configurationPage[index + 39] & 128);
					gateway.RealTimeInterfaceTimeout = BitConverter.ToUInt16(configurationPage, index + 40).ToDouble() / 60;
					gateway.RealTimeInterfacePort = BitConverter.ToUInt16(configurationPage, index + 42);
					gateway.ModbusInterfaceTimeout = BitConverter.ToUInt16(configurationPage, index + 44).ToDouble() / 60;
					gateway.ModbusInterfacePort = BitConverter.ToUInt16(configurationPage, index + 46);
					gateway.SNMPInterfaceAddress1 = ExtractIP(configurationPage, index + 48);
					gateway.SNMPInterfaceAddress2 = ExtractIP(configurationPage, index + 52);
					gateway.SNMPInterfaceAddress3 = ExtractIP(configurationPage, index + 56);
					gateway.SNMPInterfaceAddress4 = ExtractIP(configurationPage, index + 60);
					gateway.SNMPInterfacePort1 = BitConverter.ToUInt16(configurationPage, index + 64);
					gateway.SNMPInterfacePort2 = BitConverter.ToUInt16(configurationPage, index + 66);
					gateway.SNMPInterfacePort3 = BitConverter.ToUInt16(configurationPage, index + 68);
					gateway.SNMPInterfacePort4 = BitConverter.ToUInt16(configurationPage, index + 70);
					gateway.SNMPTrapPort1 = BitConverter.ToUInt16(configurationPage, index + 72);
					gateway.SNMPTrapPort2 = BitConverter.ToUInt16(configurationPage, index + 74);
					gateway.SNMPTrapPort3 = BitConverter.ToUInt16(configurationPage, index + 76);
					gateway.SNMPTrapPort4 = BitConverter.ToUInt16(configurationPage, index + 78);
					gateway.ReportInterval = BitConverter.ToUInt32(configurationPage, index + 80).ToDouble() / 60;
					gateway.NetworkListInterval = BitConverter.ToUInt32(configurationPage, index + 84).ToDouble() / 60;
					gateway.ObserveAware = BitConverter.ToUInt16(configurationPage, index + 88).ToBool();
					gateway.Port = BitConverter.ToUInt16(configurationPage, index + 90);
					gateway.Port2 = BitConverter.ToUInt16(configurationPage, index + 92);
					if (configurationPage[index + 256 + 4] == 0)
						gateway.ServerHostAddress = ExtractIP(configurationPage, index + 256);
					else
						gateway.ServerHostAddress = ExtractNullTermString(configurationPage, index + 256, 128);
					// Byte 404 is the fifth byte of the field at 16 + 384.
					if (configurationPage[404] == 0)
						gateway.ServerHostAddress2 = ExtractIP(configurationPage, index + 384);
					else
						gateway.ServerHostAddress2 = ExtractNullTermString(configurationPage, index + 384, 128);
					break;
				case 8:
				case 9:
				case 13:
				case 14:
				case 19:
				case 20:
				case 21:
					gateway.ChannelMask = BitConverter.ToUInt32(configurationPage, index + 4);
					gateway.NetworkIDFilter = BitConverter.ToUInt16(configurationPage, index + 8);
					gateway.Port = BitConverter.ToUInt16(configurationPage, index + 10);
					gateway.ReportInterval = BitConverter.ToUInt32(configurationPage, index + 12).ToDouble() / 60;
					gateway.NetworkListInterval = BitConverter.ToUInt32(configurationPage, index + 16).ToDouble() / 60;
					gateway.ObserveAware = BitConverter.ToUInt16(configurationPage, index + 20).ToBool();
					if (configurationPage[index + 22 + 4] == 0)
						gateway.ServerHostAddress = ExtractIP(configurationPage, index + 22);
					else
						gateway.ServerHostAddress = ExtractNullTermString(configurationPage, index + 22, 106);
					if (configurationPage[index + 128 + 4] == 0)
						gateway.CellAPNName = ExtractIP(configurationPage, index + 128);
					else
						gateway.CellAPNName = ExtractNullTermString(configurationPage, index + 128, 106);
					gateway.Username = ExtractNullTermString(configurationPage, index + 192, 64);
					// The password is encrypted with EllaTix.Cryptography before it is stored;
					// GetGatewayConfiguration decrypts it when sending it back.
					gateway.Password = EllaTix.Cryptography.Encrypt(ExtractNullTermString(configurationPage, index + 256, 64));
					if (configurationPage[index + 320 + 4] == 0)
						gateway.GatewayDNS = ExtractIP(configurationPage, index + 320);
					else
						gateway.GatewayDNS = ExtractNullTermString(configurationPage, index + 320, 64);
					if (configurationPage[index + 384 + 4] == 0)
						gateway.SecondaryDNS = ExtractIP(configurationPage, index + 384);
					else
						gateway.SecondaryDNS = ExtractNullTermString(configurationPage, index + 384, 64);
					break;
				case 10:
				case 11:
					gateway.ChannelMask = BitConverter.ToUInt32(configurationPage, index + 4);
					gateway.NetworkIDFilter = BitConverter.ToUInt16(configurationPage, index + 8);
					gateway.Port = BitConverter.ToUInt16(configurationPage, index + 10);
					gateway.ReportInterval = BitConverter.ToUInt32(configurationPage, index + 12).ToDouble() / 60;
					gateway.GatewayIP = ExtractIP(configurationPage, index + 16);
					gateway.GatewaySubnet = ExtractIP(configurationPage, index + 20);
					gateway.GatewayDNS = ExtractIP(configurationPage, index + 24);
					gateway.DefaultRouterIP = ExtractIP(configurationPage, index + 28);
					gateway.NetworkListInterval = BitConverter.ToUInt32(configurationPage, index + 32).ToDouble() / 60;
					gateway.ObserveAware = BitConverter.ToUInt16(configurationPage, index + 36).ToBool();
					gateway.GatewayFirmwareVersion = ExtractIP(configurationPage, index + 40);
					gateway.WiFiNetworkCount = Convert.ToInt32(configurationPage[index + 45]);
					gateway.TransmitRate1 = (Belvador.eWIFITransmitionRates)configurationPage[index + 46];
					gateway.TransmitRate2 = (Belvador.eWIFITransmitionRates)configurationPage[index + 47];
					gateway.TransmitRate3 = (Belvador.eWIFITransmitionRates)configurationPage[index + 48];
					gateway.TransmitRateCTS = (Belvador.eWIFITransmitionRates)configurationPage[index + 49];
					gateway.TransmitPower = Convert.ToInt32(configurationPage[index + 50]);
					gateway.LedActiveTime = Convert.ToInt32(configurationPage[index + 51]);
					if (configurationPage[index + 64 + 4] == 0)
						gateway.ServerHostAddress = ExtractIP(configurationPage, index + 64);
					else
						gateway.ServerHostAddress = ExtractNullTermString(configurationPage, index + 64, 128);
					// The three Wi-Fi credential blocks are 100 bytes each, at 192, 292 and 392
					// after the header.
					UpdateWiFiAccessConfig(gateway.WifiCredential(1), configurationPage, index + 192);
					UpdateWiFiAccessConfig(gateway.WifiCredential(2), configurationPage, index + 292);
					UpdateWiFiAccessConfig(gateway.WifiCredential(3), configurationPage, index + 392);
					break;
				case 17:
				case 18:
				case 22:
				case 23:
					gateway.ChannelMask = BitConverter.ToUInt32(configurationPage, index + 4);
					gateway.NetworkIDFilter = BitConverter.ToUInt16(configurationPage, index + 8);
					gateway.ObserveAware = BitConverter.ToUInt16(configurationPage, index + 10).ToBool();
					gateway.ReportInterval = BitConverter.ToUInt32(configurationPage, index + 12).ToDouble() / 60;
					gateway.NetworkListInterval = BitConverter.ToUInt32(configurationPage, index + 16).ToDouble() / 60;
					gateway.Port = BitConverter.ToUInt16(configurationPage, index + 20);
					gateway.Port2 = BitConverter.ToUInt16(configurationPage, index + 22);
					if (configurationPage[84] == 0)
						gateway.ServerHostAddress = ExtractIP(configurationPage, index + 64);
					else
						gateway.ServerHostAddress = ExtractNullTermString(configurationPage, index + 64, 200);
					if (configurationPage[276] == 0)
						gateway.ServerHostAddress2 = ExtractIP(configurationPage, index + 256);
					else
						gateway.ServerHostAddress2 = ExtractNullTermString(configurationPage, index + 256, 200);
					break;
			}

			// Without a reload, IsDirty becomes false because the stored settings now match the
			// gateway. With a reload, the user's edits remain pending.
			if (entered != null)
			{
				entered.ServerHostAddress = gateway.ServerHostAddress;
				entered.ServerHostAddress2 = gateway.ServerHostAddress2;
				gateway = entered;
			}
			gateway.IsDirty = entered != null;
			gateway.RequestConfigPage = false;
			gateway.Save();
			DesktopInstance.UpdateGatewayFromDatabase(gateway.GatewayID);

			byte[] retBuffer = new byte[header.Length + 2];
			Array.Copy(header, 0, retBuffer, 0, header.Length);
			Array.Copy(BitConverter.GetBytes(Convert.ToUInt16(0)), 0, retBuffer, header.Length, 2);
			return retBuffer;
		}

		/// <summary>
		/// In each 100-byte block, bytes 0-63 hold the key or passphrase, 64-96 the SSID, and 99
		/// the security mode. Passphrases are stored encrypted, and the credential is saved right
		/// away.
		/// </summary>
		private void UpdateWiFiAccessConfig(Belvador.GatewayWIFICredential wifiCred, byte[] configPage, int startIndex)
		{
			wifiCred.SSID = ExtractNullTermString(configPage, startIndex + 64, 33);
			wifiCred.WIFISecurityMode = (Belvador.eWIFI_SecurityMode)configPage[startIndex + 99];
			switch (wifiCred.WIFISecurityMode)
			{
				case Belvador.eWIFI_SecurityMode.Open:
					wifiCred.PassPhrase = "";
					break;
				case Belvador.eWIFI_SecurityMode.WEP:
					byte[] wepKey = new byte[13];
					Array.Copy(configPage, startIndex, wepKey, 0, 13);
					// The 13 WEP key bytes are formatted as text, and the zero runs shown are
					// removed from that text before it is encrypted.
					wifiCred.PassPhrase = EllaTix.Cryptography.Encrypt(Belvador.BelvadorUtil.FormatBytesToStringArray(wepKey).Replace("00000000000000000000000000", "").Replace("0000000000000000", ""));
					break;
				case Belvador.eWIFI_SecurityMode.WPA:
					wifiCred.PassPhrase = EllaTix.Cryptography.Encrypt(ExtractNullTermString(configPage, startIndex, 64));
					break;
			}
			wifiCred.Save();
		}

		private void RecordGatewayStartup(Belvador.Gateway sensorGateway, Belvador.InboundPacket packet)
		{
			bool changed = false;
			string firmwareVersion = string.Format("{0}.{1}.{2}.{3}", packet.Payload[0].ToInt(), packet.Payload[1].ToInt(), packet.Payload[2].ToInt(), packet.Payload[3].ToInt());
			if (sensorGateway.GatewayFirmwareVersion != firmwareVersion)
			{
				sensorGateway.GatewayFirmwareVersion = firmwareVersion;
				changed = true;
			}

			switch (sensorGateway.GatewayTypeID)
			{
				case 17:
				case 18:
				case 22:
				case 23:
					ulong serial = BitConverter.ToUInt64(packet.Payload, 4);
					string cellIdentity = serial.ToString() + "|";
					for (int i = 12; i < 22; i++)
						cellIdentity += (char)packet.Payload[i];
					if (sensorGateway.MacAddress != cellIdentity)
					{
						sensorGateway.MacAddress = cellIdentity;
						changed = true;
					}
					break;
				default:
					byte[] macBytes = new byte[6];
					Array.Copy(packet.Payload, 4, macBytes, 0, 6);
					string macAddress = BitConverter.ToString(macBytes).Replace("-", "");
					// A MessageCount of 4 writes the MAC and saves even when it has not changed.
					if (packet.MessageCount == 4 || sensorGateway.MacAddress != macAddress)
					{
						sensorGateway.MacAddress = macAddress;
						changed = true;
					}
					if (sensorGateway.GatewayTypeID == 1)
					{
						sensorGateway.GatewayTypeID = 2;
						changed = true;
					}
					break;
			}

			if (changed)
			{
				sensorGateway.Save();
				DesktopInstance.UpdateGatewayFromDatabase(sensorGateway.GatewayID);
			}
		}

		/// <summary>
		/// Byte 14 is set to 3 in the caller's header array itself, then a page laid out as
		/// SaveGatewayConfiguration reads it is built, with minutes converted back to seconds. Most
		/// types start from a page of 255s; types 10 and 11 start from zeros. An unknown type marks
		/// the gateway clean and returns the bare 16-byte header with response 0.
		/// </summary>
		private byte[] GetGatewayConfiguration(Belvador.Gateway gateway, byte[] header, int commVersion)
		{
			header[14] = 3;
			byte[] config;
			// ParseIP returns 5 bytes for a dotted quad (four octets and a zero) or a
			// null-terminated ASCII host name, so the copied length depends on the value.
			byte[] serverAddress = ParseIP(gateway.ServerHostAddress);
			byte[] serverAddress2;
			int start = header.Length + 2;

			switch (gateway.GatewayTypeID)
			{
				case 2:
					config = BlankConfigPage(header);
					Array.Copy(BitConverter.GetBytes(Convert.ToUInt32(gateway.ChannelMask)), 0, config, start + 4, 4);
					Array.Copy(BitConverter.GetBytes(Convert.ToUInt16(gateway.NetworkIDFilter)), 0, config, start + 8, 2);
					Array.Copy(BitConverter.GetBytes(Convert.ToUInt16(gateway.Port)), 0, config, start + 10, 2);
					Array.Copy(BitConverter.GetBytes(Convert.ToUInt32(gateway.ReportInterval * 60)), 0, config, start + 12, 4);
					Array.Copy(BitConverter.GetBytes(Convert.ToUInt32(gateway.NetworkListInterval * 60)), 0, config, start + 32, 4);
					Array.Copy(BitConverter.GetBytes(Convert.ToUInt16(gateway.ObserveAware)), 0, config, start + 36, 2);
					Array.Copy(serverAddress, 0, config, start + 256, serverAddress.Length);
					break;
				case 3:
				case 4:
				case 5:
				case 6:
					config = BlankConfigPage(header);
					if (commVersion == 1)
					{
						Array.Copy(BitConverter.GetBytes(Convert.ToUInt32(gateway.ChannelMask)), 0, config, start + 4, 4);
						Array.Copy(BitConverter.GetBytes(Convert.ToUInt16(gateway.NetworkIDFilter)), 0, config, start + 8, 2);
						Array.Copy(BitConverter.GetBytes(Convert.ToUInt16(gateway.Port)), 0, config, start + 10, 2);
						Array.Copy(BitConverter.GetBytes(Convert.ToUInt32(gateway.ReportInterval * 60)), 0, config, start + 12, 4);
						Array.Copy(ParseIP(gateway.GatewayIP), 0, config, start + 16, 4);
						Array.Copy(ParseIP(gateway.GatewaySubnet), 0, config, start + 20, 4);
						Array.Copy(ParseIP(gateway.GatewayDNS), 0, config, start + 24, 4);
						Array.Copy(ParseIP(gateway.DefaultRouterIP), 0, config, start + 28, 4);
						Array.Copy(BitConverter.GetBytes(Convert.ToUInt32(gateway.NetworkListInterval * 60)), 0, config, start + 32, 4);
						Array.Copy(BitConverter.GetBytes(Convert.ToUInt16(gateway.ObserveAware)), 0, config, start + 36, 2);
						Array.Copy(serverAddress, 0, config, start + 256, serverAddress.Length);
					}
					else
					{
						serverAddress2 = ParseIP(gateway.ServerHostAddress2);
						Array.Copy(BitConverter.GetBytes(Convert.ToUInt32(gateway.ChannelMask)), 0, config, start + 4, 4);
						Array.Copy(BitConverter.GetBytes(Convert.ToUInt16(gateway.NetworkIDFilter)), 0, config, start + 8, 2);
						Array.Copy(BitConverter.GetBytes(Convert.ToUInt16(gateway.ObserveAware)), 0, config, start + 10, 2);
						Array.Copy(BitConverter.GetBytes(Convert.ToUInt32(gateway.ReportInterval * 60)), 0, config, start + 12, 4);
						Array.Copy(ParseIP(gateway.GatewayIP), 0, config, start + 16, 4);
						Array.Copy(ParseIP(gateway.GatewaySubnet), 0, config, start + 20, 4);
						Array.Copy(ParseIP(gateway.GatewayDNS), 0, config, start + 24, 4);
						Array.Copy(ParseIP(gateway.SecondaryDNS), 0, config, start + 28, 4);
						Array.Copy(ParseIP(gateway.DefaultRouterIP), 0, config, start + 32, 4);
						Array.Copy(BitConverter.GetBytes(Convert.ToUInt32(gateway.NetworkListInterval * 60)), 0, config, start + 36, 4);
						Array.Copy(BitConverter.GetBytes(Convert.ToUInt16(gateway.Port)), 0, config, start + 40, 2);
						Array.Copy(BitConverter.GetBytes(Convert.ToUInt16(gateway.Port2)), 0, config, start + 42, 2);
						Array.Copy(serverAddress, 0, config, start + 64, serverAddress.Length);
						Array.Copy(serverAddress2, 0, config, start + 256, serverAddress2.Length);
					}
					break;
				case 7:
					config = BlankConfigPage(header);
					serverAddress2 = ParseIP(gateway.ServerHostAddress2);
					Array.Copy(BitConverter.GetBytes(Convert.ToUInt32(gateway.ChannelMask)), 0, config, start + 4, 4);
					Array.Copy(BitConverter.GetBytes(Convert.ToUInt16(gateway.NetworkIDFilter)), 0, config, start + 8, 2);
					Array.Copy(ParseIP(gateway.GatewayIP), 0, config, start + 12, 4);
					Array.Copy(ParseIP(gateway.GatewaySubnet), 0, config, start + 16, 4);
					Array.Copy(ParseIP(gateway.GatewayDNS), 0, config, start + 20, 4);
					Array.Copy(ParseIP(gateway.SecondaryDNS), 0, config, start + 24, 4);
					Array.Copy(ParseIP(gateway.DefaultRouterIP), 0, config, start + 28, 4);
					Array.Copy(BitConverter.GetBytes(Convert.ToUInt32(gateway.SingleQueueExpiration * 60)), 0, config, start + 32, 4);
					config[start + 36] = Convert.ToByte(gateway.ServerInterfaceActive);
					config[start + 37] = Convert.ToByte(gateway.RealTimeInterfaceActive);
					config[start + 38] = Convert.ToByte(gateway.ModbusInterfaceActive);
					config[start + 39] = 0;
					config[start + 39] |= Convert.ToByte(gateway.SNMPInterface1Active ? 1 : 0);
					config[start + 39] |= Convert.ToByte(gateway.SNMPTrap1Active ? 2 : 0);
					config[start + 39] |= Convert.ToByte(gateway.SNMPInterface2Active ? 4 : 0);
					config[start + 39] |= Convert.ToByte(gateway.SNMPTrap2Active ? 8 : 0);
					config[start + 39] |= Convert.ToByte(gateway.SNMPInterface3Active ? 16 : 0);
					config[start + 39] |= Convert.ToByte(gateway.SNMPTrap3Active ? 32 : 0);
					config[start + 39] |= Convert.ToByte(gateway.SNMPInterface4Active ? 64 : 0);
					config[start + 39] |= Convert.ToByte(gateway.SNMPTrap4Active ? 128 : 0);
					Array.Copy(BitConverter.GetBytes(Convert.ToUInt16(gateway.RealTimeInterfaceTimeout * 60)), 0, config, start + 40, 2);
					Array.Copy(BitConverter.GetBytes(Convert.ToUInt16(gateway.RealTimeInterfacePort)), 0, config, start + 42, 2);
					Array.Copy(BitConverter.GetBytes(Convert.ToUInt16(gateway.ModbusInterfaceTimeout * 60)), 0, config, start + 44, 2);
					Array.Copy(BitConverter.GetBytes(Convert.ToUInt16(gateway.ModbusInterfacePort)), 0, config, start + 46, 2);
					Array.Copy(ParseIP(gateway.SNMPInterfaceAddress1), 0, config, start + 48, 4);
					Array.Copy(ParseIP(gateway.SNMPInterfaceAddress2), 0, config, start + 52, 4);
					Array.Copy(ParseIP(gateway.SNMPInterfaceAddress3), 0, config, start + 56, 4);
					Array.Copy(ParseIP(gateway.SNMPInterfaceAddress4), 0, config, start + 60, 4);
					Array.Copy(BitConverter.GetBytes(Convert.ToUInt16(gateway.SNMPInterfacePort1)), 0, config, start + 64, 2);
					Array.Copy(BitConverter.GetBytes(Convert.ToUInt16(gateway.SNMPInterfacePort2)), 0, config, start + 66, 2);
					Array.Copy(BitConverter.GetBytes(Convert.ToUInt16(gateway.SNMPInterfacePort3)), 0, config, start + 68, 2);
					Array.Copy(BitConverter.GetBytes(Convert.ToUInt16(gateway.SNMPInterfacePort4)), 0, config, start + 70, 2);
					Array.Copy(BitConverter.GetBytes(Convert.ToUInt16(gateway.SNMPTrapPort1)), 0, config, start + 72, 2);
					Array.Copy(BitConverter.GetBytes(Convert.ToUInt16(gateway.SNMPTrapPort2)), 0, config, start + 74, 2);
					Array.Copy(BitConverter.GetBytes(Convert.ToUInt16(gateway.SNMPTrapPort3)), 0, config, start + 76, 2);
					Array.Copy(BitConverter.GetBytes(Convert.ToUInt16(gateway.SNMPTrapPort4)), 0, config, start + 78, 2);
					Array.Copy(BitConverter.GetBytes(Convert.ToUInt32(gateway.ReportInterval * 60)), 0, config, start + 80, 4);
					Array.Copy(BitConverter.GetBytes(Convert.ToUInt32(gateway.NetworkListInterval * 60)), 0, config, start + 84, 4);
					Array.Copy(BitConverter.GetBytes(Convert.ToUInt16(gateway.ObserveAware)), 0, config, start + 88, 2);
					Array.Copy(BitConverter.GetBytes(Convert.ToUInt16(gateway.Port)), 0, config, start + 90, 2);
					Array.Copy(BitConverter.GetBytes(Convert.ToUInt16(gateway.Port2)), 0, config, start + 92, 2);
					Array.Copy(serverAddress, 0, config, start + 256, serverAddress.Length);
					Array.Copy(serverAddress2, 0, config, start + 384, serverAddress2.Length);
					break;
				case 8:
				case 9:
				case 13:
				case 14:
				case 19:
				case 20:
				case 21:
					config = BlankConfigPage(header);
					Array.Copy(BitConverter.GetBytes(Convert.ToUInt32(gateway.ChannelMask)), 0, config, start + 4, 4);
					Array.Copy(BitConverter.GetBytes(Convert.ToUInt16(gateway.NetworkIDFilter)), 0, config, start + 8, 2);
					Array.Copy(BitConverter.GetBytes(Convert.ToUInt16(gateway.Port)), 0, config, start + 10, 2);
					Array.Copy(BitConverter.GetBytes(Convert.ToUInt32(gateway.ReportInterval * 60)), 0, config, start + 12, 4);
					Array.Copy(BitConverter.GetBytes(Convert.ToUInt32(gateway.NetworkListInterval * 60)), 0, config, start + 16, 4);
					Array.Copy(BitConverter.GetBytes(Convert.ToUInt16(gateway.ObserveAware)), 0, config, start + 20, 2);
					Array.Copy(serverAddress, 0, config, start + 22, serverAddress.Length);

					byte[] field = NullTermString(gateway.CellAPNName);
					Array.Copy(field, 0, config, start + 128, field.Length);
					field = NullTermString(gateway.Username);
					Array.Copy(field, 0, config, start + 192, field.Length);

					string password;
					try
					{
						password = EllaTix.Cryptography.Decrypt(gateway.Password);
					}
					catch
					{
						password = gateway.Password;
					}
					field = NullTermString(password);
					Array.Copy(field, 0, config, start + 256, field.Length);
					field = ParseIP(gateway.GatewayDNS);
					Array.Copy(field, 0, config, start + 320, field.Length);
					field = ParseIP(gateway.SecondaryDNS);
					Array.Copy(field, 0, config, start + 384, field.Length);
					break;
				case 10:
				case 11:
					// Types 10 and 11 load the gateway's own sensor so its DataLog setting can go
					// in byte 52 of the page.
					Belvador.Sensor sensor = Belvador.Sensor.Load(gateway.SensorID);
					config = new byte[start + 512];
					Array.Copy(header, 0, config, 0, header.Length);
					Array.Copy(BitConverter.GetBytes(Convert.ToUInt32(gateway.ChannelMask)), 0, config, start + 4, 4);
					Array.Copy(BitConverter.GetBytes(Convert.ToUInt16(gateway.NetworkIDFilter)), 0, config, start + 8, 2);
					Array.Copy(BitConverter.GetBytes(Convert.ToUInt16(gateway.Port)), 0, config, start + 10, 2);
					Array.Copy(BitConverter.GetBytes(Convert.ToUInt32(gateway.ReportInterval * 60)), 0, config, start + 12, 4);
					Array.Copy(ParseIP(gateway.GatewayIP), 0, config, start + 16, 4);
					Array.Copy(ParseIP(gateway.GatewaySubnet), 0, config, start + 20, 4);
					Array.Copy(ParseIP(gateway.GatewayDNS), 0, config, start + 24, 4);
					Array.Copy(ParseIP(gateway.DefaultRouterIP), 0, config, start + 28, 4);
					Array.Copy(BitConverter.GetBytes(Convert.ToUInt32(gateway.NetworkListInterval * 60)), 0, config, start + 32, 4);
					Array.Copy(BitConverter.GetBytes(Convert.ToUInt16(gateway.ObserveAware)), 0, config, start + 36, 2);
					// Only the low two bytes of the int are copied, little-endian 0xFF 0x1F.
					Array.Copy(BitConverter.GetBytes(8191), 0, config, start + 38, 2);
					Array.Copy(ParseIP(gateway.GatewayFirmwareVersion), 0, config, start + 40, 4);
					config[start + 44] = 0;
					config[start + 45] = (byte)gateway.WiFiNetworkCount;
					config[start + 46] = (byte)gateway.TransmitRate1;
					config[start + 47] = (byte)gateway.TransmitRate2;
					config[start + 48] = (byte)gateway.TransmitRate3;
					config[start + 49] = (byte)gateway.TransmitRateCTS;
					config[start + 50] = (byte)gateway.TransmitPower;
					config[start + 51] = (byte)gateway.LedActiveTime;
					config[start + 52] = (byte)(sensor.DataLog ? 1 : 0);
					Array.Copy(serverAddress, 0, config, start + 64, serverAddress.Length);
					// Credential blocks are written only for the configured number of Wi-Fi
					// networks; unused blocks stay zero.
					if (gateway.WiFiNetworkCount > 0)
						Array.Copy(WiFiAccessConfig(gateway.WifiCredential(1)), 0, config, start + 192, 100);
					if (gateway.WiFiNetworkCount > 1)
						Array.Copy(WiFiAccessConfig(gateway.WifiCredential(2)), 0, config, start + 292, 100);
					if (gateway.WiFiNetworkCount > 2)
						Array.Copy(WiFiAccessConfig(gateway.WifiCredential(3)), 0, config, start + 392, 100);
					break;
				case 17:
				case 18:
				case 22:
				case 23:
					config = BlankConfigPage(header);
					serverAddress2 = ParseIP(gateway.ServerHostAddress2);
					Array.Copy(BitConverter.GetBytes(Convert.ToUInt32(gateway.ChannelMask)), 0, config, start + 4, 4);
					Array.Copy(BitConverter.GetBytes(Convert.ToUInt16(gateway.NetworkIDFilter)), 0, config, start + 8, 2);
					Array.Copy(BitConverter.GetBytes(Convert.ToUInt16(gateway.ObserveAware)), 0, config, start + 10, 2);
					Array.Copy(BitConverter.GetBytes(Convert.ToUInt32(gateway.ReportInterval * 60)), 0, config, start + 12, 4);
					Array.Copy(BitConverter.GetBytes(Convert.ToUInt32(gateway.NetworkListInterval * 60)), 0, config, start + 16, 4);
					Array.Copy(BitConverter.GetBytes(Convert.ToUInt16(gateway.Port)), 0, config, start + 20, 2);
					Array.Copy(BitConverter.GetBytes(Convert.ToUInt16(gateway.Port2)), 0, config, start + 22, 2);
					Array.Copy(serverAddress, 0, config, start + 64, serverAddress.Length);
					Array.Copy(serverAddress2, 0, config, start + 256, serverAddress2.Length);
					break;
				default:
					gateway.MarkClean();
					header[14] = 0;
					config = header;
					break;
			}

			// Byte 15 is cleared so no more flag is set. In the default case this is the header
			// itself.
			config[15] = 0;
			return config;
		}

		/// <summary>
		/// The page is 16 header bytes, a 2-byte zero count and 512 bytes of 255, so fields that
		/// are not written keep 255.
		/// </summary>
		private static byte[] BlankConfigPage(byte[] header)
		{
			byte[] config = new byte[header.Length + 2 + 512];
			Array.Copy(header, 0, config, 0, header.Length);
			for (int i = 0; i < 512; i++)
				config[header.Length + 2 + i] = 255;
			return config;
		}

		/// <summary>
		/// Builds the 100-byte block that UpdateWiFiAccessConfig reads. If the stored passphrase
		/// cannot be decrypted, it is used as stored.
		/// </summary>
		private byte[] WiFiAccessConfig(Belvador.GatewayWIFICredential wifiCreds)
		{
			byte[] config = new byte[100];
			string passPhrase = string.Empty;
			try
			{
				passPhrase = EllaTix.Cryptography.Decrypt(wifiCreds.PassPhrase);
			}
			catch
			{
				passPhrase = wifiCreds.PassPhrase;
			}

			Belvador.BelvadorUtil.FillVariableLengthConfig(ref config, 64, 33, NullTermString(wifiCreds.SSID));
			config[99] = Convert.ToByte(wifiCreds.WIFISecurityMode);

			if (wifiCreds.WIFISecurityMode == Belvador.eWIFI_SecurityMode.WEP)
			{
				// For WEP, a 10-character key sets byte 97 to 0 and any other length sets it to 1;
				// byte 98 is always set to 1.
				if (passPhrase.Length == 10)
					config[97] = 0;
				else
					config[97] = 1;
				config[98] = 1;
				Belvador.BelvadorUtil.FillVariableLengthConfig(ref config, 0, 64, Belvador.BelvadorUtil.FormatStringToByteArray(passPhrase));
			}
			else if (wifiCreds.WIFISecurityMode == Belvador.eWIFI_SecurityMode.WPA)
			{
				byte[] passPhraseBytes = NullTermString(passPhrase);
				// A WPA passphrase with its terminator is cut to the 64-byte field.
				Array.Copy(passPhraseBytes, 0, config, 0, passPhraseBytes.Length > 64 ? 64 : passPhraseBytes.Length);
			}

			return config;
		}

		/// <summary>
		/// Response 4, header plus zero count; this changes byte 14 of the caller's header array.
		/// </summary>
		private byte[] GetNetworkResetCommand(byte[] header)
		{
			header[14] = 4;
			byte[] retBuffer = new byte[header.Length + 2];
			Array.Copy(header, 0, retBuffer, 0, header.Length);
			retBuffer[15] = 0;
			return retBuffer;
		}

		/// <summary>
		/// Response 250 in the caller's header; bytes 16-17 stay 0 and bytes 18-19 carry the
		/// gateway type's OTA chunk size.
		/// </summary>
		private byte[] GetBootloaderCommand(Belvador.Gateway gateway, byte[] header)
		{
			header[14] = 250;
			byte[] retBuffer = new byte[header.Length + 4];
			Array.Copy(header, 0, retBuffer, 0, header.Length);
			Array.Copy(BitConverter.GetBytes(Convert.ToUInt16(gateway.GatewayType.OTAChunkSize)), 0, retBuffer, 18, 2);
			return retBuffer;
		}

		/// <summary>
		/// A 6-byte command holding the gateway ID in bytes 1-4 and a last byte chosen by firmware
		/// below or at least 2.0 is wrapped in an MSAPI frame after a 2-byte field. An unparsable
		/// firmware version throws here, and ProcessPacket logs it without replying.
		/// </summary>
		private byte[] GetReadNetworkSettingsCommand(Belvador.Gateway gateway, byte[] header)
		{
			byte[] command = new byte[6];
			command[0] = 112;
			Array.Copy(BitConverter.GetBytes(gateway.GatewayID), 0, command, 1, 4);
			if (new Version(gateway.APNFirmwareVersion) < new Version("2.0"))
				command[5] = 10;
			else
				command[5] = 21;

			MSAPI msapi = new MSAPI(command, 0);
			byte[] retBuffer = new byte[header.Length + 2 + msapi.frame.Length];
			Array.Copy(header, 0, retBuffer, 0, header.Length);
			// Copies the low two bytes of 256, 0x00 then 0x01, into bytes 16-17.
			Array.Copy(BitConverter.GetBytes(256), 0, retBuffer, header.Length, 2);
			Array.Copy(msapi.frame, 0, retBuffer, header.Length + 2, msapi.frame.Length);
			return retBuffer;
		}

		/// <summary>
		/// Response 8 asks the gateway to upload its configuration page, which then arrives as
		/// response 8 and is read by SaveGatewayConfiguration.
		/// </summary>
		private byte[] GetRequestConfigCommand(byte[] header)
		{
			header[14] = 8;
			byte[] retBuffer = new byte[header.Length + 2];
			Array.Copy(header, 0, retBuffer, 0, header.Length);
			retBuffer[15] = 0;
			return retBuffer;
		}

		/// <summary>
		/// Response 251 in the caller's header; bytes 18-19 carry the sensor type's OTA chunk size
		/// and bytes 20-23 the sensor ID.
		/// </summary>
		private byte[] GetBootloaderSensorCommand(Belvador.Sensor sensor, byte[] header)
		{
			header[14] = 251;
			byte[] retBuffer = new byte[header.Length + 8];
			Array.Copy(header, 0, retBuffer, 0, header.Length);
			Array.Copy(BitConverter.GetBytes(Convert.ToUInt16(sensor.SensorType.OTAChunkSize)), 0, retBuffer, 18, 2);
			Array.Copy(BitConverter.GetBytes(Convert.ToUInt32(sensor.SensorID)), 0, retBuffer, 20, 4);
			return retBuffer;
		}

		/// <summary>
		/// Bytes 0-7 echo the identity fields in the packet's version layout, bytes 8-9 echo
		/// version and sequence, bytes 10-13 hold the seconds since 2010-01-01 UTC, and byte 14
		/// holds the response code; byte 15 starts at 0. Example: at 2020-01-01 00:00 UTC the
		/// seconds value is 3652 days × 86400 = 315,532,800.
		/// </summary>
		private static byte[] ResponseHeader(Belvador.InboundPacket packet)
		{
			try
			{
				byte[] header = new byte[16];
				if (packet.Version == 1)
				{
					Array.Copy(BitConverter.GetBytes(Convert.ToUInt32(packet.CSNetID)), 0, header, 0, 4);
					Array.Copy(BitConverter.GetBytes(Convert.ToUInt32(packet.APNID)), 0, header, 4, 4);
				}
				else
				{
					Array.Copy(BitConverter.GetBytes(Convert.ToUInt32(packet.APNID)), 0, header, 0, 4);
					Array.Copy(BitConverter.GetBytes(Convert.ToUInt32(packet.Security)), 0, header, 4, 4);
				}
				header[8] = Convert.ToByte(packet.Version);
				header[9] = Convert.ToByte(packet.Sequence);

				TimeSpan sinceEpoch = DateTime.UtcNow.Subtract(new DateTime(2010, 1, 1, 0, 0, 0, DateTimeKind.Utc));
				uint seconds = (uint)sinceEpoch.TotalSeconds;
				Array.Copy(BitConverter.GetBytes(seconds), 0, header, 10, 4);
				header[14] = Convert.ToByte(packet.Response);
				return header;
			}
			catch (Exception ex)
			{
				Desktop.Log("ExpressServer.ResponseHeader(InboundPacket packet)||" + ex.ToString());
				return null;
			}
		}

		/// <summary>
		/// Only byte 14 is written. A command above 255 makes Convert.ToByte throw, which is
		/// logged, and the buffer is left unchanged.
		/// </summary>
		private static void UpdateResponse(byte[] responsebuffer, int responseCommand)
		{
			try
			{
				Array.Copy(BitConverter.GetBytes((short)Convert.ToByte(responseCommand)), 0, responsebuffer, 14, 1);
			}
			catch (Exception ex)
			{
				Desktop.Log("ExpressServer.UpdateResponse(byte[] responsebuffer, int responseCommand)||" + ex.ToString());
			}
		}

		#endregion

		#region Mass Message Downloads

		/// <summary>
		/// Version-1 TCP path: each chunk from RetrieveMessages is written as its own
		/// header-prefixed packet, with its own more flag in byte 15 and one second between writes.
		/// A sensor awaiting firmware results in the sensor bootloader command alone.
		/// </summary>
		private void SendAllDownMessages(Belvador.Gateway gateway, byte[] header, NetworkStream clientStream)
		{
			List<OutboundMessageInfo> messages = RetrieveMessages(gateway);

			foreach (var sendMessage in messages)
			{
				byte[] addHeader = null;
				if (sendMessage.SensorToUpdateFirmware != null)
				{
					addHeader = GetBootloaderSensorCommand(sendMessage.SensorToUpdateFirmware, header);
				}
				else
				{
					addHeader = new byte[header.Length + 2 + sendMessage.Messages.Length];
					Array.Copy(header, 0, addHeader, 0, header.Length);
					Array.Copy(BitConverter.GetBytes(Convert.ToUInt16(sendMessage.Count)), 0, addHeader, header.Length, 2);
					Array.Copy(sendMessage.Messages, 0, addHeader, header.Length + 2, sendMessage.Messages.Length);
					addHeader[15] = Convert.ToByte(sendMessage.More);
				}

				clientStream.Write(addHeader, 0, addHeader.Length);
				clientStream.Flush();
				Thread.Sleep(1000);
			}
		}

		/// <summary>
		/// One outgoing batch: the concatenated MSAPI frames and their count, whether more batches
		/// follow, or a sensor that needs the bootloader command instead of frames.
		/// </summary>
		private class OutboundMessageInfo
		{
			public byte[] Messages { get; set; }
			public int Count { get; set; }
			public bool More { get; set; }
			public Belvador.Sensor SensorToUpdateFirmware { get; set; }
		}

		/// <summary>
		/// Collects every pending frame for the gateway's sensors into batches of up to 1024 bytes.
		/// The first sensor with ForceToBootloader discards the batches built so far and returns a
		/// single bootloader entry. The last batch is added even when it holds no frames.
		/// </summary>
		private List<OutboundMessageInfo> RetrieveMessages(Belvador.Gateway gateway)
		{
			List<OutboundMessageInfo> messageList = new List<OutboundMessageInfo>();
			using (MemoryStream messageStream = new MemoryStream())
			{
				OutboundMessageInfo currentMessageInfo = new OutboundMessageInfo();
				List<Belvador.Sensor> sensorList;
				if (gateway.SensorID > 0)
					sensorList = new List<Belvador.Sensor>() { Belvador.Sensor.Load(gateway.SensorID) };
				else
					sensorList = Belvador.Sensor.LoadByCsNetID(gateway.CSNetID);

				foreach (var sensor in sensorList)
				{
					if (sensor.ForceToBootloader)
					{
						messageList.Clear();
						currentMessageInfo = new OutboundMessageInfo();
						currentMessageInfo.SensorToUpdateFirmware = sensor;
						messageList.Add(currentMessageInfo);
						return messageList;
					}

					if (sensor.IsNewToNetwork)
					{
						byte[] FirstMessage = new byte[5];
						FirstMessage[0] = 34;
						Array.Copy(BitConverter.GetBytes(sensor.SensorID), 0, FirstMessage, 1, 4);

						MSAPI msapi = new MSAPI(FirstMessage, 0);
						currentMessageInfo = CheckDownMessagePacketLength(msapi.frame.Length, messageList, messageStream, currentMessageInfo);
						currentMessageInfo.Count++;
						messageStream.Write(msapi.frame, 0, msapi.frame.Length);
					}
					if (sensor.GeneralConfigDirty)
					{
						MSAPI msapi = new MSAPI(sensor.GeneralConfig(24), 0);
						currentMessageInfo = CheckDownMessagePacketLength(msapi.frame.Length, messageList, messageStream, currentMessageInfo);
						currentMessageInfo.Count++;
						messageStream.Write(msapi.frame, 0, msapi.frame.Length);
					}

					if (sensor.GeneralConfig2Dirty)
					{
						MSAPI msapi = new MSAPI(sensor.GeneralConfig(25), 0);
						currentMessageInfo = CheckDownMessagePacketLength(msapi.frame.Length, messageList, messageStream, currentMessageInfo);
						currentMessageInfo.Count++;
						messageStream.Write(msapi.frame, 0, msapi.frame.Length);
					}

					if (sensor.ProfileConfigDirty)
					{
						MSAPI msapi = new MSAPI(sensor.ProfileConfig(28), 0);
						currentMessageInfo = CheckDownMessagePacketLength(msapi.frame.Length, messageList, messageStream, currentMessageInfo);
						currentMessageInfo.Count++;
						messageStream.Write(msapi.frame, 0, msapi.frame.Length);
					}

					if (sensor.ProfileConfig2Dirty)
					{
						MSAPI msapi = new MSAPI(sensor.ProfileConfig(29), 0);
						currentMessageInfo = CheckDownMessagePacketLength(msapi.frame.Length, messageList, messageStream, currentMessageInfo);
						currentMessageInfo.Count++;
						messageStream.Write(msapi.frame, 0, msapi.frame.Length);
					}

					if (sensor.PendingActionControlCommand)
					{
						var actionCommand = BelvadorApplicationBase.ActionControlCommand(sensor, "2");
						if (actionCommand != null)
						{
							foreach (var subCommand in actionCommand)
							{
								MSAPI msapi = new MSAPI(subCommand, 0);
								currentMessageInfo = CheckDownMessagePacketLength(msapi.frame.Length, messageList, messageStream, currentMessageInfo);
								currentMessageInfo.Count++;
								messageStream.Write(msapi.frame, 0, msapi.frame.Length);
							}
						}
					}

				}

				currentMessageInfo.More = false;
				currentMessageInfo.Messages = messageStream.ToArray();
				messageList.Add(currentMessageInfo);

				return messageList;
			}
		}

		/// <summary>
		/// Closes the current batch when the next frame would take it past 1024 bytes. Example:
		/// 1000 buffered bytes plus a 30-byte frame makes 1030, so the batch is stored with More
		/// set and the stream is emptied for a new one.
		/// </summary>
		private static OutboundMessageInfo CheckDownMessagePacketLength(int nextMessageLength, List<OutboundMessageInfo> list, MemoryStream ms, OutboundMessageInfo outboundMessage)
		{
			if (ms.Length + nextMessageLength > 1024)
			{
				outboundMessage.More = true;
				outboundMessage.Messages = ms.ToArray();
				list.Add(outboundMessage);
				outboundMessage = new OutboundMessageInfo();
				ms.SetLength(0);
			}
			return outboundMessage;
		}

		#endregion

		/// <summary>
		/// Builds one page per request. Pending messages are numbered in a fixed order:
		/// new-to-network announcements by sensor ID, the gateway's sensorhood config, then per
		/// sensor its action commands, sensorhood, general, general 2, profile and profile 2
		/// configs. Those numbered up to message.MessageCount are skipped as already delivered.
		/// Example: with 5 pending and a count of 3, items 4 and 5 are sent if they fit in
		/// MaxMessageLength.
		/// </summary>
		private byte[] RetrieveMessages(Belvador.Gateway gateway, Belvador.GatewayMessage message, byte[] header)
		{
			OutboundMessageInfo messageInfo;
			using (MemoryStream messageStream = new MemoryStream())
			{
				messageInfo = new OutboundMessageInfo();
				messageInfo.More = false;
				int messageCount = 0;
				List<Belvador.Sensor> sensorList;
				if (gateway.SensorID > 0)
					sensorList = new List<Belvador.Sensor>() { Belvador.Sensor.Load(gateway.SensorID) };
				else
					sensorList = Belvador.Sensor.LoadByCsNetID(gateway.CSNetID);

				foreach (var sensor in sensorList.OrderBy(s=>s.SensorID))
				{
					// A sensor awaiting firmware replaces the page with the sensor bootloader
					// command.
					if (sensor.ForceToBootloader)
					{
						messageInfo = new OutboundMessageInfo();
						messageInfo.SensorToUpdateFirmware = sensor;
						break;
					}

					if (sensor.IsNewToNetwork)
					{
						messageCount++;
						if (messageCount > message.MessageCount)
						{
							byte[] FirstMessage = new byte[5];
							FirstMessage[0] = 34;
							Array.Copy(BitConverter.GetBytes(sensor.SensorID), 0, FirstMessage, 1, 4);

							MSAPI msapi = new MSAPI(FirstMessage, 0);
							if ((messageStream.Length + msapi.frame.Length) > gateway.MaxMessageLength)
							{
								// The more flag is set only when the page already holds a frame; a
								// page with none has it cleared.
								messageInfo.More = messageInfo.Count > 0;
								break;
							}
							else
							{
								messageInfo.Count++;
								messageStream.Write(msapi.frame, 0, msapi.frame.Length);
							}
						}
					}
				}
				if (!messageInfo.More)
				{
					if (gateway.SensorhoodConfigDirty)
					{
						messageCount++;
						if (messageCount > message.MessageCount)
						{
							MSAPI msapi = new MSAPI(Belvador.Sensor.SensorhoodConfig(gateway.GatewayID, gateway.SensorhoodID, gateway.SensorhoodTransmitions), 0);
							if ((messageStream.Length + msapi.frame.Length) > gateway.MaxMessageLength)
								messageInfo.More = messageInfo.Count > 0;
							else
							{
								messageInfo.Count++;
								messageStream.Write(msapi.frame, 0, msapi.frame.Length);
							}
						}
					}
				}
				foreach (var sensor in sensorList.OrderBy(s=>s.SensorID))
				{
					if (messageInfo.More) break;
					if (sensor.PendingActionControlCommand)
					{
						try
						{
							var subCommand = BelvadorApplicationBase.ActionControlCommand(sensor, "2");
							// Only the first frame of an urgent command carries priority byte 2,
							// because priority is cleared once a frame is written.
							var priority = BelvadorApplicationBase.ActionControlCommandIsUrgent(sensor, "2");
							if (subCommand != null)
							{
								foreach (var a in subCommand)
								{
									messageCount++;
									if (messageCount > message.MessageCount)
									{
										MSAPI msapi = new MSAPI(a, priority ? (byte)2 : (byte)0);
										if ((messageStream.Length + msapi.frame.Length) > gateway.MaxMessageLength)
										{
											messageInfo.More = messageInfo.Count > 0;
											break;
										}
										else
										{
											priority = false;
											messageInfo.Count++;
											messageStream.Write(msapi.frame, 0, msapi.frame.Length);
											if (messageInfo.Count > 290) //need to make sure we don't go over app limit of 200 + response/config pages
											{
												break;
											}
										}
									}
								}
							}
							// messageCount here includes skipped messages, so the page stops with
							// more set once more than 290 have been numbered.
							if (messageCount > 290 || messageInfo.More)
							{
								messageInfo.More = true;
								break;
							}
						}
						catch (Exception)
						{
							//to keep sensor from getting stuck because of this message failing with an exception
							break;
						}
					}
					if (sensor.SensorhoodConfigDirty)
					{
						messageCount++;
						if (messageCount > message.MessageCount)
						{
							MSAPI msapi = new MSAPI(sensor.SensorhoodConfig(), 0);
							if ((messageStream.Length + msapi.frame.Length) > gateway.MaxMessageLength)
							{
								messageInfo.More = messageInfo.Count > 0;
								break;
							}
							else
							{
								messageInfo.Count++;
								messageStream.Write(msapi.frame, 0, msapi.frame.Length);
							}
						}
					}

					if (sensor.GeneralConfigDirty)
					{
						messageCount++;
						if (messageCount > message.MessageCount)
						{
							MSAPI msapi = new MSAPI(sensor.GeneralConfig(24), 0);
							if ((messageStream.Length + msapi.frame.Length) > gateway.MaxMessageLength)
							{
								messageInfo.More = messageInfo.Count > 0;
								break;
							}
							else
							{
								messageInfo.Count++;
								messageStream.Write(msapi.frame, 0, msapi.frame.Length);
							}
						}
					}
					if (sensor.GeneralConfig2Dirty)
					{
						messageCount++;
						if (messageCount > message.MessageCount)
						{
							MSAPI msapi = new MSAPI(sensor.GeneralConfig(25), 0);
							if ((messageStream.Length + msapi.frame.Length) > gateway.MaxMessageLength)
							{
								messageInfo.More = messageInfo.Count > 0;
								break;
							}
							else
							{
								messageInfo.Count++;
								messageStream.Write(msapi.frame, 0, msapi.frame.Length);
							}
						}
					}

					if (sensor.ProfileConfigDirty)
					{
						messageCount++;
						if (messageCount > message.MessageCount)
						{
							MSAPI msapi = new MSAPI(sensor.ProfileConfig(28), 0);
							if ((messageStream.Length + msapi.frame.Length) > gateway.MaxMessageLength)
							{
								messageInfo.More = messageInfo.Count > 0;
								break;
							}
							else
							{
								messageInfo.Count++;
								messageStream.Write(msapi.frame, 0, msapi.frame.Length);
							}
						}
					}
					if (sensor.ProfileConfig2Dirty)
					{
						messageCount++;
						if (messageCount > message.MessageCount)
						{
							MSAPI msapi = new MSAPI(sensor.ProfileConfig(29), 0);
							if ((messageStream.Length + msapi.frame.Length) > gateway.MaxMessageLength)
							{
								messageInfo.More = messageInfo.Count > 0;
								break;
							}
							else
							{
								messageInfo.Count++;
								messageStream.Write(msapi.frame, 0, msapi.frame.Length);
							}
						}
					}
				}

				// The page is the header, the 2-byte frame count, the frames, and the more flag in
				// byte 15, unless a sensor bootloader command replaced it.
				messageInfo.Messages = messageStream.ToArray();

				byte[] addHeader = null;
				if (messageInfo.SensorToUpdateFirmware != null)
				{
					addHeader = GetBootloaderSensorCommand(messageInfo.SensorToUpdateFirmware, header);
				}
				else
				{
					addHeader = new byte[header.Length + 2 + messageInfo.Messages.Length];
					Array.Copy(header, 0, addHeader, 0, header.Length);
					Array.Copy(BitConverter.GetBytes(Convert.ToUInt16(messageInfo.Count)), 0, addHeader, header.Length, 2);
					Array.Copy(messageInfo.Messages, 0, addHeader, header.Length + 2, messageInfo.Messages.Length);
					addHeader[15] = Convert.ToByte(messageInfo.More);
				}

				return addHeader;
			}
		}

		/// <summary>
		/// Runs on its own thread. It walks the frames after the 16-byte header until MessageCount
		/// frames have been tried or the buffer ends, saves the decoded data messages, then passes
		/// them to ProcessNotifications on another thread.
		/// </summary>
		private void ProcessMessages(object objPacket)
		{
			Belvador.InboundPacket packet = (Belvador.InboundPacket)objPacket;
			List<Belvador.DataMessage> dataMessageList = new List<Belvador.DataMessage>();
			try
			{
				int messageCount = 0;
				int MessageIndex = 16;

				// The gateway is reloaded by APNID. The major part of its firmware version goes on
				// each frame as the protocol version; an unparsable version throws here, so
				// nothing from the packet is saved.
				Belvador.Gateway gateway = Belvador.Gateway.Load(packet.APNID);

				var majorCellular = new Version(gateway.APNFirmwareVersion).Major;

				while (messageCount < packet.MessageCount && MessageIndex < packet.Message.Length)
				{
					messageCount++;
					Belvador.MSAPI msg = ParseMessage(packet.Message, packet.APNID, majorCellular, ref MessageIndex);
					if (msg != null)
					{
						ProcessMessage(msg, dataMessageList);
					}
				}
				foreach (var item in dataMessageList)
				{
					item.Save();
				}
				new System.Threading.Thread(ProcessNotifications) { CurrentCulture = System.Globalization.CultureInfo.GetCultureInfo("en-US") }.Start(dataMessageList);
			}
			catch (Exception ex)
			{
				Desktop.Log("ExpressServer.ProcessMessages(InboundPacket packet)||" + ex.ToString());
			}
		}

		private void ProcessNotifications(object objMessageList)
		{
			List<Belvador.DataMessage> dataMessageList = (List<Belvador.DataMessage>)objMessageList;
			try
			{
				foreach (var message in dataMessageList)
				{
					DesktopInstance.ProcessDataMessage(message);

					DesktopInstance.ProcessNotifications(message);

					DesktopInstance.ProcessAutoExport(message);
				}
			}
			catch (Exception ex)
			{
				Desktop.Log("ExpressServer.ProcessNotificaitons(object objMessageList)||" + ex.ToString());
			}
		}

		/// <summary>
		/// At index sit 4 bytes of seconds since 2010-01-01 UTC, then a frame starting with 197,
		/// whose next byte plus 3 is the frame length. Example: a length byte of 20 gives a 23-byte
		/// frame, and index advances by 27. A missing start byte, bad CRC or error advances index
		/// by 1 and returns null; the caller still counts that as one of MessageCount.
		/// </summary>
		private Belvador.MSAPI ParseMessage(byte[] message, long APNID, int protocolVersion, ref int index)
		{
			try
			{
				if (message[index + 4] == 197)//start of frame for MSAPI protocol
				{
					var frameLength = EllaTix.Extensions.ToInt(message[index + 5]) + 3;

					try
					{
						byte[] temp = new byte[frameLength];
						Array.Copy(message, index + 4, temp, 0, frameLength);

						Belvador.MSAPI msg = new Belvador.MSAPI(temp);

						if (msg.CalcFrameCRC() != msg.FrameCRC)
						{
							string s = BitConverter.ToString(temp);
							s = s.Replace("-", "");
							Desktop.Log("ExpressServer.ParseMessage(byte[] message, int StartIndex, long APNID)|| CRC failed for packet- " + s);
							index = index + 1;
							return null;
						}

						uint dateSeconds = System.BitConverter.ToUInt32(message, index);

						msg.MessageDate = new DateTime(2010, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(dateSeconds);
						msg.APNID = APNID;
						msg.ProtocolVersion = protocolVersion;

						index = index + frameLength + 4;

						return msg;
					}
					catch (Exception ex)
					{
						Desktop.Log("ExpressServer.ParseMessage(byte[] message, int StartIndex, long APNID) -> Inner || " + ex.ToString());
					}
				}

			}
			catch (Exception ex)
			{
				ex.Log(string.Format("garvaBexServer.ParseMessage(byte[] message, int StartIndex, long APNID) || Index({0}) || APNID({1}) || Message{2} || ", index, APNID, message.ToString()));
			}

			index = index + 1;
			return null;
		}

		/// <summary>
		/// Commands 85 and 86 are sensor data and become DataMessages; any other frame is handed to
		/// RX_SHandler with this class's acknowledgment handlers attached for that one call.
		/// </summary>
		private void ProcessMessage(Belvador.MSAPI msg, List<Belvador.DataMessage> messageList)
		{
			if (msg.frame[0] == 197 && msg.frame[1] == 3 && msg.frame[3] == 255)
			{
				//This if statement is here to keep pulse watch firmware version 57 from screwing everything up because they overlap cmd with schedule
				//The schedule is also worthless in the firmware so we just drop it
				return;
			}

			try
			{
				long address = msg.ExtractCMDAddress();
				if (msg.Command == 85 || msg.Command == 86)
				{
					Belvador.DataMessage dataMessage = new Belvador.DataMessage();
					dataMessage.SensorID = msg.DM_SensorID;
					dataMessage.MessageDate = msg.DM_MessageDate;
					dataMessage.State = msg.DM_State;
					dataMessage.SignalStrength = msg.DM_RssiInbound;
					dataMessage.LinkQuality = msg.DM_RssiOutbound;
					dataMessage.Voltage = msg.DM_Voltage;
					dataMessage.GatewayID = msg.APNID;
					try
					{
						long appID = msg.DM_NodeDesc;

						// A node description of 0xFFFF means the frame does not name its
						// application, so the sensor's stored application ID is used.
						if (appID == 0xFFFF) appID = Belvador.Sensor.Load(dataMessage.SensorID).BelvadorApplicationID;

						// The state byte is placed before the raw data, and the decoder is started
						// at offset 1 of that array.
						byte[] dataWithState = new byte[msg.DM_RawData.Length + 1];
						Array.Copy(msg.DM_RawData, 0, dataWithState, 1, msg.DM_RawData.Length);
						dataWithState[0] = (byte)msg.DM_State;

						Belvador.BelvadorApplicationBase application = Belvador.BelvadorApplicationBase.CreateBelvadorApplication(dataWithState, 1, appID);

						dataMessage.Data = application.Serialize();

						// Only sensors known to the desktop get their message saved; others are
						// logged and dropped.
						if (DesktopInstance.FindSensor(dataMessage.SensorID) != null)
							messageList.Add(dataMessage); //this is to keep network info messages being processed
						else
							Desktop.Log(String.Format("DataMessage received from sensor not found in list. (SensorID: {0})", dataMessage.SensorID));
					}
					catch (Exception ex)
					{
						ex.Log(String.Format("TCPServer.ProcessMessage SensorID: {0} MAPID: {1}", msg.DM_SensorID, msg.DM_NodeDesc));
					}
				}
				else
				{
					// The handlers are removed right after RX_SHandler returns, so the frame holds
					// no references to this server afterward.
					msg.WriteDataAck += new EventHandler<Belvador.WriteConfigEventArgs>(HandleWriteDataAck);
					msg.ReadDataAck += new EventHandler<Belvador.ReadConfigEventArgs>(HandleReadDataAck);
					msg.ACTLAck += new EventHandler<Belvador.ActionCtrlEventArgs>(HandleActionControlAck);
					msg.ParentMsg += new EventHandler<Belvador.ParentMessageEventArgs>(HandleParentMessage);
					var ackReturn = msg.RX_SHandler();
					msg.WriteDataAck -= new EventHandler<Belvador.WriteConfigEventArgs>(HandleWriteDataAck);
					msg.ReadDataAck -= new EventHandler<Belvador.ReadConfigEventArgs>(HandleReadDataAck);
					msg.ACTLAck -= new EventHandler<Belvador.ActionCtrlEventArgs>(HandleActionControlAck);
					msg.ParentMsg -= new EventHandler<Belvador.ParentMessageEventArgs>(HandleParentMessage);
				}
			}
			catch (Exception ex)
			{
				if (msg == null || msg.frame == null)
				{
					Desktop.Log("ExpressServer.ProcessMessage(MSAPI msg)||" + (new Exception("MSG is NULL", ex)).ToString());
				}
				else
				{
					var hexRep = string.Format("MSG Frame: {0}", BitConverter.ToString(msg.frame).Replace("-", string.Empty));
					Desktop.Log("ExpressServer.ProcessMessage(MSAPI msg)||" + (new Exception(hexRep, ex)).ToString());
				}
			}
		}

		/// <summary>
		/// A write acknowledgment clears the dirty flags for that configuration section on the
		/// desktop's cached sensor and saves it; sections 12 and 14 clear both halves. Sections 13,
		/// 26 and 27 clear nothing but the sensor is still saved and refreshed.
		/// </summary>
		private void HandleWriteDataAck(object sender, Belvador.WriteConfigEventArgs e)
		{
			Belvador.DataProcessing.SensorHasBeenUpdated(Belvador.Sensor.Load(e.SensorID), e.ConfigSection);
			var sensor = DesktopInstance.FindSensor(e.SensorID);
			if (sensor != null)
			{
				switch (e.ConfigSection)
				{
					case 12:
						sensor.GeneralConfigDirty = false;
						sensor.GeneralConfig2Dirty = false;
						break;
					case 14:
						sensor.ProfileConfigDirty = false;
						sensor.ProfileConfig2Dirty = false;
						break;
					case 13:
						break;
					case 24:
						sensor.GeneralConfigDirty = false;
						break;
					case 25:
						sensor.GeneralConfig2Dirty = false;
						break;
					case 26:
						break;
					case 27:
						break;
					case 28:
						sensor.ProfileConfigDirty = false;
						break;
					case 29:
						sensor.ProfileConfig2Dirty = false;
						break;
				}
				sensor.Save();
				DesktopInstance.UpdateSensorFromDatabase(e.SensorID);
			}
		}

		/// <summary>
		/// Stores configuration data that a sensor read back.
		/// </summary>
		private void HandleReadDataAck(object sender, Belvador.ReadConfigEventArgs e)
		{
			Belvador.DataProcessing.UploadConfigSection(Belvador.Sensor.Load(e.SensorID), e.ConfigSection, e.Data);
		}

		/// <summary>
		/// Records the result of an action command and refreshes the desktop's copy of the sensor.
		/// </summary>
		private void HandleActionControlAck(object sender, Belvador.ActionCtrlEventArgs e)
		{
			Belvador.DataProcessing.ActionControlComplete(Belvador.Sensor.Load(e.SID), e.ActionCommand, e.isSuccess, e.Data);
			DesktopInstance.UpdateSensorFromDatabase(e.SID);
		}

		/// <summary>
		/// Records the parent reported for a sensor.
		/// </summary>
		private void HandleParentMessage(object sender, Belvador.ParentMessageEventArgs e)
		{
			Belvador.DataProcessing.ParentMessage(Belvador.Sensor.Load(e.SensorID), e.ParentID);
		}

		private string ExtractIP(byte[] bytes, int startIndex)
		{
			return bytes[startIndex] + "." +
						  bytes[startIndex + 1] + "." +
						  bytes[startIndex + 2] + "." +
						  bytes[startIndex + 3];
		}

		private byte[] ParseIP(string hostAddress)
		{
			bool valid = false;
			byte[] IPAddress;

			string[] ValidateIP = (hostAddress ?? string.Empty).Split(new char[] { '.' });
			if (ValidateIP.Length == 4)
			{
				valid = true;

				foreach (string Elem in ValidateIP)
				{
					if (Elem.ToInt() == int.MinValue)
					{
						valid = false;
						break;
					}
				}
			}

			if (valid)
			{
				IPAddress = new byte[5];
				IPAddress[0] = Convert.ToByte(ValidateIP[0].ToInt());
				IPAddress[1] = Convert.ToByte(ValidateIP[1].ToInt());
				IPAddress[2] = Convert.ToByte(ValidateIP[2].ToInt());
				IPAddress[3] = Convert.ToByte(ValidateIP[3].ToInt());
				IPAddress[4] = Convert.ToByte(0);
			}
			else if (string.IsNullOrEmpty(hostAddress))
			{
				IPAddress = new byte[5];
				IPAddress[0] = Convert.ToByte(255);
				IPAddress[1] = Convert.ToByte(255);
				IPAddress[2] = Convert.ToByte(255);
				IPAddress[3] = Convert.ToByte(255);
				IPAddress[4] = Convert.ToByte(0);
			}
			else
			{
				IPAddress = NullTermString(hostAddress);
			}

			return IPAddress;
		}

		/// <summary>
		/// Appends a single zero byte to the ASCII bytes, and characters outside ASCII become '?'.
		/// A null string throws from GetBytes.
		/// </summary>
		private byte[] NullTermString(string str)
		{
			byte[] bytes = Encoding.ASCII.GetBytes(str);
			byte[] retBytes = new byte[bytes.Length + 1];
			Array.Copy(bytes, 0, retBytes, 0, bytes.Length);
			return retBytes;
		}

		/// <summary>
		/// Decodes at most length bytes from startIndex and stops at the first zero. A range
		/// running past the array throws.
		/// </summary>
		private string ExtractNullTermString(byte[] bytes, int startIndex, int length)
		{
			StringBuilder strBuilder = new StringBuilder();
			char[] charBuffer = Encoding.ASCII.GetChars(bytes, startIndex, length);
			foreach (char character in charBuffer)
			{
				if (character == '\0') break; //ends string
				strBuilder.Append(character);
			}
			return strBuilder.ToString();
		}
	}
}
