/*
 * Displays one gateway held as the DataContext: a header with label, signal and power controls,
 * plus history, edit and USB configuration tabs. On load it connects the child controls to the
 * gateway and refreshes status from the last stored message. For gateway types 1 and 2 it also
 * picks which USB controls to show, depending on whether the WirelessSensorGateway Windows service
 * exists and is running. Starting that service and sending the configuration packet both run on
 * background threads and pass UI changes back through the Dispatcher. DesktopInstance must be set
 * before load so the edit tab and gateway removal can use it.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Belvador;
using System.Windows.Threading;
using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Security.Principal;
using System.Threading;
using System.ComponentModel;
using System.Diagnostics;
using System.ServiceProcess;
using EllaTix;
using WindowsServiceHelper = WirelessSensorGatewayAPI.WindowsServiceHelper;

namespace ZalleDex
{
    /// <summary>
    /// Interaction logic for GatewayDetails.xaml
    /// </summary>
    public partial class GatewayDetails : UserControl, IMainNavigation
    {
        public Desktop DesktopInstance { get; set; }

        /// <summary>
        /// Stored as the DataContext, so bindings in this control and its children inherit it;
        /// reading returns null if the DataContext holds anything other than a Gateway.
        /// </summary>
        public Gateway Gateway
        {
            get
            {
                return DataContext as Gateway;
            }
            set
            {
                DataContext = value;

            }
        }

        public GatewayDetails()
        {
            InitializeComponent();
        }

        public GatewayDetails(Gateway gateway)
        {
            InitializeComponent();
            Gateway = gateway;
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Skips the message lookup and child wiring in the designer, so the design surface
            // doesn't run data calls.
            if (!DesignerProperties.GetIsInDesignMode(new DependencyObject()))
            {
                uxGatewayLabel.Gateway = Gateway;
                uxSignalStrength.DataContext = Gateway;
                uxBatteryLevel.DataContext = Gateway;
                uxSignalStrength.Visibility = Visibility.Hidden;

                GatewayMessage gatewayMessage = GatewayMessage.LoadLastByGateway(Gateway.GatewayID);

                // Status is refreshed from history only when a last message exists and the signal
                // strength isn't Int32.MinValue.
                if (gatewayMessage != null && Gateway.CurrentSignalStrength > Int32.MinValue)
                {
                    SetCurrentStatus(gatewayMessage);
                }

                uxGatewayEdit.DesktopInstance = DesktopInstance;
                
            }
            
            // Only gateway types 1 and 2 keep the USB tab; every other type hides it.
            if (Gateway.GatewayTypeID != 1 && Gateway.GatewayTypeID != 2)
            {
                uxTabConfigUSB.Visibility = Visibility.Hidden;
            }
            else
            {
                // Without the service, the tab stays visible and offers only the Start Service
                // button and a notice.
                if (!ServiceExisits())
                {
                    btnStartService.Dispatcher.Invoke(new Action(() =>
                    {
                        btnStartService.Visibility = Visibility.Visible;
                    }));
                    uxStartServiceLabel.Content = "USB Service not detected on this pc.";
                }
                else
                {
                    if (ServiceRunning || !ServiceRunning)
                    {
                        uxTabConfigUSB.Visibility = Visibility.Visible;
                    }

                    // Each read of ServiceRunning also posts a visibility update for the start and
                    // configure buttons, so this check keeps them in step as well.
                    if(ServiceRunning)
                    {
                        uxUSBConfig.Dispatcher.Invoke(new Action(() =>
                        {
                             uxUSBConfig.Visibility = Visibility.Visible;
                             uxUSBConfig.Text = "The configure button will set the USB Server To Local Host and the Server Port to 3000";
                        }));
                    }
                     
                }
            }
        }

        /// <summary>
        /// Raising PropertyChanged makes the signal and power controls, bound through their
        /// DataContext, re-read the gateway's current values; a zero signal strength keeps the
        /// signal control hidden.
        /// </summary>
        private void SetCurrentStatus(GatewayMessage gatewayMessage)
        {
            if (Gateway.CurrentSignalStrength == 0)
            {
                uxSignalStrength.Visibility = Visibility.Hidden;
            }
            Gateway.OnPropertyChanged("CurrentSignalStrength");
    
            Gateway.OnPropertyChanged("CurrentPower");
        }

        /// <summary>
        /// The history tab receives every message on the caller's thread, whatever its gateway; the
        /// header refresh is marshalled to the UI thread and runs only for this gateway's ID.
        /// </summary>
        public void GatewayMessageRecieved(object sender, GatewayMessageDBEventArgs e)
        {

            uxViewGatewayHistory.NewGatewayMessage(e.Message);
            Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (e.Message.GatewayID == Gateway.GatewayID)
                    {
                        
                        SetCurrentStatus(e.Message);

                    }

                }));
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        private void RemoveGateway_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The gateway comes from the clicked button's inherited DataContext; any
                // exception, such as a null DesktopInstance, is swallowed and the click has no
                // visible effect.
                Gateway g = (e.Source as Button).DataContext as Gateway;
                DesktopInstance.RemoveGateway(g.GatewayID);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Connects over TCP to the GatewayAddress and GatewayPort entries in Desktop.themeDict,
        /// using the first address DNS returns, and writes the buffer. It then polls every 100 ms
        /// until data arrives, ReadTimeout passes or the connection drops. A reply of one byte or more yields "Success"
        /// without its content being inspected; exceptions are logged and yield "Failed".
        /// </summary>
        private string SendRequestToGateway(byte[] buffer)
        {
            TcpClient gateway = new TcpClient();
            gateway.SendTimeout = 1000;

            try
            {
                string ipAddress = Desktop.themeDict["GatewayAddress"];
                int port = Convert.ToInt32(Desktop.themeDict["GatewayPort"]);
                IPEndPoint _gatewayEndPoint = new IPEndPoint(Dns.GetHostAddresses(ipAddress)[0], port);

                gateway.Connect(_gatewayEndPoint);
                NetworkStream networkStream = gateway.GetStream();
                networkStream.ReadTimeout = 1000;

                networkStream.Write(buffer, 0, buffer.Length);
                networkStream.Flush();

                Byte[] bBuffer = new Byte[4096];
                Int32 size = 0;
                DateTime waitStart = DateTime.UtcNow;

                while (true)
                {
                    // Reading ServiceRunning on every poll refreshes the start and configure
                    // buttons while the reply is awaited.
                    var serviceRunning = ServiceRunning;
                    if (networkStream.DataAvailable)
                    {
                        size = 0;
                        try
                        {
                            size = networkStream.Read(bBuffer, 0, 4096);
                        }
                        catch
                        {
                            Desktop.Log("Socket Error " + EventLogEntryType.Error + " " + GatewayStatusEvent.Socket_Error);
                            break;
                        }
                        if (size == 0)
                        {
                            continue;
                        }

                        byte[] data = new byte[size];
                        Array.Copy(bBuffer, data, size);
                        if (data.Count() > 0)
                        {
                            return "Success";
                        }
                        return "failed";
                    }
                    // Read is called only when DataAvailable is true, so the loop checks ReadTimeout
                    // itself; it ends on a reply, a read error, a lost connection or that timeout.
                    Thread.Sleep(100);

                    if ((DateTime.UtcNow - waitStart).TotalMilliseconds > networkStream.ReadTimeout)
                    {
                        break;
                    }

                    if (!gateway.Connected)
                    {
                        break;
                    }
                }
            }
            catch (ObjectDisposedException objDispEx)
            {
                Desktop.Log(objDispEx.Message);
                return "Failed";
            }
            catch (Exception e)
            {
                Desktop.Log(e.Message);
                return "Failed";
            }
            finally
            {
                // GetStream is called only while connected, because it throws on an unconnected
                // client; the client itself is always closed.
                if (gateway.Connected)
                    gateway.GetStream().Close();
                gateway.Close();
            }
            return "failed";
        }

        private void USBConfig_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string ServerAddress;
                int Port;

                Gateway.MarkClean();
                
                btnConfigUSB.IsEnabled = false;

                ServerAddress = "127.0.0.1";
                Port = ConfigData.FindValue("TCPPort").ToInt();

                // Runs on a background thread so the socket wait doesn't block the UI; en-US
                // culture fixes number formatting for that thread.
                new Thread(() =>
                {
                    // Layout: byte 0 holds 100, bytes 1-2 the port, and bytes 3 onward the address
                    // from ParseIP; unused bytes stay zero. Offsets 3 to 130 leave room for 128
                    // address bytes.
                    byte[] setServerPacket = new byte[131];
                    setServerPacket[0] = 100;

                    // BitConverter uses machine byte order; on little-endian Windows, port 3000
                    // (0x0BB8) is written as B8 0B.
                    Array.Copy(BitConverter.GetBytes(((ushort)Port)), 0, setServerPacket, 1, 2);

                    byte[] endpoint = ParseIP(ServerAddress);
                    Array.Copy(endpoint, 0, setServerPacket, 3, endpoint.Length);

                    string message = SendRequestToGateway(setServerPacket);

                    MessageBox.Show(message);
                    // Re-enabled once the reply has been handled.
                    Dispatcher.BeginInvoke(new Action(() => btnConfigUSB.IsEnabled = true));
                }) { CurrentCulture = System.Globalization.CultureInfo.GetCultureInfo("en-US") }.Start();
            }
            catch (Exception)
            {
                MessageBox.Show("Failed to configure Gateway");
            }
        }

        private byte[] ParseIP(string hostAddress)
        {
            if (!String.IsNullOrEmpty(hostAddress))
            {
                string[] addressBytes = hostAddress.Split('.');

                if (addressBytes.Length == 4)
                {
                    try
                    {
                        // Convert.ToByte throws OverflowException above 255 and Convert.ToInt32
                        // throws FormatException on non-digits; the empty catch sends both cases
                        // to the string form.
                        return new[] { Convert.ToByte(Convert.ToInt32(addressBytes[0])), Convert.ToByte(Convert.ToInt32(addressBytes[1])), Convert.ToByte(Convert.ToInt32(addressBytes[2])), Convert.ToByte(Convert.ToInt32(addressBytes[3])), Convert.ToByte(0) };
                    }
                    catch
                    { }
                }

                return NullTermString(hostAddress);
            }
            else
            {
                return new byte[] { 255, 255, 255, 255, Convert.ToByte(0) };
            }
        }

        private byte[] NullTermString(string str)
        {
            byte[] ascii = Encoding.ASCII.GetBytes(str);

            // The array is one byte longer and zero-filled, so the last byte is the terminator.
            byte[] toReturn = new byte[ascii.Length + 1];
            Array.Copy(ascii, 0, toReturn, 0, ascii.Length);

            return toReturn;
        }

        /// <summary>
        /// Queries the service state on every read and posts the matching button visibility through
        /// BeginInvoke, so it can be read from background threads without blocking on the UI
        /// thread.
        /// </summary>
        private bool ServiceRunning
        {
            get
            {
                var Running = WindowsServiceHelper.IsWindowsServiceRunning();

                this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        btnStartService.Visibility = (!Running) ? Visibility.Visible : Visibility.Collapsed;
                        btnConfigUSB.Visibility = (Running) ? Visibility.Visible : Visibility.Collapsed;
                    }));
                return Running;
            }
        }

        private bool ServiceExisits()
        {
            // Matches the service name exactly and case-sensitively.
            ServiceController serviceController = ServiceController.GetServices().FirstOrDefault(s => s.ServiceName == "WirelessSensorGateway");
            if (serviceController != null)
                return true;

            return false;
        }

        /// <summary>
        /// Runs WirelessSensorGatewayServiceController.exe from the application's directory with
        /// "start" or "stop" and the service name. It does nothing if the service isn't installed
        /// and shows a message if the controller file is missing.
        /// </summary>
        private void RunServiceController(bool start)
        {
            var controllerPath =  string.Format(@"{0}\{1}", Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath), @"WirelessSensorGatewayServiceController.exe");

            if (ServiceExisits())
            {
                if (File.Exists(controllerPath))
                {
                    try
                    {
                        // Process.Start doesn't wait for the controller to finish, so the text
                        // below is updated before the service is known to be running.
                        Process.Start(new ProcessStartInfo()
                       {
                           FileName = controllerPath,
                           Arguments = string.Format("{0} {1}", (start ? "start" : "stop"), "WirelessSensorGateway"),
                           WindowStyle = ProcessWindowStyle.Hidden
                       });

                        // Called from the StartService_Click worker thread, so the TextBlock is
                        // updated through its Dispatcher.
                        uxUSBConfig.Dispatcher.Invoke(new Action(() =>
                        {
                            uxUSBConfig.Visibility = Visibility.Visible;
                            uxUSBConfig.Text = "The configure button will configure the USB to deliver data to Express";
                        }));
                    }
                    catch (Exception ex)
                    {
                        Desktop.Log(ex.Message);
                    }
                }
                else
                {
                    MessageBox.Show("The Wireless Gateway Controller does not exist");
                }
            }
        }

        private void StartService_Click(object sender, RoutedEventArgs e)
        {
            btnStartService.IsEnabled = false;
            new Thread(() =>
                {
                    // Administrators start the service directly through WindowsServiceHelper;
                    // other users go through the external controller process.
                    WindowsPrincipal prin = new WindowsPrincipal(WindowsIdentity.GetCurrent());
                    bool runningAsAdmin = prin.IsInRole(WindowsBuiltInRole.Administrator);
                    if (runningAsAdmin)
                    {
                        WindowsServiceHelper.WindowsServiceStart();
                    }
                    else
                    {
                        RunServiceController(true);
                    }

                    // Polls once a second for up to 15 tries, about 15 seconds, before reporting
                    // failure; each ServiceRunning read also refreshes the buttons.
                    int tries = 15;
                    while (!ServiceRunning && tries > 0)
                    {
                        tries--;
                        Thread.Sleep(1000);
                        if (ServiceRunning)
                        {
                            break;
                        }
                    }
                    if (!ServiceRunning)
                    {
                        MessageBox.Show("Service did not start in the expected timeframe!");
                        Dispatcher.BeginInvoke(new Action(() => btnStartService.IsEnabled = true));
                    }
                    else
                    {
                        Dispatcher.BeginInvoke(new Action(() =>
                            {
                                btnStartService.Visibility = Visibility.Collapsed;
                                btnConfigUSB.Visibility = Visibility.Visible;
                            }));
                    }

                }) { CurrentCulture = System.Globalization.CultureInfo.GetCultureInfo("en-US") }.Start();
        }
    }
}
