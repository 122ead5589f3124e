/*
 * Lets a user view and edit one sensor's reporting, threshold, recovery and timing settings. For a
 * WiFi sensor with a typed gateway, it also edits that gateway's network settings and three WiFi
 * credentials. Page_Load reloads the sensor by the ID already in DataContext, fills the WiFi panel
 * and locks the controls when the sensor cannot be updated. uxSave_Click validates and clamps the
 * form values, writes them onto the sensor and gateway, saves, refreshes the desktop's copy and
 * navigates to SensorDetails; uxDefault_Click does the same after resetting to defaults. Both
 * handlers rely on the host setting DesktopInstance before a click.
 */
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using EllaTix;

namespace ZalleDex.Views.Sensor.FenneTro._67
{
    /// <summary>
    /// Interaction logic for AdvancedEdit67.xaml
    /// </summary>
    public partial class AdvancedEdit67 : UserControl, ISensor, IDesktopInstance
    {
        /// <summary>
        /// Host desktop used after saving to refresh its cached sensor and replace the main
        /// content; it must be assigned before either button is clicked.
        /// </summary>
        public Desktop DesktopInstance { get; set; }
        public AdvancedEdit67()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Sensor
        /// </summary>
        public static readonly DependencyProperty SensorProperty = DependencyProperty.Register("Sensor", typeof(Belvador.Sensor), typeof(AdvancedEdit67), new UIPropertyMetadata(null));
        /// <summary>
        /// Stores the sensor as DataContext rather than in SensorProperty, so XAML bindings under
        /// this control resolve against it, and setting it rebinds the whole view.
        /// </summary>
        public Belvador.Sensor Sensor
        {
            get { return this.DataContext as Belvador.Sensor; }
            set { this.DataContext = value; }
        }

