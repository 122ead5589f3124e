/*
 * An advanced settings page for one sensor. On load it reloads the sensor bound as DataContext and
 * looks up the sensor's gateway. For a WiFi sensor with a typed gateway, it shows the recovery and
 * WiFi panels and fills them from the gateway and its three credential slots. Saving writes the
 * sensor's name, interval and active hours, and for that same WiFi case also the gateway fields
 * and credentials. It then refreshes the desktop's copy and opens the sensor details page.
 */
using System;
using System.Windows;
using Belvador;
using ZalleDex.Views.UserControls;
using EllaTix;
using Sensor = Belvador.Sensor;

namespace ZalleDex.Views.Sensor.FenneTro._17
{
    /// <summary>
    /// Interaction logic for AdvancedEdit17.xaml
    /// </summary>
    public partial class AdvancedEdit17 : ISensor, IDesktopInstance
    {

        /// <summary>
        /// The host desktop, used after a save to refresh data and change the main content. It must
        /// be set before Save is clicked.
        /// </summary>
        public Desktop DesktopInstance { get; set; }

        public AdvancedEdit17()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The sensor lives in DataContext, so the child grids bind to the same object.
        /// </summary>
        public Belvador.Sensor Sensor
        {
            get { return DataContext as Belvador.Sensor; }
            set { DataContext = value; }
        }

