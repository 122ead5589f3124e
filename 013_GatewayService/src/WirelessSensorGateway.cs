/*
 * Runs a Windows service that connects a USB-attached wireless gateway with a remote server.
 * Frames from the USB are CRC-checked, stored under the gateway ID and uploaded on heartbeats.
 * Frames the server sends back are split and queued for each sensor address, then delivered over
 * the USB. A 3-second connection timer drives a state machine on USB.Status with a watchdog, and a
 * paged download of sensor IDs registers each ID with the USB. Heartbeat and new-sensor timers
 * take minute-based intervals from LocalConfiguration, and configuration pages map fixed byte
 * offsets to LocalConfiguration keys in both directions. Timer callbacks, USB events and spawned
 * threads all share this instance, with lock objects around the outbound queues, timer creation
 * and heartbeats.
 */
using EllaTix;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Management;
using System.ServiceProcess;
using System.Text;
using System.Threading;
using System.Timers;
using WirelessSensorGatewayAPI;

namespace GatewayService
{
    /// <summary> 
    /// The Wireless Sensor Gateway Service
    /// </summary>
    public class WirelessSensorGateway : ServiceBase
    {
        /// <summary>
        /// Assigned to ServiceName in both the constructor and InitializeComponent; the Service
        /// Control Manager identifies the service by this string.
        /// </summary>
        public const string WindowsServiceName = "WirelessSensorGateway";
        #region private data members
        private static DateTime LogEntryDate = DateTime.Now.Date;
        /// <summary>
        /// Created on first read through the Timer_ConnectToUSB property. All three timer fields
        /// are only assigned while padlock is held, so concurrent first reads share one instance.
        /// </summary>
        private System.Timers.Timer _Timer_ConnectToUSB = null;
        private System.Timers.Timer _Timer_Heartbeat = null;
        private System.Timers.Timer _Timer_NewSensor = null;
        /// <summary>
        /// Sensor IDs downloaded from the server for the current gateway. It is cleared when the
        /// stick is seen Present, on the first page of each download and when a network is formed.
        /// An empty list makes the Active state fall back to Load_Sensor_List.
        /// </summary>
        private List<long> _sensorIDList = new List<long>();
        private USBCommunication USB = null;
        private ServerCommunication Server = null;
        private DataFeed StatusListener = null;
        private bool DebugRun = false;
        /// <summary>
        /// Pending frames for each remote node address, oldest first; the head is resent until that
        /// node acknowledges it. Heartbeat down-message handling, SendMSAPI and the USB data event
        /// all lock on this dictionary itself.
        /// </summary>
        public Dictionary<long, Queue<MSAPI>> OutboundMessageQueues = new Dictionary<long, Queue<MSAPI>>();
        /// <summary>
        /// Set from command 113 frames and sent, cast to a single byte, as the second byte of the
        /// first sensor-list request.
        /// </summary>
        private long NetworkID = 0;
        /// <summary>
        /// Refreshed by the connection timer's state branches; when a tick ends with it more than
        /// 29 seconds old, the stick is reset to Not_Present.
        /// </summary>
        private DateTime Watchdog_Time;
        /// <summary>
        /// Time of the last sensor-list download attempt; DateTime.MinValue switches off the
        /// 15-minute throttle in LoadSensorIDsFromServer.
        /// </summary>
        private DateTime _LastSensorListAttempt = DateTime.MinValue;
        /// <summary>
        /// Window handle passed to USBCommunication; DebugStart supplies one, otherwise OnStart
        /// falls back to ServiceHandle.
        /// </summary>
        private IntPtr _AppHandle;

        /// <summary>
        /// Held for the 30-second wait in the connection timer's default branch, so overlapping
        /// ticks skip that wait instead of stacking up.
        /// </summary>
        private object WatchdogLock = new object();
        /// <summary>
        /// Serializes Heartbeat_Tick so only one server exchange runs at a time, whether started by
        /// the timer, a USB event or a caller.
        /// </summary>
        private object HeartbeatLock = new object();
        /// <summary>
        /// Held for one second by urgent-heartbeat threads, so a burst of frames inside that second
        /// produces a single extra heartbeat.
        /// </summary>
        private object urgentlock = new object();
        /// <summary>
        /// Guards creation and replacement of the three timers in the property getters and
        /// SaveGatewayConfiguration.
        /// </summary>
        private object padlock = new object();

        private System.ComponentModel.IContainer components = null;
        #endregion


        #region Constructor