        private void Page_Load(object sender, RoutedEventArgs e)
        {
            // A sensor must already be in DataContext so its SensorID can be read; it is replaced
            // with a freshly loaded copy so edits start from stored values. The gateway is looked
            // up by the same ID and may be null.
            this.Sensor = Belvador.Sensor.Load(this.Sensor.SensorID);
            Belvador.Gateway gateway = Belvador.Gateway.LoadBySensorID(this.Sensor.SensorID);

            // The threshold, hysteresis, measurements-per-transmission and link-mode text boxes
            // are read-only whatever CanUpdate says; only their sliders depend on it below.
            uxMinMaxGrid.uxMinThreshold.IsReadOnly = true;
            uxMinMaxGrid.uxMaxThreshold.IsReadOnly = true;
            uxHystGrid.uxHysterisis.IsReadOnly = true;
            uxMeasurementsPerTransmissionGrid.uxMesurementsPerTransmission.IsReadOnly = true;
            uxRecoveryGrid.uxLinkModeTransmission.IsReadOnly = true;

            // The WiFi panel is shown only when the sensor is WiFi and a gateway with a non-null
            // GatewayType exists; uxSave_Click tests the same condition before writing gateway
            // fields back.
            if (this.Sensor.IsWiFiSensor && gateway != null && gateway.GatewayType != null)
            {
                uxWifiSensor.Visibility = Visibility.Visible;
                // Any positive LedActiveTime shows as checked, but saving writes back only 1 or 0,
                // so a stored 5 becomes 1 after a save.
                if (gateway.LedActiveTime > 0)
                    uxWifiSensor.uxFlashLED.IsChecked = true;
                else
                    uxWifiSensor.uxFlashLED.IsChecked = false;

                uxWifiSensor.uxServerhostAddressTxtBox.Text = gateway.ServerHostAddress;
                uxWifiSensor.uxPortText.Text = gateway.Port.ToString();
                uxWifiSensor.staticIpAddressTextBox.Text = gateway.GatewayIP;
                // An empty stored gateway IP unchecks the static-IP toggle; a non-empty one makes
                // the IP box visible instead.
                if (string.IsNullOrEmpty(uxWifiSensor.staticIpAddressTextBox.Text))
                    uxWifiSensor.uxToggleStatic.IsChecked = false;
                else
                    uxWifiSensor.staticIpAddressTextBox.Visibility = Visibility.Visible;
                uxWifiSensor.uxGatewaySubnet.Text = gateway.GatewaySubnet;
                uxWifiSensor.uxDefaultRouterIP.Text = gateway.DefaultRouterIP;
                uxWifiSensor.uxGatewayDNS.Text = gateway.GatewayDNS;
                // Credential slots are numbered 1 to 3 and map in order to SSID1 to SSID3 and to
                // uxSecurityKey, uxSecurityKey2 and uxSecurityKey3.
                uxWifiSensor.SSID1.Text = gateway.WifiCredential(1).SSID;
                uxWifiSensor.uxSecurityKey.Password = gateway.WifiCredential(1).PassPhrase;
                uxWifiSensor.SSID2.Text = gateway.WifiCredential(2).SSID;
                uxWifiSensor.uxSecurityKey2.Password = gateway.WifiCredential(2).PassPhrase;
                uxWifiSensor.SSID3.Text = gateway.WifiCredential(3).SSID;
                uxWifiSensor.uxSecurityKey3.Password = gateway.WifiCredential(3).PassPhrase;
            }
            else
            {
                uxWifiSensor.Visibility = Visibility.Collapsed;
            }

            // When the sensor cannot be updated, the text boxes become read-only and the sliders,
            // toggles, time pickers and WiFi inputs are disabled, leaving the form view-only.
            if (!this.Sensor.CanUpdate)
            {
                uxActiveStateIntervalGrid.uxActiveStateInterval.IsReadOnly = true;
                uxActiveStateIntervalGrid.uxActiveStateIntervalSlider.IsEnabled = false;
                uxMeasurementsPerTransmissionGrid.uxMesurementsPerTransmission.IsReadOnly = true;
                uxMeasurementsPerTransmissionGrid.uxMesurementsPerTransmissionSlider.IsEnabled = false;
                uxMeasurementsPerTransmissionGrid.uxMesurementsPerTransmission.IsReadOnly = true;
                uxMeasurementsPerTransmissionGrid.uxMesurementsPerTransmissionSlider.IsEnabled = false;
                uxMinMaxGrid.uxMaxThreshold.IsReadOnly = true;
                uxMinMaxGrid.uxMaxThresholdSlide.IsEnabled = false;
                uxMinMaxGrid.uxMinThreshold.IsReadOnly = true;
                uxMinMaxGrid.uxMinThresholdSlide.IsEnabled = false;
                uxHystGrid.uxHysterisis.IsReadOnly = true;
                uxHystGrid.uxHysterisisSlide.IsEnabled = false;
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

        private void uxDefault_Click(object sender, RoutedEventArgs e)
        {
            // Resets the sensor to defaults and saves at once without confirmation, then refreshes
            // the desktop's cached sensor so SensorDetails shows the stored values.
            this.Sensor.SetDefaults(false);
            this.Sensor.Save();

            DesktopInstance.UpdateSensorFromDatabase(this.Sensor.SensorID);
            DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(this.Sensor.SensorID)));
        }

        private void uxSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Profile attributes handed to SetProfileSettings; each key is added empty and
                // then overwritten with its text box contents.
                NameValueCollection attributeName = new NameValueCollection();

                //update the following dynamically
                attributeName.Add("MinimumThreshold_Manual", "");
                attributeName.Add("MaximumThreshold_Manual", "");
                attributeName.Add("Hysteresis_Manual", "");

                NameValueCollection messages = null;

                // A blank or whitespace-only name keeps the sensor's current name.
                string sensorName = string.Empty;
                if (!string.IsNullOrWhiteSpace(uxSensorNameGrid.uxSensorName.Text))
                    sensorName = uxSensorNameGrid.uxSensorName.Text;
                else
                    sensorName = this.Sensor.SensorName;

