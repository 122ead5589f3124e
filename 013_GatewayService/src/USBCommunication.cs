using System;
using System.Linq;
using System.Text;
using Microsoft.Win32.SafeHandles;
using System.Windows.Forms;
using Microsoft.SqlServer.Server;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using HaiTun;
using System.Management;
using System.Threading;
using System.Globalization;


namespace GatewayService
{
    //Class to wrap up the underlying communication to the USB device
    public class USBCommunication
    {
        #region Data Members

        //Events
        public event EventHandler ClosingDown;
        public event EventHandler<EventArgs> WirelessGatewayUSBInserted;
        public event EventHandler<EventArgs> WirelessGatewayUSBRemoved;
        public event EventHandler<BinaryMessageEventArgs> DataArrived;
        public event EventHandler<StringEventArgs> LogMessage;


        //Some constants we need, has to be shared between threads and processes
        public const UInt32 MAX_MNP_SIZE = 64;

        //Private  Members
        private int _Channel = 0;
        private int _SecurityID = 0;
        private int _DeviceCount = 0;

        //Need to be public since they are accessed by reference
        public IntPtr _AppHandle;
        public Guid interfaceID = new Guid("b4e1bc17-7519-4ebc-b371-627a9221a420");
        public TransferIn _readCall;
        public IntPtr hNotification; // Device notification handle
        public IntPtr hWinUSB; // handle to a WinUSB DLL interface
        public SafeFileHandle hDevice;
        public byte pipeInID;
        public byte pipeOutID;
        public String devicePath;

        private USB_State _Status = USB_State.Not_Present;
        private long _GatewayID = 0;


        #endregion


        #region Construction

        //Constructors
        public USBCommunication(IntPtr appHandle)
        {
            _AppHandle = appHandle;
            SetDefaults();
            if (Type.GetType("Mono.Runtime") == null) // no WMI under Mono (a watcher's finalizer ends the process); the reconnect timer finds the device
                SetUSBWatchers();
        }


        //Set all members to their defaults - 
        //Don't use this directly - it's called by CloseDown
        //which does some more housekeeping.
        public void SetDefaults()
        {
            hNotification = IntPtr.Zero;
            hWinUSB = IntPtr.Zero;
            hDevice = null;
            pipeInID = 0;
            pipeOutID = 0;
            devicePath = string.Empty;
            Channel = 0;
            GatewayID = 0;
        }

        #endregion

        #region Properties
        public int Channel
        {
            get
            {
                return _Channel;
            }
            set
            {
                _Channel = value;
            }
        }

        public int SecurityID
        {
            get
            {
                return _SecurityID;
            }
            set
            {
                _SecurityID = value;
            }
        }

        public int DeviceCount
        {
            get
            {
                return _DeviceCount;
            }
            set
            {
                _DeviceCount = value;
            }
        }

        public USB_State Status
        {
            get
            {
                return _Status;
            }
            private set
            {
                _Status = value;
            }
        }

