/*
 * Advanced settings editor for a sensor and, for Wi-Fi sensors, its gateway. On load it reloads
 * the sensor from storage, configures the threshold slider, fills the Wi-Fi panel with gateway
 * network settings and three credential slots when a typed gateway exists, and locks inputs when
 * the sensor cannot be updated. Save copies the panel values onto the sensor and, when the same
 * Wi-Fi condition holds, onto a freshly loaded gateway and its credentials, saving those before
 * the sensor. It then reloads the host's copy and shows SensorDetails. Any exception produces a
 * generic message and a Desktop.Log entry.
 */
using Belvador;
using ZalleDex.UserControls.AdvancedEdit;
using EllaTix;
using ToggleSwitch;

namespace ZalleDex.Views.Sensor.FenneTro._33
{
    public partial class AdvancedEdit33 : System.Windows.Controls.UserControl, ISensor, IDesktopInstance
    {
        public AdvancedEdit33()
        {
            InitializeComponent();
        }

        Desktop BelvadorHost;
        public Desktop DesktopInstance { get { return BelvadorHost; } set { BelvadorHost = value; } }

        public Belvador.Sensor Sensor
        {
            get { return this.DataContext as Belvador.Sensor; }
            set { this.DataContext = value; }
        }

        private void Page_Load(object sender, System.Windows.RoutedEventArgs e)
        {
            // The caller must already have set Sensor, because its SensorID is read here; the
            // freshly loaded object replaces the DataContext, so child bindings see stored values.
            this.Sensor = Belvador.Sensor.Load(Sensor.SensorID);

            // Can be null for a sensor with no gateway; the Wi-Fi condition below checks for that.
            Belvador.Gateway g = Belvador.Gateway.LoadBySensorID(this.Sensor.SensorID);

            // Together these make the slider snap to whole numbers from 10 to 3000.
            uxMaxThresholdGrid.uxMaxThresholdSlider.IsSnapToTickEnabled = true;
            uxMaxThresholdGrid.uxMaxThresholdSlider.TickFrequency = 1;
            uxMaxThresholdGrid.uxMaxThresholdSlider.Maximum = 3000;
            uxMaxThresholdGrid.uxMaxThresholdSlider.Minimum = 10;
            // The same three-part test guards the gateway write in uxSave_Click; when it fails,
            // the panel is hidden and the gateway is never touched.
            if (Sensor.IsWiFiSensor && g != null && g.GatewayType != null)
            {
                uxWifiSensor.Visibility = System.Windows.Visibility.Visible;


                // Any positive LedActiveTime checks the box; Save writes back 1 or 0, so a stored
                // 5 becomes 1 after saving.
                if (g.LedActiveTime > 0)
                {
                    uxWifiSensor.uxFlashLED.IsChecked = true;
                }
                else
                {
                    uxWifiSensor.uxFlashLED.IsChecked = false;
                }

                uxWifiSensor.uxServerhostAddressTxtBox.Text = g.ServerHostAddress;
                uxWifiSensor.uxPortText.Text = g.Port.ToString();
                uxWifiSensor.staticIpAddressTextBox.Text = g.GatewayIP;
                // An empty GatewayIP turns the static-IP toggle off; otherwise the IP box is made
                // visible.
                if (uxWifiSensor.staticIpAddressTextBox.Text.Equals("") || uxWifiSensor.staticIpAddressTextBox.Text == null)

                    uxWifiSensor.uxToggleStatic.IsChecked = false;

                else
                        uxWifiSensor.staticIpAddressTextBox.Visibility = System.Windows.Visibility.Visible;
                uxWifiSensor.uxGatewaySubnet.Text = g.GatewaySubnet;
                uxWifiSensor.uxDefaultRouterIP.Text = g.DefaultRouterIP;
                uxWifiSensor.uxGatewayDNS.Text = g.GatewayDNS;

                // Credential slots are numbered 1 to 3, and each slot fills one SSID box and one
                // password box.
                uxWifiSensor.SSID1.Text = g.WifiCredential(1).SSID;
                uxWifiSensor.uxSecurityKey.Password = g.WifiCredential(1).PassPhrase;
                uxWifiSensor.SSID2.Text = g.WifiCredential(2).SSID;
                uxWifiSensor.uxSecurityKey2.Password = g.WifiCredential(2).PassPhrase;
                uxWifiSensor.SSID3.Text = g.WifiCredential(3).SSID;
                uxWifiSensor.uxSecurityKey3.Password = g.WifiCredential(3).PassPhrase;
                
            }
            else
            {
                uxWifiSensor.Visibility = System.Windows.Visibility.Hidden;
            }

            // When the sensor cannot be updated, each listed input is disabled or made read-only;
            // values are still shown.
            if (!Sensor.CanUpdate)
            {   
                uxIsSensorActiveGrid.uxIsActive.IsEnabled = false;
                uxMaxThresholdGrid.uxMaxThreshold.IsReadOnly = true;
                uxRecoveryGrid.uxLinkModeTransmission.IsReadOnly = true;
                uxRecoveryGrid.uxLinkModeTransmissionSlider.IsEnabled = false;
                uxReportIntervalGrid.uxReportInterval.IsReadOnly = true;
                uxReportIntervalGrid.uxReportIntervalSlider.IsEnabled = false;

               
                uxStartEndTimeGrid.uxEndTime.IsEnabled = false;
                uxStartEndTimeGrid.uxSensorOn.IsEnabled = false;
                uxStartEndTimeGrid.uxSensorTime.IsEnabled = false;
                uxStartEndTimeGrid.uxStartTime.IsEnabled = false;

                

                uxWifiSensor.uxDefaultRouterIP.IsReadOnly = true;
                uxWifiSensor.uxFlashLED.IsEnabled = false;

                uxWifiSensor.uxGatewayDNS.IsReadOnly = true;
                uxWifiSensor.uxGatewaySubnet.IsReadOnly = true;
                uxWifiSensor.uxPortText.IsReadOnly = true;
                uxWifiSensor.uxSecurityKey.IsEnabled = false;
                uxWifiSensor.uxSecurityKey2.IsEnabled = false;
                uxWifiSensor.uxSecurityKey3.IsEnabled = false;
                uxWifiSensor.uxSecurityTypeComboBox.IsReadOnly = true;
                uxWifiSensor.uxSecurityTypeComboBox2.IsReadOnly = true;
                uxWifiSensor.uxSecurityTypeComboBox3.IsReadOnly = true;
                uxWifiSensor.uxServerhostAddressTxtBox.IsReadOnly = true;
                uxWifiSensor.uxToggleStatic.IsEnabled = false;
                uxWifiSensor.staticIpAddressTextBox.IsReadOnly = true;
                uxWifiSensor.SSID1.IsReadOnly = true;

                uxWifiSensor.SSID2.IsReadOnly = true;

                uxWifiSensor.SSID3.IsReadOnly = true;
                
            }
        }
        private void uxSave_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // Fields are copied onto the loaded Sensor object; nothing is stored until Save
                // below.
                Sensor.SensorName = uxSensorNameGrid.uxSensorName.Text;
                Sensor.ReportInterval = uxReportIntervalGrid.uxReportInterval.Text.ToLong();
                // Offset is local time minus UTC. For example, at UTC+2 the offset is 2 h, so a
                // start time of 08:00 entered locally is stored as 06:00.
                System.TimeSpan offset = System.DateTime.Now.Subtract(System.DateTime.UtcNow);
                Sensor.SetTimeOfDayActive(uxStartEndTimeGrid.uxStartTime.Time.Subtract(offset), uxStartEndTimeGrid.uxEndTime.Time.Subtract(offset));