        /// <summary>
        /// Sets the constructing thread's culture to en-US, names the service, creates the
        /// component container and points the inherited EventLog at the Application log.
        /// </summary>
        public WirelessSensorGateway()
        {
            // Name the Windows Service
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");
            ServiceName = WirelessSensorGateway.WindowsServiceName;
            InitializeComponent();
            EventLog.Log = "Application";
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Builds the timer with a fixed 3000 ms interval. A newly constructed System.Timers.Timer
        /// is disabled, so polling starts only when OnStart sets Enabled.
        /// </summary>
        public System.Timers.Timer Timer_ConnectToUSB
        {
            get
            {
                lock (padlock)//ensures only one timer is set at a time
                {
                    if (_Timer_ConnectToUSB == null)
                    {
                        int intervalInSeconds = 3;
                        _Timer_ConnectToUSB = new System.Timers.Timer(intervalInSeconds * 1000);
                        _Timer_ConnectToUSB.Elapsed += new ElapsedEventHandler(Timer_ConnectToUSB_Tick);
                    }
                    return _Timer_ConnectToUSB;
                }
            }
        }
        public System.Timers.Timer Timer_Heartbeat
        {
            get
            {
                lock (padlock)//ensures only one timer is set at a time
                {
                    if (_Timer_Heartbeat == null)
                    {
                        //Interval is in milliseconds
                        double intervalInSeconds = Convert.ToDouble(LocalConfiguration.FindValue("Heartbeat"));
                        // The Heartbeat value is read as minutes and scaled by 60 * 1000 into
                        // milliseconds. For example "15" gives 900,000 ms, while zero or a
                        // negative value falls back to 1440 minutes, which is 86,400,000 ms or one
                        // day.
                        if (intervalInSeconds <= 0) intervalInSeconds = 1440;
                        _Timer_Heartbeat = new System.Timers.Timer(intervalInSeconds * 60 * 1000);
                        _Timer_Heartbeat.Elapsed += new ElapsedEventHandler(Heartbeat_Tick);
                    }
                    return _Timer_Heartbeat;
                }
            }
        }
        public System.Timers.Timer Timer_NewSensor
        {
            get
            {
                lock (padlock)//ensures only one timer is set at a time
                {
                    if (_Timer_NewSensor == null)
                    {
                        // NewSensorCheck is also in minutes with a 1440-minute fallback here; the
                        // Idle branch of the connection timer later caps it at 720.
                        double intervalInSeconds = Convert.ToDouble(LocalConfiguration.FindValue("NewSensorCheck"));
                        if (intervalInSeconds <= 0) intervalInSeconds = 1440;
                        _Timer_NewSensor = new System.Timers.Timer(intervalInSeconds * 60 * 1000);
                        _Timer_NewSensor.Elapsed += new ElapsedEventHandler(Timer_NewSensor_Tick);
                    }
                    return _Timer_NewSensor;
                }
            }
        }
        /// <summary>
        /// Read from LocalConfiguration on every access, so a value saved from a configuration page
        /// takes effect without a restart.
        /// </summary>
        public bool ObserveAware { get { return LocalConfiguration.FindValue("ObserveAware").ToBool(); } }
        /// <summary>
        /// These pass through to the USB object and are only usable between OnStart and OnStop,
        /// while USB is assigned.
        /// </summary>
        public long GatewayID { get { return USB.GatewayID; } }
        public int Channel { get { return USB.Channel; } }
        public int SecurityID { get { return USB.SecurityID; } }
        public int DeviceCount { get { return USB.DeviceCount; } }
        public USB_State Status { get { return USB.Status; } }


        /// <summary>
        /// Sends a register command for the first downloaded sensor only; does nothing while the
        /// list is empty.
        /// </summary>
        public void CheckNetworkStatus()
        {
            if (SensorIDList.Count > 0)
            {
                SendFormatedMessageToUSB(USBCommands.RegisterSensor(SensorIDList[0]));
            }
         }
        #endregion

        #region Debug Start

        /// <summary>
        /// Calls OnStart with the caller's window handle and then blocks, polling every five
        /// seconds. DebugRun is not cleared anywhere in this class, so the call does not return on
        /// its own.
        /// </summary>
        public void DebugStart(IntPtr applicationHandle)
        {
            DebugRun = true;
            _AppHandle = applicationHandle;
            OnStart(null);
            while (DebugRun)
            {
                Thread.Sleep(5000);
            }
        }
        #endregion

        #region Service Start/Stop

        /// <summary>
        /// Startup order: logging, optional status listener, database upgrade, USB and server
        /// objects, event subscriptions, then timers.
        /// </summary>
        protected override void OnStart(string[] args)
        {
            Log(string.Format("Starting Wireless Sensor Gateway \r\nVersion:{0}",
                System.Reflection.Assembly.GetExecutingAssembly().GetName().Version), EventLogEntryType.Information, GatewayServiceEvent.Service_Started);
            try
            {
                base.OnStart(args);
                // A missing, zero or negative StatusListenerPort leaves StatusListener null, and
                // every later use checks for null.
                int port = ConfigurationManager.AppSettings["StatusListenerPort"].ToInt();
                if (port > 0)
                {
                    //pass local reference
                    StatusListener = new DataFeed(this, port);
                    Log(string.Format("Starting Status Listener \r\nPort:{0}", port), EventLogEntryType.Information, GatewayServiceEvent.Service_Started);
                }
                else Log("No port selected for Status Listener. Listener not started", EventLogEntryType.Warning, GatewayServiceEvent.Service_Started);

                //check for version
                var serviceVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                Version dbversion = DataBaseStorage.DataBaseVersion;

                // The database is upgraded only when the assembly version is strictly greater than
                // the stored version; an equal or older service version leaves it untouched.
                if (serviceVersion > dbversion)
                   DataBaseStorage.UpdateDB(serviceVersion);

                // Start the USB communication
                if (_AppHandle == IntPtr.Zero)
                    _AppHandle = ServiceHandle;
                // Events are subscribed before any timer is enabled, so inserts, removals and data
                // raised once polling begins already have handlers.
                USB = new USBCommunication(_AppHandle);
                Server = new ServerCommunication();
                USB.WirelessGatewayUSBInserted += new EventHandler<EventArgs>(USB_WirelessGatewayUSBInserted);
                USB.WirelessGatewayUSBRemoved += new EventHandler<EventArgs>(USB_WirelessGatewayUSBRemoved);
                USB.LogMessage += new EventHandler<StringEventArgs>(USB_LogMessage);
                USB.DataArrived += new EventHandler<BinaryMessageEventArgs>(USB_MessageFromUSB);


                // Reading each property creates the timer, and enabling it starts the cycle. The
                // connection timer then acts on whatever state the new USB object reports.
                Timer_ConnectToUSB.Enabled = true;
                Timer_Heartbeat.Enabled = true;
                if (Timer_NewSensor.Interval > 0) Timer_NewSensor.Enabled = true;
                else Timer_NewSensor.Enabled = false;
            }
            catch (Exception ex)
            {
                Log(string.Format("Failed to Start Service: \r\n{0}", ex.ToString()), EventLogEntryType.Error, GatewayServiceEvent.Service_Started);
                // Rethrown after logging so the Service Control Manager sees the start as failed.
                throw ex;
            }
        }
        /// <summary>
        /// Timers are stopped before USB and Server are released, so no new tick starts against
        /// them. Unsubscribing with fresh delegate instances works because delegates compare equal
        /// by target and method.
        /// </summary>
        protected override void OnStop()
        {
            Timer_ConnectToUSB.Enabled = false;
            Timer_Heartbeat.Enabled = false;
            Timer_NewSensor.Enabled = false;
            USB.WirelessGatewayUSBInserted -= new EventHandler<EventArgs>(USB_WirelessGatewayUSBInserted);
            USB.WirelessGatewayUSBRemoved -= new EventHandler<EventArgs>(USB_WirelessGatewayUSBRemoved);
            USB.LogMessage -= new EventHandler<StringEventArgs>(USB_LogMessage);
            USB.DataArrived -= new EventHandler<BinaryMessageEventArgs>(USB_MessageFromUSB);

            USB = null;
            Server = null;
            if (StatusListener != null)
            {
                // The listener is disposed and cleared, so a later OnStart builds a new one on the
                // configured port.
                StatusListener.Dispose();
                StatusListener = null;
            }
            Log(string.Format("Stopping Wireless Sensor Gateway \r\nVersion:{0}",
                System.Reflection.Assembly.GetExecutingAssembly().GetName().Version), EventLogEntryType.Information, GatewayServiceEvent.Service_Stopped);

        }
        #endregion

        #region Events
        #region USB Status
        /// <summary>
        /// Runs a heartbeat first, while the USB object still holds its gateway ID. It then marks
        /// the stick Not_Present, so the next connection tick tries to reacquire it, and reports a
        /// zeroed, inactive network status to any listener.
        /// </summary>
        private void USB_WirelessGatewayUSBRemoved(object sender, EventArgs e)
        {
            Heartbeat_Tick(this,null);
            USB.SetStatus(USB_State.Not_Present);
            if (StatusListener != null)
                StatusListener.SendData(WirelessSensorGatewayAPI.GatewayMessage.BuildNetworkStatus(0, 0, false, 0));
        }

        /// <summary>
        /// Runs the connection state machine at once instead of waiting up to three seconds for the
        /// next timer tick.
        /// </summary>
        private void USB_WirelessGatewayUSBInserted(object sender, EventArgs e)
        {
            Timer_ConnectToUSB_Tick(this, null);
        }

        #endregion
        #endregion

         #region USB Routines
        /// <summary>
        /// Returns the live list instance, so callers see and change the same data the timers use.
        /// </summary>
        public List<long> SensorIDList { get { return _sensorIDList; } }
        //Force will force setting the state to load sensors
        public void LoadSensorIDsFromServer(bool force)
        {
            // Downloads the gateway's sensor IDs from the server in pages and registers each with
            // the USB. A gateway ID of zero or below skips the download and resets the state
            // instead.
            if (USB.GatewayID > 0)
            {
               // Unforced calls are throttled only while the list is empty. After a failed attempt
               // at 10:00, an unforced call at 10:05 returns at once and one at 10:16 tries again;
               // forced calls and a non-empty list always proceed.
               if (!force && (_LastSensorListAttempt > DateTime.Now.AddMinutes(-15)) && (SensorIDList.Count == 0))
                    return;
                _LastSensorListAttempt = DateTime.Now;

                // The state stays Loading_Sensor_List while paging, so connection ticks fall to
                // the default branch instead of starting another download.
                USB.SetStatus(USB_State.Loading_Sensor_List);
                Log(string.Format("Load sensors for gateway: {0}", USB.GatewayID), EventLogEntryType.Information, GatewayServiceEvent.Other);
                try
                {
                    var firstPacket = true;
                    ServerResponse response = null;
                    do
                    {
                        byte[] payload;
                        if (firstPacket)
                        {
                            // The first request reports device count, network ID and channel, each
                            // cast to one byte, so only the low 8 bits of each are sent.
                            payload = new byte[3];
                              payload[0] = (byte)DeviceCount;
                              payload[1] = (byte)NetworkID;
                              payload[2] = (byte)Channel;
                          }
                        else
                            payload = new byte[0];
                        
                        
                        // The count argument is 0 on the first request and then the number of IDs
                        // already received. After a 50-ID first page, the next request passes 50
                        // with an empty payload.
                        response = Server.SendMessage(USB.GatewayID, eTCPCommand.SensorID_List, false, firstPacket ? 0 : SensorIDList.Count, payload);
                        // A null response ends paging. If it happens on the first request, the
                        // previous list is kept because the clear below never runs.
                        if (response == null)
                            break;

                        if (response != null && firstPacket)
                            SensorIDList.Clear();

                        // Reads at most response.Count IDs and only complete 4-byte groups. A
                        // count of 3 with a 10-byte payload yields two IDs, from bytes 0–3 and
                        // 4–7.
                        for (int i = 0; i < response.Count && (i * 4) + 4 <= response.Payload.Length; i++)
                        {
                            int byteIndex = i * 4;
                            // BitConverter reads in machine byte order, and the uint is widened to
                            // long, so IDs are never negative.
                            long sensorID = BitConverter.ToUInt32(response.Payload, byteIndex);
                            SensorIDList.Add(sensorID);
                            //Register Sensor Commands are sent to register and load config from the server
                            SendFormatedMessageToUSB(USBCommands.RegisterSensor(sensorID));
                        }
                        firstPacket=false;
                    } while (response.MoreFlag);

                    // An empty result moves the state to Load_Sensor_List, so the connection timer
                    // retries, subject to the 15-minute throttle set above.
                    if (SensorIDList.Count == 0)
                    {
                        USB.SetStatus(USB_State.Load_Sensor_List);
                        Log("No SensorIDs retrieved from server", EventLogEntryType.Warning, GatewayServiceEvent.Other);
                    }
                    else
                    {
                        // With sensors loaded, the USB is made active, the throttle is cleared and
                        // a heartbeat runs at once to report to the server.
                        SendFormatedMessageToUSB(USBCommands.SetUSBActiveCommand());
                        _LastSensorListAttempt = DateTime.MinValue;
                        Heartbeat_Tick(null, null);
                    }
                }
                catch (Exception e)
                {
                     // On an exception the USB is still made active, and any IDs from pages
                     // already processed stay in the list.
                     SendFormatedMessageToUSB(USBCommands.SetUSBActiveCommand());
                    Log("CommunicationException - Load Sensors aborted | Unable to communicate to server: " + e.Message, EventLogEntryType.Error, GatewayServiceEvent.Server_Communication);
                }
            }
            else
            {
                //Gateway ID is missing so reset the state
                USB.SetStatus(USB_State.Not_Present);
                // Without a gateway ID the state returns to Not_Present and the throttle is
                // cleared, so the next attempt is not delayed.
                _LastSensorListAttempt = DateTime.MinValue;
                
            }
        }
        /// <summary>
        /// Reports the service version to the server once the gateway ID is known; communication
        /// errors are logged and otherwise ignored.
        /// </summary>
        public void SendStartupMessage()
        {
            if (USB.GatewayID > 0)
            {
                Log(string.Format("Sending starup message for gateway: {0}", USB.GatewayID), EventLogEntryType.Information, GatewayServiceEvent.Other);
                try
                {

                   var version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                   ServerResponse response = Server.SendMessage(USB.GatewayID, eTCPCommand.Send_Version,false,2,
                       new byte[] { (byte)version.Major, (byte)version.Minor, (byte)version.Build, (byte)version.Revision, 0, 0, 0, 0, 0, 0 });
                }
                catch (Exception e)
                {
                    Log("CommunicationException - Startup Message aborted | Unable to communicate to server: " + e.Message, EventLogEntryType.Error, GatewayServiceEvent.Server_Communication);
                }
            }

        }

        #endregion
       
        #region Timer Rountines
        /// <summary>
        /// The USB is sent idle and then active, and the sensor list is reloaded with force set,
        /// which bypasses the 15-minute throttle.
        /// </summary>
        private void Timer_NewSensor_Tick(object sender, EventArgs e)
        {
            SendFormatedMessageToUSB(USBCommands.SetUSBIdleCommand());
            SendFormatedMessageToUSB(USBCommands.SetUSBActiveCommand());
            LoadSensorIDsFromServer(true);
        }
        /// <summary>
        /// Forwarded at Information level, so USB messages reach the event log only when
        /// verboseLogging is enabled.
        /// </summary>
        private void USB_LogMessage(object sender, StringEventArgs e)
        {
            Log(e.Message, EventLogEntryType.Information, GatewayServiceEvent.USB_Event);
        }
        /// <summary>
        /// Writes to the Application log under the GatewayService source. Every exception is
        /// swallowed, so logging never disrupts the caller.
        /// </summary>
        public static void Log(string message, EventLogEntryType type, GatewayServiceEvent eventID)
        {
            try
            {
                // enableLogging turns off all logging; without verboseLogging only warnings and
                // errors pass.
                if (!ConfigurationManager.AppSettings["enableLogging"].ToBool()) return;
                if (!ConfigurationManager.AppSettings["verboseLogging"].ToBool() && type == EventLogEntryType.Information) return;
                // The event source is created on first use; if that fails, for example for lack of
                // rights, the catch below drops the entry.
                if (!EventLog.SourceExists("GatewayService"))
                    EventLog.CreateEventSource("GatewayService", "Application");
                EventLog.WriteEntry("GatewayService", message, type, (int)eventID);
            }
            catch { }
        }
        /// <summary>
        /// Runs every three seconds and on USB insertion, advancing the connection state machine
        /// and enforcing the watchdog at the end of each tick.
        /// </summary>
        public void Timer_ConnectToUSB_Tick(object sender, EventArgs e)
        {
            switch (USB.Status)
            {
                case USB_State.Active:
                    // The watchdog is refreshed only while hWinUSB is non-zero. A zero handle lets
                    // it age past 29 seconds, after which the tick resets the state to
                    // Not_Present.
                    if(USB.hWinUSB != IntPtr.Zero)
                     Watchdog_Time = DateTime.Now;
                    if(SensorIDList.Count == 0)
                        USB.SetStatus(USB_State.Load_Sensor_List);
                    break;
                // Each tick tries again to acquire the stick until USBCommunication reports
                // another state.
                case USB_State.Not_Present:
                    Watchdog_Time = DateTime.Now;
                    USB.TryAquireUSB();
                    break;
                // A newly present stick loses its old sensor list and is sent idle. The state
                // stays Checking_Network_State until HandleReceivedMessage sets another state or
                // the watchdog resets it.
                case USB_State.Present:
                    Watchdog_Time = DateTime.Now;
                    SensorIDList.Clear();
                    USB.SetStatus(USB_State.Checking_Network_State);
                    SendFormatedMessageToUSB(USBCommands.SetUSBIdleCommand());
                    break;
                // The watchdog is refreshed first, so a throttled or slow download does not trip
                // the reset on this tick.
                case USB_State.Load_Sensor_List:
                    Watchdog_Time = DateTime.Now;
                    LoadSensorIDsFromServer(false);
                    break;
                // Intervals are reread so configuration changes apply here. NewSensorCheck is
                // capped at 720 minutes: a stored 1000 or 0 becomes 720, which is 43,200,000 ms.
                case USB_State.Idle:
                    Watchdog_Time = DateTime.Now;
                    //check the heartbeat timer and new sensor check timer is the same setting
                    double intervalInSeconds = Convert.ToDouble(LocalConfiguration.FindValue("Heartbeat"));
                    if (intervalInSeconds <= 0) intervalInSeconds = 1440;
                    Timer_Heartbeat.Interval = intervalInSeconds * 60 * 1000;
                    intervalInSeconds = Convert.ToDouble(LocalConfiguration.FindValue("NewSensorCheck"));
                    if (intervalInSeconds <= 0 || intervalInSeconds > 720)
                        intervalInSeconds = 720.0;//check at least twice a day
                    Timer_NewSensor.Interval = intervalInSeconds * 60 * 1000;

                  // The startup message goes to the server before the USB is switched to active,
                  // after which network status frames can move the state to Active.
                  SendStartupMessage();
                  SendFormatedMessageToUSB(USBCommands.SetUSBActiveCommand());
                    break;
                // The thread holding WatchdogLock sleeps 30 seconds after refreshing the watchdog.
                // System.Timers.Timer raises Elapsed on pool threads without waiting, so later
                // ticks fail TryEnter and leave the time unchanged. A state stuck here therefore
                // passes the 29-second check and drops to Not_Present about 30 seconds later.
                default://Checking_Network_State, Forming_Network
                    if (Monitor.TryEnter(WatchdogLock))
                    {
                        try
                        {
                            Watchdog_Time = DateTime.Now;
                            Thread.Sleep(30 * 1000);
                        }
                        finally
                        {
                            Monitor.Exit(WatchdogLock);
                        }
                    }
                    break;
            }

            //check if watchdog timer has expired
            if (Watchdog_Time.AddSeconds(29) < DateTime.Now)
            {
                //reset USB connection
                USB.SetStatus(USB_State.Not_Present);
            }
        }

        /// <summary>
        /// Exchanges stored uploads and server commands with the server until neither side reports
        /// more data; it needs a positive gateway ID.
        /// </summary>
        private void Heartbeat_Tick(object sender, EventArgs e)
        {
            long gatewayID = USB.GatewayID;
            if (gatewayID > 0)
            {
                //Synchronized with synchronized heartbeat.  Prevents concurrent heartbeats
                if (Timer_Heartbeat.Enabled)//check just in case the timer got disabled
                {
                    // The Enabled check together with disabling under the lock means a second
                    // caller either sees Enabled false and returns, or waits and then runs
                    // afterwards.
                    lock (HeartbeatLock)
                    {
                        // Disabling stops Elapsed from firing during the exchange; the finally
                        // block re-enables it, which restarts the interval count.
                        Timer_Heartbeat.Enabled = false;//set to false so it doesn't fire off while were processing
                        try
                        {
                            bool moreDataFlag = false;
                            bool moreDownFlag = false;
                            eTCPCommand param = eTCPCommand.Ack;
                            int downMessagesTotal = 0, downMessagesCount;
                            long LastStoredMessageId;
                            do
                            {
                                Thread thr = null;
                              
                                downMessagesCount = 0;
                                moreDownFlag = false;
                                // Each pass uploads one packet of stored frames. On Down_Messages
                                // continuation passes the gateway ID 0 makes BuildMessagePacket
                                // return nothing, so the request carries only the count of down
                                // frames already handled.
                                byte[] upMessages = BuildMessagePacket(param == eTCPCommand.Down_Messages ? 0 : gatewayID, out downMessagesCount, out moreDataFlag, out LastStoredMessageId);
                                if (param == eTCPCommand.Down_Messages)
                                    downMessagesCount = downMessagesTotal;
                                // moreDataFlag tells the server further uploads follow. A null
                                // response means communication failed; the loop then stops and
                                // nothing is marked sent.
                                ServerResponse response = Server.SendMessage(gatewayID, param, moreDataFlag, downMessagesCount, upMessages);

                                //If we had a successful communication to the server
                                if (response != null)
                                {
                                    // Called only after a server reply, with the ID of the last
                                    // frame packed in this request, or 0 when none was packed.
                                    StoredMessage.RemoveSentMessages(LastStoredMessageId);
                                    switch (response.Response)
                                    {
                                        // Running on its own thread lets this heartbeat finish and
                                        // release HeartbeatLock; a heartbeat started inside
                                        // SaveGatewayConfiguration then waits for that lock
                                        // instead of running nested.
                                        case eTCPCommand.Gateway_Config:
                                            //We have to spawn a new thread to be able to respond back to the server with gateway config
                                            if (thr == null)
                                                thr = new Thread(() =>
                                            {
                                                SaveGatewayConfiguration(response.Payload);
                                                Server.SendMessage(USB.GatewayID, eTCPCommand.Gateway_Config);
                                                SendFormatedMessageToUSB(USBCommands.SetUSBIdleCommand());
                                            });
                                            thr.Start();
                                           
                                            break;
                                        // The network is re-formed locally and then acknowledged
                                        // to the server with the same command.
                                        case eTCPCommand.Reform_Network:
                                            //Reset the Networks
                                            ForceNewNetwork();
                                            //This is a duplication of the Gateway_Config above.  We need to respond 
                                            Server.SendMessage(USB.GatewayID, eTCPCommand.Reform_Network);
                                            break;
                                        // On the first page all outbound queues are cleared, so
                                        // the server's list replaces whatever was still pending
                                        // for every node.
                                        case eTCPCommand.Down_Messages:
                                            //Clear tranmitted messages if this is the first iteration
                                            if (downMessagesTotal == 0)
                                                lock (OutboundMessageQueues)
                                                    OutboundMessageQueues.Clear();
                                           
                                               
                                            int i = 0, StartIndex = 0;
                                            // i counts complete frames and stops at response.Count
                                            // or the end of the payload; bytes that do not start a
                                            // frame are skipped one at a time.
                                            while (i < response.Count && StartIndex < response.Payload.Length)
                                            {
                                                if(ProcessDownMessage(response.Payload, ref StartIndex))
                                                    i++;
                                            }
                                            //if we have more to process, request the next down messages
                                            if (response.MoreFlag)
                                            {
                                                // Asks for the next page and accumulates the count;
                                                // after a first page of 20 frames the next request
                                                // reports 20.
                                                param = eTCPCommand.Down_Messages;
                                                downMessagesTotal += i;
                                                moreDownFlag = true;
                                            }
                                            else
                                            {
                                                //only send back info to server after we have processed all down messages
                                                if (LocalConfiguration.FindValue("ConfigsUpdatedLocaly").ToBool())
                                                {
                                                    // Local configuration changes are pushed only after
                                                    // the last page, and the flag is then cleared so the
                                                    // next heartbeat does not resend them.
                                                    Server.SendMessage(USB.GatewayID, eTCPCommand.Send_Gateway_Configuration, false, 0, GetGatewayConfiguration());
                                                    LocalConfiguration.SetValue("ConfigsUpdatedLocaly", "false");
                                                }
                                            }
                                            break;
                                        case eTCPCommand.Send_Gateway_Configuration:
                                            // The current page is sent when the server asks for
                                            // it, and the local-change flag is cleared because the
                                            // server now holds those values.
                                            Server.SendMessage(USB.GatewayID, eTCPCommand.Send_Gateway_Configuration, false, 0, GetGatewayConfiguration());
                                            LocalConfiguration.SetValue("ConfigsUpdatedLocaly", "false");
                                            break;
                                        case eTCPCommand.Ack:
                                        default:
                                            //Dont have anything to do
                                            break;

                                    }
                                }
                                else
                                {
                                    //if response is null, that means there was a comm issue, dont try again
                                    break;
                                }
                            } while (moreDataFlag || moreDownFlag);
                        }
                        catch (Exception ex)
                        {
                            // Errors end the exchange after logging; the finally block still
                            // re-enables the heartbeat timer.
                            Log(ex.Message, EventLogEntryType.Error, GatewayServiceEvent.Server_Communication);
                        }
                        finally
                        {
                            //Reset the timer
                            Timer_Heartbeat.Enabled = true;
                        }
                    }
                }
            }
        }
       
        /// <summary>
        /// Sends the frame at StartIndex to the USB path and advances StartIndex past it; returns
        /// true only when a frame start was found.
        /// </summary>
        private bool ProcessDownMessage(byte[] message, ref int StartIndex)
        {
            try
            {
                // A 197 byte marks the start of a frame; any other byte is skipped.
                if (message[StartIndex] == 197)//start of frame
                {
                    // Total length is the data-length byte plus 3. A data-length byte of 10 gives
                    // a 13-byte frame, and StartIndex moves on by 13.
                    int length = message[StartIndex + 1].ToInt() + 3;//Byte after sync + 3 (for SOH, DL and CRC)
                    try 
                    {
                        byte[] buffer = new byte[length];
                        Array.Copy(message, StartIndex, buffer, 0, length);
                        // Routed through SendMessageToUSB and SendMSAPI, so frames for remote
                        // nodes are queued rather than sent directly.
                        SendMessageToUSB(buffer);
                    }
                    catch(Exception mE)
                    {
                        Log("Error sending message to USB: " + mE.ToString(), System.Diagnostics.EventLogEntryType.Error, GatewayServiceEvent.USB_Event);
                    }
                    // Even when copying or sending failed, the full declared length is skipped so
                    // parsing continues after this frame.
                    StartIndex = StartIndex + length;
                    return true;
                }
            }
            catch (Exception e)
            {
                Log("Error sending messages to USB: " + e.ToString(), System.Diagnostics.EventLogEntryType.Error, GatewayServiceEvent.USB_Event);
            }
            // Reached for a non-frame byte or when reading the length byte throws; advancing one
            // byte lets the caller's loop move forward.
            StartIndex = StartIndex + 1;
            return false;
        }

        /// <summary>
        /// Packs stored frames into one upload of at most 1542 bytes and reports how many fit,
        /// whether more remain, and the last stored ID used.
        /// </summary>
        private byte[] BuildMessagePacket(long gatewayID, out int MessageCount, out bool More, out long LastStoredMessageID)
        {
            MessageCount = 0;
            More = false;
            LastStoredMessageID = 0;
            // Heartbeat continuation passes use 0 here to send an empty upload.
            if (gatewayID <= 0)
                return new byte[] { };

            List<StoredMessage> messages = StoredMessage.GetMessagesForServer(gatewayID);

            byte[] upMessages = new byte[1542];
            int Index = 0;
            foreach (StoredMessage storedMessage in messages)
            {
                var msapi = new MSAPI(storedMessage.Message);
                // The size check applies only from the second frame on, so the first frame is
                // always taken.
                if (MessageCount > 0 &&
                    (Index + msapi.Length /*sync and length */ + 3 /*COMMAND DATE*/ + 4 > 1542))
                {
                    More = true;
                    break;
                }

                // Each entry is a 4-byte timestamp followed by the frame: a frame with Length 20
                // takes 20 + 3 + 4 = 27 bytes.
                Array.Copy(BitConverter.GetBytes(DateToSeconds(storedMessage.MessageDate)), 0, upMessages, Index, 4);
                Array.Copy(msapi.frame, 0, upMessages, Index + 4, msapi.Length + 3);
                Index += (msapi.Length + 3) + 4;
                LastStoredMessageID = storedMessage.StoredMessageID;

                MessageCount = MessageCount + 1;
            }
            // Returns only the bytes used, so an empty message list yields an empty array.
            byte[] newUpMessages = new byte[Index];
            Array.Copy(upMessages, newUpMessages, Index);
            return newUpMessages;
        }

        /// <summary>
        /// Applies a configuration page from the server to LocalConfiguration, rebuilds the timers
        /// and reloads sensors.
        /// </summary>
        private void SaveGatewayConfiguration(byte[] configurationPage)
        {
            // At least 261 bytes are required because byte 260 is read to choose the host address
            // form.
            if (configurationPage == null || configurationPage.Length < 261)
            {
                Log("Gateway configuration page is incomplete and was not applied", EventLogEntryType.Error, GatewayServiceEvent.Server_Communication);
                return;
            }
            LocalConfiguration.SetValue("ChannelMask", BitConverter.ToUInt32(configurationPage, 4).ToString("X"));
            LocalConfiguration.SetValue("NetworkID", BitConverter.ToUInt16(configurationPage, 8).ToString());
            LocalConfiguration.SetValue("HostPort", BitConverter.ToUInt16(configurationPage, 10).ToString());
            // The page holds seconds and the configuration holds minutes: 3600 is stored as "60".
            // Offset 32 uses the same conversion.
            LocalConfiguration.SetValue("Heartbeat", (BitConverter.ToUInt32(configurationPage, 12).ToDouble() / 60).ToString());

            LocalConfiguration.SetValue("NewSensorCheck", (BitConverter.ToUInt32(configurationPage, 32).ToDouble() / 60).ToString());
            LocalConfiguration.SetValue("ObserveAware", BitConverter.ToUInt16(configurationPage, 36).ToBool().ToString());
            // A zero at byte 260 means bytes 256–259 hold an IPv4 address, matching the 5-byte
            // form ParseIP writes. Otherwise it is text of up to 200 bytes, or to the end of a
            // shorter page: a 261-byte page yields 5 bytes.
            if (configurationPage[260] == (byte)0) LocalConfiguration.SetValue("HostAddress", ExtractIP(configurationPage, 256));
           else LocalConfiguration.SetValue("HostAddress", ExtractNullTermString(configurationPage, 256, Math.Min(200, configurationPage.Length - 256)));

            // The timers are discarded and rebuilt through their getters, so the new Heartbeat and
            // NewSensorCheck values set their intervals.
            lock (padlock)//ensures only one timer is set at a time
            {
                //resets the timers to force updating
                _Timer_Heartbeat.Enabled = false;
                _Timer_Heartbeat.Close();
                _Timer_Heartbeat = null;
                _Timer_NewSensor.Enabled = false;
                _Timer_NewSensor.Close();
                _Timer_NewSensor = null;
            }
            Timer_Heartbeat.Enabled = true;
            Timer_NewSensor.Enabled = true;

            // Forced so the throttle cannot delay applying the new network settings.
            LoadSensorIDsFromServer(true);

        }
        /// <summary>
        /// Builds the 512-byte page in the same layout SaveGatewayConfiguration reads; bytes not
        /// written stay 0xFF.
        /// </summary>
        private byte[] GetGatewayConfiguration()
        {
            byte[] configurationPage = new byte[512];
            for (int i = 0; i < 512; i++) configurationPage[i] = 0xFF;

            Array.Copy(BitConverter.GetBytes(uint.Parse(LocalConfiguration.FindValue("ChannelMask"), System.Globalization.NumberStyles.HexNumber)), 0, configurationPage, 4, 4);
            Array.Copy(BitConverter.GetBytes(Convert.ToUInt16(LocalConfiguration.FindValue("NetworkID"))), 0, configurationPage, 8, 2);
            Array.Copy(BitConverter.GetBytes(Convert.ToUInt16(LocalConfiguration.FindValue("HostPort"))), 0, configurationPage, 10, 2);
            // Minutes are converted back to seconds and Convert.ToUInt32 rounds, so 10.5 minutes
            // becomes 630.
            Array.Copy(BitConverter.GetBytes(Convert.ToUInt32(LocalConfiguration.FindValue("Heartbeat").ToDouble() * 60)), 0, configurationPage, 12, 4);

            Array.Copy(BitConverter.GetBytes(Convert.ToUInt32(LocalConfiguration.FindValue("NewSensorCheck").ToDouble() * 60)), 0, configurationPage, 32, 4);
            // The boolean becomes 1 or 0 stored in two bytes.
            Array.Copy(BitConverter.GetBytes(Convert.ToUInt16(LocalConfiguration.FindValue("ObserveAware").ToBool())), 0, configurationPage, 36, 2);

            // An IPv4 address gives 5 bytes with a zero at offset 260, which the reading side
            // treats as the address form; a host name gives ASCII text plus a terminator.
            byte[] hostAddress = ParseIP(LocalConfiguration.FindValue("HostAddress"));
            Array.Copy(hostAddress, 0, configurationPage, 256, hostAddress.Length);
            

            return configurationPage;
        }

        public string ExtractIP(byte[] bytes, int startIndex)
        {
            // Joins four bytes as decimal dotted text; the only checks are the array bounds.
            return bytes[startIndex] + "." + bytes[startIndex + 1] + "." + bytes[startIndex + 2] + "." + bytes[startIndex + 3];
        }

        /// <summary>
        /// Returns five bytes for an IPv4 address or an empty value, or null-terminated ASCII for
        /// anything else.
        /// </summary>
        private byte[] ParseIP(string hostAddress)
        {
            bool IsIP = false;
            byte[] ip;
            string[] parts = hostAddress.Split('.');
            if (parts.Length == 4)
            {
                IsIP = true;
                foreach (string part in parts)
                {
                    // Any part whose ToInt result is int.MinValue makes the value a host name
                    // instead of an address.
                    if (part.ToInt() == int.MinValue)
                        IsIP = false;
                }
            }
            if (IsIP)
            {
               // A part outside 0–255 makes Convert.ToByte throw. The trailing zero is what
               // SaveGatewayConfiguration tests at offset 260.
               ip = new byte[] { Convert.ToByte(parts[0].ToInt()), 
               Convert.ToByte(parts[1].ToInt()),
               Convert.ToByte(parts[2].ToInt()),
               Convert.ToByte(parts[3].ToInt()),
               Convert.ToByte(0x00)};
            }
            else if (string.IsNullOrEmpty(hostAddress))
            {
                //FF
                ip = new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, Convert.ToByte(0x00)};
            }
            else
            {
                // Reached for values without four numeric parts, such as names.
                ip = NullTermString(hostAddress);
            }
            return ip;
        }