        //need to be able to set the status of the gate way from outside.
        public void SetStatus(USB_State status)
        {
            Status = status;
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
        #endregion


        #region USB Methods


        //This method will go and aquire the USB device and open communications with it. It will set the gateway status to 
        //indicate if all went well or not.
        public Boolean TryAquireUSB()
        {
            Status = USB_State.Searching_For_USB;

            devicePath = String.Empty;

            // Find the device path if the device is connected

            if (!USBRadioWinAPI.FindDeviceFromGuid(interfaceID, ref devicePath))
            {
                Status = USB_State.Not_Present;
                return false;
            }

            // Open Device for Communication
            hDevice = null;
            if (!USBRadioWinAPI.GetDeviceHandle(devicePath, ref hDevice))
            {
                CloseDown();
                Status = USB_State.Not_Present;
                return false;
            }

            // Register for Device Notifications - Needed to allow device removal while connected.

            if (!USBRadioWinAPI.RegisterForDeviceNotifications(devicePath, _AppHandle, interfaceID, ref hNotification))
            {
                CloseDown();
                Status = USB_State.Not_Present;
                return false;
            }


            // Initialize WinUSB and get pipe IDs
            if (!USBRadioWinAPI.InitializeDevice(hDevice, ref hWinUSB, ref pipeInID, ref pipeOutID))
            {
                CloseDown();
                Status = USB_State.Not_Present;
                return false;
            }

            //This point on, we are done with set-up. Start listening to it
            Status = USB_State.Present;
            StartReading();

            return true;
        }

        //bring down the USB link
        public void CloseDown()
        {
            //Close WinUSB Device Handle - No point in trying if the USB device is no longer there
            if (Status != USB_State.Not_Present)
            {
                USBRadioWinAPI.CloseDeviceHandle(ref hWinUSB, ref hDevice);
            }

            //Tidy-up
            SetDefaults();

            //Inform interested parties
            OnClosingDown();

        }

        protected virtual void OnClosingDown()
        {
            if (ClosingDown != null)
                ClosingDown(this, EventArgs.Empty);
        }

        #endregion //USB Methods

        #region Device Arrival Events

        private void SetUSBWatchers()
        {

            //Check for the inserted gateway
            ManagementEventWatcher watcherPnp =
                new ManagementEventWatcher();
            WqlEventQuery pnpQuery =
                new WqlEventQuery();

            pnpQuery.EventClassName = "__InstanceCreationEvent";
            pnpQuery.WithinInterval = new TimeSpan(0, 0, 1);
            pnpQuery.Condition = "TargetInstance ISA 'Win32_USBControllerdevice'";

            watcherPnp.EventArrived += new EventArrivedEventHandler(OnWirelessGatewayUSBInserted);
            watcherPnp.Query = pnpQuery;
            watcherPnp.Start();


            //Check for the removed gateway
            ManagementEventWatcher watcherPnp2 =
                new ManagementEventWatcher();
            WqlEventQuery pnpQuery2 =
                new WqlEventQuery();

            pnpQuery2.EventClassName = "__InstanceDeletionEvent";
            pnpQuery2.WithinInterval = new TimeSpan(0, 0, 1);
            pnpQuery2.Condition = "TargetInstance ISA 'Win32_USBControllerdevice'";

            watcherPnp2.EventArrived += new EventArrivedEventHandler(OnWirelessGatewayUSBRemoved);
            watcherPnp2.Query = pnpQuery2;
            watcherPnp2.Start();

        }

        // Detects if the device is the wireless sensor gateway
        private Boolean DeviceIsWirelessSensorGateway(ManagementBaseObject managementBaseObject)
        {
            foreach (PropertyData pd in managementBaseObject.Properties)
            {
                if (pd.Name == "TargetInstance")
                {
                    ManagementBaseObject managementBaseObject1 = pd.Value as ManagementBaseObject;

                    if (managementBaseObject1 != null)
                    {
                        foreach (PropertyData pd1 in managementBaseObject1.Properties)
                        {
                            if (pd1.Name == "Dependent" && (pd1.Value.ToString().Contains(@"VID_26DD&PID_42C3"))) //looking for the gateway VID/PID.
                                return true;
                        }
                    }
                }
            }
            return false;
        }

        //Raise the Wireless Gateway USB device being inserted event
        private void OnWirelessGatewayUSBInserted(Object sender, EventArrivedEventArgs e)
        {
            if (DeviceIsWirelessSensorGateway(e.NewEvent))
            {
                var handler = WirelessGatewayUSBInserted;
                if (handler != null)
                    handler(this, EventArgs.Empty);
            }
        }

        //Raise the Wireless Gateway USB device being removed event
        private void OnWirelessGatewayUSBRemoved(Object sender, EventArrivedEventArgs e)
        {
            if (DeviceIsWirelessSensorGateway(e.NewEvent))
            {
                var handler = WirelessGatewayUSBRemoved;
                if (handler != null)
                    handler(this, EventArgs.Empty);
            }
        }

        #endregion

        #region Read Logic

        //Delagates needed for USB Asyncronous methods
        public delegate byte[] TransferIn(IntPtr hWinUSB, Byte pipeInID, UInt32 bytesToRead, ref UInt32 bytesRead);

        public void StartReading()
        {
            UInt32 bytesRead = 0;
            _readCall = new TransferIn(USBRadioWinAPI.InterruptTransferIn);
            AsyncCallback callback = new AsyncCallback(this.Read);
            _readCall.BeginInvoke(hWinUSB, pipeInID, MAX_MNP_SIZE,
                                                                        ref bytesRead, callback, null);
        }

        //Read from USB port - 
        //need to consider concatenation here - if the message
        //spans packages, it will exceed 64 bytes. There
        //is no clear explanation on the data sheet how this is meant to
        //work. Clearly the process cannot simply cease to read at the point
        //where the package is exceeded and a new one then started.
        //
        private void Read(IAsyncResult ar)
        {
            UInt32 bytesRead = 0;
            // Read
            Byte[] readBuf = _readCall.EndInvoke(ref bytesRead, ar);
            if (readBuf == null)
            {
                //USB unplugged?
                CloseDown();
            }
            else
            {
                Thread th = new Thread(delegate(object message)
                {
                    OnDataArrived((byte[])message);
                });
                th.CurrentCulture = new CultureInfo("en-US");
                th.Start(readBuf);
                th.Join();

                StartReading();
            }
        }

        #endregion

        #region Write Logic

        /// <summary>
        /// This function sends a MSAPI message to the USB.
        /// </summary>
        /// <param name="msg">MSAPI the message that is required to be sent</param>
        public void SendMessageToUSB(MSAPI msg)
        {
            if (!USBRadioWinAPI.InterruptTransferOut(hWinUSB, pipeOutID, msg.frame, (UInt32)(msg.frame[1]+3)))
            {
                CloseDown();
                return;
            }
            LogSentMessage(msg);
        }

        public void LogSentMessage(MSAPI msapi)
        {
            String textMessage = "Message Sent (To USB): ";

            switch (msapi.Command)  //Analyse the commands. 
            {
                case ((byte)MCommands.CMD_SET_NETWORK_STATE):
                    textMessage += "Set Network State to " + msapi.NetworkStateDecode(msapi.frame[msapi.CommandIndex + 1]);
                    break;

                case (byte)MCommands.CMD_FORM_NETWORK:
                    textMessage += "Form Network Request: ChanMask: 0x" + BitConverter.ToUInt32(msapi.frame, msapi.CommandIndex + 1).ToString("X8");
                    textMessage += " Requested Network ID: ";
                    if (msapi.frame[msapi.CommandIndex + 5] == 0)
                        textMessage += "Random";
                    else
                        textMessage += msapi.frame[msapi.CommandIndex + 5].ToString();
                    break;

                case (byte)MCommands.CMD_ADD_DEVICE_TO_NETWORK:
                    textMessage += "Add Device to Network: " + BitConverter.ToUInt32(msapi.frame, msapi.CommandIndex + 1).ToString();
                    break;

                case (byte)MCommands.CMD_NOTIFY_MSG_QUEUED:
                    if (msapi.frame[msapi.CommandIndex + 5] == 1)
                        textMessage += "Sending Waiting Message for " + BitConverter.ToUInt32(msapi.frame, msapi.CommandIndex + 1).ToString();
                    else
                        textMessage += "Sending No Waiting Message for " + BitConverter.ToUInt32(msapi.frame, msapi.CommandIndex + 1).ToString();
                    break;

                case (byte)MCommands.CMD_SEND_RSL_REQUEST:
                    textMessage += "Sending RSL Request to Index " + msapi.frame[msapi.CommandIndex + 1].ToString();
                    break;

                case (byte)MCommands.CMD_SEND_MESSAGE_REQUEST_READ:
                    textMessage += "Request Read (Device: " + BitConverter.ToUInt32(msapi.frame, msapi.CommandIndex + 1).ToString();
                    textMessage += " Sector: " + msapi.frame[msapi.CommandIndex + 5].ToString() + ")";
                    break;

                case (byte)MCommands.CMD_SEND_MESSAGE_REQUEST_WRITE:
                    textMessage += "Request Write (Device: " + BitConverter.ToUInt32(msapi.frame, msapi.CommandIndex + 1).ToString();
                    textMessage += " Sector: " + msapi.frame[msapi.CommandIndex + 5].ToString() + ")";
                    break;

                case (byte)MCommands.CMD_SEND_MESSAGE_REQUEST_APPLICATION:
                    textMessage += "Application Command Request (Device: " + BitConverter.ToUInt32(msapi.frame, msapi.CommandIndex + 1).ToString();
                    textMessage += " Type: " + msapi.frame[msapi.CommandIndex + 5].ToString() + ")";
                    if (msapi.DataLength > 6)
                        textMessage += " Data: " + msapi.HexPrint(msapi.CommandIndex + 6, msapi.CommandIndex + 6 + (msapi.DataLength - 6));
                    break;

                case (byte)MCommands.CMD_SEND_MESSAGE_BOOTLOADER:
                    textMessage += "Bootloader Command Request (Device: " + BitConverter.ToUInt32(msapi.frame, msapi.CommandIndex + 1).ToString();
                    textMessage += " Command: " + msapi.frame[msapi.CommandIndex + 5].ToString();
                    textMessage += " Sector: " + (BitConverter.ToUInt16(msapi.frame, msapi.CommandIndex + 6)).ToString() + ")";
                    break;

                /* NO LOGGING CONFIGURED FOR ANY OTHER COMMAND AT THIS STAGE */

                default:
                    // do not log
                    textMessage = string.Empty;
                    break;
            }

            OnLogMessage(textMessage);



        }

        #endregion

        #region Events

        //Raise Data Arrived Event (useful for external logging)
        public void OnDataArrived(Byte[] msg)
        {
            var handler = DataArrived;
            if (handler != null)
            {
                handler(this, new BinaryMessageEventArgs(msg));  
            }
            
        }

        //Raise a message relating to the current status/command etc.
        protected virtual void OnLogMessage(string message)
        {
            var handler = LogMessage;
            if (handler != null)
                handler(this, new StringEventArgs(message));
        }

        #endregion
    }


