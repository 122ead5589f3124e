/*
 * Edits a sensor's settings and, for a Wi-Fi sensor, also the settings of the gateway found by
 * that sensor's ID. On load the sensor is fetched again by the ID already in the DataContext. The
 * Wi-Fi panel is filled from the gateway, and every input is locked when the sensor cannot be
 * updated. Save copies the fields back and saves the three Wi-Fi credentials, then the gateway,
 * then the sensor. It then refreshes the desktop's copy of the sensor and switches the main
 * content to the sensor's details page. A failure in that chain shows a generic error and is
 * logged with its message.
 */
using System;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

using Belvador;
using EllaTix;


namespace ZalleDex.Views.Sensor.FenneTro._40
{
    /// <summary>
    /// Interaction logic for AdvancedEdit40.xaml
    /// </summary>
    public partial class AdvancedEdit40 : UserControl, ISensor, IDesktopInstance
    {
        /// <summary>
        /// Host desktop, assigned from outside; save needs it to refresh the sensor and navigate,
        /// so it must be set before uxSave_Click runs.
        /// </summary>
        Desktop _desktopInstance;
        public Desktop DesktopInstance
        {
            get { return _desktopInstance; }
            set { _desktopInstance = value; }
        }

        public AdvancedEdit40()
        {
            InitializeComponent();
        }

        #region ISensor Members

        /// <summary>
        /// Backed by the DataContext, so XAML bindings see the same sensor; the getter yields null
        /// when the DataContext is not a Sensor.
        /// </summary>
        public Belvador.Sensor Sensor
        {
            get
            {
                return this.DataContext as Belvador.Sensor;
            }
            set
            {
                this.DataContext = value;

            }
        }

        #endregion

