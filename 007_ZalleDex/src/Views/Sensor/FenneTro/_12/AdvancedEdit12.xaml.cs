/*
 * Edits one sensor and, for a Wi-Fi sensor, the gateway record found by its sensor ID. The Sensor
 * lives in the DataContext. Page_Load replaces it with a fresh database copy, fills the Wi-Fi
 * panel from the gateway and locks the fields when the sensor cannot be updated. uxSave_Click
 * copies the fields back, derives the active interval and caps the hysteresis. It then saves the
 * credentials, the gateway and finally the sensor, and uses DesktopInstance to refresh the desktop
 * and show the details view. A Sensor must be assigned before the control loads, and
 * DesktopInstance before Save is pressed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Belvador;
using ZalleDex.Views;
using ToggleSwitch;
using EllaTix;

namespace ZalleDex.Views.Sensor.FenneTro._12
{
    /// <summary>
    /// Interaction logic for AdvancedEdit12.xaml
    /// </summary>
    public partial class AdvancedEdit12 : UserControl, ISensor, IDesktopInstance
    {
        public AdvancedEdit12()
        {
            InitializeComponent();
        }
        #region Properties
        /// <summary>
        /// Backs DesktopInstance and is read only in uxSave_Click, after Sensor.Save, so the host
        /// must assign it before saving.
        /// </summary>
        private Desktop _DesktopInstance;
        public Desktop DesktopInstance
        {
            get { return _DesktopInstance; }
            set { _DesktopInstance = value; }
        }
        /// <summary>
        /// Gets/Sets the current Sensor to be used.
        /// </summary>
        public Belvador.Sensor Sensor
        {
            // Returns null when the DataContext is not a Sensor; Page_Load reads Sensor.SensorID
            // at once, so the host must set a Sensor first.
            get { return DataContext as Belvador.Sensor; }
            set { DataContext = value; }
        }
        #endregion
        private void Page_Load(object sender, RoutedEventArgs e)
        {
            // Reloads by ID and resets the DataContext, so bound fields show the stored values
            // rather than the state of the object the host passed in.
            Sensor = Belvador.Sensor.Load(Sensor.SensorID);

            // Both `is` tests below fail on a null gateway or a null GatewayType, and the Wi-Fi
            // panel is then collapsed.
            Gateway g = Gateway.LoadBySensorID(Sensor.SensorID);
            // Wi-Fi CONFIG
            if (Sensor.IsWiFiSensor && g is Gateway && g.GatewayType is GatewayType)
            {
                uxWifiSensor.Visibility = Visibility.Visible;

                //Determine if LED is on or off
                if(g.LedActiveTime > 0)
                {
                    // Any positive LedActiveTime checks the box; Save writes back only 1 or 0, so
                    // a stored 30 becomes 1 after a save.
                    uxWifiSensor.uxFlashLED.IsChecked = true;
                }
                else
                {
                    uxWifiSensor.uxFlashLED.IsChecked = false;
                }

                //Load GP Hub configuration settings
                uxWifiSensor.uxServerhostAddressTxtBox.Text = g.ServerHostAddress;
                uxWifiSensor.uxPortText.Text = g.Port.ToString();
                uxWifiSensor.staticIpAddressTextBox.Text = g.GatewayIP;

                // A blank gateway IP turns the static toggle off; a non-blank one only makes the
                // IP box visible and leaves the toggle as it is.
                if (uxWifiSensor.staticIpAddressTextBox.Text.Equals("") || uxWifiSensor.staticIpAddressTextBox.Text == null)
                    uxWifiSensor.uxToggleStatic.IsChecked = false;
                else
                    uxWifiSensor.staticIpAddressTextBox.Visibility = Visibility.Visible;

                uxWifiSensor.uxGatewaySubnet.Text = g.GatewaySubnet;
                uxWifiSensor.uxDefaultRouterIP.Text = g.DefaultRouterIP;
                uxWifiSensor.uxGatewayDNS.Text = g.GatewayDNS;

                // Credential slots are numbered 1 to 3, and each slot is fetched separately for
                // its SSID and its passphrase.
                uxWifiSensor.SSID1.Text = g.WifiCredential(1).SSID;
                uxWifiSensor.uxSecurityKey.Password = g.WifiCredential(1).PassPhrase;

                uxWifiSensor.SSID2.Text = g.WifiCredential(2).SSID;
                uxWifiSensor.uxSecurityKey2.Password = g.WifiCredential(2).PassPhrase;

                uxWifiSensor.SSID3.Text = g.WifiCredential(3).SSID;
                uxWifiSensor.uxSecurityKey3.Password = g.WifiCredential(3).PassPhrase;
            }
            else
            {
                uxWifiSensor.Visibility = Visibility.Collapsed;
            }
            

            // The Wi-Fi fields are locked even when that panel is collapsed; the Save button stays
            // enabled.
            if (!Sensor.CanUpdate)
            {
                uxCalValGrid1.IsEnabled = false;
                uxCalValGrid2.IsEnabled = false;
                uxCalValGrid3.uxCalValtxtBox.IsReadOnly = true;
                uxCalValGrid4.uxCalValtxtBox.IsReadOnly = true;
                uxHysteresisGrid.uxAwareStateBuffer.IsReadOnly = true;
                uxHysteresisGrid.uxAwareStateBufferSlider.IsEnabled = false;
                uxRecoveryGrid.uxLinkModeTransmission.IsReadOnly = true;
                uxRecoveryGrid.uxLinkModeTransmissionSlider.IsEnabled = false;

                // Wi-Fi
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
                

                uxReportIntervalGrid.uxReportInterval.IsReadOnly = true;
                uxReportIntervalGrid.uxReportIntervalSlider.IsEnabled = false;

            }
        }

        private void uxSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Sensor.SensorName = uxSensorNameGrid.uxSensorName.Text;
                Sensor.ReportInterval = uxReportIntervalGrid.uxReportInterval.Text.ToDouble();
                // The active-state interval always follows the report interval, and the
                // time-of-day window is set to zero at both ends.
                Sensor.ActiveStateInterval = Sensor.ReportInterval;
                Sensor.SetTimeOfDayActive(new TimeSpan(0), new TimeSpan(0));

                // Each checkbox maps to 1 when checked and 0 when not.
                if ((bool)uxCalValGrid1.CalVal1Chk.IsChecked)
                    Sensor.Calibration1 = 1;
                else
                    Sensor.Calibration1 = 0;

                if ((bool)uxCalValGrid2.CalVal1Chk.IsChecked)
                    Sensor.Calibration2 = 1;
                else
                    Sensor.Calibration2 = 0;

                Sensor.Calibration3 = uxCalValGrid3.uxCalValtxtBox.Text.ToLong();
                Sensor.Calibration4 = uxCalValGrid4.uxCalValtxtBox.Text.ToLong();

                Sensor.MaximumNetworkHops = 1;

                // The box holds minutes and the value is stored in seconds, so 2.5 becomes 150; a
                // blank box keeps the previously loaded hysteresis.
                if (!string.IsNullOrWhiteSpace(uxHysteresisGrid.uxAwareStateBuffer.Text))
                    Sensor.Hysteresis = (uxHysteresisGrid.uxAwareStateBuffer.Text.ToDouble() * 60).ToLong();

                // Hysteresis / 60.0 keeps the fraction: with interval 2 and hysteresis 150, 2.5 > 2,
                // so hysteresis becomes 120; with interval 1 and hysteresis 180, 3 > 1, so
                // hysteresis becomes 60.
                if (Sensor.ReportInterval < (Sensor.Hysteresis / 60.0))
                    Sensor.Hysteresis = (Sensor.ReportInterval * 60).ToLong();

                Sensor.Recovery = uxRecoveryGrid.uxLinkModeTransmission.Text.ToInt();


                // The gateway is loaded again here, so the values saved come only from the current
                // field contents.
                Gateway g = Gateway.LoadBySensorID(Sensor.SensorID);

                if (Sensor.IsWiFiSensor && g is Gateway && g.GatewayType is GatewayType)
                {
                    #region Save wifi sensor settings

                    g.LedActiveTime = (bool)uxWifiSensor.uxFlashLED.IsChecked ? 1 : 0;
                    g.ServerHostAddress = uxWifiSensor.uxServerhostAddressTxtBox.Text;
                    g.Port = uxWifiSensor.uxPortText.Text.ToInt();
                    g.GatewayIP = uxWifiSensor.staticIpAddressTextBox.Text;
                    g.GatewaySubnet = uxWifiSensor.uxGatewaySubnet.Text;
                    g.DefaultRouterIP = uxWifiSensor.uxDefaultRouterIP.Text;
                    g.GatewayDNS = uxWifiSensor.uxGatewayDNS.Text;

                    // Each slot is fetched once, edited and saved on its own before the gateway
                    // itself is saved.
                    GatewayWIFICredential WiFi1 = g.WifiCredential(1);
                    GatewayWIFICredential WiFi2 = g.WifiCredential(2);
                    GatewayWIFICredential WiFi3 = g.WifiCredential(3);

                    WiFi1.SSID = uxWifiSensor.SSID1.Text;
                    WiFi1.PassPhrase = uxWifiSensor.uxSecurityKey.Password;

                    WiFi2.SSID = uxWifiSensor.SSID2.Text;
                    WiFi2.PassPhrase = uxWifiSensor.uxSecurityKey2.Password;

                    WiFi3.SSID = uxWifiSensor.SSID3.Text;
                    WiFi3.PassPhrase = uxWifiSensor.uxSecurityKey3.Password;

                    WiFi1.Save();
                    WiFi2.Save();
                    WiFi3.Save();

                            
                    g.Save();
                    #endregion
                }

                // The sensor is saved last, so an exception while saving the gateway or the
                // credentials leaves the sensor unsaved. The desktop's copy is then refreshed from
                // the database before navigating.
                Sensor.Save();
                DesktopInstance.UpdateSensorFromDatabase(Sensor.SensorID);
                MessageBox.Show("Success");

                // Leaves this screen for the details view of the sensor as the desktop now holds
                // it.
                DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(Sensor.SensorID)));
            }
            catch (Exception ex)
            {
                // Any failure shows the same message and logs only the exception text; saves that
                // already succeeded are not undone.
                MessageBox.Show("ERROR: Edit Was not successful!");
                Desktop.Log("AdvancedEdit12: " + ex.Message);
            }
        }
    }
}