                //update the following dynamically
                attributeName["MinimumThreshold_Manual"] = uxMinMaxGrid.uxMinThreshold.Text;
                attributeName["MaximumThreshold_Manual"] = uxMinMaxGrid.uxMaxThreshold.Text;
                attributeName["Hysteresis_Manual"] = uxHystGrid.uxHysterisis.Text;

                double reportInterval = uxReportIntervalGrid.uxReportInterval.Text.ToDouble();
                double activeInterval = uxActiveStateIntervalGrid.uxActiveStateInterval.Text.ToDouble();
                if (reportInterval == Double.MinValue) throw new Exception("Report Interval needs to be numeric");
                if (activeInterval == Double.MinValue) throw new Exception("Active Interval needs to be numeric");

                if (
                    ((uxMinMaxGrid.uxMinThreshold.Text.ToDouble() > uxMinMaxGrid.uxMaxThreshold.Text.ToDouble() ||
                    (uxMinMaxGrid.uxMaxThreshold.Text.ToDouble() < uxMinMaxGrid.uxMinThreshold.Text.ToDouble()))
                    ))
                    throw new Exception("the minimum threshold can not be set Higher then the Maximum and the Maximum can not be set Lower then the Minimum.");


                // Rejects the save when either threshold is blank and measurements per
                // transmission is blank or above 1; for example min "", max "50" and measurements
                // "3" throws, while measurements "1" passes.
                if ((string.IsNullOrWhiteSpace(uxMinMaxGrid.uxMinThreshold.Text) || string.IsNullOrWhiteSpace(uxMinMaxGrid.uxMaxThreshold.Text))
                        && (string.IsNullOrWhiteSpace(uxMeasurementsPerTransmissionGrid.uxMesurementsPerTransmission.Text) || uxMeasurementsPerTransmissionGrid.uxMesurementsPerTransmission.Text.ToInt() > 1)
                        )
                    throw new Exception("Multiple measurements not supported without thresholds set.");

                // The name is set on the in-memory sensor here, before the heartbeat prompt below
                // can cancel the save.
                this.Sensor.SensorName = sensorName;

                // Both intervals are clamped to 0.017–720; for example 0.01 becomes 0.017 and 1000
                // becomes 720.
                if (reportInterval < 0.017) reportInterval = 0.017;
                if (reportInterval > 720) reportInterval = 720;

                if (activeInterval < 0.017) activeInterval = 0.017;
                if (activeInterval > 720) activeInterval = 720;

                // Any report interval under 60 asks for confirmation, and Cancel returns without
                // saving anything.
                if (reportInterval < 60)
                    if (MessageBox.Show("Heartbeats of less than one hour may severly impact battery life. \r\nPress OK to acknowledge.", "Heartbeat Confirmation", MessageBoxButton.OKCancel) == MessageBoxResult.Cancel) return;

                // The active interval is capped at the report interval; for example report 30 and
                // active 45 gives active 30.
                if (reportInterval < activeInterval)
                    activeInterval = reportInterval;

                this.Sensor.ReportInterval = reportInterval;
                this.Sensor.ActiveStateInterval = activeInterval;
                this.Sensor.MeasurementsPerTransmission = uxMeasurementsPerTransmissionGrid.uxMesurementsPerTransmission.Text.ToInt();
                this.Sensor.Recovery = uxRecoveryGrid.uxLinkModeTransmission.Text.ToInt();
                // The sync toggle maps to a transmit offset of 5 when checked and 0 otherwise;
                // network hops are fixed at 1 below.
                if (uxSyncGrid.uxtogsync.IsChecked == true)
                {
                    this.Sensor.TransmitOffset = 5;
                }
                else
                {
                    this.Sensor.TransmitOffset = 0;
                }
                this.Sensor.MaximumNetworkHops = 1;

