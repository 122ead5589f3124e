/*
 * Loads a sensor and, for Wi-Fi sensors, its gateway record, shows their settings in grouped child
 * controls, and writes the edits back on save. Page_Load reloads the sensor by its ID, copies the
 * gateway's network fields and three Wi-Fi credential slots into uxWifiSensor, and locks the
 * inputs when the sensor cannot be updated. uxSave_Click copies the form back, saves the
 * credentials, then the gateway, then the sensor, and then refreshes the desktop's copy and opens
 * the details page. The Sensor must already be set through DataContext when the control loads,
 * since its SensorID drives both loads.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Belvador;
using EllaTix;


namespace ZalleDex.Views.Sensor.FenneTro._27
{
    public partial class AdvancedEdit27 : UserControl, ISensor, IDesktopInstance
    {
        /// <summary>
        /// Host window used after a save to refresh its cached sensor and swap the main content; it
        /// must be assigned before uxSave_Click runs.
        /// </summary>
        public Desktop DesktopInstance { get; set; }

        public AdvancedEdit27()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Kept in DataContext so the XAML bindings see the same object; the getter yields null
        /// when DataContext holds anything other than a Sensor.
        /// </summary>
        public Belvador.Sensor Sensor
        {
            get { return this.DataContext as Belvador.Sensor; }
            set { this.DataContext = value; }
        }

        private void Page_Load(object sender, RoutedEventArgs e)
        {
            // Replaces the passed-in sensor with a fresh copy loaded by its ID, which also resets
            // DataContext so the bindings show the stored values.
            Sensor = Belvador.Sensor.Load(Sensor.SensorID);
            Belvador.Gateway gatewayWifi = Belvador.Gateway.LoadBySensorID(Sensor.SensorID);

            // The Wi-Fi panel is shown and filled only when the sensor is a Wi-Fi sensor and a
            // gateway with a set type was found for it; otherwise it keeps its XAML visibility.
            if (Sensor.IsWiFiSensor && gatewayWifi != null && gatewayWifi.GatewayType != null)
            {
                uxWifiSensor.Visibility = Visibility.Visible;

                // Any positive LedActiveTime counts as flashing on; a save writes back only 1 or
                // 0.
                if (gatewayWifi.LedActiveTime > 0)
                {
                    uxWifiSensor.uxFlashLED.IsChecked = true;
                }
                else
                {
                    uxWifiSensor.uxFlashLED.IsChecked = false;
                }

                uxWifiSensor.uxServerhostAddressTxtBox.Text = gatewayWifi.ServerHostAddress;
                uxWifiSensor.uxPortText.Text = gatewayWifi.Port.ToString();
                uxWifiSensor.staticIpAddressTextBox.Text = gatewayWifi.GatewayIP;
                // An empty gateway IP leaves the static toggle off; a non-empty one shows the
                // address box.
                if (uxWifiSensor.staticIpAddressTextBox.Text.Equals("") || uxWifiSensor.staticIpAddressTextBox.Text == null)
                    uxWifiSensor.uxToggleStatic.IsChecked = false;
                else
                    uxWifiSensor.staticIpAddressTextBox.Visibility = Visibility.Visible;
                uxWifiSensor.uxGatewaySubnet.Text = gatewayWifi.GatewaySubnet;
                uxWifiSensor.uxDefaultRouterIP.Text = gatewayWifi.DefaultRouterIP;
                uxWifiSensor.uxGatewayDNS.Text = gatewayWifi.GatewayDNS;
                // Credential slots are numbered 1 to 3 and map in order to the SSID1..3 boxes and
                // the three security key boxes.
                uxWifiSensor.SSID1.Text = gatewayWifi.WifiCredential(1).SSID;
                uxWifiSensor.uxSecurityKey.Password = gatewayWifi.WifiCredential(1).PassPhrase;
                uxWifiSensor.SSID2.Text = gatewayWifi.WifiCredential(2).SSID;
                uxWifiSensor.uxSecurityKey2.Password = gatewayWifi.WifiCredential(2).PassPhrase;
                uxWifiSensor.SSID3.Text = gatewayWifi.WifiCredential(3).SSID;
                uxWifiSensor.uxSecurityKey3.Password = gatewayWifi.WifiCredential(3).PassPhrase;
            }

            // Read-only sensors keep their values visible, but the interval, time, sync and Wi-Fi
            // inputs are locked.
            if (!Sensor.CanUpdate)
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
                Sensor.SensorName = uxSensorNameGrid.uxSensorName.Text;
                Sensor.ActiveStateInterval = uxActiveStateIntervalGrid.uxActiveStateInterval.Text.ToDouble();
                Sensor.ReportInterval = uxReportIntervalGrid.uxReportInterval.Text.ToDouble();
                // tsmode is the local offset from UTC; subtracting it turns the picked local times
                // into UTC. For example, at UTC+2 a start of 08:00 is stored as 06:00.
                var tsmode = DateTime.Now.Subtract(DateTime.UtcNow);
                this.Sensor.SetTimeOfDayActive(uxStartEndTimeGrid.uxStartTime.Time.Subtract(tsmode), uxStartEndTimeGrid.uxEndTime.Time.Subtract(tsmode));
                // Measurements per transmission and network hops are set to 1 on every save,
                // whatever they were before.
                Sensor.MeasurementsPerTransmission = 1;
                Sensor.MaximumNetworkHops = 1;

                // With the sync toggle on, a transmit offset of 5 is stored; with it off, 0 is
                // stored.
                if (uxSyncGrid.uxtogsync.IsChecked)
                {
                    Sensor.TransmitOffset = 5;
                }
                else
                {
                    Sensor.TransmitOffset = 0;
                }

                // The gateway is looked up again rather than kept from Page_Load, and the same
                // Wi-Fi check decides whether its fields are written.
                Belvador.Gateway gatewayWifi = Belvador.Gateway.LoadBySensorID(Sensor.SensorID);

                if (Sensor.IsWiFiSensor && gatewayWifi != null && gatewayWifi.GatewayType != null)
                {
                    gatewayWifi.LedActiveTime = uxWifiSensor.uxFlashLED.IsChecked == true ? 1 : 0;
                    gatewayWifi.ServerHostAddress = uxWifiSensor.uxServerhostAddressTxtBox.Text;
                    gatewayWifi.Port = uxWifiSensor.uxPortText.Text.ToInt();
                    gatewayWifi.GatewayIP = uxWifiSensor.staticIpAddressTextBox.Text;
                    gatewayWifi.GatewaySubnet = uxWifiSensor.uxGatewaySubnet.Text;
                    gatewayWifi.DefaultRouterIP = uxWifiSensor.uxDefaultRouterIP.Text;
                    gatewayWifi.GatewayDNS = uxWifiSensor.uxGatewayDNS.Text;

                    var wifiCred1 = gatewayWifi.WifiCredential(1);
                    var wifiCred2 = gatewayWifi.WifiCredential(2);
                    var wifiCred3 = gatewayWifi.WifiCredential(3);

                    wifiCred1.SSID = uxWifiSensor.SSID1.Text;
                    wifiCred1.PassPhrase = uxWifiSensor.uxSecurityKey.Password;
                    wifiCred2.SSID = uxWifiSensor.SSID2.Text;
                    wifiCred2.PassPhrase = uxWifiSensor.uxSecurityKey2.Password;
                    wifiCred3.SSID = uxWifiSensor.SSID3.Text;
                    wifiCred3.PassPhrase = uxWifiSensor.uxSecurityKey3.Password;

                    // Each credential is saved, then the gateway, then the sensor; the sensor is
                    // saved even when no Wi-Fi gateway applies.
                    wifiCred1.Save();
                    wifiCred2.Save();
                    wifiCred3.Save();

                    gatewayWifi.Save();
                }
                Sensor.Save();

                // Refreshing the desktop's copy from the database first means FindSensor below
                // returns the saved values for the details page.
                this.DesktopInstance.UpdateSensorFromDatabase(this.Sensor.SensorID);
                MessageBox.Show("Success");

                SensorDetails detailsPage = new SensorDetails(this.DesktopInstance.FindSensor(this.Sensor.SensorID));
                this.DesktopInstance.SetMainContent(detailsPage);
            }
            catch (Exception ex)
            {
                // Any exception in the save path shows a generic message and logs the exception
                // text, prefixed with this control's name.
                MessageBox.Show("ERROR: Edit Was not successful!");
                Desktop.Log("AdvancedEdit27: " + ex.Message);
            }
        }
    }
}
