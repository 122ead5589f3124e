/*
 * Drives a USB radio device over WinUSB and exchanges framed messages with it. Connect opens the
 * device found by its interface GUID, starts a chain of asynchronous interrupt reads, and then
 * probes for a working link: first with the 1.0 command set, then the 2.0 API, then a bootloader
 * sequence. The result is recorded in GlobalAPN.VersionEnumerator, which most public methods
 * branch on. Each received frame is parsed into an MSP or MSAPI object on its own thread, and this
 * class's handlers are attached so its events are forwarded to subscribers. Messages for a remote
 * sensor id are held in a per-id queue and sent one at a time as that sensor's replies arrive, and
 * any failed USB transfer tears everything down through CloseDown.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Text;
using System.Management;
using Microsoft.Win32.SafeHandles;
using System.Security.Cryptography;
using System.Threading;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using System.IO.Ports;
using System.Diagnostics;
using System.Globalization;
using HaiTun;


namespace Belvador
{
    /// <summary>
    /// Holds the open handles and pipe ids for one device and the per-sensor outgoing queues.
    /// Device-wide state such as presence, active mode, protocol version and access point id lives
    /// in the static GlobalAPN, which both the constructor and CloseDown reset.
    /// </summary>
    public class RendaDex
    {
        /// <summary>
        /// Number of bytes requested from the IN pipe on each read started by StartReading.
        /// </summary>
        public const uint MAX_MNP_SIZE = 64;
        /// <summary>
        /// Standard Win32 values for the WM_DEVICECHANGE message and its device-arrival and
        /// remove-complete event codes.
        /// </summary>
        public const int WM_DEVICECHANGE = 0x0219;
        public const int DBT_DEVICEARRIVAL = 0x8000;
        public const int DBT_DEVICEREMOVECOMPLETE = 0x8004;
        /// <summary>
        /// Notification registration handle filled in by RegisterForDeviceNotifications and bound
        /// to _WindowHandle.
        /// </summary>
        public IntPtr hNotification;
        /// <summary>
        /// WinUSB interface handle from InitializeDevice; the read loop, MSP_Sender and MAPI_Sender
        /// all transfer through it.
        /// </summary>
        public IntPtr hWinUSB;
        /// <summary>
        /// File handle from GetDeviceHandle; CloseDown closes it together with hWinUSB.
        /// </summary>
        public SafeFileHandle hDevice;
        /// <summary>
        /// Pipe ids filled in by InitializeDevice: the IN pipe feeds StartReading and the OUT pipe
        /// feeds both senders.
        /// </summary>
        public byte pipeInID;
        public byte pipeOutID;
        public string devicePath;
        /// <summary>
        /// The delegate that started the pending read. Read calls EndInvoke on this same instance
        /// before StartReading replaces it, so one read follows another.
        /// </summary>
        public TransferIn _readCall;
        public IntPtr _WindowHandle;

        /// <summary>
        /// Only clears the fields and does not close anything. CloseDown calls it after the handles
        /// have already been released.
        /// </summary>
        public void ResetDefaults()
        {
            this.hNotification = System.IntPtr.Zero;
            this.hWinUSB = System.IntPtr.Zero;
            this.hDevice = null;
            this.pipeInID = 0;
            this.pipeOutID = 0;
            this.devicePath = String.Empty;
        }

        /// <summary>
        /// Outgoing 1.0 messages per sensor id. The head of each queue is the message awaiting
        /// acknowledgement. Every access locks the dictionary itself, because receive threads and
        /// senders touch it concurrently.
        /// </summary>
        public Dictionary<long, Queue<MSP>> WMSGDict = new Dictionary<long, Queue<MSP>>();
        /// <summary>
        /// The 2.0 counterpart of WMSGDict, holding MSAPI frames per sensor address under the same
        /// locking rule.
        /// </summary>
        public Dictionary<long, Queue<MSAPI>> WMSGDict_2 = new Dictionary<long, Queue<MSAPI>>();
        /// <summary>
        /// Interface GUID used both to find the device path and to register for its notifications.
        /// </summary>
        public Guid interfaceID = new Guid("b4e1bc17-7519-4ebc-b371-627a9221a420");
        /// <summary>
        /// Seeded from the current tick count through an unchecked int cast.
        /// </summary>
        public Random rnd = new Random((int)DateTime.Now.Ticks);

        /// <summary>
        /// Only stores the window handle and resets GlobalAPN. The device is opened later, in
        /// Connect.
        /// </summary>
        public RendaDex(IntPtr windowHandle)
        {
            this._WindowHandle = windowHandle;
            GlobalAPN.Reset();
        }

        /// <summary>
        /// Opens the device in stages: find the path, open a handle, register notifications,
        /// initialise WinUSB. Each failure after the path is found goes through CloseDown.
        /// </summary>
        private void Aquire()
        {
            this.devicePath = String.Empty;

            // No matching device: returns with present still false, so Connect skips starting
            // reads.
            if (!USBRadioWinAPI.FindDeviceFromGuid(interfaceID, ref this.devicePath))
                return;

            this.hDevice = null;
            // Here present is still false, so CloseDown only resets state and raises ClosingDown
            // without closing handles.
            if (!USBRadioWinAPI.GetDeviceHandle(this.devicePath, ref this.hDevice))
            {
                CloseDown();
                return;
            }

            // Set before registration and initialisation so that CloseDown, on either later
            // failure, takes its branch that closes the handles.
            GlobalAPN.present = true;

            if (!USBRadioWinAPI.RegisterForDeviceNotifications(this.devicePath, this._WindowHandle, interfaceID, ref this.hNotification))
            {
                CloseDown();
                return;
            }

            // Fills hWinUSB and both pipe ids, which every later transfer needs.
            if (!USBRadioWinAPI.InitializeDevice(this.hDevice, ref this.hWinUSB, ref this.pipeInID, ref this.pipeOutID))
                CloseDown();

            WriteInfoToLog(this, String.Format("{0} APN Attached", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss.fff: ")));
        }

        /// <summary>
        /// Runs after any failed read or write, so it can execute on a read-callback or message
        /// thread. Handles are closed only when the device was marked present. Global and local
        /// state are reset before ClosingDown is raised, so subscribers already see a detached
        /// device.
        /// </summary>
        public void CloseDown()
        {
            if (GlobalAPN.present)
            {
                USBRadioWinAPI.CloseDeviceHandle(ref this.hWinUSB, ref this.hDevice);
                // A parameterless Win32Exception takes its message from the last Win32 error code,
                // so this logs the error left by the most recent failed native call.
                WriteInfoToLog(this, String.Format("APN Detached Error: {1}", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss.fff: "), new System.ComponentModel.Win32Exception().Message));
            }

            GlobalAPN.Reset();
            ResetDefaults();
            OnClosingDown();
        }

        /// <summary>
        /// ClosingDown Event
        /// </summary>
        public event EventHandler ClosingDown;

        protected virtual void OnClosingDown()
        {
            if (ClosingDown != null)
                ClosingDown(this, new EventArgs());
        }

        /// <summary>
        /// Read from USB
        /// </summary>
        public void StartReading()
        {
            // Starts one InterruptTransferIn asynchronously through the delegate's BeginInvoke,
            // with Read as the completion callback. The bytesRead local here is not the result;
            // Read recovers the count through EndInvoke.
            uint bytesRead = 0;

            _readCall = new TransferIn(USBRadioWinAPI.InterruptTransferIn);
            AsyncCallback readCompleteCallback = new AsyncCallback(Read);
            _readCall.BeginInvoke(hWinUSB, pipeInID, MAX_MNP_SIZE, ref bytesRead, readCompleteCallback, null);
        }

        /// <summary>
        /// Completion callback for each read. A null buffer ends the read chain through CloseDown
        /// without starting another read. Otherwise the first byte picks the parser: 0xC5 builds an
        /// MSAPI for the 2.0 path, any other nonzero value builds an MSP for the 1.0 path, and 0 is
        /// dropped. Handling runs on a new thread so the next read starts without waiting for event
        /// subscribers.
        /// </summary>
        private void Read(IAsyncResult ar)
        {
            uint bytesReadCount = 0;
            byte[] mnp = _readCall.EndInvoke(ref bytesReadCount, ar);
            if (mnp == null)
            {
                CloseDown();
                return;
            }

            if (mnp[0] == 0xC5)
            {
                MSAPI msg = new MSAPI(mnp);
                Thread msgThread = new Thread(new ParameterizedThreadStart((message) =>
                {
                    this.OnDataArrived_V20(message as MSAPI);
                }));
                // A fixed en-US culture makes any culture-sensitive formatting or parsing inside
                // the handlers behave the same on every machine.
                msgThread.CurrentCulture = new CultureInfo("en-US");
                msgThread.Start(msg);
            }
            else if (mnp[0] != 0)
            {
                MSP msg = new MSP(mnp);
                Thread msgThread = new Thread(new ParameterizedThreadStart((message) =>
                {
                    this.OnDataArrived_V10(message as MSP);
                }));
                msgThread.CurrentCulture = new CultureInfo("en-US");
                msgThread.Start(msg);
            }

            // The next read is started only after a non-null buffer; after CloseDown the chain
            // stops.
            StartReading();
        }

        #region Raise Output Event
        /// <summary>
        /// OutputMessage Event
        /// </summary>
        public event EventHandler<StringEventArgs> OutputMessage;

        /// <summary>
        /// Each response string goes to the static LogInfo event and to OutputMessage subscribers.
        /// Empty strings returned by failed or skipped sends are forwarded as well.
        /// </summary>
        protected virtual void SendOutputMessage(string message)
        {
            RendaDex.WriteInfoToLog(this, message);
            if (OutputMessage != null)
                OutputMessage(this, new StringEventArgs(message));
        }
        #endregion

        #region Logging Helpers
        /// <summary>
        /// LogException Event
        /// </summary>
        public static event EventHandler<StringEventArgs> LogException;

        /// <summary>
        /// Static event, so its subscribers receive exceptions reported by every instance.
        /// </summary>
        public static void WriteExceptionToLog(object sender, Exception ex)
        {
            if (LogException != null)
                LogException(sender, new StringEventArgs(ex.ToString()));
        }

        /// <summary>
        /// LogInfo Event
        /// </summary>
        public static event EventHandler<StringEventArgs> LogInfo;

        /// <summary>
        /// Static like LogException: one subscription covers info lines from all instances,
        /// including Aquire and CloseDown.
        /// </summary>
        public static void WriteInfoToLog(object sender, String info)
        {
            if (LogInfo != null)
                LogInfo(sender, new StringEventArgs(info));
        }

        /// <summary>
        /// Writes to the Windows Application event log under source "Belvador", creating the source
        /// when it is missing; creating a source requires administrative rights. Any failure falls
        /// back to the console, and a console failure is swallowed, so this method does not throw.
        /// </summary>
        static void WriteExceptionToEventLog(Exception ex)
        {
            try
            {
                string sSource;
                string sLog;

                sSource = "Belvador";
                sLog = "Application";

                if (!System.Diagnostics.EventLog.SourceExists(sSource))
                    System.Diagnostics.EventLog.CreateEventSource(sSource, sLog);

                System.Diagnostics.EventLog.WriteEntry(sSource, ex.ToString());
            }
            catch
            {
                try
                {
                    Console.WriteLine(ex.ToString());
                }
                catch
                {
                }
            }
        }
        #endregion

        /// <summary>
        /// ParentMsg Event
        /// </summary>
        public event EventHandler<ParentMessageEventArgs> ParentMsg;

        /// <summary>
        /// ProcessData Event
        /// </summary>
        public event EventHandler<DataMessageEventArgs> ProcessData;

        /// <summary>
        /// WriteDataAck Event
        /// </summary>
        public event EventHandler<WriteConfigEventArgs> WriteDataAck;

        /// <summary>
        /// ReadDataAck Event
        /// </summary>
        public event EventHandler<ReadConfigEventArgs> ReadDataAck;

        /// <summary>
        /// ActionControlAck Event
        /// </summary>
        public event EventHandler<ActionCtrlEventArgs> ActionControlAck;

        /// <summary>
        /// NoNetworkFound Event
        /// </summary>
        public event EventHandler NoNetworkFound;

        protected virtual void OnParentMsg(object sender, ParentMessageEventArgs e)
        {
            if (ParentMsg != null)
                ParentMsg(sender, e);
        }

        protected virtual void OnProcessData(object sender, DataMessageEventArgs e)
        {
            if (ProcessData != null)
                ProcessData(sender, e);
        }

        protected virtual void OnWriteDataAck(object sender, WriteConfigEventArgs e)
        {
            if (WriteDataAck != null)
                WriteDataAck(sender, e);
        }

        /// <summary>
        /// Logs a fixed line before forwarding, so read acknowledgements show up in the info log
        /// even with no ReadDataAck subscriber.
        /// </summary>
        protected virtual void OnReadDataAck(object sender, ReadConfigEventArgs e)
        {
            WriteInfoToLog(this, "APN_ReadDataAck");
            if (ReadDataAck != null)
                ReadDataAck(sender, e);
        }

        protected virtual void OnActionControlAck(object sender, ActionCtrlEventArgs e)
        {
            WriteInfoToLog(this, "APN_ActionControlAck");
            if (ActionControlAck != null)
                ActionControlAck(sender, e);
        }

        /// <summary>
        /// Acts only on the first report: once GlobalAPN.NetworkForming is set, later reports
        /// return early until something clears it. It marks communication valid and forces version
        /// 2.0, and while forming is set Connect returns false instead of probing.
        /// </summary>
        protected virtual void OnNoNetworkFound(object sender, EventArgs e)
        {
            if (GlobalAPN.NetworkForming)
                return;

            GlobalAPN.NetworkForming = true;
            WriteInfoToLog(this, "No Network Found");

            GlobalAPN.APNCommValid = true;
            GlobalAPN.VersionEnumerator = "2.0";

            if (NoNetworkFound != null)
                NoNetworkFound(sender, e);
        }

        /// <summary>
        /// Clears only the queue set of the current version; any other version value clears
        /// nothing.
        /// </summary>
        public void ClearSensorBoundMessages()
        {
            if (GlobalAPN.VersionEnumerator == "1.0")
                ClearSensorBoundMessages_V10();
            else if (GlobalAPN.VersionEnumerator == "2.0")
                ClearSensorBoundMessages_V20();
        }

        /// <summary>
        /// Opens the device only if it is not already present, then starts reading and pauses 50 ms
        /// before probing. If the version is "1.0" and the 1.0 handshake works, the result is true.
        /// Otherwise the version becomes "2.0"; during network forming the result is false. Next
        /// come the 2.0 handshake and then the bootloader. If both fail, the version goes back to
        /// "1.0" so the next call tries 1.0 first. Example: with "1.0" and a device answering only
        /// 2.0, SetTime gets no ack in 100 ms, and Connect_V20 then succeeds.
        /// </summary>
        public Boolean Connect()
        {
            if (!GlobalAPN.present)
            {
                Aquire();

                if (GlobalAPN.present)
                {
                    StartReading();
                    Thread.Sleep(50);
                }
            }

            if (GlobalAPN.VersionEnumerator == "1.0" && Connect_V10())
                return true;
            else
            {
                // Must be set before Connect_V20 runs, because SetNetworkStatusListener and every
                // Send_ method return early unless the version is "2.0".
                GlobalAPN.VersionEnumerator = "2.0";

                if (GlobalAPN.NetworkForming)
                    return false;
                else if (Connect_V20())
                    return true;
                else
                {
                    if (Connect_Bootloader())
                        return true;
                    else
                    {
                        GlobalAPN.VersionEnumerator = "1.0";
                        return false;
                    }
                }
            }
        }

        /// <summary>
        /// Returns GlobalAPN.active as left by acknowledgements handled during the helpers' sleeps.
        /// That is RendaDex_ModeSetAck under 1.0 or RendaDex_NetworkStatus under 2.0; there is no
        /// further waiting.
        /// </summary>
        public Boolean SetIdle()
        {
            if (GlobalAPN.present)
            {
                if (GlobalAPN.VersionEnumerator == "1.0")
                    SetIdle_V10();
                else if (GlobalAPN.VersionEnumerator == "2.0")
                    SetIdle_V20();
            }

            return GlobalAPN.active;
        }

        /// <summary>
        /// Does nothing when the device is absent or already active, and returns the active flag
        /// either way.
        /// </summary>
        public Boolean SetActive()
        {
            if (GlobalAPN.present && !(GlobalAPN.active))
            {
                if (GlobalAPN.VersionEnumerator == "1.0")
                    SetActive_V10();
                else if (GlobalAPN.VersionEnumerator == "2.0")
                    SetActive_V20();
            }

            return GlobalAPN.active;
        }

        /// <summary>
        /// Same guard as SetActive: a device that is already active is not switched to factory
        /// mode.
        /// </summary>
        public Boolean SetFactory()
        {
            if (GlobalAPN.present && !(GlobalAPN.active))
            {
                if (GlobalAPN.VersionEnumerator == "1.0")
                    SetFactory_V10();
                else if (GlobalAPN.VersionEnumerator == "2.0")
                    SetFactory_V20();
            }

            return GlobalAPN.active;
        }

        /// <summary>
        /// firmwareVersion is only used on the 2.0 path, where it chooses which sectors to read.
        /// </summary>
        public void RetrieveAllDeviceData(Int64 id, UInt16 nd, String firmwareVersion)
        {
            if (GlobalAPN.VersionEnumerator == "1.0")
                RetrieveAllDeviceData_V10(id, nd);
            else if (GlobalAPN.VersionEnumerator == "2.0")
                RetrieveAllDeviceData_V20(id, nd, firmwareVersion);
        }

        /// <summary>
        /// Builds a SET_ACTION_CTRL frame: byte 0 is the request code, bytes 1–4 the id, byte 5
        /// cmd, then the payload. Example on a little-endian machine: id 0x01020304, cmd 3, no
        /// payload gives six bytes [code, 04, 03, 02, 01, 03]. The frame goes through the 2.0
        /// sender, and sectors 28 and 29 are then requested back; those reads go out only under
        /// version "2.0".
        /// </summary>
        public void SendActionControlCommand_TESTING(Int64 id, byte cmd, byte[] payload)
        {
            int size = 6;

            if (payload != null)
                size += payload.Length;

            byte[] msg = new byte[size];

            msg[0] = (byte)MsgReq.SET_ACTION_CTRL;

            // Only the low four bytes of the 64-bit id are copied, so higher bytes are dropped.
            Array.Copy(BitConverter.GetBytes(id), 0, msg, 1, 4);

            msg[5] = cmd;

            if (payload != null)
                Array.Copy(payload, 0, msg, 6, payload.Length);

            SendGenericAPI(msg);

            Send_ReadDataSector(id, 28);
            Send_ReadDataSector(id, 29);
        }

        #region V1.0 MNP Methods

        /// <summary>
        /// An MDF frame first triggers a waiting notice for that sensor. If that sensor has queued
        /// messages, the head is resent when the frame is spurious or does not acknowledge it. An
        /// acknowledgement dequeues the head and sends the next one; when the queue is empty, it
        /// sends a direct MNP with nodedesc 0xFF and two zero bytes. The message is then processed
        /// with this instance's handlers attached.
        /// </summary>
        protected virtual void OnDataArrived_V10(MSP message)
        {
            if (message.isMDFMessage())
                SendWaitingMessage_V10(message.msgID);

            // each frame is handled on its own thread: the queues are taken one thread at a time
            lock (WMSGDict)
            {
                if (WMSGDict.ContainsKey(message.msgID))
                {
                    if (WMSGDict[message.msgID].Count != 0)
                    {
                        MSP msg = WMSGDict[message.msgID].Peek();

                        if (message.isSpuriousMessage())
                            SendOutputMessage(MSP_Sender(msg));
                        else if (message.isAck2Command(msg))
                        {
                            WMSGDict[message.msgID].Dequeue();
                            if (WMSGDict[message.msgID].Count != 0)
                            {
                                msg = WMSGDict[message.msgID].Peek();
                                SendOutputMessage(MSP_Sender(msg));
                            }
                            else
                            {
                                byte[] data = new byte[] { 0x00, 0x00 };
                                SendOutputMessage(MNP_Sender(message.msgID, 0xFF, data));
                            }
                        }
                        else
                            SendOutputMessage(MSP_Sender(msg));
                    }
                }
            }

            // Handlers stay attached only while MSP_RX_SHandler runs, so the short-lived message
            // keeps no reference to this instance. Removing with new delegate instances works
            // because delegates compare equal by target and method.
            message.ProcessData += new EventHandler<DataMessageEventArgs>(OnProcessData);
            message.WriteDataAck += new EventHandler<WriteConfigEventArgs>(OnWriteDataAck);
            message.ReadDataAck += new EventHandler<ReadConfigEventArgs>(OnReadDataAck);
            message.TimeSetAck += new EventHandler<SensorIDEventArgs>(OnTimeSetAck);
            message.ModeSetAck += new EventHandler<ModeSetEventArgs>(OnModeSetAck);
            message.ACTLAck += new EventHandler<ActionCtrlEventArgs>(OnActionControlAck);

            string response = message.MSP_RX_SHandler();

            message.ProcessData -= new EventHandler<DataMessageEventArgs>(OnProcessData);
            message.WriteDataAck -= new EventHandler<WriteConfigEventArgs>(OnWriteDataAck);
            message.ReadDataAck -= new EventHandler<ReadConfigEventArgs>(OnReadDataAck);
            message.TimeSetAck -= new EventHandler<SensorIDEventArgs>(OnTimeSetAck);
            message.ModeSetAck -= new EventHandler<ModeSetEventArgs>(OnModeSetAck);
            message.ACTLAck -= new EventHandler<ActionCtrlEventArgs>(OnActionControlAck);

            SendOutputMessage(response);
        }

        /// <summary>
        /// TimeSetAck Event
        /// </summary>
        private event EventHandler<SensorIDEventArgs> TimeSetAck;

        /// <summary>
        /// ModeSetAck Event
        /// </summary>
        private event EventHandler<ModeSetEventArgs> ModeSetAck;

        /// <summary>
        /// A time-set acknowledgement is what proves a working 1.0 link. It validates communication
        /// and fixes the version at "1.0" before internal subscribers run.
        /// </summary>
        protected virtual void OnTimeSetAck(object sender, SensorIDEventArgs e)
        {
            WriteInfoToLog(this, "APNCommValid = true");
            GlobalAPN.APNCommValid = true;
            GlobalAPN.VersionEnumerator = "1.0";

            WriteInfoToLog(this, "APN_TimeSetAck");

            if (TimeSetAck != null)
                TimeSetAck(sender, e);
        }
        protected virtual void OnModeSetAck(object sender, ModeSetEventArgs e)
        {
            WriteInfoToLog(this, "APN_ModeSetAck");

            if (ModeSetAck != null)
                ModeSetAck(sender, e);
        }

        private void ClearSensorBoundMessages_V10()
        {
            lock (WMSGDict)
                this.WMSGDict.Clear();
        }

        /// <summary>
        /// Messages for the access point's own id (GlobalAPN.SID) are sent at once. Any other id is
        /// queued, and the message itself is transmitted later by OnDataArrived_V10 when that
        /// sensor sends a frame. Returns either the transmit text or a queued marker; for example,
        /// id 42 gives "QD[42] APN: Message Queued".
        /// </summary>
        public String MNP_SmartSender(Int64 id, UInt16 nodedesc, byte[] mnp)
        {
            if (id == GlobalAPN.SID)
            {
                // SID
                MSP msg = new MSP((byte)0xA1, id, nodedesc, mnp);
                return MSP_Sender(msg);
            }

            lock (WMSGDict)
            {
                if (!WMSGDict.ContainsKey(id))
                    WMSGDict.Add(id, new Queue<MSP>());

                // The waiting notice is sent, and the message enqueued, while the lock is held. A
                // reply processed on another thread must take the same lock, so it cannot look at
                // the queue before the message is in it.
                if (WMSGDict[id].Count == 0)
                    SendWaitingMessage_V10(id);

                MSP m = new MSP((byte)0xA1, id, nodedesc, mnp);
                WMSGDict[id].Enqueue(m);
            }
            String qD = "QD[" + id.ToString() + "] APN: Message Queued";
            return qD;
        }

        /// <summary>
        /// Bypasses the per-sensor queue and transmits immediately, whatever the id.
        /// </summary>
        public String MNP_Sender(Int64 id, UInt16 nodedesc, byte[] mnp)
        {
            MSP msg = new MSP((byte)0xA1, id, nodedesc, mnp);
            return MSP_Sender(msg);
        }

        /// <summary>
        /// Returns an empty string when the device is absent or the write fails; a failed write
        /// also calls CloseDown. The byte count written is the value of byte 1 plus 2, so msp[1] =
        /// 6 writes 8 bytes.
        /// </summary>
        public String MSP_Sender(MSP msg)
        {
            if (!GlobalAPN.present)
                return String.Empty;

            if (!USBRadioWinAPI.InterruptTransferOut(this.hWinUSB, this.pipeOutID, msg.msp, (uint)(msg.msp[1] + 2)))
            {
                CloseDown();
                return String.Empty;
            }

            return msg.MSP_TX_SHandler();
        }

        public void SendGenericMNP(Int64 id, UInt16 nd, byte[] mnp)
        {
            // Queues or sends through MNP_SmartSender and publishes the result text.
            SendOutputMessage(MNP_SmartSender(id, nd, mnp));
        }

        /// <summary>
        /// One-shot: it unsubscribes itself first, then answers the time acknowledgement by sending
        /// SENSOR_ACTIVE_MODE with argument 10 to the access point.
        /// </summary>
        private void RendaDex_TimeSetAck(Object sender, SensorIDEventArgs e)
        {
            TimeSetAck -= RendaDex_TimeSetAck;

            byte[] mnp = new byte[] {
                (byte)MsgReq.SENSOR_ACTIVE_MODE,
                (byte)10
            };

            SendOutputMessage(MNP_SmartSender(GlobalAPN.SID, 0, mnp));
        }

        /// <summary>
        /// Mode 0 clears active and mode 1 sets it; any other mode, such as 2 from SetFactory,
        /// leaves it unchanged. This handler stays subscribed after a successful Connect_V10, so
        /// later mode acks keep GlobalAPN.active in step.
        /// </summary>
        private void RendaDex_ModeSetAck(Object sender, ModeSetEventArgs e)
        {
            if (e.Mode == 0)
                GlobalAPN.active = false;

            if (e.Mode == 1)
                GlobalAPN.active = true;
        }

        /// <summary>
        /// Encodes the UTC time of day on a 12-hour clock: byte 1 is 1 from noon onward, and bytes
        /// 2–3 hold the seconds into that half-day. Example: 14:30:15 gives 52215 s, which modulo
        /// 43200 is 9015, with flag 1.
        /// </summary>
        public void SetTime()
        {
            byte[] mnp = new byte[4];

            UInt16 timeStamp = (UInt16)((DateTime.UtcNow.Hour * 3600 + DateTime.UtcNow.Minute * 60 + DateTime.UtcNow.Second) % 43200);

            mnp[0] = (byte)MsgReq.SET_TIME;
            mnp[1] = (byte)(DateTime.UtcNow.Hour >= 12 ? 1 : 0);
            Array.Copy(BitConverter.GetBytes(timeStamp), 0, mnp, 2, 2);

            SendOutputMessage(MNP_SmartSender(GlobalAPN.SID, 0, mnp));
        }

        /// <summary>
        /// Only the low byte of mode is sent; on little-endian machines 258 becomes 2. Going to
        /// mode 0 also empties the pending queues, after the command has been sent.
        /// </summary>
        public void SetMode(int mode)
        {
            byte[] mnp = new byte[]{
                (byte)MsgReq.SET_MODE,
                BitConverter.GetBytes(mode)[0]
            };

            SendOutputMessage(MNP_SmartSender(GlobalAPN.SID, 0, mnp));

            if (mode == 0)
                ClearSensorBoundMessages();
        }

        /// <summary>
        /// Returns true without any traffic once communication is already valid. Otherwise it hooks
        /// the mode handler and the one-shot time handler, sends SetTime and waits 100 ms.
        /// OnTimeSetAck, run on a receive thread, must set APNCommValid within that window. If it
        /// does not, both handlers are removed and the result is false.
        /// </summary>
        private Boolean Connect_V10()
        {
            if (!GlobalAPN.APNCommValid)
            {
                if (GlobalAPN.present)
                {
                    ModeSetAck += RendaDex_ModeSetAck;
                    TimeSetAck += RendaDex_TimeSetAck;

                    GlobalAPN.APNCommValid = false;

                    SetTime();
                    Thread.Sleep(100);

                    if (GlobalAPN.APNCommValid)
                        return true;
                    else
                    {
                        ModeSetAck -= RendaDex_ModeSetAck;
                        TimeSetAck -= RendaDex_TimeSetAck;
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The one-second sleep gives the mode acknowledgement time to update GlobalAPN.active
        /// before SetIdle returns it.
        /// </summary>
        private void SetIdle_V10()
        {
            SetMode(0);
            Thread.Sleep(1000);
        }

        /// <summary>
        /// Passes through mode 0 before mode 1, with 100 ms between the two sends.
        /// </summary>
        private void SetActive_V10()
        {
            SetMode(0);
            Thread.Sleep(100);
            SetMode(1);
            Thread.Sleep(1000);
        }

        /// <summary>
        /// Same sequence as SetActive_V10 but ends in mode 2, which RendaDex_ModeSetAck does not
        /// map to active or inactive.
        /// </summary>
        private void SetFactory_V10()
        {
            SetMode(0);
            Thread.Sleep(100);
            SetMode(2);
            Thread.Sleep(1000);
        }

        /// <summary>
        /// Tells the access point that a message is waiting for the sensor: SET_MDF, flag 1, then
        /// the low four bytes of the sensor id. It is addressed to GlobalAPN.SID and goes out
        /// through MSP_Sender directly, not through a queue.
        /// </summary>
        private void SendWaitingMessage_V10(Int64 id)
        {
            byte[] mnp = new byte[6];
            mnp[0] = (byte)MsgReq.SET_MDF;
            mnp[1] = 0x01;

            Array.Copy(BitConverter.GetBytes(id), 0, mnp, 2, 4);

            MSP msg = new MSP((byte)0xA1, GlobalAPN.SID, 0, mnp);
            SendOutputMessage(MSP_Sender(msg));
        }

        /// <summary>
        /// Requests config indexes 0, 1, 2, 3, 10, 12 and 14 (seven requests). Each request goes
        /// through MNP_SmartSender, so it is queued for a remote sensor.
        /// </summary>
        private void RetrieveAllDeviceData_V10(Int64 id, UInt16 nd)
        {
            byte[] mnp = new byte[]{
                (byte)MsgReq.SENSOR_CONFIG,
                0
            };

            for (int i = 0; i < 0x0F; i++)
            {
                if (i == 4 || i == 5 || i == 6 || i == 7 || i == 8 || i == 9 || i == 11 || i == 13 || i == 15)
                    continue;

                mnp[1] = (byte)i;

                SendOutputMessage(MNP_SmartSender(id, nd, mnp));
            }
        }

        /// <summary>
        /// Sends F_DATA with bytes 03 00 00 through the per-sensor queue.
        /// </summary>
        private void SendActionControlCommand_V10(Int64 id, UInt16 nd)
        {
            byte[] mnp = new byte[]{
                (byte)MsgReq.F_DATA,
                (byte)0x03,
                (byte)0x00,
                (byte)0x00
            };

            SendGenericMNP(id, nd, mnp);
        }
        #endregion //V1.0 MNP Methods

        #region V2.0 API Methods

        /// <summary>
        /// Lets outside code feed an already-built MSAPI into the same threaded handling path that
        /// Read uses.
        /// </summary>
        public void Call_OnDataArrivedV20(MSAPI msg)
        {
            Thread msgThread = new Thread(new ParameterizedThreadStart((message) =>
            {
                this.OnDataArrived_V20(message as MSAPI);
            }));
            msgThread.CurrentCulture = System.Globalization.CultureInfo.GetCultureInfo("en-US");
            msgThread.Start(msg);
        }

        /// <summary>
        /// Frames whose CRC does not match are dropped before any queue change or event. Only a
        /// nonzero id gets queue handling. Undelivered frames re-announce a waiting message. An
        /// acknowledgement of the head dequeues it and sends the next, or announces "nothing
        /// waiting" once the queue is empty. A non-ack resends the head. A waiting sensor with no
        /// queue is told nothing is pending.
        /// </summary>
        protected virtual void OnDataArrived_V20(MSAPI msg)
        {
            if (msg.CalcFrameCRC() != msg.FrameCRC)
                return;

            Int64 id = msg.ExtractCMDAddress();

            // No queue action for these frames; they still pass through RX_SHandler below.
            if (msg.isQueuedNotificationResponse())
            {
            }
            else if (id != 0 && msg.isUndelivered())
            {
                Send_MessageQueuedNotfication(id, true);
            }
            else if (id != 0)
            {
                // each frame is handled on its own thread: the queues are taken one thread at a time
                lock (WMSGDict_2)
                {
                    if (WMSGDict_2.ContainsKey(id) && WMSGDict_2[id].Count != 0)
                    {
                        MSAPI temp_msg = WMSGDict_2[id].Peek();
                        if (msg.isAck2Command(temp_msg))
                        {
                            WMSGDict_2[id].Dequeue();
                            if (WMSGDict_2[id].Count != 0)
                            {
                                temp_msg = WMSGDict_2[id].Peek();
                                SendOutputMessage(MAPI_Sender(temp_msg));
                            }
                            else
                            {
                                Send_MessageQueuedNotfication(id, false);
                            }
                        }
                        else
                            SendOutputMessage(MAPI_Sender(temp_msg));
                    }
                    else if (msg.IsSensorWaiting)
                    {
                        // The sensor reports that it is waiting, but nothing is queued for it, so
                        // it is told no message is pending.
                        Send_MessageQueuedNotfication(id, false);
                    }
                }
            }

            msg.ParentMsg += new EventHandler<ParentMessageEventArgs>(OnParentMsg);
            msg.ProcessData += new EventHandler<DataMessageEventArgs>(OnProcessData);
            msg.WriteDataAck += new EventHandler<WriteConfigEventArgs>(OnWriteDataAck);
            msg.ReadDataAck += new EventHandler<ReadConfigEventArgs>(OnReadDataAck);
            msg.ACTLAck += new EventHandler<ActionCtrlEventArgs>(OnActionControlAck);
            msg.BLoaderAck += new EventHandler<BootloaderEventArgs>(OnBLoaderAck);
            msg.NetworkStatus += new EventHandler<NetworkStatusEventArgs>(OnNetworkStatus);
            msg.SensorStatus += new EventHandler<SensorStatusEventArgs>(OnSensorStatus);
            msg.NoNetworkFound += new EventHandler<EventArgs>(OnNoNetworkFound);

            string response = msg.RX_SHandler();

            msg.ParentMsg -= new EventHandler<ParentMessageEventArgs>(OnParentMsg);
            msg.ProcessData -= new EventHandler<DataMessageEventArgs>(OnProcessData);
            msg.WriteDataAck -= new EventHandler<WriteConfigEventArgs>(OnWriteDataAck);
            msg.ReadDataAck -= new EventHandler<ReadConfigEventArgs>(OnReadDataAck);
            msg.ACTLAck -= new EventHandler<ActionCtrlEventArgs>(OnActionControlAck);
            msg.BLoaderAck -= new EventHandler<BootloaderEventArgs>(OnBLoaderAck);
            msg.NetworkStatus -= new EventHandler<NetworkStatusEventArgs>(OnNetworkStatus);
            msg.SensorStatus -= new EventHandler<SensorStatusEventArgs>(OnSensorStatus);
            msg.NoNetworkFound -= new EventHandler<EventArgs>(OnNoNetworkFound);

            SendOutputMessage(response);
        }

        /// <summary>
        /// FormingNetwork Event
        /// </summary>
        public event EventHandler FormingNetwork;

        /// <summary>
        /// SensorStatus Event
        /// </summary>
        public event EventHandler<SensorStatusEventArgs> SensorStatus;

        /// <summary>
        /// NetworkStatus Event
        /// </summary>
        private event EventHandler<NetworkStatusEventArgs> NetworkStatus;

        protected virtual void OnFormingNetwork(object sender, EventArgs e)
        {
            if (FormingNetwork != null)
                FormingNetwork(sender, e);
        }

        protected virtual void OnSensorStatus(object sender, SensorStatusEventArgs e)
        {
            if (SensorStatus != null)
                SensorStatus(sender, e);
        }

        protected virtual void OnNetworkStatus(object sender, NetworkStatusEventArgs e)
        {
            if (NetworkStatus != null)
                NetworkStatus(sender, e);
        }

        /// <summary>
        /// BootLoaderMsg Event
        /// </summary>
        private event EventHandler<BootloaderEventArgs> BootLoaderMsg;

        protected virtual void OnBLoaderAck(object sender, BootloaderEventArgs e)
        {
            if (BootLoaderMsg != null)
                BootLoaderMsg(sender, e);
        }

        private void ClearSensorBoundMessages_V20()
        {
            lock (WMSGDict_2)
                this.WMSGDict_2.Clear();
        }

        /// <summary>
        /// Returns an empty string when the device is absent. APN commands and frames addressed to
        /// GlobalAPN.SID are sent at once. A nonzero sensor address is queued, with a waiting
        /// notice when its queue was empty. A frame with address 0 that is not an APN command is
        /// neither sent nor queued, and the result is empty.
        /// </summary>
        public String MAPI_SmartSender(byte[] apiFrame)
        {
            if (!GlobalAPN.present) return String.Empty;

            MSAPI apiMSG = new MSAPI(apiFrame, 0);

            if (apiMSG.isAPNCommand())
                return MAPI_Sender(apiMSG);

            Int64 address = apiMSG.ExtractCMDAddress();
            if (address == GlobalAPN.SID)
                return MAPI_Sender(apiMSG);

            if (address != 0)
            {
                lock (WMSGDict_2)
                {
                    if (!this.WMSGDict_2.ContainsKey(address))
                        this.WMSGDict_2.Add(address, new Queue<MSAPI>());

                    if (this.WMSGDict_2[address].Count == 0)
                        Send_MessageQueuedNotfication(address, true);

                    this.WMSGDict_2[address].Enqueue(apiMSG);
                }
                String qD = "QD[" + address.ToString() + "] APN: Message Queued";
                return qD;
            }

            return String.Empty;
        }

        /// <summary>
        /// The byte count written is the value of byte 1 plus 3, so frame[1] = 6 writes 9 bytes.
        /// There is no presence check here; a failed write calls CloseDown and returns an empty
        /// string.
        /// </summary>
        public String MAPI_Sender(MSAPI msg)
        {
            if (!USBRadioWinAPI.InterruptTransferOut(this.hWinUSB, this.pipeOutID, msg.frame, (uint)(msg.frame[1] + 3)))
            {
                CloseDown();
                return String.Empty;
            }

            return msg.TX_SHandler();
        }

        public void SendGenericAPI(byte[] api)
        {
            SendOutputMessage(MAPI_SmartSender(api));
        }

        /// <summary>
        /// Once communication is valid, returns true with no traffic. Otherwise, after 500 ms it
        /// clears CID, ensures the status listener, sends network state 0 and waits one second. The
        /// attempt counts as successful only if a status frame reaches RendaDex_NetworkStatus in
        /// that time, which sets APNCommValid. State 0 also clears all pending 2.0 queues.
        /// </summary>
        private Boolean Connect_V20()
        {
            if (!GlobalAPN.APNCommValid)
            {
                if (GlobalAPN.present)
                {
                    System.Threading.Thread.Sleep(500);

                    GlobalAPN.CID = 0;
                    GlobalAPN.APNCommValid = false;

                    this.SetNetworkStatusListener();
                    Send_UpdateNetworkState(0);
                    System.Threading.Thread.Sleep(1000);

                    return GlobalAPN.APNCommValid;
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Applies only when GlobalUpdater holds a nonzero id, which becomes the access point's
        /// SID. It hooks the bootloader handler once and sends the start sequence without an image.
        /// It marks communication valid without waiting for a reply, so a present device yields
        /// true.
        /// </summary>
        private Boolean Connect_Bootloader()
        {
            if (GlobalUpdater.ID == 0)
                return false;

            if (!GlobalAPN.APNCommValid)
            {
                if (GlobalAPN.present)
                {
                    System.Threading.Thread.Sleep(50);

                    GlobalAPN.CID = 0;
                    // The cast to UInt32 keeps only the low 32 bits of the updater id.
                    GlobalAPN.SID = (UInt32)GlobalUpdater.ID;          

                    if (BootLoaderMsg == null)
                        BootLoaderMsg += RendaDex_BootLoaderMsg;

                    Send_StartBootloaderSequence(GlobalUpdater.ID, null);
                    GlobalAPN.APNCommValid = true;

                    return GlobalAPN.APNCommValid;
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        private void SetIdle_V20()
        {
            Send_UpdateNetworkState(0);
            System.Threading.Thread.Sleep(100);
        }

        /// <summary>
        /// Send_UpdateNetworkState clears NetworkReady, so the 100 ms wait must bring in a status
        /// frame that marks the network ready. Only then is state 1 sent; otherwise activation is
        /// skipped and SetActive returns the unchanged flag.
        /// </summary>
        private void SetActive_V20()
        {
            Send_UpdateNetworkState(0);
            System.Threading.Thread.Sleep(100);
            if (!GlobalAPN.NetworkReady)
                return;
            Send_UpdateNetworkState(1);
            System.Threading.Thread.Sleep(100);

        }

        /// <summary>
        /// Unlike SetActive_V20, state 2 is sent without waiting for the network to be ready.
        /// </summary>
        private void SetFactory_V20()
        {
            Send_UpdateNetworkState(0);
            System.Threading.Thread.Sleep(100);
            Send_UpdateNetworkState(0x02);
            System.Threading.Thread.Sleep(100);
        }

        /// <summary>
        /// Any status frame proves a working 2.0 link, and its values are mirrored into GlobalAPN.
        /// The high nibble of Status is the protocol version, and a low nibble of 1 means the
        /// network is not ready. Example: Status 0x21 gives protocol 2, not ready. From protocol 2
        /// on, CID is the SID; older protocols with CID still 0 request sector 10 from the access
        /// point.
        /// </summary>
        private void RendaDex_NetworkStatus(object sender, NetworkStatusEventArgs e)
        {
            GlobalAPN.APNCommValid = true;
            GlobalAPN.VersionEnumerator = "2.0";

            if (GlobalAPN.SID != e.APSID)
                GlobalAPN.SID = (UInt32)e.APSID;

            if (GlobalAPN.NetDevCount != e.NetDevCount)
                GlobalAPN.NetDevCount = e.NetDevCount;

            if (GlobalAPN.Channel != e.SelectedChannel)
                GlobalAPN.Channel = e.SelectedChannel;

            if (GlobalAPN.NetIDFilter != (Int64)e.NetworkID)
                GlobalAPN.NetIDFilter = e.NetworkID;

            GlobalAPN.ProtocolVersion = e.Status >> 4;

            if (GlobalAPN.ProtocolVersion < 2)
            {
                if (GlobalAPN.CID == 0)
                    Send_ReadDataSector(GlobalAPN.SID, 10);
            }
            else
            {
                GlobalAPN.CID = GlobalAPN.SID;
            }

            if (e.CurrentMode == 0x00)
                GlobalAPN.active = false;
            else
                GlobalAPN.active = true;

            if ((e.Status & 0x0F) == 0x01)
                GlobalAPN.NetworkReady = false;
            else
                GlobalAPN.NetworkReady = true;
        }

        /// <summary>
        /// Each Send_MessageQueuedNotfication adds one copy of this handler, and each copy removes
        /// one copy. With three pending copies, a single event runs all three from the invocation
        /// list captured when it was raised, and none remain afterwards.
        /// </summary>
        private void RendaDex_SensorStatus(object sender, SensorStatusEventArgs e)
        {
            SensorStatus -= RendaDex_SensorStatus;
        }

        /// <summary>
        /// firmwareVersion must parse as a System.Version, such as "1.4"; null or malformed text
        /// throws. Below 2.0 it reads sectors 0, 1, 2, 3, 10, 12 and 14. Otherwise it reads 17
        /// sectors: 0–7, 20, 21 and 23–29.
        /// </summary>
        private void RetrieveAllDeviceData_V20(Int64 id, UInt16 nd, String firmwareVersion)
        {
            if (new Version(firmwareVersion) < new Version("2.0"))
            {
                for (int i = 0x00; i < 0x0F; i++)
                {
                    if (i == 4 || i == 5 || i == 6 || i == 7 || i == 8 || i == 9 || i == 11 || i == 13 || i == 15)
                        continue;

                    Send_ReadDataSector(id, (byte)i);
                }
            }
            else
            {
                for (int i = 0x00; i < 0x1F; i++)
                {
                    if (i >= 8 && i < 20 || i >= 22 && i < 23 || i >= 30 && i < 32)
                        continue;

                    Send_ReadDataSector(id, (byte)i);
                }
            }
        }

        /// <summary>
        /// The payload length depends on nd: 21 copies 6 bytes, 26 copies 2 bytes, and any other nd
        /// ignores the payload. A payload for 21 or 26 must be a byte[] at least that long. Byte 5
        /// is fixed at 0x03, and sector 14 is read back after sending.
        /// </summary>
        private void SendActionControlCommand_V20(Int64 id, UInt16 nd, Object payload)
        {
            int size = 6;

            if (payload != null)
            {
                switch (nd)
                {
                    case 21:
                        size += 6;
                        break;
                    case 26:
                        size += 2;
                        break;
                }
            }

            byte[] apiPayload = new byte[size];

            apiPayload[0] = (byte)MsgReq.SET_ACTION_CTRL;
            Array.Copy(BitConverter.GetBytes(id), 0, apiPayload, 1, 4);
            apiPayload[5] = (byte)0x03;

            if (payload != null)
            {
                switch (nd)
                {
                    case 21:
                        Array.Copy((byte[])payload, 0, apiPayload, 6, 6);
                        break;
                    case 26:
                        Array.Copy((byte[])payload, 0, apiPayload, 6, 2);
                        break;
                }
            }

            SendGenericAPI(apiPayload);

            Send_ReadDataSector(id, 14);
        }

        /// <summary>
        /// The null check prevents stacking duplicate subscriptions across repeated Connect and
        /// Send_ calls. The guard means nothing is hooked unless the version is "2.0".
        /// </summary>
        private void SetNetworkStatusListener()
        {
            if (GlobalAPN.VersionEnumerator != "2.0") return;

            if (NetworkStatus == null)
                NetworkStatus += new EventHandler<NetworkStatusEventArgs>(RendaDex_NetworkStatus);
        }

        /// <summary>
        /// Frame 0x20 holds the channel mask as four BitConverter bytes, then the network id. For
        /// example, 0x00000800 becomes 00 08 00 00 on little-endian machines. FormingNetwork is
        /// raised and NetworkReady cleared before sending, so only a later status frame can mark
        /// the network ready again.
        /// </summary>
        public void Send_FormNetworkCommand(uint ChanMask, byte NetID)
        {
            if (GlobalAPN.VersionEnumerator != "2.0") return;

            OnFormingNetwork(this, new EventArgs());
            SetNetworkStatusListener();

            GlobalAPN.NetworkReady = false;

            byte[] appMsg = new byte[6];
            appMsg[0] = 0x20;

            Array.Copy(BitConverter.GetBytes(ChanMask), 0, appMsg, 1, 4);

            appMsg[5] = NetID;

            SendGenericAPI(appMsg);
        }

        /// <summary>
        /// Frame 0x21 holds the action byte and a four-byte timestamp. Protocol 0 uses half-seconds
        /// since UTC midnight, so 01:00:00 gives 7200; later protocols use whole seconds since
        /// 2010-01-01 UTC. Action 0 also clears the pending queues after sending.
        /// </summary>
        public void Send_UpdateNetworkState(byte action)
        {
            if (GlobalAPN.VersionEnumerator != "2.0") return;
            SetNetworkStatusListener();

            GlobalAPN.NetworkReady = false;

            byte[] appMsg = new byte[6];
            UInt32 timeStamp = 0;

            if (GlobalAPN.ProtocolVersion == 0)
            {
                timeStamp = (UInt32)((DateTime.UtcNow.Hour * 3600 + DateTime.UtcNow.Minute * 60 + DateTime.UtcNow.Second) * 2);
            }
            else
            {
                // Seconds since Jan 1 2010
                timeStamp = (UInt32)DateTime.UtcNow.Subtract(new DateTime(2010, 1, 1, 0, 0, 0, System.DateTimeKind.Utc)).TotalSeconds;
            }

            appMsg[0] = 0x21;
            appMsg[1] = action;

            Array.Copy(BitConverter.GetBytes(timeStamp), 0, appMsg, 2, 4);

            SendGenericAPI(appMsg);

            if (action == 0)
                ClearSensorBoundMessages();
        }

        /// <summary>
        /// Frame 0x22 followed by the low four bytes of the sensor id.
        /// </summary>
        public void Send_RegisterSensor(Int64 id)
        {
            if (GlobalAPN.VersionEnumerator != "2.0") return;
            SetNetworkStatusListener();

            byte[] msg = new byte[5];

            msg[0] = 0x22;
            Array.Copy(BitConverter.GetBytes(id), 0, msg, 1, 4);

            SendGenericAPI(msg);
        }

        /// <summary>
        /// Frame 0x24, the sensor id, then 1 if a message is waiting or 0 if not. Each call adds
        /// one copy of the self-removing SensorStatus handler.
        /// </summary>
        public void Send_MessageQueuedNotfication(Int64 id, Boolean isMsgWaiting)
        {
            if (GlobalAPN.VersionEnumerator != "2.0") return;

            SensorStatus += new EventHandler<SensorStatusEventArgs>(RendaDex_SensorStatus);
            byte[] msg = new byte[6];

            msg[0] = 0x24;
            Array.Copy(BitConverter.GetBytes(id), 0, msg, 1, 4);

            msg[5] = isMsgWaiting ? (byte)0x01 : (byte)0x00;

            SendGenericAPI(msg);
        }


        /// <summary>
        /// Two-byte frame: 0x26 followed by the index.
        /// </summary>
        public void Send_RSL_Request(byte index)
        {
            if (GlobalAPN.VersionEnumerator != "2.0") return;

            byte[] appMsg = new byte[2];
            appMsg[0] = 0x26;
            appMsg[1] = index;

            SendGenericAPI(appMsg);
        }

        /// <summary>
        /// Under any version other than "2.0" nothing is sent. This also silences the sector
        /// read-backs in the action-control methods.
        /// </summary>
        public void Send_ReadDataSector(Int64 id, byte sector)
        {
            if (GlobalAPN.VersionEnumerator != "2.0") return;

            byte[] appMsg = new byte[6];
            appMsg[0] = 0x70;

            Array.Copy(BitConverter.GetBytes(id), 0, appMsg, 1, 4);
            appMsg[5] = sector;

            SendGenericAPI(appMsg);
        }

        /// <summary>
        /// sData must be exactly 32 bytes, or a plain Exception is thrown. The frame is 1 + 4 + 1 +
        /// 32 = 37 bytes.
        /// </summary>
        public void Send_WriteDataSector(Int64 id, byte sector, byte[] sData)
        {
            if (GlobalAPN.VersionEnumerator != "2.0") return;

            if (sData.Length != 32)
                throw new Exception();

            byte[] appMsg = new byte[37];
            appMsg[0] = 0x72;
            Array.Copy(BitConverter.GetBytes(id), 0, appMsg, 1, 4);

            appMsg[5] = sector;

            Array.Copy(sData, 0, appMsg, 6, sData.Length);

            SendGenericAPI(appMsg);
        }

        /// <summary>
        /// A null cData is treated as empty, which gives a six-byte frame of 0x74, the id and cmd.
        /// </summary>
        public void Send_AppCpmmandRequest(Int64 id, byte cmd, byte[] cData)
        {
            if (GlobalAPN.VersionEnumerator != "2.0") return;

            if (cData == null)
                cData = new byte[0];

            byte[] appMsg = new byte[6 + cData.Length];
            appMsg[0] = 0x74;

            Array.Copy(BitConverter.GetBytes(id), 0, appMsg, 1, 4);
            appMsg[5] = cmd;

            if (cData.Length != 0)
                Array.Copy(cData, 0, appMsg, 6, cData.Length);

            SendGenericAPI(appMsg);
        }

        /// <summary>
        /// The 40-byte frame holds 0xD4, the id, 0xAA, then FF FF in bytes 6–7; since 0xFFFF is an
        /// int, GetBytes yields four bytes and only the low two are copied. With an image, it
        /// starts GlobalUpdater and sends the frame with the id in bytes 8–11. It then always sends
        /// the frame with bytes 8–11 set to the text "NOW!".
        /// </summary>
        public void Send_StartBootloaderSequence(Int64 id, byte[] image)
        {
            if (GlobalAPN.VersionEnumerator != "2.0") return;

            byte[] apiMsg = new byte[40];
            apiMsg[0] = 0xD4;

            Array.Copy(BitConverter.GetBytes(id), 0, apiMsg, 1, 4);
            apiMsg[5] = (byte)0xAA;
            Array.Copy(BitConverter.GetBytes(0xFFFF), 0, apiMsg, 6, 2);

            if (image != null)
            {
                GlobalUpdater.StartUpdater(id, image);
                Array.Copy(BitConverter.GetBytes(id), 0, apiMsg, 8, 4);
                SendGenericAPI(apiMsg);
            }

            apiMsg[8] = (byte)'N';
            apiMsg[9] = (byte)'O';
            apiMsg[10] = (byte)'W';
            apiMsg[11] = (byte)'!';
            SendGenericAPI(apiMsg);
        }

        /// <summary>
        /// Drives the sector upload. For commands 0xAA or 0x55 with status 0, it moves to the next
        /// sector and, for 0x55, counts a completed write; a nonzero status resends the current
        /// sector. The reply carries 0x55 and 32 sector bytes at offset 8, or 0xCC when no sector
        /// remains. Command 0xCC unsubscribes and reports "Success" or "Failed"; any other command
        /// throws.
        /// </summary>
        private void RendaDex_BootLoaderMsg(object sender, BootloaderEventArgs e)
        {
            if (e.Command == 0xAA || e.Command == 0x55)
            {
                byte[] apiMsg = new byte[40];
                apiMsg[0] = 0xD4;

                Array.Copy(BitConverter.GetBytes(GlobalUpdater.ID), 0, apiMsg, 1, 4);

                byte[] sector = null;
                if (e.Status == 0x00)
                {
                    sector = GlobalUpdater.NextSector();
                    if (e.Command == 0x55)
                        GlobalUpdater.WritesCompleted++;
                }
                else
                    sector = GlobalUpdater.GetCurrnetSector();

                if (sector == null)
                    apiMsg[5] = 0xCC;
                else
                    apiMsg[5] = 0x55;

                Array.Copy(BitConverter.GetBytes(GlobalUpdater.CurrentAddress), 0, apiMsg, 6, 2);

                if (sector != null)
                    Array.Copy(sector, 0, apiMsg, 8, 32);

                SendGenericAPI(apiMsg);
            }
            else if (e.Command == 0xCC)
            {
                BootLoaderMsg -= RendaDex_BootLoaderMsg;
                if (e.Status == 0x00)
                    GlobalUpdater.EndUpdater("Success");
                else
                    GlobalUpdater.EndUpdater("Failed");
            }
            else
                throw new Exception();
        }
        #endregion //V2.0 API Methods

        #region Delegates
        public delegate void SetTextCallBack(string txt);
        public delegate void StringFieldDelegate(string s);
        /// <summary>
        /// Matches USBRadioWinAPI.InterruptTransferIn so StartReading can run it through
        /// BeginInvoke. The ref count and the returned buffer come back through EndInvoke in Read.
        /// </summary>
        public delegate byte[] TransferIn(IntPtr hWinUSB, byte pipeInID, uint bytesToRead, ref uint bytesRead);
        #endregion
    }
}