                // The gateway is loaded again rather than reused from Page_Load, and its fields
                // are written only under the same WiFi condition that showed the panel.
                Belvador.Gateway gateway = Belvador.Gateway.LoadBySensorID(this.Sensor.SensorID);
                if (this.Sensor.IsWiFiSensor && gateway != null && gateway.GatewayType != null)
                {
                    this.Sensor.Recovery = uxRecoveryGrid.uxLinkModeTransmission.Text.ToInt();
                    gateway.LedActiveTime = uxWifiSensor.uxFlashLED.IsChecked ? 1 : 0;
                    gateway.ServerHostAddress = uxWifiSensor.uxServerhostAddressTxtBox.Text;
                    gateway.Port = uxWifiSensor.uxPortText.Text.ToInt();
                    gateway.GatewayIP = uxWifiSensor.staticIpAddressTextBox.Text;
                    gateway.GatewaySubnet = uxWifiSensor.uxGatewaySubnet.Text;
                    gateway.DefaultRouterIP = uxWifiSensor.uxDefaultRouterIP.Text;
                    gateway.GatewayDNS = uxWifiSensor.uxGatewayDNS.Text;

                    // Each of the three credentials is saved before the gateway itself.
                    Belvador.GatewayWIFICredential credential1 = gateway.WifiCredential(1);
                    Belvador.GatewayWIFICredential credential2 = gateway.WifiCredential(2);
                    Belvador.GatewayWIFICredential credential3 = gateway.WifiCredential(3);
                    credential1.SSID = uxWifiSensor.SSID1.Text;
                    credential1.PassPhrase = uxWifiSensor.uxSecurityKey.Password;
                    credential2.SSID = uxWifiSensor.SSID2.Text;
                    credential2.PassPhrase = uxWifiSensor.uxSecurityKey2.Password;
                    credential3.SSID = uxWifiSensor.SSID3.Text;
                    credential3.PassPhrase = uxWifiSensor.uxSecurityKey3.Password;
                    credential1.Save();
                    credential2.Save();
                    credential3.Save();
                    gateway.Save();
                }

                // Link-mode transmission is clamped to 0–10 in the text box itself, so the user
                // sees the stored value; for example "15" becomes "10". The Recovery assignment
                // after it overrides the earlier Recovery writes.
                if (uxRecoveryGrid.uxLinkModeTransmission.Text.ToInt() > 10)
                    uxRecoveryGrid.uxLinkModeTransmission.Text = "10";

                if (uxRecoveryGrid.uxLinkModeTransmission.Text.ToInt() < 0)
                    uxRecoveryGrid.uxLinkModeTransmission.Text = "0";

                this.Sensor.Recovery = uxRecoveryGrid.uxLinkModeTransmission.Text.ToInt();

                // messages starts as null and is passed by ref; its contents are not examined
                // afterwards.
                Belvador.BelvadorApplicationBase.SetProfileSettings(this.Sensor, attributeName, ref messages);

                // Derived from the clamped report interval: 60 gives 60*2+10 = 130, and 0.017
                // gives (int)0.034 + 10 = 10.
                this.Sensor.MinimumCommunicationFrequency = (int)(this.Sensor.ReportInterval * 2) + 10;

                // The sensor is saved only after SetProfileSettings has run; the desktop then
                // reloads it from the database before navigating to SensorDetails.
                this.Sensor.Save();
                DesktopInstance.UpdateSensorFromDatabase(this.Sensor.SensorID);

                MessageBox.Show("Success");
                DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(this.Sensor.SensorID)));
            }
            catch (Exception ex)
            {
                // Any exception from validation, parsing or saving ends here. Anything already
                // saved before the failure, such as the gateway credentials, stays saved.
                MessageBox.Show("ERROR: Edit Not successful!");
                Desktop.Log("AdvancedEdit2: " + ex.Message);
            }
        }
    }
}