    public static class USBCommands
    {
        public static byte[] SetUSBActiveCommand()
        {
            byte[] messageToSend = new byte[6];
            UInt32 tt = (uint)DateTime.UtcNow.Subtract(new DateTime(2010, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds; //...a 32 bit timestamp
            messageToSend[0] = (byte)MCommands.CMD_SET_NETWORK_STATE; //State
            messageToSend[1] = 1; //Set Network To Active
            Array.Copy(BitConverter.GetBytes(tt), 0, messageToSend, 2, 4); //2nd to 5th bytes - timestamp

            return messageToSend;

        }
        public static byte[] SetUSBIdleCommand()
        {
            byte[] messageToSend = new byte[6];
            UInt32 tt = (uint)DateTime.UtcNow.Subtract(new DateTime(2010, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds; //...a 32 bit timestamp
            messageToSend[0] = (byte)MCommands.CMD_SET_NETWORK_STATE; //State
            messageToSend[1] = 0; //Set Network To Idle
            Array.Copy(BitConverter.GetBytes(tt), 0, messageToSend, 2, 4); //2nd to 5th bytes - timestamp

            return messageToSend;

        }


        public static byte[] RegisterSensor(Int64 sensorID)
        {
            byte[] messageToSend = new byte[5];
            messageToSend[0] = (byte)MCommands.CMD_ADD_DEVICE_TO_NETWORK;
            Array.Copy(BitConverter.GetBytes(sensorID), 0, messageToSend, 1, 4);

            return messageToSend; 
        }

        public static byte[] MessageQueuedNotfication(Int64 sensorID)
        {
            byte[] messageToSend = new byte[6];
            messageToSend[0] = (byte)MCommands.CMD_NOTIFY_MSG_QUEUED;
            Array.Copy(BitConverter.GetBytes(sensorID), 0, messageToSend, 1, 4);
            messageToSend[5] = (byte)1;

            return messageToSend;
        }
        public static byte[] ClearMessageQueuedNotfication(Int64 sensorID)
        {
            byte[] messageToSend = new byte[6];
            messageToSend[0] = (byte)MCommands.CMD_NOTIFY_MSG_QUEUED;
            Array.Copy(BitConverter.GetBytes(sensorID), 0, messageToSend, 1, 4);
            messageToSend[5] = (byte)0;

            return messageToSend;
        }
        
        public static byte[] FormNetworkCommand(UInt32 ChanMask, byte SecurityID)
        {
            byte[] messageToSend = new byte[6];
            messageToSend[0] = (byte)MCommands.CMD_FORM_NETWORK;
            Array.Copy(BitConverter.GetBytes(ChanMask), 0, messageToSend, 1, 4);
            messageToSend[5] = SecurityID;
            return messageToSend;
        }
        
    }
    
}
