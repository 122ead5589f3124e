/*
 * Edits a compass sensor's advanced settings. On load it reloads the sensor by ID, fills the
 * optional Wi‑Fi section from the sensor's gateway, and locks every input when the sensor cannot
 * be updated. Save clamps each text field into range and writes the clamped value back to its box.
 * It then copies plain settings onto the Sensor object, gathers the heading offset, thresholds and
 * hysteresis into a name/value collection for SetProfileSettings, saves the gateway and its
 * credentials, and saves the sensor last. Save and Default both end by refreshing the desktop's
 * copy of the sensor and opening its details view, so DesktopInstance must be assigned before
 * either button is clicked.
 */
using EllaTix;
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;

namespace ZalleDex.Views.Sensor.FenneTro._28
{
    /// <summary>
    /// Interaction logic for AdvancedEdit28.xaml
    /// </summary>
    public partial class AdvancedEdit28 : UserControl, ISensor, IDesktopInstance
    {
        private int calVal1;
        /// <summary>
        /// Registered on this type, while the Sensor property below reads and writes DataContext
        /// instead. The helper grids in the XAML set no DataContext of their own, so WPF hands them
        /// this control's context.
        /// </summary>
        public static readonly DependencyProperty SensorProperty = DependencyProperty.Register("Sensor",
                               typeof(Belvador.Sensor), typeof(AdvancedEdit28),
                               new UIPropertyMetadata(null));

        public Desktop DesktopInstance { get; set; }

        public AdvancedEdit28()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A typed view of DataContext: the as-cast yields null when the context holds anything
        /// other than a Belvador.Sensor.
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

