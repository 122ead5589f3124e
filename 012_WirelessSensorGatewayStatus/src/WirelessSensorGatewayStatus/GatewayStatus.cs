/*
 * Shows a desktop status window for a wireless sensor gateway service. It keeps one TCP connection
 * to the configured listener address, splits the incoming byte stream into packets, and turns them
 * into status labels and lines in a message history. A 5-second timer reconnects when the link is
 * down and otherwise sends a status request. A gate lets only one thread at a time run the
 * blocking read loop, and that loop ends when the shared client is closed from any thread. Menu
 * commands send one-byte requests over the same connection, or start and stop the local Windows
 * service and poll its state while the timer is paused. Label and menu updates from worker threads
 * are marshalled with BeginInvoke.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.Windows.Forms;
using WirelessSensorGatewayAPI;
using Microsoft.VisualBasic.ApplicationServices;
using System.Threading;
using System.Net.Sockets;
using System.Timers;
using System.Security.Principal;
using System.Globalization;
using System.IO;
using System.Net;
using System.Drawing;
using System.Text;

namespace WirelessSensorGatewayStatus
{

    /// <summary>
    /// Form that owns the connection, the timer and the service controls; its static GatewayID can
    /// be read without a form reference.
    /// </summary>
    public class GatewayStatus : Form
    {
        //constants
        const string SOURCE_NAME = "GatewayStatus";
        const string LOG_NAME = "Application";

        //Gateway Status Check
        private DateTime _PauseUntil = DateTime.Now;                                      //Pause messages to the gateway for this time period
        private System.Timers.Timer _Timer_CheckStatus;                                  //checks status of gateway by sending RequestNetworkStatus
        private TcpClient _Client;                                             //TCP Client for gateway status notifications
        /// <summary>
        /// Holds the bytes left after the last complete packet. The read loop puts them in front of
        /// the next read, and ProcessResponse replaces them. It is reset to empty on each new
        /// connection so stale bytes from an old link are not joined to new data.
        /// </summary>
        private byte[] _Pending = new byte[0];                                 //a packet whose rest has not arrived yet
        /// <summary>
        /// Guards creation and closing of _Client, which the timer, the read loop, menu worker
        /// threads and the UI thread can all reach.
        /// </summary>
        private Object clientLock = new object();                              //lock for client
        /// <summary>
        /// Set with Interlocked.CompareExchange so a second caller of TCPConnect returns at once
        /// instead of opening a parallel read loop; cleared in TCPConnect's finally block.
        /// </summary>
        private int _Connecting = 0;                                           //1 while a thread is running TCPConnect
        /// <summary>
        /// Static, so it can be read without an instance; 0 means no gateway has reported, and
        /// UpdateNetworkStatus writes it from the UI thread.
        /// </summary>
        private static long _GatewayID;                                        //Gateway Id - updated by Network Status message
        public static long GatewayID { //property to expose GatewayId
            get { return _GatewayID; }
            set { _GatewayID = value; }
        }

        //Event handler for message recieved Events
        #region EventHandlerMessageRecieved
        public event EventHandler<StringEventArgs> MessageRecieved;

        //On message event wrapper
        public void OnMessageRecieved(string message)
        {
            // The delegate is copied before the null check, so a handler removed on another thread
            // between the check and the call cannot cause a null call. Null or empty messages are
            // dropped from both the list and the event.
            EventHandler<StringEventArgs> handler = MessageRecieved;
            if (!string.IsNullOrEmpty(message))
            {
                // Runs on the list's UI thread. The newest line goes to index 0 and anything past
                // 100 items is trimmed from the bottom, so the history holds at most 100 lines.
                this.lbMsgHistory.BeginInvoke(
                    (Action)(
                        () =>
                        {
                            this.lbMsgHistory.Items.Insert(0, message);
                            while (this.lbMsgHistory.Items.Count > 100) this.lbMsgHistory.Items.RemoveAt(100);
                        }));
                // Subscribers are called on the caller's thread, normally the socket read loop,
                // not on the UI thread.
                if (handler != null)
                {
                    handler(this, new StringEventArgs(message));
                }
            }
        }
        #endregion //EventHandlerMessageRecieved


        #region FormFunctions

        public GatewayStatus()
        {
            InitializeComponent();
        }

        //receives message to show window
        protected override void WndProc(ref Message m)
        {
            // WM_SHOWME is defined in NativeMethods; the message is still passed to base so normal
            // processing continues.
            if (m.Msg == NativeMethods.WM_SHOWME) ShowMe();
            base.WndProc(ref m);
        }

        //try to show the window
        private void ShowMe()
        {
            if (WindowState == FormWindowState.Minimized)
            {
                WindowState = FormWindowState.Normal;
            }
            // Setting TopMost to true and then back to its previous value raises the window above
            // others without leaving it always on top.
            bool top = TopMost;
            TopMost = true;
            TopMost = top;
        }

        private void GatewayStatus_Load(object sender, EventArgs e)
        {
            //Set the text for the listening address and port
            String host = System.Configuration.ConfigurationManager.AppSettings["StatusListenerAddress"];
            // Only the displayed text changes; connecting still uses the configured address as
            // written.
            if (host == "127.0.0.1") host = "localhost";
            lblGatewayAddress.Text = String.Format("{0}:{1}",
                host,
                System.Configuration.ConfigurationManager.AppSettings["StatusListenerPort"]);
            lblGatewayID.Text = "";
            lblChannel.Text = "";
            lblDevices.Text = "";

            //Icon
            if (!string.IsNullOrEmpty(System.Configuration.ConfigurationManager.AppSettings["Icon"]))
            {
                AssemblyInfo ai = new AssemblyInfo(System.Reflection.Assembly.GetEntryAssembly());
                // The icon file name from config is resolved against the entry assembly's
                // directory.
                this.Icon = new Icon(ai.DirectoryPath + "//" + System.Configuration.ConfigurationManager.AppSettings["Icon"]);
            }
             
            //Title
            if (!string.IsNullOrEmpty(System.Configuration.ConfigurationManager.AppSettings["Title"]))
                this.Text = System.Configuration.ConfigurationManager.AppSettings["Title"].Replace("{Version}", System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString());
            else
                this.Text = "Gateway Status v" + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();

            //Refresh the service state and menu items
            bool running = ServiceRunning;
            //Start timer to monitor status of Gateway
            this.Timer_CheckStatus.Start();
            // The ServiceRunning read above is kept for its side effect of refreshing the service
            // menu items. TCPConnect blocks in its read loop while connected, so it runs on its
            // own thread to keep the form responsive. The timer started above would otherwise
            // connect on its first tick, 5 seconds later.
            new Thread(() =>
            {

                TCPConnect();

            }).Start();
        }

        #region ControlCallBacks
        //Update Status of Gateway
        private void UpdateNetworkStatus(long gatewayID, int channel, bool active, int deviceCount)
        {
            try { 
                // A positive ID is treated as a live gateway: the labels are filled and the
                // gateway commands enabled. Any other value, such as the 0 passed by
                // CloseClientConnection, blanks the labels, shows Unknown and disables those
                // commands.
                this.lblStatus.BeginInvoke((Action)(
                    () =>
                    {
                        if (gatewayID > 0)
                        {
                            GatewayID = gatewayID;
                            this.lblGatewayID.Text = gatewayID.ToString();
                            this.lblStatus.Text = (active) ? "Active" : "Idle";
                            this.lblChannel.Text = channel.ToString();
                            this.lblDevices.Text = deviceCount.ToString();
                            this.downloadNewSensorsToolStripMenuItem.Enabled = true;
                            this.reformNetworkToolStripMenuItem.Enabled = true;
                            this.resetDefaultConfigurationsToolStripMenuItem.Enabled = true;
                        }
                        else
                        {
                            GatewayID = 0;
                            this.lblGatewayID.Text = "";
                            this.lblStatus.Text = "Unknown";
                            this.lblChannel.Text = "";
                            this.lblDevices.Text = "";
                            this.downloadNewSensorsToolStripMenuItem.Enabled = false;
                            this.reformNetworkToolStripMenuItem.Enabled = false;
                            this.resetDefaultConfigurationsToolStripMenuItem.Enabled = false;
                        }
                    }));
                    
            }
            catch (Exception ex)
            {
                // BeginInvoke fails when the form has no window handle, for example while it is
                // closing; the failure is logged instead of being thrown into the socket thread.
                Log(ex.Message, EventLogEntryType.Error, GatewayStatusEvent.Unable_To_Connect);
            }

        }
        #endregion

        #region TcpConnection
        /// <summary>
        /// Created on first read with a 5-second interval. Unless _PauseUntil holds it off, each
        /// tick tries TCPConnect and then requests status. If the link is down and no other thread
        /// is connecting, the tick's thread-pool thread stays inside the read loop for the life of
        /// the connection. Otherwise TCPConnect returns at once and the tick only sends a status
        /// request.
        /// </summary>
        public System.Timers.Timer Timer_CheckStatus
        {
            get
            {
                if (_Timer_CheckStatus == null)
                {
                    int pollingInterval = 5;
                    _Timer_CheckStatus = new System.Timers.Timer(pollingInterval * 1000);
                    _Timer_CheckStatus.Elapsed += (object o, ElapsedEventArgs e) =>
                    {
                        if (_PauseUntil < DateTime.Now)
                        {
                            TCPConnect();
                            GetGatewayStatus();
                        }
                    };
                }

                return _Timer_CheckStatus;
            }
        }


        //creates a new client if none exists or returns the exisiting one
        private TcpClient TCPClient
        {
            get
            {
                lock (clientLock)
                {
                    // A new client is built when none exists or its socket is gone, so callers
                    // after CloseClientConnection get a fresh unconnected client; the 1000 ms
                    // SendTimeout bounds each blocking write.
                    if (_Client == null || _Client.Client == null)
                    {
                        _Client = new TcpClient();
                        _Client.SendTimeout = 1000;
                    }
                    return _Client;
                }
            }
        }

        //closes the tcpclient when we are done 
        private void CloseClientConnection()
        {
            // Closing under the lock keeps the getter from handing out the client while it is
            // being torn down. Setting _Client to null makes the read loop's next Connected check
            // see a fresh unconnected client and exit; this is how closing from another thread
            // ends that loop.
            lock (clientLock)
            {
                if (_Client != null)
                {
                    if (_Client.Connected) _Client.GetStream().Close();
                    _Client.Close();
                }
                _Client = null;
                // Called inside the lock, but it only queues work with BeginInvoke, so it does not
                // wait on the UI thread while holding clientLock.
                UpdateNetworkStatus(0, 0, false, 0);
            }
        }

        //Create a new TCP connection
        //send an initial status request
        //loop reading data and sending message to processResponse
        private void TCPConnect()
        {
            // Both conditions must hold. A connected client means a loop is already running, and
            // CompareExchange lets through only the thread that changes _Connecting from 0 to 1.
            // Reading TCPClient here may create a new client.
            if (!TCPClient.Connected && Interlocked.CompareExchange(ref _Connecting, 1, 0) == 0)
            {
                try
                {
                    try
                    {
                        // The first IPv4 address the name resolves to is used. If there is none,
                        // Array.Find yields null, the IPEndPoint constructor throws, and the
                        // attempt is logged as a warning.
                        string address = System.Configuration.ConfigurationManager.AppSettings["StatusListenerAddress"];
                        // A non-numeric port makes Convert.ToInt32 throw; this lands in the
                        // general catch below.
                        int port = Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["StatusListenerPort"]);

                        // Construct the IP address from the server name
                        IPEndPoint serverEndPoint =
                            new IPEndPoint(Array.Find(Dns.GetHostAddresses(address), a => a.AddressFamily == AddressFamily.InterNetwork), port);

                        // open a TCP connection to the gateway server
                        TCPClient.Connect(serverEndPoint);
                    }
                    catch (ObjectDisposedException oe)
                    {
                        // A disposed client is discarded so the next TCPClient read builds a new
                        // one.
                        CloseClientConnection();
                        Log(oe.Message, EventLogEntryType.Warning, GatewayStatusEvent.Unable_To_Connect);
                        return;
                    }
                    catch (Exception ex)
                    {
                        // These early returns still run the outer finally, which closes the
                        // client, resets the status display and clears _Connecting so a later tick
                        // can try again.
                        Log(ex.Message, EventLogEntryType.Warning, GatewayStatusEvent.Unable_To_Connect);
                        return;
                    }
                    // The 1000 ms ReadTimeout bounds each Read call. A status request goes out
                    // immediately so the labels fill without waiting for the next timer tick.
                    NetworkStream ns = TCPClient.GetStream();
                    ns.ReadTimeout = 1000;
                    byte[] buffer = GatewayMessage.BuildNetworkStatusRequest();
                    ns.Write(buffer, 0, buffer.Length);
                    ns.Flush();

                    //begin read
                    byte[] readBuf = new byte[4096];
                    // Leftover bytes from a previous connection are discarded.
                    _Pending = new byte[0];
                    int read = 0;
                    while (true)
                    {
                        // Read on each pass, about every 100 ms when idle, for its side effects:
                        // it refreshes the service menu items and, for a local listener whose
                        // service is stopped, blanks the status.
                        bool running = ServiceRunning;
                        if (ns.DataAvailable)
                        {

                            read = 0;
                            try
                            {
                                // Any read failure ends the loop and so closes the connection.
                                read = ns.Read(readBuf, 0, 4096);
                            }
                            catch
                            {
                                Log("Socket Error", EventLogEntryType.Error, GatewayStatusEvent.Socket_Error);
                                break;
                            }
                            if (read == 0)
                            {
			                    //connection closed by other end
                                break;
                            }
                            // Pending bytes are placed in front of the new ones so a packet split
                            // across reads is rejoined. For example, 10 leftover bytes plus a
                            // 50-byte read give a 60-byte buffer whose first packet starts with
                            // the leftover.
                            byte[] message = new byte[_Pending.Length + read];
                            Array.Copy(_Pending, message, _Pending.Length);
                            Array.Copy(readBuf, 0, message, _Pending.Length, read);
                            ProcessResponse(message);
                        }
                        else
                        {
                            Thread.Sleep(100);
                        }
                        // This also ends the loop when another thread has closed the client,
                        // because the getter then returns a fresh unconnected one.
                        if (!TCPClient.Connected)
                        {
                            break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors while sending the first request or inside the loop are logged. The
                    // finally below closes the client and clears _Connecting, and the inner
                    // finally clears the flag even if closing throws.
                    Log(ex.Message, EventLogEntryType.Error, GatewayStatusEvent.Unknown);
                }
                finally
                {
                    try
                    {
                        CloseClientConnection();
                    }
                    finally
                    {
                        Interlocked.Exchange(ref _Connecting, 0);
                    }
                }
            }

        }
        #endregion //TcpConnection

        private bool ServiceRunning
        {
            get
            {
                bool running = WindowsServiceHelper.IsWindowsServiceRunning();
                bool isLocal = System.Configuration.ConfigurationManager.AppSettings["StatusListenerAddress"] == "127.0.0.1";
                // If BeginInvoke fails, for instance before the form has a handle, the failure is
                // ignored and the running state is still returned.
                try
                {
                    menuStrip1.BeginInvoke((Action)(
                        () =>
                        {
                            startServiceToolStripMenuItem.Visible = !running;
                            stopServiceToolStripMenuItem.Enabled = running;
                            gatewayHeartbeatToolStripMenuItem.Enabled = isLocal && running && (GatewayID > 0);
                            configureServerLocationToolStripMenuItem.Enabled = isLocal && running && (GatewayID > 0);
                            startServiceToolStripMenuItem.BackColor = (isLocal && !running) ? Color.Red : Color.FromName("Control");
                        }));
                }
                catch { }
                if (isLocal && !running) this.UpdateNetworkStatus(0, 0, false, 0);
                return running;
            }
        }

        //processes responses from gateway
        private void ProcessResponse(byte[] message)
        {
            // NextPacket takes message by ref, and the loop relies on it shortening the buffer. An
            // empty packet ends parsing, and whatever remains in message becomes _Pending, to be
            // joined with the next read.
            while (message.Length > 0)
            {
                byte[] packet = GatewayMessage.NextPacket(ref message);
                if (packet.Length == 0)
                    break;
                //Switch on message type
                switch (packet[0])
                {
                    // The first byte of each packet selects its type; types not listed here are
                    // skipped without output.
                    case (int)eMessageType.DataMessage:
                        long sensorID;
                        DateTime messageDate;
                        int status;
                        byte[] data;
                        GatewayMessage.ParseDataMessage(packet, out sensorID, out messageDate, out status, out data);
                        // Data bytes are shown as hex without separators, so bytes 0A and FF give
                        // "0AFF"; the message date is converted to local time.
                        this.OnMessageRecieved(String.Format("SensorID: {0} Message Date: {1} Status: {2} Data: {3}",
                            sensorID,
                            messageDate.ToLocalTime(),
                            status,
                            BitConverter.ToString(data).Replace("-", "")));
                        break;
                    case (int)eMessageType.NetworkStatus:
                        long gatewayID;
                        int channel;
                        bool active;
                        int deviceCount;
                        GatewayMessage.ParseNetworkStatus(packet, out gatewayID, out channel, out active, out deviceCount);
                        // Network status updates the labels, GatewayID and command menu rather
                        // than the history list.
                        UpdateNetworkStatus(gatewayID,channel,active,deviceCount); 
                        break;
                    case (int)eMessageType.SensorConfigUpdated:
                        long sensorID_conf;
                        bool configSuccess;
                        GatewayMessage.ParseSensorConfigUpdated(packet, out sensorID_conf, out configSuccess);
                        this.OnMessageRecieved(String.Format("SensorID: {0} settings update {1}", sensorID_conf, (configSuccess) ? "successfull" : "failed"));
                        break;
                    case (int)eMessageType.SensorCommandResponse:
                        long sendorID_command;
                        int commandID;                        
                        bool commandSuccess;
                        GatewayMessage.ParseSensorCommandResponse(packet, out sendorID_command, out commandID, out commandSuccess);
                        // The placeholders put the command number before the result, as in
                        // "SensorID: 5 command 7 successfull".
                        this.OnMessageRecieved(String.Format("SensorID: {0} command {2} {1}",sendorID_command,(commandSuccess) ? "successfull" : "failed",commandID));
                        break;
                    case (int)eMessageType.SensorJoined:
                        long sensorID_network;
                        bool joined;
                        GatewayMessage.ParseSensorJoined(packet, out sensorID_network, out joined);
                        this.OnMessageRecieved(String.Format("SensorID: {0} {1} the network.", sensorID_network, (joined) ? "successfully joined" : "failed to join"));
                        break;
                    case (int)eMessageType.CommandAck:
                        int command;
                        GatewayMessage.ParseCommandAck(packet, out command);
                        // A command number defined in eRequestType is shown by name, with
                        // underscores turned into spaces; any other number is shown as digits.
                        this.OnMessageRecieved(String.Format("Gateway received command {0}",(Enum.IsDefined(typeof(eRequestType), command)) ? ((eRequestType)command).ToString().Replace("_", " ") : command.ToString()));
                        break;

                    default:
                        break;
                } // switch
            }// while packetlen > 0
            // Only the read-loop thread calls this, and the connect gate allows one loop at a
            // time, so no other thread writes _Pending meanwhile.
            _Pending = message;
        }

        //send request to gateway
        public void SendRequestToGateway(byte[] buffer)
        {
            try
            {
                // Requests are written only while connected; otherwise they are dropped without a
                // log entry. A write failure, such as the 1-second send timeout, is logged and not
                // rethrown.
                if (TCPClient.Connected)
                {
                    NetworkStream ns = TCPClient.GetStream();
                    ns.Write(buffer, 0, buffer.Length);
                    ns.Flush();
                }
            }
            catch (Exception ex)
            {
                Log(ex.Message, EventLogEntryType.Error, GatewayStatusEvent.Unknown);
            }
        }
        #endregion //FormFunctions

        #region UserInputHandlers

        private void GetGatewayStatus()
        {
            // Runs on its own thread so the timer callback does not wait on a blocked write.
            new Thread(() =>
            {
                this.SendRequestToGateway(GatewayMessage.BuildNetworkStatusRequest());
            }).Start();
        }

        private void btnSendMessages_Click(object sender, EventArgs e)
        {
            // The button stays disabled until the send finishes and is then re-enabled on the UI
            // thread.
            btnSendMessages.Enabled = false;
            new Thread(() =>
            {
                // This single byte is the whole request; it travels on the status connection
                // shared with the read loop.
                this.SendRequestToGateway(new byte[] { 1 });
                btnSendMessages.BeginInvoke((Action)(() => { btnSendMessages.Enabled = true; }));
            }).Start();
        }

        private void downloadNewSensorsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            
            new Thread(() =>
            {
                // Sent on a worker thread like the other one-byte requests; nothing goes out if
                // the link is down.
                this.SendRequestToGateway(new byte[] { 2 });
            }).Start();
        }

        private void reformNetworkMenuItem_Click(object sender, EventArgs e)
        {
            
            new Thread(() =>
            {
                this.SendRequestToGateway(new byte[] { 3 });
            }).Start();
        }

        //Open Server Configuration window
        private void configureServerLocationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Modal, so this handler waits until the dialog closes.
            ServerLocation server = new ServerLocation(this);
            server.ShowDialog();
        }

        //Open Heartbeat Configuration window
        private void gatewayHeartbeatToolStripMenuItem_Click(object sender, EventArgs e)
        {
            GatewayHeartbeat heartbeat = new GatewayHeartbeat(this);
            heartbeat.ShowDialog();
        }

        //reset sensor configurationst
        private void resetDefaultConfigurationsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            new Thread(() =>
            {
                // Another one-byte request on a worker thread, enabled only while a gateway ID is
                // known.
                this.SendRequestToGateway(new byte[] { 4 });
            }).Start();
        }


        //toggle view of sensor history
        private void messageViewerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The menu text itself records the state. Text containing "show" means the viewer is
            // hidden; toggling swaps the text and resizes the window to 810x400, or back to
            // 494x150.
            if (messageViewerToolStripMenuItem.Text.ToLower().Contains("show"))
            {
                messageViewerToolStripMenuItem.Text = "Hide Message Viewer";
                this.Height = 400;
                this.Width = 810;
                this.lbMsgHistory.Visible = true;
            }
            else
            {
                messageViewerToolStripMenuItem.Text = "Show Message Viewer";
                this.Height = 150;
                this.Width = 494;
                this.lbMsgHistory.Visible = false;
            }
            
             
        }

        private void RunServiceController(bool start)
        {
            // The helper executable is expected beside this program. It gets "start" or "stop"
            // followed by the service name and runs hidden. It is not waited on: the Process
            // object is disposed as soon as the helper starts.
            var servicePath = String.Format("{0}\\WirelessSensorGatewayServiceController.exe", Path.GetDirectoryName(Application.ExecutablePath));
            using (Process serviceCommand = Process.Start(new ProcessStartInfo { 
                                                                    FileName = servicePath, 
                                                                    Arguments = String.Format("{0} {1}",(start)? "start" : "stop","WirelessSensorGateway"), 
                                                                    WindowStyle=ProcessWindowStyle.Hidden})) { }
        }

        //Starts the service and then connects the tcp client
        private void startServiceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The worker re-enables this item once polling ends.
            startServiceToolStripMenuItem.Enabled = false;
            new Thread(() =>
            {
                Thread.CurrentThread.CurrentCulture = CultureInfo.GetCultureInfo("en-US");
                // Holds off timer reconnects for 30 seconds while the service starts; this thread
                // connects by itself once the service is running.
                _PauseUntil = DateTime.Now.AddSeconds((double)30);

                try
                {
                    //check if elevated, if not ask for elevation and restart this one
                    WindowsPrincipal pricipal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
                    // Administrators start the service directly; other users go through the helper
                    // executable.
                    bool elevated = pricipal.IsInRole(WindowsBuiltInRole.Administrator);
                    if (elevated) 
                    {
                        WindowsServiceHelper.WindowsServiceStart();
                    } 
                    else
                    {
                        RunServiceController(true);
                    }
                    // Polls about once a second for up to 15 tries; each ServiceRunning read also
                    // refreshes the menu.
                    int retry = 15;
                    while (!ServiceRunning && retry > 0)
                    {
                        retry--;
                        Thread.Sleep(1000);
                        // no point to wait longer if service started
                        if (ServiceRunning) { break; } 
                    }
                    try {
                        this.BeginInvoke((Action)(() => {
                            startServiceToolStripMenuItem.Enabled = true;
                            })
                        );
                    }
                    catch { }
                    //Check final status of service
                    if (!ServiceRunning)
                    {
                        MessageBox.Show("Service did not start in the expected timeframe!");
                        
                    }
                    else
                    {
                        try
                        {
                            // If this thread wins the connect gate, it stays in the read loop
                            // until the connection ends.
                            this.TCPConnect();
                            
                        }
                        catch (Exception ex)
                        {
                            Log(ex.Message, EventLogEntryType.Error, GatewayStatusEvent.Unknown);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Failures whose message mentions BeginInvoke are not reported in a message
                    // box.
                    if (!ex.Message.ToLower().Contains("begininvoke")) 
                        MessageBox.Show("Unable to start service.");
                    
                }
            }).Start();
            
        }

        //stops the service
        private void stopServiceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Not re-enabled directly: each ServiceRunning read sets this item's Enabled to the
            // running state, so it comes back only if the service is still running.
            stopServiceToolStripMenuItem.Enabled = false;
            new Thread(() =>
            {
                try
                {
                    // The 60-second pause keeps timer ticks from reconnecting while the service
                    // shuts down.
                    _PauseUntil = DateTime.Now.AddSeconds((double)60);

                    //check if elevated, if not ask for elevation and restart this one
                    WindowsPrincipal pricipal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
                    bool elevated = pricipal.IsInRole(WindowsBuiltInRole.Administrator);
                    if (elevated) 
                    {
                        WindowsServiceHelper.WindowsServiceStop();
                    }
                    else
                    {
                        RunServiceController(false);
                    }
                    // Up to 30 polls, one second apart.
                    int retry = 30;
                    while (ServiceRunning && retry > 0)
                    {
                        retry--;
                        Thread.Sleep(1000);
                         // no point to wait longer if service stopped
                        if (!ServiceRunning) { break; } 
                    }
                    if (ServiceRunning)
                    {
                        MessageBox.Show("Service did not stop in the expected timeframe!");
                    }
                }
                catch{
                    MessageBox.Show("Unable to stop Service!");
                }
            }).Start();
        }
        

        
        #endregion //UserInputHandlers

        #region Logging

        //Window Closing
        private void GatewayStatus_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closing the client also makes any running read loop exit on its next Connected
            // check.
            this.CloseClientConnection();
        }



        /// <summary>
        /// Log a message to the Windows Event Log
        /// </summary>
        /// <param name="message">message</param>
        /// <param name="type">type</param>
        /// <param name="eventID">eventID</param>
        public static void Log(string message, EventLogEntryType type, GatewayStatusEvent eventID)
        {
            // The event source is created on first use if it is missing. Any failure, such as
            // lacking the rights to create it, is swallowed, so logging never throws into callers.
            try
            {
                if (!EventLog.SourceExists(SOURCE_NAME))
                    System.Diagnostics.EventLog.CreateEventSource(SOURCE_NAME, LOG_NAME);
                EventLog.WriteEntry(SOURCE_NAME, message, type, (int)eventID);
            }
            catch { }
        }
        #endregion // Logging


        #region GateWay Location Form
        //Update Gateway Status Page with new address from the configuration page
        public void GatewayAddressChanged()
        {
            string Host = System.Configuration.ConfigurationManager.AppSettings["StatusListenerAddress"];
            if (Host == "127.0.0.1") Host = "localhost";
            this.BeginInvoke( (Action)(
                () =>
                {
                    lblGatewayAddress.Text = String.Format("{0}:{1}", 
                        Host,
                        System.Configuration.ConfigurationManager.AppSettings["StatusListenerPort"]);
                    lbMsgHistory.Items.Clear();
                }));
            
            // The 30-second pause stops timer ticks from reconnecting. This method reconnects by
            // itself instead: it closes the old link, then waits one second on a worker thread
            // before connecting.
            _PauseUntil = DateTime.Now.AddSeconds((double)30);
            CloseClientConnection();
            UpdateNetworkStatus(0, 0, false, 0);
            new Thread(() =>
                {
                    Thread.Sleep(1000);
                    // TCPConnect sends its own status request as soon as it connects.
                    TCPConnect();
                    GetGatewayStatus();
                }).Start();
        }
        #endregion // Server Location Form

        //select the gateway location
        private void lnkSelectGateway_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Modal, so this handler waits until the dialog closes.
            GatewayLocation gateways = new GatewayLocation(this);
            gateways.ShowDialog();
        }

        //Copy ctrl+c for message window
        private void lbMsgHistory_KeyDown(object sender, KeyEventArgs e)
        {
            //support copying to clipboard
            if (e.KeyCode == System.Windows.Forms.Keys.C && e.Control)
            { 
                // Selected lines are joined one per line, and MultiExtended selection lets several
                // be copied at once. SetText is skipped when nothing is selected, because it
                // rejects an empty string.
                StringBuilder sb = new StringBuilder();
                foreach (object item in lbMsgHistory.SelectedItems)
                {
                    sb.AppendLine(item.ToString());
                }
                if (sb.Length > 0)
                    System.Windows.Forms.Clipboard.SetText(sb.ToString());
            }
        }

        //unlock Server Location on double click
        private void label5_DoubleClick(object sender, EventArgs e)
        {
            // Both controls start hidden; double-clicking the Gateway ID caption reveals the
            // address and the link for picking a gateway.
            lnkSelectGateway.Visible = true;
            lblGatewayAddress.Visible = true;
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Holds components such as the tooltip so that Dispose releases them.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem actionToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem stopServiceToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem downloadNewSensorsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem reformNetworkToolStripMenuItem;
        private System.Windows.Forms.Button btnSendMessages;
        private System.Windows.Forms.ToolStripMenuItem configureServerLocationToolStripMenuItem;
        private System.Windows.Forms.NotifyIcon TrayIcon;
        private System.Windows.Forms.ToolStripMenuItem startServiceToolStripMenuItem;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label lblChannel;
        private System.Windows.Forms.Label lblDevices;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.ToolStripMenuItem messageViewerToolStripMenuItem;
        private System.Windows.Forms.Label lblGatewayID;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.ToolStripMenuItem resetDefaultConfigurationsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem gatewayHeartbeatToolStripMenuItem;
        private System.Windows.Forms.Label lblGatewayAddress;
        private System.Windows.Forms.LinkLabel lnkSelectGateway;
        private System.Windows.Forms.ListBox lbMsgHistory;

        /// <summary>
        /// Disposes the designer components; the TCP client is closed separately in FormClosing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. The message history starts hidden and only a few pixels tall, the
        /// gateway link and address label start hidden, and the window is fixed-size with no
        /// maximize box.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GatewayStatus));
            this.label1 = new System.Windows.Forms.Label();
            this.lblStatus = new System.Windows.Forms.Label();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.actionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.messageViewerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.downloadNewSensorsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.reformNetworkToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.resetDefaultConfigurationsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.gatewayHeartbeatToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.configureServerLocationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.stopServiceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.startServiceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.btnSendMessages = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.lblChannel = new System.Windows.Forms.Label();
            this.lblDevices = new System.Windows.Forms.Label();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.lblGatewayID = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.lblGatewayAddress = new System.Windows.Forms.Label();
            this.lnkSelectGateway = new System.Windows.Forms.LinkLabel();
            this.lbMsgHistory = new System.Windows.Forms.ListBox();
            this.menuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 30);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(43, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Status :";
            // 
            // lblStatus
            // 
            this.lblStatus.AutoSize = true;
            this.lblStatus.Location = new System.Drawing.Point(84, 30);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(53, 13);
            this.lblStatus.TabIndex = 1;
            this.lblStatus.Text = "Unknown";
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.actionToolStripMenuItem,
            this.startServiceToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(478, 24);
            this.menuStrip1.TabIndex = 2;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // actionToolStripMenuItem
            // 
            this.actionToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.messageViewerToolStripMenuItem,
            this.downloadNewSensorsToolStripMenuItem,
            this.reformNetworkToolStripMenuItem,
            this.resetDefaultConfigurationsToolStripMenuItem,
            this.gatewayHeartbeatToolStripMenuItem,
            this.configureServerLocationToolStripMenuItem,
            this.stopServiceToolStripMenuItem});
            this.actionToolStripMenuItem.Name = "actionToolStripMenuItem";
            this.actionToolStripMenuItem.Size = new System.Drawing.Size(59, 20);
            this.actionToolStripMenuItem.Text = "Actions";
            // 
            // messageViewerToolStripMenuItem
            // 
            this.messageViewerToolStripMenuItem.Name = "messageViewerToolStripMenuItem";
            this.messageViewerToolStripMenuItem.Size = new System.Drawing.Size(225, 22);
            this.messageViewerToolStripMenuItem.Text = "Show Message Viewer";
            this.messageViewerToolStripMenuItem.Click += new System.EventHandler(this.messageViewerToolStripMenuItem_Click);
            // 
            // downloadNewSensorsToolStripMenuItem
            // 
            this.downloadNewSensorsToolStripMenuItem.Name = "downloadNewSensorsToolStripMenuItem";
            this.downloadNewSensorsToolStripMenuItem.Size = new System.Drawing.Size(225, 22);
            this.downloadNewSensorsToolStripMenuItem.Text = "Download New Sensors";
            this.downloadNewSensorsToolStripMenuItem.Click += new System.EventHandler(this.downloadNewSensorsToolStripMenuItem_Click);
            // 
            // reformNetworkToolStripMenuItem
            // 
            this.reformNetworkToolStripMenuItem.Name = "reformNetworkToolStripMenuItem";
            this.reformNetworkToolStripMenuItem.Size = new System.Drawing.Size(225, 22);
            this.reformNetworkToolStripMenuItem.Text = "Reform Network";
            this.reformNetworkToolStripMenuItem.Click += new System.EventHandler(this.reformNetworkMenuItem_Click);
            // 
            // resetDefaultConfigurationsToolStripMenuItem
            // 
            this.resetDefaultConfigurationsToolStripMenuItem.Name = "resetDefaultConfigurationsToolStripMenuItem";
            this.resetDefaultConfigurationsToolStripMenuItem.Size = new System.Drawing.Size(225, 22);
            this.resetDefaultConfigurationsToolStripMenuItem.Text = "Reset Default Configurations";
            this.resetDefaultConfigurationsToolStripMenuItem.Click += new System.EventHandler(this.resetDefaultConfigurationsToolStripMenuItem_Click);
            // 
            // gatewayHeartbeatToolStripMenuItem
            // 
            this.gatewayHeartbeatToolStripMenuItem.Name = "gatewayHeartbeatToolStripMenuItem";
            this.gatewayHeartbeatToolStripMenuItem.Size = new System.Drawing.Size(225, 22);
            this.gatewayHeartbeatToolStripMenuItem.Text = "Gateway Heartbeat";
            this.gatewayHeartbeatToolStripMenuItem.Click += new System.EventHandler(this.gatewayHeartbeatToolStripMenuItem_Click);
            // 
            // configureServerLocationToolStripMenuItem
            // 
            this.configureServerLocationToolStripMenuItem.Name = "configureServerLocationToolStripMenuItem";
            this.configureServerLocationToolStripMenuItem.Size = new System.Drawing.Size(225, 22);
            this.configureServerLocationToolStripMenuItem.Text = "Configure Server Location";
            this.configureServerLocationToolStripMenuItem.Click += new System.EventHandler(this.configureServerLocationToolStripMenuItem_Click);
            // 
            // stopServiceToolStripMenuItem
            // 
            this.stopServiceToolStripMenuItem.Name = "stopServiceToolStripMenuItem";
            this.stopServiceToolStripMenuItem.Size = new System.Drawing.Size(225, 22);
            this.stopServiceToolStripMenuItem.Text = "Stop Local Service";
            this.stopServiceToolStripMenuItem.Click += new System.EventHandler(this.stopServiceToolStripMenuItem_Click);
            // 
            // startServiceToolStripMenuItem
            // 
            this.startServiceToolStripMenuItem.Name = "startServiceToolStripMenuItem";
            this.startServiceToolStripMenuItem.Size = new System.Drawing.Size(114, 20);
            this.startServiceToolStripMenuItem.Text = "Start Local Service";
            this.startServiceToolStripMenuItem.Click += new System.EventHandler(this.startServiceToolStripMenuItem_Click);
            // 
            // btnSendMessages
            // 
            this.btnSendMessages.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSendMessages.Location = new System.Drawing.Point(295, 79);
            this.btnSendMessages.Name = "btnSendMessages";
            this.btnSendMessages.Size = new System.Drawing.Size(171, 23);
            this.btnSendMessages.TabIndex = 3;
            this.btnSendMessages.Text = "Send Messages to Server";
            this.btnSendMessages.UseVisualStyleBackColor = true;
            this.btnSendMessages.Click += new System.EventHandler(this.btnSendMessages_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 69);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(52, 13);
            this.label2.TabIndex = 4;
            this.label2.Text = "Channel :";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(12, 89);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(52, 13);
            this.label3.TabIndex = 5;
            this.label3.Text = "Devices :";
            // 
            // lblChannel
            // 
            this.lblChannel.AutoSize = true;
            this.lblChannel.Location = new System.Drawing.Point(84, 69);
            this.lblChannel.Name = "lblChannel";
            this.lblChannel.Size = new System.Drawing.Size(49, 13);
            this.lblChannel.TabIndex = 6;
            this.lblChannel.Text = "Selected";
            // 
            // lblDevices
            // 
            this.lblDevices.AutoSize = true;
            this.lblDevices.Location = new System.Drawing.Point(84, 89);
            this.lblDevices.Name = "lblDevices";
            this.lblDevices.Size = new System.Drawing.Size(35, 13);
            this.lblDevices.TabIndex = 7;
            this.lblDevices.Text = "Count";
            // 
            // lblGatewayID
            // 
            this.lblGatewayID.AutoSize = true;
            this.lblGatewayID.Location = new System.Drawing.Point(84, 49);
            this.lblGatewayID.Name = "lblGatewayID";
            this.lblGatewayID.Size = new System.Drawing.Size(70, 13);
            this.lblGatewayID.TabIndex = 9;
            this.lblGatewayID.Text = "lblGatewayID";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(12, 49);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(69, 13);
            this.label5.TabIndex = 8;
            this.label5.Text = "Gateway ID :";
            this.label5.DoubleClick += new System.EventHandler(this.label5_DoubleClick);
            // 
            // lblGatewayAddress
            // 
            this.lblGatewayAddress.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblGatewayAddress.AutoSize = true;
            this.lblGatewayAddress.Location = new System.Drawing.Point(292, 49);
            this.lblGatewayAddress.Name = "lblGatewayAddress";
            this.lblGatewayAddress.Size = new System.Drawing.Size(45, 13);
            this.lblGatewayAddress.TabIndex = 11;
            this.lblGatewayAddress.Text = "Address";
            this.lblGatewayAddress.Visible = false;
            // 
            // lnkSelectGateway
            // 
            this.lnkSelectGateway.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lnkSelectGateway.AutoSize = true;
            this.lnkSelectGateway.Location = new System.Drawing.Point(292, 30);
            this.lnkSelectGateway.Name = "lnkSelectGateway";
            this.lnkSelectGateway.Size = new System.Drawing.Size(142, 13);
            this.lnkSelectGateway.TabIndex = 13;
            this.lnkSelectGateway.TabStop = true;
            this.lnkSelectGateway.Text = "Select Gateway to Configure";
            this.lnkSelectGateway.Visible = false;
            this.lnkSelectGateway.VisitedLinkColor = System.Drawing.Color.Blue;
            this.lnkSelectGateway.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkSelectGateway_LinkClicked);
            // 
            // lbMsgHistory
            // 
            this.lbMsgHistory.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lbMsgHistory.FormattingEnabled = true;
            this.lbMsgHistory.Location = new System.Drawing.Point(15, 105);
            this.lbMsgHistory.Name = "lbMsgHistory";
            this.lbMsgHistory.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.lbMsgHistory.Size = new System.Drawing.Size(451, 4);
            this.lbMsgHistory.TabIndex = 14;
            this.lbMsgHistory.Visible = false;
            this.lbMsgHistory.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lbMsgHistory_KeyDown);
            // 
            // GatewayStatus
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(478, 112);
            this.Controls.Add(this.lbMsgHistory);
            this.Controls.Add(this.lnkSelectGateway);
            this.Controls.Add(this.lblGatewayAddress);
            this.Controls.Add(this.lblGatewayID);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.lblDevices);
            this.Controls.Add(this.lblChannel);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.btnSendMessages);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.menuStrip1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.menuStrip1;
            this.MaximizeBox = false;
            this.Name = "GatewayStatus";
            this.Text = "Gateway Status";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.GatewayStatus_FormClosing);
            this.Load += new System.EventHandler(this.GatewayStatus_Load);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
