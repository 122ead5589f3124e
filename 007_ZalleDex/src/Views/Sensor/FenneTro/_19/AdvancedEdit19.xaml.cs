/*
 * Fills and saves the advanced settings form for one sensor. On load it reloads the sensor held as
 * its data context. If that sensor is a Wi-Fi unit whose gateway exists and has a type, it shows
 * the recovery and network panels and fills them from that gateway, and it locks every input when
 * the sensor cannot be updated. The save button writes the panels back onto the sensor and, under
 * the same Wi-Fi test, onto the gateway and its three credentials. It then saves them, refreshes
 * the desktop's copy of the sensor and opens that sensor's details screen.
 */
using System;
using System.Windows;

namespace ZalleDex.Views.Sensor.FenneTro._19
{
    public partial class AdvancedEdit19 : System.Windows.Controls.UserControl, ISensor, IDesktopInstance
    {
        /// <summary>
        /// Host desktop, set from outside. The save path uses it to refresh the sensor and swap the
        /// main content, so it must be assigned before the save button is clicked.
        /// </summary>
        private Desktop desktopInstance;

        public Desktop DesktopInstance
        {
            get { return desktopInstance; }
            set { desktopInstance = value; }
        }

        public AdvancedEdit19()
        {
            InitializeComponent();
        }

        public Belvador.Sensor Sensor
        {
            // Returns null when the data context holds anything other than a Sensor.
            get { return this.DataContext as Belvador.Sensor; }
            set { this.DataContext = value; }
        }