        /// <summary>
        /// Sensor must already be set, because its SensorID is used to load a fresh copy, and that
        /// copy then replaces the DataContext.
        /// </summary>
        private void Page_Load(object sender, RoutedEventArgs e)
        {
            this.Sensor = Belvador.Sensor.Load(this.Sensor.SensorID);

            Gateway g = Gateway.LoadBySensorID(this.Sensor.SensorID);
            // The panel is shown and filled only for a Wi-Fi sensor whose gateway was found and
            // has a type; in any other case it is left as it is.
            if (this.Sensor.IsWiFiSensor && g != null && g.GatewayType != null)
            {
                uxWifiSensor.Visibility = Visibility.Visible;
                // Any positive LED active time shows the toggle as on, but save writes back only 1
                // or 0, so a stored 5 becomes 1 after saving.
                if(g.LedActiveTime > 0) ((ToggleSwitch.ToggleSwitchBase)uxWifiSensor.uxFlashLED).IsChecked = true;
                else ((ToggleSwitch.ToggleSwitchBase)uxWifiSensor.uxFlashLED).IsChecked = false;
                uxWifiSensor.uxServerhostAddressTxtBox.Text = g.ServerHostAddress;
                uxWifiSensor.uxPortText.Text = g.Port.ToString();
                uxWifiSensor.staticIpAddressTextBox.Text = g.GatewayIP;
                // An empty gateway IP switches the static-IP toggle off; otherwise the address box
                // is made visible.
                if (uxWifiSensor.staticIpAddressTextBox.Text.Equals("") || uxWifiSensor.staticIpAddressTextBox.Text == null) 
                    ((ToggleSwitch.ToggleSwitchBase)uxWifiSensor.uxToggleStatic).IsChecked = false;
                else uxWifiSensor.staticIpAddressTextBox.Visibility = Visibility.Visible;
                uxWifiSensor.uxGatewaySubnet.Text = g.GatewaySubnet;
                uxWifiSensor.uxDefaultRouterIP.Text = g.DefaultRouterIP;
                uxWifiSensor.uxGatewayDNS.Text = g.GatewayDNS;
                // Credential slots 1, 2 and 3 fill the three SSID and key pairs, and save writes
                // them back in the same slot order.
                uxWifiSensor.SSID1.Text = g.WifiCredential(1).SSID;
                uxWifiSensor.uxSecurityKey.Password = g.WifiCredential(1).PassPhrase;
                uxWifiSensor.SSID2.Text = g.WifiCredential(2).SSID;
                uxWifiSensor.uxSecurityKey2.Password = g.WifiCredential(2).PassPhrase;
                uxWifiSensor.SSID3.Text = g.WifiCredential(3).SSID;
                uxWifiSensor.uxSecurityKey3.Password = g.WifiCredential(3).PassPhrase;
            }
            // Read-only sensors get all editable inputs locked, including those on the Wi-Fi panel
            // even when that panel was not filled.
            if (!this.Sensor.CanUpdate)
            {
                uxActiveStateIntervalGrid.uxActiveStateInterval.IsReadOnly = true;
                uxActiveStateIntervalGrid.uxActiveStateIntervalSlider.IsEnabled = false;
                uxRecoveryGrid.uxLinkModeTransmission.IsReadOnly = true;
                uxRecoveryGrid.uxLinkModeTransmissionSlider.IsEnabled = false;
                uxReportIntervalGrid.uxReportInterval.IsReadOnly = true;
                uxReportIntervalGrid.uxReportIntervalSlider.IsEnabled = false;
                uxStartEndTimeGrid.uxEndTime.IsEnabled = false;
                uxStartEndTimeGrid.uxSensorOn.IsEnabled = false;
                uxStartEndTimeGrid.uxSensorTime.IsEnabled = false;
                uxStartEndTimeGrid.uxStartTime.IsEnabled = false;
                uxSyncGrid.uxgSync.IsEnabled = false;
                uxSyncGrid.uxtogsync.IsEnabled = false;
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

        private void uxSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                this.Sensor.SensorName = uxSensorNameGrid.uxSensorName.Text;
                this.Sensor.ActiveStateInterval = uxActiveStateIntervalGrid.uxActiveStateInterval.Text.ToDouble();
                this.Sensor.ReportInterval = (double)uxReportIntervalGrid.uxReportInterval.Text.ToLong();




                // Local offset from UTC. For example, with local time two hours ahead the offset
                // is +2h, so a start time of 08:00 is passed on as 06:00.
                TimeSpan timeZoneDifference = DateTime.Now.Subtract(DateTime.UtcNow);
                this.Sensor.SetTimeOfDayActive(uxStartEndTimeGrid.uxStartTime.Time.Subtract(timeZoneDifference), uxStartEndTimeGrid.uxEndTime.Time.Subtract(timeZoneDifference));

                // Not user configurable.  Only to be set by the server.
                this.Sensor.MeasurementsPerTransmission = 1;
                this.Sensor.MaximumNetworkHops = 1;






                // Sync on gives a transmit offset of 5 and sync off gives 0.
                if (uxSyncGrid.uxtogsync.IsChecked)
                {
                    this.Sensor.TransmitOffset = 5;
                }
                else
                {
                    this.Sensor.TransmitOffset = 0;
                }


                // The gateway is loaded again and passed through the same test as on load, so
                // gateway fields are written only when the panel was filled.
                Gateway g = Gateway.LoadBySensorID(this.Sensor.SensorID);
                if (this.Sensor.IsWiFiSensor && g != null && g.GatewayType != null)
                {
                    g.LedActiveTime = uxWifiSensor.uxFlashLED.IsChecked? 1: 0;
                    g.ServerHostAddress = uxWifiSensor.uxServerhostAddressTxtBox.Text;
                    g.Port = uxWifiSensor.uxPortText.Text.ToInt();
                    g.GatewayIP = uxWifiSensor.staticIpAddressTextBox.Text;
                    g.GatewaySubnet = uxWifiSensor.uxGatewaySubnet.Text;
                    g.DefaultRouterIP = uxWifiSensor.uxDefaultRouterIP.Text;
                    g.GatewayDNS = uxWifiSensor.uxGatewayDNS.Text;

                    GatewayWIFICredential g1 = g.WifiCredential(1);
                    GatewayWIFICredential g2 = g.WifiCredential(2);
                    GatewayWIFICredential g3 = g.WifiCredential(3);

                    g1.SSID = uxWifiSensor.SSID1.Text;
                    g1.PassPhrase = uxWifiSensor.uxSecurityKey.Password;
                    g2.SSID = uxWifiSensor.SSID2.Text;
                    g2.PassPhrase = uxWifiSensor.uxSecurityKey2.Password;
                    g3.SSID = uxWifiSensor.SSID3.Text;
                    g3.PassPhrase = uxWifiSensor.uxSecurityKey3.Password;
                    // Credentials are saved before the gateway, and the sensor after both; an
                    // exception at any step skips the remaining saves, the refresh and the
                    // navigation.
                    g1.Save();
                    g2.Save();
                    g3.Save();
                    g.Save();
                }


                this.Sensor.Save();
                // The desktop copy is refreshed from the database before FindSensor looks it up,
                // so the details page shows the saved values.
                DesktopInstance.UpdateSensorFromDatabase(this.Sensor.SensorID);
                MessageBox.Show("Success");
                DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(this.Sensor.SensorID)));
            }
            catch (Exception ex)
            {
                MessageBox.Show("ERROR: Edit Not successful!");
                Desktop.Log("AdvancedEdit40: " + ex.Message);
            }
        }
    }
}