        void Page_Load(object sender, RoutedEventArgs e)
        {
            // Replaces the DataContext with a fresh copy loaded by the current ID, so a Sensor
            // must already be set before Loaded fires. The inherited context of the helper grids
            // changes to this reloaded object as well.
            this.Sensor = Belvador.Sensor.Load(this.Sensor.SensorID);

            Belvador.Gateway g = Belvador.Gateway.LoadBySensorID(this.Sensor.SensorID);
            // The Wi‑Fi section stays collapsed, as set in XAML, unless the sensor is a Wi‑Fi
            // sensor with a gateway whose type is set. Save repeats this same test before writing
            // gateway fields.
            if (this.Sensor.IsWiFiSensor && g != null && g.GatewayType != null)
            {
                uxWifiSensor.Visibility = Visibility.Visible;
                // Any positive LED active time shows as checked. Save writes back only 1 or 0, so
                // a stored value of 5 becomes 1 once saved.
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
                // An empty stored IP leaves the static toggle off; any other value makes the IP
                // box visible.
                if (uxWifiSensor.staticIpAddressTextBox.Text.Equals("") || uxWifiSensor.staticIpAddressTextBox.Text == null)
                    uxWifiSensor.uxToggleStatic.IsChecked = false;
                else
                    uxWifiSensor.staticIpAddressTextBox.Visibility = Visibility.Visible;


                uxWifiSensor.uxGatewaySubnet.Text = g.GatewaySubnet;
                uxWifiSensor.uxDefaultRouterIP.Text = g.DefaultRouterIP;
                uxWifiSensor.uxGatewayDNS.Text = g.GatewayDNS;

                // Credential slots 1 to 3 map to the three SSID and passphrase field pairs, and
                // Save reads the same slots back in the same order.
                uxWifiSensor.SSID1.Text = g.WifiCredential(1).SSID;
                uxWifiSensor.uxSecurityKey.Password = g.WifiCredential(1).PassPhrase;
                uxWifiSensor.SSID2.Text = g.WifiCredential(2).SSID;
                uxWifiSensor.uxSecurityKey2.Password = g.WifiCredential(2).PassPhrase;
                uxWifiSensor.SSID3.Text = g.WifiCredential(3).SSID;
                uxWifiSensor.uxSecurityKey3.Password = g.WifiCredential(3).PassPhrase;

            }
            // Read-only mode covers every editor, including the Wi‑Fi fields even when that
            // section is hidden.
            if (!this.Sensor.CanUpdate)
            {
                uxActiveStateIntervalGrid.uxActiveStateInterval.IsReadOnly = true;
                uxActiveStateIntervalGrid.uxActiveStateIntervalSlider.IsEnabled = false;

                uxMeasurementGrid.uxMesurementsPerTransmission.IsReadOnly = true;
                uxMeasurementGrid.uxMesurementsPerTransmissionSlider.IsEnabled = false;

                uxCalVal1Grid.uxCalVal1.IsReadOnly = true;
                uxCalVal1Grid.uxCalVal1Slider.IsEnabled = false;

                uxMinMaxHystGrid.uxHysterisis.IsReadOnly = true;
                uxMinMaxHystGrid.uxHysterisisSlide.IsEnabled = false;

                uxMinMaxHystGrid.uxMaxThreshold.IsReadOnly = true;
                uxMinMaxHystGrid.uxMaxThresholdSlide.IsEnabled = false;

                uxMinMaxHystGrid.uxMinThreshold.IsReadOnly = true;
                uxMinMaxHystGrid.uxMinThresholdSlide.IsEnabled = false;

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

        void uxSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Holds the profile values that go through SetProfileSettings rather than straight
                // onto the Sensor; each key is seeded empty and filled after its bounds check.
                NameValueCollection post = new NameValueCollection();
                post.Add("Calibration1", ""); //Add user input---it is necessary that all keys in all dictionaries are included as a key in each
                post.Add("MaximumThreshold_Manual", "");
                post.Add("MinimumThreshold_Manual", "");
                post.Add("Hysteresis_Manual", "");

                this.Sensor.SensorName = uxSensorNameGrid.uxSensorName.Text;

                #region Report Interval Settings
                // Each bound check rewrites the textbox before the value is read, so the user also
                // sees the clamped number. For example, 800 becomes 720 and 0 becomes .017.
                if (uxReportIntervalGrid.uxReportInterval.Text.ToDouble() < 0.017)
                    uxReportIntervalGrid.uxReportInterval.Text = ".017";
                if (uxReportIntervalGrid.uxReportInterval.Text.ToDouble() > 720)
                    uxReportIntervalGrid.uxReportInterval.Text = "720";
                if (uxActiveStateIntervalGrid.uxActiveStateInterval.Text.ToDouble() < 0.017)
                    uxActiveStateIntervalGrid.uxActiveStateInterval.Text = ".017";
                if (uxActiveStateIntervalGrid.uxActiveStateInterval.Text.ToDouble() > 720)
                    uxActiveStateIntervalGrid.uxActiveStateInterval.Text = "720";
                // Values below 60, which the prompt calls under one hour, need confirmation.
                // Cancel returns before anything is saved, though the clamped text and the
                // in-memory sensor name have already changed.
                if (uxReportIntervalGrid.uxReportInterval.Text.ToDouble() < 60)
                {
                    if (MessageBox.Show("Heartbeats of less than one hour may severly impact battery life. \r\nPress OK to acknowledge.", "Heartbeat Confirmation", MessageBoxButton.OKCancel) ==
                        MessageBoxResult.Cancel)
                        return;
                }

                this.Sensor.ReportInterval = uxReportIntervalGrid.uxReportInterval.Text.ToDouble();
                // The active interval is capped at the heartbeat. With a heartbeat of 10 and an
                // active interval of 30, the active box is rewritten to 10 before it is stored.
                if (this.Sensor.ReportInterval < uxActiveStateIntervalGrid.uxActiveStateInterval.Text.ToDouble())
                    uxActiveStateIntervalGrid.uxActiveStateInterval.Text = this.Sensor.ReportInterval.ToString();
                this.Sensor.ActiveStateInterval = uxActiveStateIntervalGrid.uxActiveStateInterval.Text.ToDouble();
                #endregion

                #region Measurements per Transmission
                // Measurements per transmission are held to 1..250, for example 0 becomes 1 and
                // 300 becomes 250.
                if (uxMeasurementGrid.uxMesurementsPerTransmission.Text.ToInt() < 1)
                    uxMeasurementGrid.uxMesurementsPerTransmission.Text = "1";
                if (uxMeasurementGrid.uxMesurementsPerTransmission.Text.ToInt() > 250)
                    uxMeasurementGrid.uxMesurementsPerTransmission.Text = "250";

                this.Sensor.MeasurementsPerTransmission = uxMeasurementGrid.uxMesurementsPerTransmission.Text.ToInt();
                #endregion

                #region Adjusct Time for Sensor Active Time
                // Difference between local time and UTC. Subtracting it shifts the picked local
                // times to UTC, so at two hours ahead of UTC an 08:00 start is passed as 06:00.
                TimeSpan localOffset = DateTime.Now.Subtract(DateTime.UtcNow);
                this.Sensor.SetTimeOfDayActive(uxStartEndTimeGrid.uxStartTime.Time.Subtract(localOffset), uxStartEndTimeGrid.uxEndTime.Time.Subtract(localOffset));
                #endregion

                #region Check All Variables for bounds
                // Heading offset is held to 0..359, the same range the helper slider allows.
                if (uxCalVal1Grid.uxCalVal1.Text.ToInt() < 0)
                    uxCalVal1Grid.uxCalVal1.Text = "0";
                if (uxCalVal1Grid.uxCalVal1.Text.ToInt() > 359)
                    uxCalVal1Grid.uxCalVal1.Text = "359";
                #endregion
                post["Calibration1"] = uxCalVal1Grid.uxCalVal1.Text;

                // Hysteresis is held to 0..5 and each threshold to 0..359, matching the helper
                // sliders.
                if (uxMinMaxHystGrid.uxHysterisis.Text.ToInt() < 0)
                    uxMinMaxHystGrid.uxHysterisis.Text = "0";
                if (uxMinMaxHystGrid.uxHysterisis.Text.ToInt() > 5)
                    uxMinMaxHystGrid.uxHysterisis.Text = "5";
                if (uxMinMaxHystGrid.uxMaxThreshold.Text.ToInt() < 0)
                    uxMinMaxHystGrid.uxMaxThreshold.Text = "0";
                if (uxMinMaxHystGrid.uxMaxThreshold.Text.ToInt() > 359)
                    uxMinMaxHystGrid.uxMaxThreshold.Text = "359";
                if (uxMinMaxHystGrid.uxMinThreshold.Text.ToInt() < 0)
                    uxMinMaxHystGrid.uxMinThreshold.Text = "0";
                if (uxMinMaxHystGrid.uxMinThreshold.Text.ToInt() > 359)
                    uxMinMaxHystGrid.uxMinThreshold.Text = "359";
                post["MaximumThreshold_Manual"] = uxMinMaxHystGrid.uxMaxThreshold.Text;
                post["MinimumThreshold_Manual"] = uxMinMaxHystGrid.uxMinThreshold.Text;
                post["Hysteresis_Manual"] = uxMinMaxHystGrid.uxHysterisis.Text;

                // Set to 1 on every save, whatever value was stored before.
                this.Sensor.MaximumNetworkHops = 1;



                // The sync toggle maps to a transmit offset of 5 when on and 0 when off.
                if ((bool)uxSyncGrid.uxtogsync.IsChecked)
                {
                    this.Sensor.TransmitOffset = 5;
                }
                else
                {
                    this.Sensor.TransmitOffset = 0;
                }

                // Loaded afresh here rather than kept from page load, under the same Wi‑Fi test
                // that Page_Load uses.
                Belvador.Gateway g = Belvador.Gateway.LoadBySensorID(this.Sensor.SensorID);
                if (this.Sensor.IsWiFiSensor && g != null && g.GatewayType != null)
                {
                    g.LedActiveTime = (uxWifiSensor.uxFlashLED.IsChecked == true) ? 1 : 0;
                    g.ServerHostAddress = uxWifiSensor.uxServerhostAddressTxtBox.Text;
                    g.Port = uxWifiSensor.uxPortText.Text.ToInt();

                    g.GatewayIP = uxWifiSensor.staticIpAddressTextBox.Text;
                    g.GatewaySubnet = uxWifiSensor.uxGatewaySubnet.Text;
                    g.DefaultRouterIP = uxWifiSensor.uxDefaultRouterIP.Text;
                    g.GatewayDNS = uxWifiSensor.uxGatewayDNS.Text;


                    // Each credential is saved on its own, then the gateway. These saves come
                    // before the sensor save, so a later failure leaves the gateway changes stored
                    // while the sensor changes are not.
                    Belvador.GatewayWIFICredential cred1 = g.WifiCredential(1);
                    Belvador.GatewayWIFICredential cred2 = g.WifiCredential(2);
                    Belvador.GatewayWIFICredential cred3 = g.WifiCredential(3);
                    cred1.SSID = uxWifiSensor.SSID1.Text;
                    cred1.PassPhrase = uxWifiSensor.uxSecurityKey.Password;
                    cred2.SSID = uxWifiSensor.SSID2.Text;
                    cred2.PassPhrase = uxWifiSensor.uxSecurityKey2.Password;
                    cred3.SSID = uxWifiSensor.SSID3.Text;
                    cred3.PassPhrase = uxWifiSensor.uxSecurityKey3.Password;

                    cred1.Save();
                    cred2.Save();
                    cred3.Save();
                    g.Save();
                }

                // Recovery is held to 0..25.
                if (uxRecoveryGrid.uxLinkModeTransmission.Text.ToInt() > 25)
                    uxRecoveryGrid.uxLinkModeTransmission.Text = "25";
                if (uxRecoveryGrid.uxLinkModeTransmission.Text.ToInt() < 0)
                    uxRecoveryGrid.uxLinkModeTransmission.Text = "0";
                this.Sensor.Recovery = uxRecoveryGrid.uxLinkModeTransmission.Text.ToInt();


                NameValueCollection response = null;
                // Sends the collected profile values along with the sensor; every key seeded above
                // is present, each filled from its clamped box.
                Belvador.BelvadorApplicationBase.SetProfileSettings(this.Sensor, post, ref response);

                // Derived from the final heartbeat: 60 gives 130, and 0.5 gives 11 because the
                // doubled value is truncated before 10 is added.
                this.Sensor.MinimumCommunicationFrequency = (int)(this.Sensor.ReportInterval * 2) + 10;

                this.Sensor.Save();
                // The desktop reloads its cached copy from the database before the details view
                // looks the sensor up by ID.
                DesktopInstance.UpdateSensorFromDatabase(this.Sensor.SensorID);

                MessageBox.Show("Success");
                DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(this.Sensor.SensorID)));
            }
            catch (Exception ex)
            {
                // Any failure in the steps above lands here. The user sees only a generic message,
                // and the exception text goes to the desktop log.
                MessageBox.Show("ERROR: Edit Was not successful!");
                Desktop.Log("AdvancedEdit27: " + ex.Message);
            }
        }

        /// <summary>
        /// Resets settings through SetDefaults(false) and saves at once, with no confirmation and
        /// no catch, then returns to the details view the same way Save does.
        /// </summary>
        private void uxDefault_Click(object sender, RoutedEventArgs e)
        {
            this.Sensor.SetDefaults(false);
            this.Sensor.Save();
            DesktopInstance.UpdateSensorFromDatabase(this.Sensor.SensorID);
            DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(this.Sensor.SensorID)));
        }
    }
}