                if (uxIsSensorActiveGrid.uxIsActive.IsChecked == true)
                    Sensor.IsActive = true;
                else
                    Sensor.IsActive = false;
                // Always set to 1, whatever was stored before.
                Sensor.MaximumNetworkHops = 1;
                // Parsed from the text box with ToInt; the slider's 10 to 3000 range is not
                // checked here.
                Sensor.MaximumThreshold = uxMaxThresholdGrid.uxMaxThreshold.Text.ToInt();
                Sensor.Recovery = uxRecoveryGrid.uxLinkModeTransmission.Text.ToInt();

                // The gateway is loaded again rather than reused from Page_Load, so the panel
                // values are applied to the currently stored record.
                Belvador.Gateway gateway = Belvador.Gateway.LoadBySensorID(Sensor.SensorID);
                if (Sensor.IsWiFiSensor && gateway != null && gateway.GatewayType != null)
                {
                    if (uxWifiSensor.uxFlashLED.IsChecked == true)
                        gateway.LedActiveTime = 1;
                    else
                        gateway.LedActiveTime = 0;
                    gateway.ServerHostAddress = uxWifiSensor.uxServerhostAddressTxtBox.Text;
                    gateway.Port = uxWifiSensor.uxPortText.Text.ToInt();
                    gateway.GatewayIP = uxWifiSensor.staticIpAddressTextBox.Text;
                    gateway.GatewaySubnet = uxWifiSensor.uxGatewaySubnet.Text;
                    gateway.DefaultRouterIP = uxWifiSensor.uxDefaultRouterIP.Text;
                    gateway.GatewayDNS = uxWifiSensor.uxGatewayDNS.Text;

                    // Each credential slot is fetched once, so the edits and the Save calls below
                    // act on the same objects.
                    Belvador.GatewayWIFICredential g1 = gateway.WifiCredential(1);
                    Belvador.GatewayWIFICredential g2 = gateway.WifiCredential(2);
                    Belvador.GatewayWIFICredential g3 = gateway.WifiCredential(3);

                    g1.SSID = uxWifiSensor.SSID1.Text;
                    g1.PassPhrase = uxWifiSensor.uxSecurityKey.Password;
                    g2.SSID = uxWifiSensor.SSID2.Text;
                    g2.PassPhrase = uxWifiSensor.uxSecurityKey2.Password;
                    g3.SSID = uxWifiSensor.SSID3.Text;
                    g3.PassPhrase = uxWifiSensor.uxSecurityKey3.Password;

                    // All three slots are saved, even when unchanged, and they are saved before
                    // the gateway itself.
                    g1.Save();
                    g2.Save();
                    g3.Save();
                    gateway.Save();
                }

                // The sensor is saved after the gateway, so if a gateway or credential save
                // throws, the sensor is not saved, while earlier saves remain.
                Sensor.Save();

                DesktopInstance.UpdateSensorFromDatabase(Sensor.SensorID);
                // Shown after the reload and before navigation away.
                System.Windows.MessageBox.Show("Success");
                DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(Sensor.SensorID)));
            }
            catch (System.Exception ex)
            {
                // The user sees only a generic message; the exception text goes to Desktop.Log.
                System.Windows.MessageBox.Show("ERROR: Edit Not successful!");
                Desktop.Log("AdvancedEdit33: " + ex.Message);
            }
        }
    }
}