        /// <summary>
        /// Precondition: Sensor must already hold an object with a SensorID before the page loads,
        /// because its ID is read to reload it.
        /// </summary>
        private void Page_Load(object sender, RoutedEventArgs e)
        {
            // Replaces the bound object with a freshly loaded one, so the fields show stored
            // values.
            Sensor = Belvador.Sensor.Load(Sensor.SensorID);
            // The gateway may be null, which is why every gateway use below is guarded.
            Gateway g = Gateway.LoadBySensorID(Sensor.SensorID);

            long ireportinterval, itimeofdayactivestart;
            BelvadorApplicationBase.DefaultThresholds(Sensor, out ireportinterval, out itimeofdayactivestart);
            
            // The WiFi panels appear only when all three conditions hold; otherwise they stay
            // collapsed and are not filled.
            if (Sensor.IsWiFiSensor && g != null && g.GatewayType != null)
            {
                uxRecoveryGrid.Visibility = Visibility.Visible;
                uxWifiSensor.Visibility = Visibility.Visible;
                // Any positive LED active time shows as checked. Save writes back only 1 or 0.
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
                if (uxWifiSensor.staticIpAddressTextBox.Text.Equals("") || uxWifiSensor.staticIpAddressTextBox.Text == null) uxWifiSensor.uxToggleStatic.IsChecked = false;
                else  uxWifiSensor.staticIpAddressTextBox.Visibility = Visibility.Visible;
                uxWifiSensor.uxGatewaySubnet.Text = g.GatewaySubnet;
                uxWifiSensor.uxDefaultRouterIP.Text = g.DefaultRouterIP;
                uxWifiSensor.uxGatewayDNS.Text = g.GatewayDNS;
                // Slots 1 to 3 map to the three SSID and key pairs on the panel, in order.
                uxWifiSensor.SSID1.Text = g.WifiCredential(1).SSID;
                uxWifiSensor.uxSecurityKey.Password = g.WifiCredential(1).PassPhrase;
                uxWifiSensor.SSID2.Text = g.WifiCredential(2).SSID;
                uxWifiSensor.uxSecurityKey2.Password = g.WifiCredential(2).PassPhrase;
                uxWifiSensor.SSID3.Text = g.WifiCredential(3).SSID;
                uxWifiSensor.uxSecurityKey3.Password = g.WifiCredential(3).PassPhrase;

            }
            else
            {
                uxRecoveryGrid.Visibility = Visibility.Collapsed;
                uxWifiSensor.Visibility = Visibility.Collapsed;
            }

            // A sensor that cannot be updated gets every editable field locked: interval,
            // recovery, active hours and all WiFi settings.
            if (!Sensor.CanUpdate)
            {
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

        /// <summary>
        /// Save order: sensor fields are set in memory first, then the credentials and the gateway
        /// are saved, then the sensor. Any exception in any step shows a generic error and logs
        /// only its message.
        /// </summary>
        private void uxSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Sensor.SensorName = uxSensorNameGrid.uxSensorName.Text;
                Sensor.ReportInterval = uxReportIntervalGrid.uxReportInterval.Text.ToDouble();
                // The active-state interval always mirrors the report interval just entered.
                Sensor.ActiveStateInterval = Sensor.ReportInterval;
                // t is the local offset from UTC. Subtracting it turns the picked local times into
                // UTC: at UTC+2, a start of 08:00 is stored as 06:00, and at UTC-5 it becomes
                // 13:00.
                TimeSpan t = DateTime.Now.Subtract(DateTime.UtcNow);
                Sensor.SetTimeOfDayActive(uxStartEndTimeGrid.uxStartTime.Time.Subtract(t), uxStartEndTimeGrid.uxEndTime.Time.Subtract(t));
                // The hop limit is forced to 1 on every save, whatever was stored before.
                Sensor.MaximumNetworkHops = 1;
                // The gateway is loaded again here rather than reused from load. The same
                // three-part test as on load decides whether the gateway fields are written.
                Gateway g = Gateway.LoadBySensorID(Sensor.SensorID);
                if (Sensor.IsWiFiSensor && g != null && g.GatewayType != null)
                {
                    // Recovery is written only for WiFi sensors with a typed gateway.
                    Sensor.Recovery = uxRecoveryGrid.uxLinkModeTransmission.Text.ToInt();
                    g.LedActiveTime = uxWifiSensor.uxFlashLED.IsChecked ? 1 : 0;
                    g.ServerHostAddress = uxWifiSensor.uxServerhostAddressTxtBox.Text;
                    g.Port = uxWifiSensor.uxPortText.Text.ToInt();
                    g.GatewayIP = uxWifiSensor.staticIpAddressTextBox.Text;
                    g.GatewaySubnet = uxWifiSensor.uxGatewaySubnet.Text;
                    g.DefaultRouterIP = uxWifiSensor.uxDefaultRouterIP.Text;
                    g.GatewayDNS = uxWifiSensor.uxGatewayDNS.Text;
                    // Each credential slot is a separate object and is saved on its own, before
                    // the gateway itself.
                    GatewayWIFICredential g1 = g.WifiCredential(1);
                    GatewayWIFICredential g2 = g.WifiCredential(2);
                    GatewayWIFICredential g3 = g.WifiCredential(3);
                    g1.SSID = uxWifiSensor.SSID1.Text;
                    g1.PassPhrase = uxWifiSensor.uxSecurityKey.Password;
                    g2.SSID = uxWifiSensor.SSID2.Text;
                    g2.PassPhrase = uxWifiSensor.uxSecurityKey2.Password;
                    g3.SSID = uxWifiSensor.SSID3.Text;
                    g3.PassPhrase = uxWifiSensor.uxSecurityKey3.Password;
                    g1.Save();
                    g2.Save();
                    g3.Save();
                    g.Save();
                }
                // The sensor is saved after the gateway, so a gateway failure leaves the sensor
                // unsaved.
                Sensor.Save();
               
                // Refreshes the desktop's cached copy before the details page looks the sensor up
                // again by ID.
                DesktopInstance.UpdateSensorFromDatabase(Sensor.SensorID);
                MessageBox.Show("Success");
                DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(Sensor.SensorID)));
            }
            catch (Exception w)
            {
                // This also runs if the failure happens after Sensor.Save, for example while
                // refreshing or navigating.
                MessageBox.Show("ERROR: Edit Was not successful!");
                Desktop.Log("AdvancedEdit17: " + w.Message);
            }
        }

    }
}