        private byte[] NullTermString(string str)
        {
            // Encoding.ASCII replaces non-ASCII characters with '?', and the extra last byte stays
            // zero from array initialization.
            byte[] bytes = System.Text.Encoding.ASCII.GetBytes(str);
            byte[] str2 = new byte[bytes.Length + 1];
            Array.Copy(bytes, 0, str2, 0, bytes.Length);
            return str2;
        }

        public string ExtractNullTermString(byte[] bytes, int startIndex, int length)
        {
            //Find null term;
            StringBuilder str = new StringBuilder();
            // Decodes exactly length bytes and stops at the first zero, so text without a
            // terminator uses the whole range.
            char[] chars = System.Text.Encoding.ASCII.GetChars(bytes, startIndex, length);
            foreach (char c in chars)
            {
                if (c == 0x00)
                    break;
                str.Append(c);
            }
            return str.ToString();

        }

        private uint DateToSeconds(DateTime date)
        {
            // Seconds since 2010-01-01: a date of 2010-01-02 00:00 gives 86,400. Dates before that
            // epoch give a negative value, which Convert.ToUInt32 rejects with an exception.
            return Convert.ToUInt32(date.Subtract(new DateTime(2010, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds);

        }
        #region Send Messages



        /// <summary>
        /// Used for raw frames received from the server; the frame is wrapped with the
        /// single-argument MSAPI constructor.
        /// </summary>
        public void SendMessageToUSB(byte[] message)
        {

            MSAPI msg = new MSAPI(message);

            SendMSAPI(msg);

        }

        /// <summary>
        /// Used for frames built by USBCommands and wrapped with the two-argument MSAPI
        /// constructor.
        /// </summary>
        public void SendFormatedMessageToUSB(byte[] message)
        {

            MSAPI msg = new MSAPI(message, 0);

            SendMSAPI(msg);

        }

        /// <summary>
        /// Routes a frame: APN commands and frames for the gateway itself go straight to the USB,
        /// and other non-zero addresses are queued for that node.
        /// </summary>
        private void SendMSAPI(MSAPI msg)
        {
            //if it is an Idle or acttive command...
            if (msg.isAPNCommand())
            {
                USB.SendMessageToUSB(msg);
                return;
            }
            
            //get the address for the command
            long intendedAddress = msg.ExtractCMDAddress();
            if (intendedAddress == USB.GatewayID)
            {
                USB.SendMessageToUSB(msg);
                return;
            }

            // A frame whose command address is 0 is neither queued nor sent.
            if (intendedAddress != 0)
            {
                // the heartbeat thread and the USB frames both use the queues: one thread at a time
                lock (OutboundMessageQueues)
                {
                    //Setup Queue for node address if it doesn't exist
                    if (!OutboundMessageQueues.ContainsKey(intendedAddress))
                        OutboundMessageQueues.Add(intendedAddress, new Queue<MSAPI>());

                    //Notify other sensor there are messages to be sent
                    if (OutboundMessageQueues[intendedAddress].Count == 0)
                    {
                        // The queued notification is sent only when the queue goes from empty to
                        // non-empty. C# lock is re-entrant, so this nested send on the same thread
                        // does not block.
                        SendFormatedMessageToUSB(USBCommands.MessageQueuedNotfication(intendedAddress));
                    }

                    OutboundMessageQueues[intendedAddress].Enqueue(msg);
                }

                // Frames with option bit value 2 are also sent immediately while staying queued
                // until acknowledged.
                if ((msg.Options & 2) == 2)
                    USB.SendMessageToUSB(msg);

            }
        }

        /// <summary>
        /// Handles every frame the USB raises: queue delivery, storage for upload, logging, urgent
        /// heartbeats and status forwarding.
        /// </summary>
        protected virtual void USB_MessageFromUSB(object sender, BinaryMessageEventArgs e)
        {
            bool doWeHaveQueueToSend = false;
            bool boothadAck = false;
            bool aSendNewFromQueueRequired = false;

            MSAPI msapi = new MSAPI(e.Message);
           
            // A frame whose computed CRC differs from its stored CRC is dropped without logging.
            if (msapi.CalcFrameCRC() != msapi.FrameCRC)
                return;
            long mySource = msapi.ExtractCMDAddress();

            if ( msapi.isQueuedNotificationResponse())
            {
                //Don't process any notifications we send out.
            }
            else if (mySource != 0 && msapi.isUndelivered())
            {

                // An undelivered report from a node renews that node's queued notification so
                // delivery is tried again.
                SendFormatedMessageToUSB(USBCommands.MessageQueuedNotfication(mySource));

            }
            else if (mySource != 0)
            {
                // Any other frame from a node advances its queue: the head is resent until an
                // acknowledging frame arrives.
                lock (OutboundMessageQueues)
                {
                    if ((OutboundMessageQueues.ContainsKey(mySource)) && (OutboundMessageQueues[mySource].Count != 0))
                    {
                        doWeHaveQueueToSend = true;
                        MSAPI response = OutboundMessageQueues[mySource].Peek();
                        // On acknowledgement the head is dequeued and the next frame is sent; when
                        // the queue empties, the node's notification is cleared.
                        if (msapi.isAck2Command(response))
                        {
                            boothadAck = true;
                            OutboundMessageQueues[mySource].Dequeue();
                            if (OutboundMessageQueues[mySource].Count != 0)
                            {
                                aSendNewFromQueueRequired = true;
                                response = OutboundMessageQueues[mySource].Peek();
                                USB.SendMessageToUSB(response);
                            }
                            else {
                                SendFormatedMessageToUSB(USBCommands.ClearMessageQueuedNotfication(mySource));
                            }
                        }
                        else {
                            USB.SendMessageToUSB(response);
                        }
                    }
                    else if (msapi.IsSensorWaiting)
                    {
                        // A node that reports it is waiting while nothing is queued for it gets
                        // its notification cleared.
                        SendFormatedMessageToUSB(USBCommands.ClearMessageQueuedNotfication(mySource));
                    }
                }
            }
           
            // Frames are stored only while a gateway ID is known. Command 35 frames from address 0
            // are never stored, and no frame from address 0 is stored unless the state is Active.
            bool StoreMessage = true;
            if (USB.GatewayID > 0)
            {
                //Dont' log messages that are destined for the specific gateway
                if (mySource == 0)
                {
                    //mySource is set to the gateway, so filter out commands that are to me
                    if (msapi.Command == 35)
                        StoreMessage = false;
                    if (msapi.Command == 37 && msapi.frame[10] > 1)
                        StoreMessage = false;
                    if (this.Status != USB_State.Active)
                        StoreMessage = false;
                }
                if (StoreMessage)
                {
                    DateTime storageTime = DateTime.UtcNow;
                    // Command 86 frames carry their own time as seconds since 2010-01-01 at
                    // CommandIndex + 5; every other frame uses the current UTC time.
                    if (msapi.Command == 86)
                        storageTime = new DateTime(2010, 1, 1, 0, 0, 0).AddSeconds(Convert.ToDouble(BitConverter.ToUInt32(msapi.frame, msapi.CommandIndex + 5)));
                    StoredMessage.Store(storageTime, msapi.frame, USB.GatewayID);
                }
            }

            // Every frame that passed the CRC check is logged at Information level, so it appears
            // only with verboseLogging.
            Log(string.Format("{0:G}: {1}", DateTime.Now, msapi.ToString()), EventLogEntryType.Information, GatewayServiceEvent.Message_From_USB);
           
            // && binds tighter than ||, so this means stored and (urgent with ObserveAware on, or
            // heartbeat interval of a day or more). A Heartbeat of 1440 gives 86,400,000 ms, so
            // every stored frame triggers a heartbeat.
            if (StoreMessage && (ObserveAware && msapi.isUrgent() || this.Timer_Heartbeat.Interval >= TimeSpan.FromDays(1).TotalMilliseconds))
               {
                   //attempt back to back heartbeats via a separate thread

                   Thread thr = null;
                   if (thr == null)
                       thr = new Thread(() =>
                       {
                           //If we can aquire the lock...
                           if (System.Threading.Monitor.TryEnter(urgentlock))
                           {
                               //Wait a second before sending.  this allows sensor time to go into receive mode
                               Thread.Sleep(1000);
                               //Exit the lock
                               System.Threading.Monitor.Exit(urgentlock);
                               // Called after the lock is released. A thread that fails TryEnter
                               // does nothing, so frames within the one-second window share this
                               // heartbeat.
                               Heartbeat_Tick(this, null);
                           }
                           
                       });
                   thr.Start();
                   
               }
            //Handle Certain Commands

            byte[] buffer = HandleReceivedMessage(msapi);
            // Only commands that produce a status buffer are forwarded, and only while a listener
            // exists.
            if (buffer != null && StatusListener != null)
            {
                StatusListener.SendData(buffer);
            }
        }
        /// <summary>
        /// Decodes selected commands into listener buffers and updates gateway state from command
        /// 35; other commands and any decoding exception return null.
        /// </summary>
        public byte[] HandleReceivedMessage(MSAPI msapi)
        {

            byte[] buffer = null;

            switch (msapi.Command)
            {
                case 35:
                    try
                    {
                        // The low nibble of the byte at CommandIndex + 10 selects a network
                        // re-form: 0x21 gives 1 and triggers ForceNewNetwork.
                        if ((msapi.frame[msapi.CommandIndex + 10] & 0x0F) == 1)
                        {
                            ForceNewNetwork();
                            break;
                        }
                        else if (USB.Status == USB_State.Forming_Network)
                        {
                            // Any other command 35 frame while forming ends forming by requesting
                            // a sensor-list load.
                            USB.SetStatus(USB_State.Load_Sensor_List);
                            break;
                        }
                        long prevGatewayID = USB.GatewayID;
                        int prevChannel = USB.Channel;
                        int prevSecurityID = USB.SecurityID;
                        int prevDeviceCount = USB.DeviceCount;
                        USB_State prevStatus = USB.Status;

                        // Gateway ID, device count, channel and security ID are read from fixed
                        // offsets after the command byte.
                        USB.GatewayID = BitConverter.ToUInt32(msapi.frame, msapi.CommandIndex + 1);
                        USB.Channel = msapi.frame[msapi.CommandIndex + 7];
                        USB.SecurityID = msapi.frame[msapi.CommandIndex + 8];
                        USB.DeviceCount = BitConverter.ToUInt16(msapi.frame, msapi.CommandIndex + 5);
                        var netActive = Convert.ToInt32(msapi.frame[msapi.CommandIndex + 9]);
                        // 1 means Active and 0 means Idle; any other value means Present, which
                        // sends the connection timer back to checking the network.
                        if (netActive == 1)
                            USB.SetStatus(USB_State.Active);
                        else if (netActive == 0)
                            USB.SetStatus(USB_State.Idle);
                        else
                            USB.SetStatus(USB_State.Present);

                        // A status buffer is built only when at least one field or the state
                        // changed, so the listener does not receive repeated identical updates.
                        if (prevGatewayID != USB.GatewayID || prevChannel != USB.Channel || prevSecurityID != USB.SecurityID
                            || prevDeviceCount != USB.DeviceCount || prevStatus != USB.Status)
                        {
                            buffer = GatewayMessage.BuildNetworkStatus(USB.GatewayID, USB.Channel, netActive == 1, USB.DeviceCount);
                        }




                        // Read through the GatewayID property, which returns the USB value just
                        // assigned.
                        if (GatewayID <= 0)
                            Log("Invalid gatewayID received from USB: " + USB.GatewayID, EventLogEntryType.Warning, GatewayServiceEvent.Message_From_USB);
                    }
                    catch (Exception e)
                    {
                        Log("Network Status Message Error: " + e.Message, EventLogEntryType.Error, GatewayServiceEvent.Message_From_USB);
                    }



                    break;
                case 37:
                    try
                    {
                        // A byte of 0 at CommandIndex + 7 reports a join as true and 1 as false;
                        // any other value produces no buffer.
                        if (msapi.frame[msapi.CommandIndex + 7] == 0)
                        {
                            buffer = WirelessSensorGatewayAPI.GatewayMessage.BuildSensorJoined(Convert.ToInt64(BitConverter.ToUInt32(msapi.frame, msapi.CommandIndex + 1)), true);
                        }
                        else if (msapi.frame[msapi.CommandIndex + 7] == 1)
                        {
                            buffer = WirelessSensorGatewayAPI.GatewayMessage.BuildSensorJoined(Convert.ToInt64(BitConverter.ToUInt32(msapi.frame, msapi.CommandIndex + 1)), false);
                        }
                    }
                    catch (Exception) { }
                    break;
                case 113:
                    try
                    {
                        byte[] buff = new byte[16];
                        if (msapi.frame[msapi.CommandIndex + 6] == 0)
                        {
                            // NetworkID changes only when the byte at CommandIndex + 6 is 0 and
                            // the one at CommandIndex + 5 is 20; it is read from CommandIndex +
                            // 11.
                            if (msapi.frame[msapi.CommandIndex + 5] == 20)//Sensor was added to the network
                                NetworkID = BitConverter.ToUInt32(msapi.frame, msapi.CommandIndex + 7 + 4);
                            Array.Copy(msapi.frame, msapi.CommandIndex + 7, buff, 0, 16);
                        }

                    }
                    catch (Exception) { }
                    break;
                case 115:
                    try
                    {
                        // The result flag is true when the byte at CommandIndex + 6 is 0.
                        buffer = GatewayMessage.BuildSensorConfigUpdated(Convert.ToInt64(BitConverter.ToUInt32(msapi.frame, msapi.CommandIndex + 1)), msapi.frame[msapi.CommandIndex + 6] == 0);
                    }
                    catch (Exception) { }
                    break;
                case 117:
                    //one-shot ack
                    try
                    {
                        // The byte at CommandIndex + 5 is passed as an int, and success again
                        // means a 0 byte at CommandIndex + 6.
                        buffer = GatewayMessage.BuildSensorCommandResponse(Convert.ToInt64(BitConverter.ToUInt32(msapi.frame, msapi.CommandIndex + 1)), Convert.ToInt32(msapi.frame[msapi.CommandIndex + 5].ToString()), msapi.frame[msapi.CommandIndex + 6] == 0);
                    }
                    catch (Exception) { }
                    break;
                case 85:
                    try
                    {

                        long sensorID = BitConverter.ToUInt32(msapi.frame, msapi.CommandIndex + 1);
                        int BinNumber = Convert.ToInt32(msapi.frame[msapi.CommandIndex + 10]);
                        
                        // Data follows ten header bytes: a DataLength of 14 copies 4 bytes from
                        // CommandIndex + 11, time-stamped now in UTC.
                        byte[] data = new byte[msapi.DataLength - 10];
                        Array.Copy(msapi.frame, msapi.CommandIndex + 11, data, 0, data.Length);

                        buffer = GatewayMessage.BuildDataMessage(sensorID, DateTime.UtcNow, BinNumber, data);
                    }
                    catch (Exception) { }
                    break;
                case 86:
                    try
                    {

                        long sensorID = BitConverter.ToUInt32(msapi.frame, msapi.CommandIndex + 1);
                        // Uses the frame's own timestamp, as storage does; the data starts after
                        // 14 header bytes.
                        var dataTime = new DateTime(2010, 1, 1, 0, 0, 0).AddSeconds(Convert.ToDouble(BitConverter.ToUInt32(msapi.frame, msapi.CommandIndex + 5)));
                        int BinNumber = Convert.ToInt32(msapi.frame[msapi.CommandIndex + 14]);

                        byte[] data = new byte[msapi.DataLength - 14];
                        Array.Copy(msapi.frame, msapi.CommandIndex + 15, data, 0, data.Length);

                        buffer = GatewayMessage.BuildDataMessage(sensorID, dataTime, BinNumber, data);
                    }
                    catch (Exception) { }
                    break;
                // These commands are recognised but yield no buffer.
                case 36:
                    break;
                case 114: 
                    break;
                case 116: 
                    break;
            }
            return buffer;
        }

        #endregion
        /// <summary>
        /// Lets callers run a heartbeat on demand; it follows the same locking and Enabled checks
        /// as the timer.
        /// </summary>
        public void SendData()
        {
            Heartbeat_Tick(this, new EventArgs());

        }


        /// <summary>
        /// Clears sensors and forms a new network with the configured channel mask and network ID,
        /// then schedules reactivation.
        /// </summary>
        public void ForceNewNetwork()
        {
            USB.SetStatus(USB_State.Forming_Network);
            SensorIDList.Clear();
            SendFormatedMessageToUSB(USBCommands.SetUSBIdleCommand());
            Log("Network Forming... (This will take around 30 seconds)", EventLogEntryType.Warning, GatewayServiceEvent.USB_Event);
            // An empty ChannelMask allows every channel; "FFFF" is parsed as hex to 0x0000FFFF.
            uint channelMask = 0xFFFFFFFF;
            if (!String.IsNullOrEmpty(LocalConfiguration.FindValue("ChannelMask")))
                channelMask = uint.Parse(LocalConfiguration.FindValue("ChannelMask"), System.Globalization.NumberStyles.HexNumber);
            // NetworkID must fit in one byte; values above 255 make Convert.ToByte throw.
            byte netID = 0;
            if (!String.IsNullOrEmpty(LocalConfiguration.FindValue("NetworkID")))
                netID = Convert.ToByte(LocalConfiguration.FindValue("NetworkID"));
            SendFormatedMessageToUSB(USBCommands.FormNetworkCommand(channelMask, netID));
            // The background thread reactivates the USB after 45 seconds and does not keep the
            // process alive on shutdown.
            new Thread(() =>
            {
                Thread.Sleep(45 * 1000);
                SendFormatedMessageToUSB(USBCommands.SetUSBActiveCommand());
            })
            {
                IsBackground = true,
            }.Start();
        }
        /// <summary>
        /// An empty host or a port of -1 restores defaults. Either way the change flag is set, so
        /// the page is pushed after the next complete down-message exchange.
        /// </summary>
        public void SetServerLocation(string host, int port)
        {
            if(String.IsNullOrEmpty(host)) LocalConfiguration.SetDefault("HostAddress");
            else LocalConfiguration.SetValue("HostAddress", host);
            if (port == -1) LocalConfiguration.SetDefault("HostPort");
            else LocalConfiguration.SetValue("HostPort", port.ToString());
            LocalConfiguration.SetValue("ConfigsUpdatedLocaly", "true");
        }
        public void SetGatewayHeartbeat(double heartbeat)
        {
            // Values outside 0–720 minutes restore the default; the new interval applies
            // immediately, with 0 treated as 1440 minutes.
            if (heartbeat < 0 || heartbeat > 720) LocalConfiguration.SetDefault("Heartbeat");
            else LocalConfiguration.SetValue("Heartbeat", heartbeat.ToString());
            LocalConfiguration.SetValue("ConfigsUpdatedLocaly", "true");
            double interval = Convert.ToDouble(LocalConfiguration.FindValue("Heartbeat"));
            if (interval <= 0) interval = 1440;
            Timer_Heartbeat.Interval = (interval * 60 * 1000);
        }

        /// <summary>
        /// Restores all seven server-synchronised keys and flags them for upload to the server.
        /// </summary>
        public void ResetDefaults()
        {
            LocalConfiguration.SetDefault("HostAddress");
            LocalConfiguration.SetDefault("HostPort");
            LocalConfiguration.SetDefault("Heartbeat");
            LocalConfiguration.SetDefault("NewSensorCheck");
            LocalConfiguration.SetDefault("ChannelMask");
            LocalConfiguration.SetDefault("ObserveAware");
            LocalConfiguration.SetDefault("NetworkID");
            LocalConfiguration.SetValue("ConfigsUpdatedLocaly", "true");
        }

        #endregion
        #region Service Helper Functions

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container only on explicit disposal, then lets ServiceBase
            // release its own resources.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        /// <summary>
        /// Creates the component container and sets ServiceName again to the same constant.
        /// </summary>
        private void InitializeComponent()
        {
            //
            // WirelessSensorGateway
            //
            this.components = new System.ComponentModel.Container();

            this.ServiceName = WindowsServiceName;

        }
    }
}