        private void Page_Load(object sender, RoutedEventArgs e)
        {
            // Needs a Sensor already set as the data context to read its ID. The stored copy then
            // replaces the data context, so the form starts from saved values.
            this.Sensor = Belvador.Sensor.Load(this.Sensor.SensorID);
            Belvador.Gateway gateway = Belvador.Gateway.LoadBySensorID(this.Sensor.SensorID);

            long minimumThreshold, maximumThreshold;
            Belvador.BelvadorApplicationBase.DefaultThresholds(this.Sensor, out minimumThreshold, out maximumThreshold);

            // A sensor counts as Wi-Fi here only if the gateway exists and has a type; the save
            // handler repeats this test before touching the gateway.
            if (this.Sensor.IsWiFiSensor && gateway != null && gateway.GatewayType != null)
            {
                uxRecoveryGrid.Visibility = Visibility.Visible;
                uxWifiSensor.Visibility = Visibility.Visible;

                // Any positive LED active time shows as checked, and saving writes back only 1 or
                // 0, so a stored 5 becomes 1.
                uxWifiSensor.uxFlashLED.IsChecked = gateway.LedActiveTime > 0;

                uxWifiSensor.uxServerhostAddressTxtBox.Text = gateway.ServerHostAddress;
                uxWifiSensor.uxPortText.Text = gateway.Port.ToString();
                uxWifiSensor.staticIpAddressTextBox.Text = gateway.GatewayIP;
                // An empty static IP turns the static toggle off. Otherwise the address box is
                // shown and the toggle keeps its current state.
                if (string.IsNullOrEmpty(uxWifiSensor.staticIpAddressTextBox.Text))
                    uxWifiSensor.uxToggleStatic.IsChecked = false;
                else
                    uxWifiSensor.staticIpAddressTextBox.Visibility = Visibility.Visible;
                uxWifiSensor.uxGatewaySubnet.Text = gateway.GatewaySubnet;
                uxWifiSensor.uxDefaultRouterIP.Text = gateway.DefaultRouterIP;
                uxWifiSensor.uxGatewayDNS.Text = gateway.GatewayDNS;

                // Credentials are addressed by slots 1 to 3, each giving an SSID and a pass
                // phrase.
                uxWifiSensor.SSID1.Text = gateway.WifiCredential(1).SSID;
                uxWifiSensor.uxSecurityKey.Password = gateway.WifiCredential(1).PassPhrase;
                uxWifiSensor.SSID2.Text = gateway.WifiCredential(2).SSID;
                uxWifiSensor.uxSecurityKey2.Password = gateway.WifiCredential(2).PassPhrase;
                uxWifiSensor.SSID3.Text = gateway.WifiCredential(3).SSID;
                uxWifiSensor.uxSecurityKey3.Password = gateway.WifiCredential(3).PassPhrase;
            }
            else
            {
                uxRecoveryGrid.Visibility = Visibility.Collapsed;
                uxWifiSensor.Visibility = Visibility.Collapsed;
            }

            // The Wi-Fi and recovery controls are locked too, even when their panels are
            // collapsed.
            if (!this.Sensor.CanUpdate)
            {
                uxIsActiveGrid.uxIsActive.IsEnabled = false;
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
        /// Sensor fields are set first, then the gateway and its credentials are saved, then the
        /// sensor. Any exception jumps to the catch, and saves that already ran stay done.
        /// </summary>
        private void uxSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Sensor.SensorName = uxSensorNameGrid.uxSensorName.Text;
                this.Sensor.ReportInterval = EllaTix.Extensions.ToDouble(uxReportIntervalGrid.uxReportInterval.Text);
                // The active state interval always takes the same value as the report interval.
                this.Sensor.ActiveStateInterval = this.Sensor.ReportInterval;

                // Local minus UTC gives the current offset; for a zone at UTC+2 it is two hours.
                // Subtracting it stores a local start of 08:00 as 06:00.
                TimeSpan utcOffset = DateTime.Now.Subtract(DateTime.UtcNow);
                this.Sensor.SetTimeOfDayActive(uxStartEndTimeGrid.uxStartTime.Time.Subtract(utcOffset), uxStartEndTimeGrid.uxEndTime.Time.Subtract(utcOffset));

                // The gateway is loaded again at save time rather than kept from load, so the
                // Wi-Fi test and the values written here apply to the stored gateway.
                Belvador.Gateway gateway = Belvador.Gateway.LoadBySensorID(this.Sensor.SensorID);
                if (this.Sensor.IsWiFiSensor && gateway != null && gateway.GatewayType != null)
                {
                    // Recovery is written only for Wi-Fi sensors; for other sensors the hidden
                    // recovery panel is ignored.
                    this.Sensor.Recovery = EllaTix.Extensions.ToInt(uxRecoveryGrid.uxLinkModeTransmission.Text);
                    gateway.LedActiveTime = uxWifiSensor.uxFlashLED.IsChecked ? 1 : 0;
                    gateway.ServerHostAddress = uxWifiSensor.uxServerhostAddressTxtBox.Text;
                    gateway.Port = EllaTix.Extensions.ToInt(uxWifiSensor.uxPortText.Text);
                    gateway.GatewayIP = uxWifiSensor.staticIpAddressTextBox.Text;
                    gateway.GatewaySubnet = uxWifiSensor.uxGatewaySubnet.Text;
                    gateway.DefaultRouterIP = uxWifiSensor.uxDefaultRouterIP.Text;
                    gateway.GatewayDNS = uxWifiSensor.uxGatewayDNS.Text;

                    Belvador.GatewayWIFICredential credential1 = gateway.WifiCredential(1);
                    Belvador.GatewayWIFICredential credential2 = gateway.WifiCredential(2);
                    Belvador.GatewayWIFICredential credential3 = gateway.WifiCredential(3);
                    credential1.SSID = uxWifiSensor.SSID1.Text;
                    credential1.PassPhrase = uxWifiSensor.uxSecurityKey.Password;
                    credential2.SSID = uxWifiSensor.SSID2.Text;
                    credential2.PassPhrase = uxWifiSensor.uxSecurityKey2.Password;
                    credential3.SSID = uxWifiSensor.SSID3.Text;
                    credential3.PassPhrase = uxWifiSensor.uxSecurityKey3.Password;

                    // All three credential slots are saved every time, including ones left blank,
                    // and before the gateway itself.
                    credential1.Save();
                    credential2.Save();
                    credential3.Save();
                    gateway.Save();
                }

                // The sensor is saved last, so a failure here comes after the gateway changes were
                // already saved.
                this.Sensor.Save();
                // The desktop's copy is refreshed before FindSensor looks the sensor up, so the
                // details screen shows the saved values.
                DesktopInstance.UpdateSensorFromDatabase(this.Sensor.SensorID);
                MessageBox.Show("Success");
                DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(this.Sensor.SensorID)));
            }
            catch (Exception ex)
            {
                // Any failure shows the same message, and only the exception message goes to the
                // log.
                MessageBox.Show("ERROR: Edit Was not successful!");
                Desktop.Log("AdvancedEdit19: " + ex.Message);
            }
        }
    }
}
