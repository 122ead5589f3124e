/*
 * Shows the state of a wireless sensor gateway reached over TCP at the host and port in the app
 * settings, and sends it one-byte commands. TCPConnect opens the connection, sends a
 * network-status request, then polls the stream and passes the bytes to ProcessResponse.
 * ProcessResponse splits them into packets, updates the status labels or adds a line to the
 * message list, and raises MessageRecieved. A 30-second timer reconnects and asks for status again
 * unless _PauseUntil lies ahead; starting or stopping the service and changing the address move
 * that pause forward. _Client is shared by several threads under clientLock, while connectLock
 * lets a single thread at a time run the read loop, and every control change from a worker thread
 * goes through BeginInvoke.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Principal;
using System.Threading;
using System.Timers;
using System.Windows.Forms;
using Microsoft.VisualBasic.ApplicationServices;
using WirelessSensorGatewayAPI;
using System.Text;

namespace WirelessSensorGatewayStatus
{
    public partial class GatewayStatus : Form
    {
        /// <summary>
        /// Set by UpdateNetworkStatus to the last reported gateway ID, or to 0 when no gateway is
        /// known; being static, it is shared by all instances and readable without a form
        /// reference.
        /// </summary>
        public static long GatewayID { get; set; }

        /// <summary>
        /// Backing field for Timer_CheckStatus, created on first access of that property.
        /// </summary>
        private System.Timers.Timer _Timer_CheckStatus;
        /// <summary>
        /// Timer ticks do nothing until the clock passes this moment; it starts at construction
        /// time, so the first tick is not held back.
        /// </summary>
        private DateTime _PauseUntil = DateTime.Now;
        /// <summary>
        /// Replaced by the TCPClient getter when null or when its socket is gone, and set to null
        /// by CloseClientConnection; reads and writes happen under clientLock.
        /// </summary>
        private TcpClient _Client;
        /// <summary>
        /// ProcessResponse stores unparsed trailing bytes here, and TCPConnect puts them in front
        /// of the next read.
        /// </summary>
        private byte[] _Pending = new byte[0]; // a packet whose rest has not arrived yet
        private object clientLock = new object();
        /// <summary>
        /// Held for the whole life of one TCPConnect read loop; other callers use TryEnter and
        /// return at once instead of waiting.
        /// </summary>
        private object connectLock = new object();

        #region " Construction "

        /// <summary>
        /// Only builds the controls; the connection and polling start in GatewayStatus_Load.
        /// </summary>
        public GatewayStatus()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A WM_SHOWME message brings this window forward, and every message, that one included,
        /// still goes on to the base handler.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == NativeMethods.WM_SHOWME)
                ShowMe();

            base.WndProc(ref m);
        }

        /// <summary>
        /// A minimized window is restored first, so the raise below shows it.
        /// </summary>
        private void ShowMe()
        {
            if (WindowState == FormWindowState.Minimized)
            {
                WindowState = FormWindowState.Normal;
            }

            // get our current "TopMost" value (ours will always be false though)
            bool top = TopMost;
            // make our form jump to the top of everything
            TopMost = true;
            // set it back to whatever it was
            TopMost = top;

        }

        /// <summary>
        /// Fills the header from the settings, blanks the value labels, applies an optional icon
        /// and title, refreshes the service menu, starts polling and opens the connection.
        /// </summary>
        private void GatewayStatus_Load(object sender, EventArgs e)
        {
            string address = ConfigurationManager.AppSettings["StatusListenerAddress"];
            // Only the label shows "localhost"; TCPConnect and ServiceRunning still read the raw
            // setting.
            if (address == "127.0.0.1") address = "localhost";
            lblGatewayAddress.Text = string.Format("{0}:{1}", address, ConfigurationManager.AppSettings["StatusListenerPort"]);
            lblGatewayID.Text = "";
            lblChannel.Text = "";
            lblDevices.Text = "";

            // The Icon setting is a file name resolved against the entry assembly's directory.
            if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["Icon"]))
            {
                AssemblyInfo ai = new AssemblyInfo(System.Reflection.Assembly.GetEntryAssembly());
                this.Icon = new Icon(ai.DirectoryPath + "//" + ConfigurationManager.AppSettings["Icon"]);
            }

            // A "{Version}" placeholder in the Title setting is replaced by the executing
            // assembly's version string; with no Title the version goes after a fixed caption.
            if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["Title"]))
                this.Text = ConfigurationManager.AppSettings["Title"].Replace("{Version}", System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString());
            else
                this.Text = "Gateway Status v" + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();

            // Reading ServiceRunning sets the service menu items and, for a stopped local service,
            // clears the status display.
            bool run = ServiceRunning;            
        
            // The first tick comes 30 seconds after load.
            Timer_CheckStatus.Start();

            // Runs on its own thread because TCPConnect does not return while its read loop is
            // running.
            new Thread(() => { TCPConnect(); }).Start();
        }    

        /// <summary>
        /// Always changes the controls through BeginInvoke, so any thread may call it; passing 0 as
        /// the ID is the reset path used by ServiceRunning and GatewayAddressChanged.
        /// </summary>
        private void UpdateNetworkStatus(long gatewayID, int channel, bool active, int deviceCount)
        {
            lblStatus.BeginInvoke(new Action(() =>
            {
                // A gateway ID of 0 or below counts as no gateway, clears the labels and disables
                // the three gateway commands.
                if (gatewayID > 0)
                {
                    GatewayStatus.GatewayID = gatewayID;
                    lblGatewayID.Text = gatewayID.ToString();
                    lblStatus.Text = active ? "Active" : "Idle";
                    lblChannel.Text = channel.ToString();
                    lblDevices.Text = deviceCount.ToString();
                    downloadNewSensorsToolStripMenuItem.Enabled = true;
                    reformNetworkToolStripMenuItem.Enabled = true;
                    resetDefaultConfigurationsToolStripMenuItem.Enabled = true;
                }
                else
                {
                    GatewayStatus.GatewayID = 0;
                    lblGatewayID.Text = "";
                    lblStatus.Text = "Unknown";
                    lblChannel.Text = "";
                    lblDevices.Text = "";
                    downloadNewSensorsToolStripMenuItem.Enabled = false;
                    reformNetworkToolStripMenuItem.Enabled = false;
                    resetDefaultConfigurationsToolStripMenuItem.Enabled = false;
                }
            }));
        }

        /// <summary>
        /// Created lazily with an interval of 30 * 1000 = 30000 ms. System.Timers.Timer raises
        /// Elapsed on a pool thread; if that tick finds no connection and connectLock free, its
        /// thread stays inside TCPConnect's read loop until the connection ends.
        /// </summary>
        public System.Timers.Timer Timer_CheckStatus
        {
            get
            {
                if (_Timer_CheckStatus == null)
                {
                    int time = 30;
                    _Timer_CheckStatus = new System.Timers.Timer(time * 1000);
                    _Timer_CheckStatus.Elapsed += new ElapsedEventHandler((object o, ElapsedEventArgs e) =>
                    {
                        // Starting the service, stopping it and GatewayAddressChanged push
                        // _PauseUntil 30 or 60 seconds ahead, so ticks inside that window skip
                        // both calls.
                        if (_PauseUntil < DateTime.Now)
                        {
                            // When a connection already exists, TCPConnect returns at once and the
                            // status request goes over that connection, its reply arriving in the
                            // running read loop.
                            TCPConnect();
                            GetGatewayStatus();
                        }
                    });
                }

                return _Timer_CheckStatus;
            }
        }

        /// <summary>
        /// Creation happens under clientLock, so two threads cannot each make a client at the same
        /// moment; the 1-second send timeout makes a stalled write throw instead of waiting
        /// indefinitely.
        /// </summary>
        private TcpClient TCPClient
        {
            get
            {
                lock (clientLock)
                {
                    if (_Client == null || _Client.Client == null) 
                    {
                        _Client = new TcpClient();
                        _Client.SendTimeout = 1000;
                    }
                    return _Client;
                }
            }
        }

        /// <summary>
        /// Clearing _Client makes the next TCPClient access create a new instance, which also ends
        /// a read loop on another thread because that loop then sees an unconnected client.
        /// </summary>
        private void CloseClientConnection()
        {
            lock (clientLock)
            {
                if (_Client != null)
                {
                    // TcpClient.GetStream throws when the client is not connected, hence the check
                    // before closing the stream.
                    if (_Client.Connected) _Client.GetStream().Close();
                    _Client.Close();
                }

                _Client = null;
            }
        }

        /// <summary>
        /// Returns at once when already connected or when another thread holds connectLock.
        /// Otherwise it connects to the first IPv4 address of the configured host, sends a status
        /// request and polls every 100 ms until a read fails, a read returns zero bytes or the
        /// client reports no connection.
        /// </summary>
        private void TCPConnect()
        {
            // Connected is tested first, so a connected client never touches the lock, and
            // TryEnter never waits.
            if (!TCPClient.Connected && Monitor.TryEnter(connectLock))
            {
                try
                {
                    string address;
                    int port;
                    IPEndPoint ip;

                    try
                    {
                        address = ConfigurationManager.AppSettings["StatusListenerAddress"];
                        port = Convert.ToInt32(ConfigurationManager.AppSettings["StatusListenerPort"]);

                        // When the host has no IPv4 address, Array.Find returns null and the
                        // IPEndPoint constructor throws, which the general catch below logs before
                        // returning.
                        ip = new IPEndPoint(Array.Find(Dns.GetHostAddresses(address), a => a.AddressFamily == AddressFamily.InterNetwork), port);
                        TCPClient.Connect(ip);
                    }
                    catch (ObjectDisposedException ex)
                    {
                        // A disposed client is dropped so the next attempt builds a new one; other
                        // connect failures keep the same instance.
                        CloseClientConnection();
                        Log(ex.Message, EventLogEntryType.Warning, GatewayStatusEvent.Unable_To_Connect);
                        return;
                    }
                    catch (Exception ex)
                    {
                        Log(ex.Message, EventLogEntryType.Warning, GatewayStatusEvent.Unable_To_Connect);
                        return;
                    }

                    // Reads only happen after DataAvailable, so the 1-second read timeout matters
                    // only if data vanishes between the check and the read.
                    NetworkStream stream = TCPClient.GetStream();
                    stream.ReadTimeout = 1000;

                    // Asking for status right after connecting fills the labels without waiting
                    // for the next timer tick.
                    byte[] buffer = GatewayMessage.BuildNetworkStatusRequest();
                    stream.Write(buffer, 0, buffer.Length);
                    stream.Flush();

                    byte[] inBuffer = new byte[4096];
                    // Cleared so leftover bytes from an earlier connection are never joined to
                    // this one's data.
                    _Pending = new byte[0];
                    int bytesRead = 0;

                    while (true)
                    {
                        // Each pass also refreshes the service menu through ServiceRunning, about
                        // every 100 ms while no data arrives.
                        bool run = this.ServiceRunning;

                        if (stream.DataAvailable)
                        {
                            bytesRead = 0;
                            try
                            {
                                bytesRead = stream.Read(inBuffer, 0, 4096);
                            }
                            catch
                            {
                                WirelessSensorGatewayStatus.GatewayStatus.Log("Socket Error", EventLogEntryType.Error, GatewayStatusEvent.Socket_Error);
                                break;
                            }

                            // Zero bytes means the gateway closed the connection.
                            if (bytesRead == 0)
                            {
                                break;
                            }

                            // Pending bytes go first: for example, 3 pending bytes and 10 new ones
                            // make a 13-byte buffer whose first 3 bytes are the pending ones.
                            byte[] data = new byte[_Pending.Length + bytesRead];
                            Array.Copy(_Pending, data, _Pending.Length);
                            Array.Copy(inBuffer, 0, data, _Pending.Length, bytesRead);
                            this.ProcessResponse(data);
                        }
                        else
                        {
                            Thread.Sleep(100);
                        }

                        // Also true after CloseClientConnection on another thread, since TCPClient
                        // then hands back a new, unconnected client.
                        if (!TCPClient.Connected)
                        {
                            break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Failures while writing the request or reading the stream end up here.
                    Log(ex.Message, EventLogEntryType.Error, GatewayStatusEvent.Unknown);
                }
                finally
                {
                    // Also runs for the early returns in the connect catches above, so the lock is
                    // always released once taken.
                    CloseClientConnection();
                    Monitor.Exit(connectLock);
                }
            }
        }
        #endregion

        #region " Command and Response Processing "
        /// <summary>
        /// Queries the Windows service and updates the menu through BeginInvoke, so it can be read
        /// from any thread. A stopped service shows "Start Local Service" and disables stop;
        /// heartbeat and server location need a local, running service.
        /// </summary>
        private bool ServiceRunning 
        {
            get 
            {
                bool run = WindowsServiceHelper.IsWindowsServiceRunning();
                bool isLocal = ConfigurationManager.AppSettings["StatusListenerAddress"] == "127.0.0.1";

                menuStrip1.BeginInvoke(new Action(() =>
                {
                    this.startServiceToolStripMenuItem.Visible = !run;
                    this.stopServiceToolStripMenuItem.Enabled = run;
                    this.gatewayHeartbeatToolStripMenuItem.Enabled = isLocal && run;
                    this.configureServerLocationToolStripMenuItem.Enabled = isLocal && run;
                    // The start item turns red only for a stopped local service; otherwise it
                    // takes the system "Control" color.
                    this.startServiceToolStripMenuItem.BackColor = (isLocal && !run) ? Color.Red : Color.FromName("Control");
                }));

                if (isLocal && !run) UpdateNetworkStatus(0, 0, false, 0);

                return run;
            } 
        }

        /// <summary>
        /// NextPacket takes one packet off the front of message through ref, and the loop continues
        /// until the buffer is used up or no packet comes back. Whatever remains is stored in
        /// _Pending, and packets of an unlisted type are dropped.
        /// </summary>
        private void ProcessResponse(byte[] message)
        {
            //multiple messages can come in at once
            while (message.Length > 0)
            {
                //get the next packet, and place the rest in message
                byte[] packet = GatewayMessage.NextPacket(ref message);
                // An empty packet stops parsing; the bytes still in message become the pending
                // bytes.
                if (packet.Length == 0)
                    break;

                //the first byte is the request type
                int type = packet[0];
                switch (type)
                {
                    // Data bytes are shown as hex with BitConverter's dashes removed, so bytes
                    // 0x01, 0xAB appear as "01AB"; the read time is shown in local time.
                    case (int)eResponseType.Message:
                        long sensorID;
                        DateTime dateRead;
                        int sensorStatus;
                        byte[] data;
                        GatewayMessage.ParseDataMessage(packet, out sensorID, out dateRead, out sensorStatus, out data);
                        OnMessageRecieved(string.Format("SensorID: {0} Message Date: {1} Status: {2} Data: {3}", sensorID, dateRead.ToLocalTime(), sensorStatus, BitConverter.ToString(data).Replace("-","")));
                        break;
                    // The only packet type that changes the status labels and GatewayID.
                    case (int)eResponseType.Network_Status:
                        long gatewayID;
                        int channel;
                        bool active;
                        int deviceCount;
                        GatewayMessage.ParseNetworkStatus(packet, out gatewayID, out channel, out active, out deviceCount);                        
                        UpdateNetworkStatus(gatewayID, channel, active, deviceCount);
                        break;
                    case (int)eResponseType.SensorConfig_Updated:
                        long sensorID2;
                        bool success;
                        GatewayMessage.ParseSensorConfigUpdated(packet, out sensorID2, out success);
                        OnMessageRecieved(string.Format("SensorID: {0} settings update {1}", sensorID2, success ? "successfull" : "failed"));
                        break;
                    // The command type goes before the outcome, for example "SensorID: 5 command 3
                    // failed".
                    case (int)eResponseType.Command_Response:
                        long sensorID3;
                        int commandType;
                        bool success3;
                        GatewayMessage.ParseSensorCommandResponse(packet, out sensorID3, out commandType, out success3);
                        OnMessageRecieved(string.Format("SensorID: {0} command {2} {1}", sensorID3, success3 ? "successfull" : "failed", commandType));
                        break;
                    case (int)eResponseType.Sensor_Joined_Network:
                        long sensorID4;
                        bool success4;
                        GatewayMessage.ParseSensorJoined(packet, out sensorID4, out success4);
                        OnMessageRecieved(string.Format("SensorID: {0} {1} the network.", sensorID4, (success4? "successfully joined" : "failed to join")));
                        break;
                    // A defined request type is shown by name with underscores as spaces, so
                    // Join_New_Sensors reads "Join New Sensors"; an undefined value is shown as
                    // its number.
                    case (int)eResponseType.Command_Ack:
                        int requestType;
                        GatewayMessage.ParseCommandAck(packet, out requestType);
                        OnMessageRecieved(string.Format("Gateway recieved command {0}", Enum.IsDefined(typeof(eRequestType), requestType) ? ((eRequestType)requestType).ToString().Replace("_", " ") : requestType.ToString()));
                        break;
                    default:
                        break;
                }
            }
            _Pending = message;
        }

        /// <summary>
        /// Writes only when connected; otherwise the request is dropped without a log entry.
        /// Replies come back through TCPConnect's read loop, not through this method, and write
        /// errors are logged.
        /// </summary>
        public void SendRequestToGateway(byte[] buffer)
        {
            try
            {
                if (TCPClient.Connected)
                {
                    NetworkStream stream = TCPClient.GetStream();
                    //send request
                    stream.Write(buffer, 0, buffer.Length);
                    stream.Flush();
                }
            }
            catch (Exception ex)
            {
                Log(ex.Message, EventLogEntryType.Error, GatewayStatusEvent.Unknown);
            }
        }

        /// <summary>
        /// Sends on a new thread so a slow write does not hold up the caller, such as the timer
        /// tick.
        /// </summary>
        private void GetGatewayStatus()
        {
            new Thread(() =>
            {
                SendRequestToGateway(GatewayMessage.BuildNetworkStatusRequest());
            }).Start();
        }
        #endregion

        #region " Actions "

        /// <summary>
        /// The button stays disabled until the one-byte request has been written or has failed, and
        /// is then re-enabled on the UI thread.
        /// </summary>
        private void btnSendMessages_Click(object sender, EventArgs e)
        {
            btnSendMessages.Enabled = false;
            new Thread(() =>
            {
                SendRequestToGateway(new byte[] { (byte)eRequestType.Message });
                btnSendMessages.BeginInvoke(new Action(() => { btnSendMessages.Enabled = true; }));
            }).Start();
        }

        /// <summary>
        /// Each of these commands is a single request-type byte sent on a worker thread.
        /// </summary>
        private void downloadNewSensorsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            new Thread(() =>
            {
                SendRequestToGateway(new byte[] { (byte)eRequestType.Join_New_Sensors });
            }).Start();         		
        }

        private void reformNetworkMenuItem_Click(object sender, EventArgs e)
        {
            new Thread(() =>
            {
                SendRequestToGateway(new byte[] { (byte)eRequestType.Reform_Network });
            }).Start();            
        }

        /// <summary>
        /// Modal dialog given this form; the call blocks until it closes.
        /// </summary>
        private void configureServerLocationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ServerLocation sl = new ServerLocation(this);
            sl.ShowDialog();
        }

        /// <summary>
        /// Modal dialog given this form; the call blocks until it closes.
        /// </summary>
        private void gatewayHeartbeatToolStripMenuItem_Click(object sender, EventArgs e)
        {
            GatewayHeartbeat sl = new GatewayHeartbeat(this);
            sl.ShowDialog();
        }

        private void resetDefaultConfigurationsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            new Thread(() =>
            {
                SendRequestToGateway(new byte[] { (byte)eRequestType.Reset_Configuration });
            }).Start();   
        }

        /// <summary>
        /// The menu text itself holds the state: text containing "show" in any case means the list
        /// is hidden, so the window is enlarged to 810 x 400 and the list shown, and the other
        /// branch shrinks it to 410 x 170.
        /// </summary>
        private void messageViewerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (messageViewerToolStripMenuItem.Text.ToLower().Contains("show"))
            {
                messageViewerToolStripMenuItem.Text = "Hide Message Viewer";
                this.Height = 400;
                this.Width = 810;
                lbMsgHistory.Visible = true;
            }
            else
            {
                messageViewerToolStripMenuItem.Text = "Show Message Viewer";
                this.Height = 170;
                this.Width = 410;
                lbMsgHistory.Visible = false;
            }


        }
        /// <summary>
        /// Starts the controller program from the application's folder with "start
        /// WirelessSensorGateway" or "stop WirelessSensorGateway" and a hidden window, without
        /// waiting for it to exit; the null-conditional handles Process.Start returning null.
        /// </summary>
        private void RunServiceController(bool start)
        {
            string exe = System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath) + "\\" + "WirelessSensorGatewayServiceController.exe";
            //need to run with non-admin privates
            Process.Start(new ProcessStartInfo
            {
                FileName = exe,
                Arguments = string.Format("{0} {1}", (start ? "start" : "stop"), "WirelessSensorGateway"),
                WindowStyle = ProcessWindowStyle.Hidden
            })?.Dispose();
        }

        /// <summary>
        /// Pauses polling for 30 seconds, starts the service directly when the user is an
        /// administrator and through the controller program otherwise, then checks once a second
        /// for up to 15 seconds before reconnecting.
        /// </summary>
        private void startServiceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            startServiceToolStripMenuItem.Enabled = false;
           
            new Thread(() =>
            {
                //pause check status for 30 seconds
                _PauseUntil = DateTime.Now.AddSeconds(30);

                WindowsPrincipal pricipal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
                bool hasAdministrativeRight = pricipal.IsInRole(WindowsBuiltInRole.Administrator);

                if (hasAdministrativeRight)
                {
                    WindowsServiceHelper.WindowsServiceStart();
                }
                else
                {
                    this.RunServiceController(true);
                }

                //give it 15 sec to start
                int countDown = 15;
                // Each check calls ServiceRunning, which also refreshes the menu.
                while (!ServiceRunning && countDown > 0)
                {                    
                    countDown--;
                    System.Threading.Thread.Sleep(1000);
                    if(ServiceRunning)
                    {
                        break;
                    }
                }

                if (!ServiceRunning)
                {
                    MessageBox.Show("Service did not start in the expected timeframe!");                    
                }

                // If this connects, the call returns only when the connection ends, so the status
                // request and the re-enable below wait until then.
                TCPConnect();
                GetGatewayStatus();
                this.BeginInvoke(new Action(() =>
                {
                    startServiceToolStripMenuItem.Enabled = true;
                }));
            }).Start();
        }

        /// <summary>
        /// Same flow as starting, but polling is paused for 60 seconds and the wait lasts up to 30
        /// seconds.
        /// </summary>
        private void stopServiceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            stopServiceToolStripMenuItem.Enabled = false;
            new Thread(() =>
            {
                //pause check status for 60 seconds
                _PauseUntil = DateTime.Now.AddSeconds(60);

                WindowsPrincipal pricipal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
                bool hasAdministrativeRight = pricipal.IsInRole(WindowsBuiltInRole.Administrator);

                if (hasAdministrativeRight)
                {
                    WindowsServiceHelper.WindowsServiceStop();
                }
                else
                {
                    this.RunServiceController(false);
                }

                //give it 30 sec to stop
                int countDown = 30; 
                while (ServiceRunning && countDown > 0)
                {
                    countDown--;
                    System.Threading.Thread.Sleep(1000);
                    if (!ServiceRunning)
                    {
                        break;
                    }
                }

                if (ServiceRunning)
                {
                    MessageBox.Show("Service did not stop in the expected timeframe!");
                }
            }).Start();
        }

        #endregion

        /// <summary>
        /// Closing the client also ends any running read loop.
        /// </summary>
        private void GatewayStatus_FormClosing(object sender, FormClosingEventArgs e)
        {
            CloseClientConnection();
        }

        /// <summary>
        /// Creates the "GatewayStatus" source in the Application log when it does not exist, then
        /// writes the entry with the event ID; any failure, such as lacking rights to create the
        /// source, is swallowed.
        /// </summary>
        public static void Log(string message, EventLogEntryType type, GatewayStatusEvent eventID)
        {
            try
            {
                if (!EventLog.SourceExists("GatewayStatus"))
                    EventLog.CreateEventSource("GatewayStatus", "Application");

                EventLog.WriteEntry("Gatewaystatus", message, type, (int)eventID);
            }
            catch { }
        }

        /// <summary>
        /// Raised on the thread that calls OnMessageRecieved, which for gateway replies is the
        /// read-loop thread, so handlers that touch controls must marshal.
        /// </summary>
        public event EventHandler<StringEventArgs> MessageRecieved;
        /// <summary>
        /// Empty messages are ignored; the list is updated through BeginInvoke and the event is
        /// raised afterwards on the caller's thread.
        /// </summary>
        public void OnMessageRecieved(string message)
        {
            if (!string.IsNullOrEmpty(message))
            {
                lbMsgHistory.BeginInvoke(new Action(() =>
                {
                    // Newest lines go on top, and the list keeps 100 entries, so inserting a 101st
                    // drops the oldest.
                    lbMsgHistory.Items.Insert(0, message);
                    while (lbMsgHistory.Items.Count > 100) lbMsgHistory.Items.RemoveAt(100);
                
                }));
                
                EventHandler<StringEventArgs> handler = MessageRecieved;
                if (handler != null)
                {
                    handler(this, new StringEventArgs(message));
                }
            }
        }

        /// <summary>
        /// Clears the display and history, pauses polling for 30 seconds and closes the client,
        /// then reconnects after 1 second. If the old read loop still holds connectLock at that
        /// moment, TCPConnect returns without connecting and the first tick after the pause tries
        /// again.
        /// </summary>
        public void GatewayAddressChanged()
        {
            string host = ConfigurationManager.AppSettings["StatusListenerAddress"];
            if (host == "127.0.0.1") host = "localhost";
            this.BeginInvoke(new Action(() =>
                {
                    lblGatewayAddress.Text = string.Format("{0}:{1}", host, ConfigurationManager.AppSettings["StatusListenerPort"]);
                    lbMsgHistory.Items.Clear();
                }));
            _PauseUntil = DateTime.Now.AddSeconds(30);            

            CloseClientConnection();

            UpdateNetworkStatus(0,0,false,0);
            new Thread(() =>
            {
                System.Threading.Thread.Sleep(1000);
                TCPConnect();
                GetGatewayStatus();
            }).Start();
        }

        /// <summary>
        /// Modal dialog given this form; the call blocks until it closes.
        /// </summary>
        private void lnkSelectGateway_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            GatewayLocation loc = new GatewayLocation(this);
            loc.ShowDialog();
        }

        /// <summary>
        /// The list allows several selected lines, and Ctrl+C puts them on the clipboard one per
        /// line.
        /// </summary>
        private void lbMsgHistory_KeyDown(object sender, KeyEventArgs e)
        {
            // Check for the Control modifier being down when the 'C' key is pressed.
            if (e.KeyCode == Keys.C && e.Control)
            {
                // Initialize a StringBuilder to contain the selected items
                StringBuilder sb = new StringBuilder();

                // Iterate the SelectedItems collection
                foreach (object item in this.lbMsgHistory.SelectedItems)
                {
                    // For each selected item, add it to the string with
                    // a new line at the end.
                    sb.AppendLine(item.ToString());
                }

                // Use Clipboard class to copy the string.
                Clipboard.SetText(sb.ToString());
            }
        }        

    }
}
