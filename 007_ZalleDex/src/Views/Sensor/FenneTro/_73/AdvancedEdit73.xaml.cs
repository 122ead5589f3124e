/*
 * Edits one sensor's advanced settings and, for a WiFi sensor, the network settings and WiFi
 * credentials of its gateway. Page_Load reloads the sensor using the ID already held in
 * DataContext. It fills the WiFi panel from the gateway found for that sensor, and it locks the
 * inputs when the sensor cannot be updated. uxSave_Click reads the controls back and clamps the
 * numeric fields. It then writes the gateway and its three credentials, the profile settings and
 * the sensor, refreshes the desktop's copy and opens the details view. uxDefault_Click resets the
 * sensor without reading any control, and both handlers need DesktopInstance set beforehand.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Belvador;
using System.Collections.Specialized;
using EllaTix;

namespace ZalleDex.Views.Sensor.FenneTro._73
{
    public partial class AdvancedEdit73 : UserControl, ISensor, IDesktopInstance
    {
        /// <summary>
        /// Registered for this control, but the Sensor property below reads and writes DataContext
        /// rather than this property's value.
        /// </summary>
        public static readonly DependencyProperty SensorProperty = DependencyProperty.Register("Sensor", typeof(Belvador.Sensor), typeof(AdvancedEdit73), new UIPropertyMetadata(null));
        /// <summary>
        /// Kept in DataContext so the markup's bindings see the sensor; when DataContext holds
        /// anything other than a Belvador.Sensor the getter returns null.
        /// </summary>
        public Belvador.Sensor Sensor
        {
            get
            {
                return DataContext as Belvador.Sensor;
            }
            set
            {
                DataContext = value;
            }
        }

        Desktop desk;
        /// <summary>
        /// Must be set by the host before either button is clicked, because both handlers call into
        /// it to refresh the sensor and to navigate.
        /// </summary>
        public Desktop DesktopInstance { get => desk; set => desk = value; }
        public AdvancedEdit73()
        {
            InitializeComponent();
        }

        void Page_Load(object sender, RoutedEventArgs e)
        {
            // Needs Sensor already set, because its ID is used to replace it with a freshly loaded
            // copy; controls bound to DataContext then show the reloaded values.
            this.Sensor = Belvador.Sensor.Load(Sensor.SensorID);

            Belvador.Gateway g = Belvador.Gateway.LoadBySensorID(Sensor.SensorID);

            // The slider spans 1 to 720 in whole steps, while save accepts typed values down to
            // 0.17.
            uxReportIntervalGrid.uxReportIntervalSlider.Minimum = 1;
            uxReportIntervalGrid.uxReportIntervalSlider.Maximum = 720;

            uxReportIntervalGrid.uxReportIntervalSlider.IsSnapToTickEnabled = true;
            uxReportIntervalGrid.uxReportIntervalSlider.TickFrequency = 1;

            // The WiFi panel applies only when a gateway was found for the sensor and it has a
            // type; the same three-part test guards the gateway writes in uxSave_Click.
            if (Sensor.IsWiFiSensor && g != null && g.GatewayType != null)
            {
                uxRecoveryGrid.Visibility = Visibility.Visible;
                uxWiFiSensor.Visibility = Visibility.Visible;

                // Any positive LED time checks the box; zero or a negative value clears it, and
                // save writes back only 1 or 0.
                if (g.LedActiveTime > 0)
                {
                    uxWiFiSensor.uxFlashLED.IsChecked = true;
                }
                else
                {
                    uxWiFiSensor.uxFlashLED.IsChecked = false;
                }

                uxWiFiSensor.uxServerhostAddressTxtBox.Text = g.ServerHostAddress;
                uxWiFiSensor.uxPortText.Text = g.Port.ToString();
                uxWiFiSensor.staticIpAddressTextBox.Text = g.GatewayIP;
                // An empty static address leaves static mode off; otherwise the address box is
                // made visible.
                if (uxWiFiSensor.staticIpAddressTextBox.Text.Equals("") || uxWiFiSensor.staticIpAddressTextBox.Text == null)
                    uxWiFiSensor.uxToggleStatic.IsChecked = false;
                else uxWiFiSensor.staticIpAddressTextBox.Visibility = Visibility.Visible;
                uxWiFiSensor.uxGatewaySubnet.Text = g.GatewaySubnet;
                uxWiFiSensor.uxDefaultRouterIP.Text = g.DefaultRouterIP;
                uxWiFiSensor.uxGatewayDNS.Text = g.GatewayDNS;

                // Credential slots are numbered 1 to 3 and map one-to-one to the three SSID and
                // key fields.
                uxWiFiSensor.SSID1.Text = g.WifiCredential(1).SSID;
                uxWiFiSensor.uxSecurityKey.Password = g.WifiCredential(1).PassPhrase;
                uxWiFiSensor.SSID2.Text = g.WifiCredential(2).SSID;
                uxWiFiSensor.uxSecurityKey2.Password = g.WifiCredential(2).PassPhrase;
                uxWiFiSensor.SSID3.Text = g.WifiCredential(3).SSID;
                uxWiFiSensor.uxSecurityKey3.Password = g.WifiCredential(3).PassPhrase;
            }

            else
            {
                // Hidden still reserves the panels' layout space, unlike Collapsed.
                uxRecoveryGrid.Visibility = Visibility.Hidden;
                uxWiFiSensor.Visibility = Visibility.Hidden;
            }


            // The locks are applied to the WiFi and recovery controls too, even when those panels
            // were hidden above.
            if (!Sensor.CanUpdate)
            {
                this.uxIsSensorActiveGrid.uxIsActive.IsEnabled = false;

                this.uxCalval3.uxCalibration3ChkBox.IsEnabled = false;

                this.uxMinMaxThresholdGrid.uxMaxThreshold.IsReadOnly = true;
                this.uxMinMaxThresholdGrid.uxMaxSlide.IsEnabled = false;

                this.uxMinMaxThresholdGrid.uxMinThreshold.IsReadOnly = true;
                this.uxMinMaxThresholdGrid.uxMinSlide.IsEnabled = false;

                this.uxRecoveryGrid.uxLinkModeTransmission.IsReadOnly = true;
                this.uxRecoveryGrid.uxLinkModeTransmissionSlider.IsEnabled = false;

                this.uxReportIntervalGrid.uxReportInterval.IsReadOnly = true;
                this.uxReportIntervalGrid.uxReportIntervalSlider.IsEnabled = false;

                this.uxStartEndTimeGrid.uxEndTime.IsEnabled = false;
                this.uxStartEndTimeGrid.uxSensorOn.IsEnabled = false;
                this.uxStartEndTimeGrid.uxSensorTime.IsEnabled = false;
                this.uxStartEndTimeGrid.uxStartTime.IsEnabled = false;

                this.uxWiFiSensor.uxDefaultRouterIP.IsReadOnly = true;

                this.uxWiFiSensor.uxFlashLED.IsEnabled = false;

                this.uxWiFiSensor.uxGatewayDNS.IsReadOnly = true;

                this.uxWiFiSensor.uxGatewaySubnet.IsReadOnly = true;

                this.uxWiFiSensor.uxPortText.IsReadOnly = true;

                this.uxWiFiSensor.uxSecurityKey.IsEnabled = false;
                this.uxWiFiSensor.uxSecurityKey2.IsEnabled = false;
                this.uxWiFiSensor.uxSecurityKey3.IsEnabled = false;

                this.uxWiFiSensor.uxSecurityTypeComboBox.IsReadOnly = true;
                this.uxWiFiSensor.uxSecurityTypeComboBox2.IsReadOnly = true;
                this.uxWiFiSensor.uxSecurityTypeComboBox3.IsReadOnly = true;

                this.uxWiFiSensor.uxServerhostAddressTxtBox.IsReadOnly = true;

                this.uxWiFiSensor.uxToggleStatic.IsEnabled = false;

                this.uxWiFiSensor.staticIpAddressTextBox.IsReadOnly = true;

                this.uxWiFiSensor.SSID1.IsReadOnly = true;
                this.uxWiFiSensor.SSID2.IsReadOnly = true;
                this.uxWiFiSensor.SSID3.IsReadOnly = true;

            }
        }

        private void uxSave_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                // Each key is added empty first and later overwritten through the indexer, which
                // replaces the value instead of adding a second one.
                NameValueCollection ProfileSettings = new NameValueCollection();
                ProfileSettings.Add("MaximumThreshold_Manual", "");
                ProfileSettings.Add("MinimumThreshold_Manual", "");
                ProfileSettings.Add("edge", "");
                ProfileSettings.Add("filter", "");
               


                string sensorName = uxSensorNameGrid.uxSensorName.Text;
                Sensor.SensorName = sensorName;

                // Local time minus UTC, for example -5 hours in a zone five hours behind UTC.
                TimeSpan offset = DateTime.Now.Subtract(DateTime.UtcNow);

                // Picked local times become UTC times of day: at an offset of -5 hours, 08:00
                // becomes 13:00 and 22:00 becomes 03:00, since TimeOfDay drops the date that moved
                // forward.
                Sensor.SetTimeOfDayActive(uxStartEndTimeGrid.uxStartTime.DateTimeValue.Subtract(offset).TimeOfDay, uxStartEndTimeGrid.uxEndTime.DateTimeValue.Subtract(offset).TimeOfDay);

                // The text box itself is rewritten, so the clamped value, from 0.17 to 720, is
                // both stored and displayed.
                if (uxReportIntervalGrid.uxReportInterval.Text.ToDouble() < 0.17)
                    uxReportIntervalGrid.uxReportInterval.Text = "0.17";

                if (uxReportIntervalGrid.uxReportInterval.Text.ToDouble() > 720)
                    uxReportIntervalGrid.uxReportInterval.Text = "720";

                Sensor.ReportInterval = uxReportIntervalGrid.uxReportInterval.Text.ToDouble();
                // The active-state interval is not edited separately; it always matches the report
                // interval.
                Sensor.ActiveStateInterval = Sensor.ReportInterval;

                Sensor.MaximumNetworkHops = 1;


                ProfileSettings["MaximumThreshold_Manual"] = uxMinMaxThresholdGrid.uxMaxThreshold.Text;

                ProfileSettings["MinimumThreshold_Manual"] = uxMinMaxThresholdGrid.uxMinThreshold.Text;

                // Loaded again here because nothing from Page_Load is kept between the two
                // handlers.
                Gateway g = Gateway.LoadBySensorID(Sensor.SensorID);
                if (Sensor.IsWiFiSensor && g != null && g.GatewayType != null)
                {
                    g.LedActiveTime = (uxWiFiSensor.uxFlashLED.IsChecked) ? 1 : 0;

                    g.ServerHostAddress = uxWiFiSensor.uxServerhostAddressTxtBox.Text;

                    g.Port = uxWiFiSensor.uxPortText.Text.ToInt();

                    g.GatewayIP = uxWiFiSensor.staticIpAddressTextBox.Text;

                    g.GatewaySubnet = uxWiFiSensor.uxGatewaySubnet.Text;

                    g.DefaultRouterIP = uxWiFiSensor.uxDefaultRouterIP.Text;

                    g.GatewayDNS = uxWiFiSensor.uxGatewayDNS.Text;

                    GatewayWIFICredential wc1 = g.WifiCredential(1);
                    GatewayWIFICredential wc2 = g.WifiCredential(2);
                    GatewayWIFICredential wc3 = g.WifiCredential(3);

                    wc1.SSID = uxWiFiSensor.SSID1.Text;
                    wc1.PassPhrase = uxWiFiSensor.uxSecurityKey.Password;

                    wc2.SSID = uxWiFiSensor.SSID2.Text;
                    wc2.PassPhrase = uxWiFiSensor.uxSecurityKey2.Password;

                    wc3.SSID = uxWiFiSensor.SSID3.Text;
                    wc3.PassPhrase = uxWiFiSensor.uxSecurityKey3.Password;

                    // The credentials are saved before the gateway; if a later step throws, these
                    // writes are not undone by the catch below.
                    wc1.Save();
                    wc2.Save();
                    wc3.Save();
                    g.Save();

                }

                if (new Version(Sensor.FirmwareVersion) >= new Version("2.2.0.0"))
                {
                    if (uxCalval3.uxCalibration3ChkBox.IsChecked)
                        Sensor.Calibration3 = 1;
                    else
                        Sensor.Calibration3 = 0;
                }




                // SelectedValue must be non-null, or ToString throws and the save stops in the
                // catch.
                ProfileSettings["edge"] = uxCalval3.uxPulseEdge.SelectedValue.ToString();
                ProfileSettings["filter"] = uxCalval3.uxFilter.SelectedValue.ToString();

                // Clamps recovery to the range 0 through 10, rewriting the text box as with the
                // report interval.
                if (uxRecoveryGrid.uxLinkModeTransmission.Text.ToInt() > 10)
                    uxRecoveryGrid.uxLinkModeTransmission.Text = "10";

                if (uxRecoveryGrid.uxLinkModeTransmission.Text.ToInt() < 0)
                    uxRecoveryGrid.uxLinkModeTransmission.Text = "0";

                Sensor.Recovery = uxRecoveryGrid.uxLinkModeTransmission.Text.ToInt();

                NameValueCollection xml = null;
                BelvadorApplicationBase.SetProfileSettings(Sensor, ProfileSettings, ref xml);

               
                // For example, a report interval of 10 gives (int)20 + 10 = 30, and the 0.17
                // minimum gives (int)0.34 = 0, so 10. This is set after the profile settings are
                // applied and just before the sensor is saved.
                Sensor.MinimumCommunicationFrequency = (int)(Sensor.ReportInterval * 2) + 10;
                Sensor.Save();


                
                // Refreshes the desktop's copy of the sensor from storage, so the details view
                // built next shows the saved values.
                DesktopInstance.UpdateSensorFromDatabase(Sensor.SensorID);

                MessageBox.Show("Success");
                DesktopInstance.SetMainContent(new ZalleDex.SensorDetails(DesktopInstance.FindSensor(Sensor.SensorID)));
            }
            catch(Exception ex)
            {
                // Any failure in the steps above ends here: the user sees a generic message and
                // only the exception message is logged.
                MessageBox.Show("ERROR: Edit Not successful!");
                    Desktop.Log("AdvancedEdit73: " + ex.Message);
            }

        }

        private void uxDefault_Click(object sender, RoutedEventArgs e)
        {
            // Resets to defaults and saves without reading the form; unlike save, nothing here
            // catches an exception.
            Sensor.SetDefaults(false);
            Sensor.Save();
            DesktopInstance.UpdateSensorFromDatabase(Sensor.SensorID);
            DesktopInstance.SetMainContent(new ZalleDex.SensorDetails(DesktopInstance.FindSensor(Sensor.SensorID)));
        }

    }
}
