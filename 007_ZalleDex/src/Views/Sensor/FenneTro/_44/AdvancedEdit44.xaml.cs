/*
 * Lets a user edit one sensor's settings and either save them or reset the sensor to its defaults.
 * Page_Load reloads the sensor by ID and loads the gateway tied to it. It sets the heartbeat
 * slider range, fills the Wi-Fi panel only for Wi-Fi sensors with a typed gateway, and locks
 * inputs when the sensor cannot be updated. Save reads the controls, clamps each value and writes
 * it back into its control, and fills a name-value collection handed to SetProfileSettings. It
 * saves the gateway and its credentials, then the sensor, then refreshes the desktop and opens the
 * details view. Sensor must be set before Page_Load runs, and DesktopInstance before either button
 * is clicked.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using EllaTix;
using Sensor_PowerAware = Belvador.Sensor;

namespace ZalleDex.Views.Sensor.FenneTro._44
{
    public partial class AdvancedEdit44 : UserControl, ISensor, IDesktopInstance
    {
        #region public Sensor Sensor 

        public static readonly DependencyProperty SensorProperty = DependencyProperty.Register("Sensor", typeof(Sensor_PowerAware), typeof(AdvancedEdit44), new UIPropertyMetadata(null));
        /// <summary>
        /// The sensor is stored as DataContext so child controls bound to it inherit it; the getter
        /// returns null when DataContext holds anything else.
        /// </summary>
        public Sensor_PowerAware Sensor
        {
            get { return DataContext as Sensor_PowerAware; }
            set { DataContext = value; }
        }

        #endregion

        /// <summary>
        /// Host used by Save and Default to refresh the cached sensor and swap the main content;
        /// both handlers dereference it.
        /// </summary>
        public Desktop DesktopInstance { get; set; }

        public AdvancedEdit44()
        {
            InitializeComponent();
        }

        private void Page_Load(object sender, RoutedEventArgs e)
        {
            // The designer has no sensor or database, so loading stops there.
            if (DesignerProperties.GetIsInDesignMode(new DependencyObject())) return;

            // Replaces DataContext with a fresh copy from the database, so this.Sensor must
            // already be non-null here.
            this.Sensor = Sensor_PowerAware.Load(this.Sensor.SensorID);

            // The gateway may be null; the Wi-Fi condition below checks for that.
            var gw = Belvador.Gateway.LoadBySensorID(this.Sensor.SensorID);

            // The slider allows whole hours from 1 to 720, but Save accepts typed values down to
            // one minute (1/60 hour).
            uxReportIntervalGrid.uxReportIntervalSlider.Minimum = 1;
            uxReportIntervalGrid.uxReportIntervalSlider.Maximum = 720;
            uxReportIntervalGrid.uxReportIntervalSlider.IsSnapToTickEnabled = true;
            uxReportIntervalGrid.uxReportIntervalSlider.TickFrequency = 1;
            
            // The same three-part condition is used in Save to decide whether gateway settings get
            // written, so what is shown and what is saved stay in step.
            if(this.Sensor.IsWiFiSensor && gw != null && gw.GatewayType != null)
            {
                uxRecoveryGrid.Visibility = System.Windows.Visibility.Visible;
                uxWifiSensor.Visibility = System.Windows.Visibility.Visible;

                // Any positive LED time shows as on; Save writes back only 1 or 0, so a larger
                // stored value becomes 1 after a save.
                if(gw.LedActiveTime > 0)
                {
                    uxWifiSensor.uxFlashLED.IsChecked = true;
                }
                else
                {
                    uxWifiSensor.uxFlashLED.IsChecked = false;
                }

                uxWifiSensor.uxServerhostAddressTxtBox.Text = gw.ServerHostAddress;
                uxWifiSensor.uxPortText.Text = gw.Port.ToString();
                uxWifiSensor.staticIpAddressTextBox.Text = gw.GatewayIP;
                // An empty stored gateway IP turns the static toggle off; otherwise the static IP
                // box is made visible.
                if (uxWifiSensor.staticIpAddressTextBox.Text.Equals("") || uxWifiSensor.staticIpAddressTextBox.Text == null) uxWifiSensor.uxToggleStatic.IsChecked = false;
                else uxWifiSensor.staticIpAddressTextBox.Visibility = System.Windows.Visibility.Visible;
                uxWifiSensor.uxGatewaySubnet.Text = gw.GatewaySubnet;
                uxWifiSensor.uxDefaultRouterIP.Text = gw.DefaultRouterIP;
                uxWifiSensor.uxGatewayDNS.Text = gw.GatewayDNS;

                // Credential slots 1 to 3 map to the three SSID and passphrase rows.
                uxWifiSensor.SSID1.Text = gw.WifiCredential(1).SSID;
                uxWifiSensor.uxSecurityKey.Password = gw.WifiCredential(1).PassPhrase;

                uxWifiSensor.SSID2.Text = gw.WifiCredential(2).SSID;
                uxWifiSensor.uxSecurityKey2.Password = gw.WifiCredential(2).PassPhrase;

                uxWifiSensor.SSID3.Text = gw.WifiCredential(3).SSID;
                uxWifiSensor.uxSecurityKey3.Password = gw.WifiCredential(3).PassPhrase;
            }
            else
            {
                // Hidden keeps the panels' layout space, unlike Collapsed.
                uxWifiSensor.Visibility = System.Windows.Visibility.Hidden;
                uxRecoveryGrid.Visibility = System.Windows.Visibility.Hidden;
            }
            
            // Sensors that cannot be updated get read-only text boxes and disabled sliders,
            // toggles and password boxes.
            if (!this.Sensor.CanUpdate)
            {
                uxIsActive.uxIsActive.IsEnabled = false;
                uxMinMaxHystGrid.uxMaxThreshold.IsReadOnly = true;
                uxMinMaxHystGrid.uxMinThreshold.IsReadOnly = true;
                uxMinMaxHystGrid.uxMaxThresholdSlide.IsEnabled = false;
                uxMinMaxHystGrid.uxMinThresholdSlide.IsEnabled = false;
                uxMinMaxHystGrid.uxHysterisis.IsReadOnly = true;
                uxMinMaxHystGrid.uxHysterisisSlide.IsEnabled = false;
                uxRecoveryGrid.uxLinkModeTransmission.IsReadOnly = true;
                uxRecoveryGrid.uxLinkModeTransmissionSlider.IsEnabled = false;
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
                uxReportIntervalGrid.uxReportInterval.IsReadOnly = true;
                uxReportIntervalGrid.uxReportIntervalSlider.IsEnabled = false;
            }
        }

        /// <summary>
        /// Wipes the slate clean. i.e. make your changes then use this to revert it.
        /// </summary>
        private void uxDefault_Click(object sender, RoutedEventArgs e)
        {
            // Resets and persists immediately without confirmation, then opens the details view,
            // so nothing typed on this screen is kept.
            this.Sensor.SetDefaults(false);
            this.Sensor.Save();
            DesktopInstance.UpdateSensorFromDatabase(this.Sensor.SensorID);
            DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(this.Sensor.SensorID)));
        }

        private void uxSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Keys are pre-seeded with empty values; indexer assignments below replace all
                // values stored under a key, and Hysteresis_Manual is added only when its box is
                // filled.
                NameValueCollection profileSettings = new NameValueCollection();
                profileSettings.Add("Baudrate", "");
                profileSettings.Add("DataBits", "");
                profileSettings.Add("Parity", "");
                profileSettings.Add("StopBits", "");
                profileSettings.Add("PacketSize", "");
                profileSettings.Add("PacketInterval", "");
                profileSettings.Add("Group", "");
                profileSettings.Add("GroupInterVal", "");
                profileSettings.Add("DeafOnSTX", "");
                profileSettings.Add("RadioRX", "");
                profileSettings.Add("PollInterval", "");
                profileSettings.Add("MinimumThreshold_Manual", "");
                profileSettings.Add("MaximumThreshold_Manual", "");
                profileSettings.Add("MaximumThreshold_Manual", "");
                profileSettings.Add("ReportInterval", "");


                string name = uxSensorNameGrid.uxSensorName.Text;

                double reportInterval; //in hours
                // Every thrown exception, including these validation messages, ends in the catch
                // below, which shows only a generic error.
                if (!Double.TryParse(uxReportIntervalGrid.uxReportInterval.Text, out reportInterval)) throw new Exception("Report Interval needs to be numeric");
                if (uxMinMaxHystGrid.uxMinThreshold.Text == "" || uxMinMaxHystGrid.uxMaxThreshold.Text == "") throw new Exception("Multiple measurements not supported without thresholds set.");
                // Clamps to one minute through 30 days: 0.005 becomes 0.0167 and 1000 becomes 720.
                if (reportInterval < 1.0 / 60) reportInterval = 1.0 / 60;
                if (reportInterval > 720) reportInterval = 720;
                // Cancel returns before anything on the sensor has been changed, so nothing is
                // saved.
                if (reportInterval < 1 && MessageBox.Show("Heartbeats of less than one hour may severly impact battery life. \r\nPress OK to acknowledge.", "Heartbeat Confirmation", MessageBoxButton.OKCancel) == MessageBoxResult.Cancel) return;
                profileSettings["ReportInterval"] = reportInterval.ToString();

                this.Sensor.SensorName = name;
                // On a UTC+2 machine ts is two hours, so an entered start of 08:00 is stored as
                // 06:00; the offset is the one in effect at save time.
                TimeSpan ts = DateTime.Now.Subtract(DateTime.UtcNow); //local time minus UTC, subtracted from the times in the UI to get them to GMT.
                this.Sensor.SetTimeOfDayActive(uxStartEndTimeGrid.uxStartTime.Time.Subtract(ts), uxStartEndTimeGrid.uxEndTime.Time.Subtract(ts));

                // A combo box with no selection throws here and the whole save fails through the
                // catch.
                profileSettings["Baudrate"] = ((uxCalVal1Through4Grid.cmbBaudRate.SelectedValue).ToString());
                profileSettings["DataBits"] = ((uxCalVal1Through4Grid.cmbDataBits.SelectedValue).ToString());
                profileSettings["Parity"] = (uxCalVal1Through4Grid.cmbParity.SelectedValue).ToString();
                profileSettings["StopBits"] = (uxCalVal1Through4Grid.cmbStopBits.SelectedValue).ToString();

                // A blank packet size falls back to the size currently held in Calibration3, then
                // is clamped to 8 through 24, so "30" becomes "24".
                if(string.IsNullOrWhiteSpace(uxCalVal1Through4Grid.txtPacketSize.Text)) uxCalVal1Through4Grid.txtPacketSize.Text = Belvador.GenericData.GetCalibrationByteValue(Sensor.Calibration3, Belvador.GenericData.SignificanceIndex.PacketSize).ToString();

                if (uxCalVal1Through4Grid.txtPacketSize.Text.ToInt() < 8) uxCalVal1Through4Grid.txtPacketSize.Text = "8";
                if (uxCalVal1Through4Grid.txtPacketSize.Text.ToInt() > 24) uxCalVal1Through4Grid.txtPacketSize.Text = "24";

                profileSettings["PacketSize"] = uxCalVal1Through4Grid.txtPacketSize.Text;

                if (!string.IsNullOrEmpty(uxMinMaxHystGrid.uxHysterisis.Text))
                {
                    // Hysteresis is kept between 0.01 and 30, and the clamped text is shown back
                    // to the user.
                    if (uxMinMaxHystGrid.uxHysterisis.Text.ToDouble() < 0.01) uxMinMaxHystGrid.uxHysterisis.Text = ".01";
                    if (uxMinMaxHystGrid.uxHysterisis.Text.ToDouble() > 30) uxMinMaxHystGrid.uxHysterisis.Text = "30";
                    profileSettings["Hysteresis_Manual"] = (uxMinMaxHystGrid.uxHysterisis.Text);
                }
                if (!string.IsNullOrEmpty(uxMinMaxHystGrid.uxMinThreshold.Text))
                {
                    // The minimum threshold must be between 1 and 65535, while the maximum below
                    // may go down to 0.
                    if (uxMinMaxHystGrid.uxMinThreshold.Text.ToDouble() < 1) uxMinMaxHystGrid.uxMinThreshold.Text = "1";
                    if (uxMinMaxHystGrid.uxMinThreshold.Text.ToDouble() > ushort.MaxValue) uxMinMaxHystGrid.uxMinThreshold.Text = ushort.MaxValue.ToString();
                    profileSettings["MinimumThreshold_Manual"] = (uxMinMaxHystGrid.uxMinThreshold.Text);
                }
                if (!string.IsNullOrEmpty(uxMinMaxHystGrid.uxMaxThreshold.Text))
                {
                    if (uxMinMaxHystGrid.uxMaxThreshold.Text.ToDouble() < 0) uxMinMaxHystGrid.uxMaxThreshold.Text = "0";
                    if (uxMinMaxHystGrid.uxMaxThreshold.Text.ToDouble() > ushort.MaxValue) uxMinMaxHystGrid.uxMaxThreshold.Text = ushort.MaxValue.ToString();
                    profileSettings["MaximumThreshold_Manual"] = (uxMinMaxHystGrid.uxMaxThreshold.Text);
                }

                // Every save from this screen forces a single network hop.
                this.Sensor.MaximumNetworkHops = 1;

                // The gateway is reloaded instead of reusing the one from load time, so it
                // reflects the current database state.
                var gw = Belvador.Gateway.LoadBySensorID(this.Sensor.SensorID);
                if (this.Sensor.IsWiFiSensor && gw != null && gw.GatewayType != null)
                {
                    // Recovery is assigned again below after clamping, so the clamped value is the
                    // one saved.
                    this.Sensor.Recovery = uxRecoveryGrid.uxLinkModeTransmission.Text.ToInt();

                    gw.LedActiveTime = ((bool)uxWifiSensor.uxFlashLED.IsChecked) ? 1 : 0;
                    gw.ServerHostAddress = uxWifiSensor.uxServerhostAddressTxtBox.Text;
                    gw.Port = uxWifiSensor.uxPortText.Text.ToInt();
                    gw.GatewayIP = uxWifiSensor.staticIpAddressTextBox.Text;
                    gw.GatewaySubnet = uxWifiSensor.uxGatewaySubnet.Text;
                    gw.DefaultRouterIP = uxWifiSensor.uxDefaultRouterIP.Text;
                    gw.GatewayDNS = uxWifiSensor.uxGatewayDNS.Text;

                    var wc1 = gw.WifiCredential(1);
                    var wc2 = gw.WifiCredential(2);
                    var wc3 = gw.WifiCredential(3);

                    wc1.SSID = uxWifiSensor.SSID1.Text;
                    wc1.PassPhrase = uxWifiSensor.uxSecurityKey.Password;
                    wc2.SSID = uxWifiSensor.SSID2.Text;
                    wc2.PassPhrase = uxWifiSensor.uxSecurityKey2.Password;
                    wc3.SSID = uxWifiSensor.SSID3.Text;
                    wc3.PassPhrase = uxWifiSensor.uxSecurityKey3.Password;

                    // The credentials are saved before the gateway; an exception between the saves
                    // leaves the earlier ones stored.
                    wc1.Save();
                    wc2.Save();
                    wc3.Save();

                    gw.Save();
                }

                // Recovery is clamped to 0 through 10 for every sensor, Wi-Fi or not.
                if (uxRecoveryGrid.uxLinkModeTransmission.Text.ToInt() > 10) uxRecoveryGrid.uxLinkModeTransmission.Text = "10";
                if (uxRecoveryGrid.uxLinkModeTransmission.Text.ToInt() < 0) uxRecoveryGrid.uxLinkModeTransmission.Text = "0";

                this.Sensor.Recovery = uxRecoveryGrid.uxLinkModeTransmission.Text.ToInt();

                NameValueCollection errors = null;
                // Runs only after every profile key has been filled; the sensor's ReportInterval
                // is read after this call.
                Belvador.BelvadorApplicationBase.SetProfileSettings(this.Sensor, profileSettings, ref errors);

                // Twice the report interval, truncated, plus 10: a ReportInterval of 2.5 gives 5 +
                // 10 = 15.
                this.Sensor.MinimumCommunicationFrequency = ((int)(this.Sensor.ReportInterval * 2)) + 10;
                this.Sensor.Save();

                // The desktop cache is refreshed before the details view is built from it, so that
                // view shows the saved values.
                DesktopInstance.UpdateSensorFromDatabase(this.Sensor.SensorID);

                MessageBox.Show("Success");
                DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(this.Sensor.SensorID)));
            }
            catch(Exception ex)
            {
                // Anything already saved before the failure, such as the gateway, stays saved;
                // only the exception message is logged.
                MessageBox.Show("ERROR: Edit Not successful!");
                Desktop.Log("AdvancedEdit44: " + ex.Message);
            }
        }
    }
}
