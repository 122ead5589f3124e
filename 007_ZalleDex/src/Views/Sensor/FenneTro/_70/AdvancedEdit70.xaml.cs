/*
 * Edit screen for a sensor's advanced settings, shown with the sensor loaded from its ID and, for
 * a WiFi sensor with a typed gateway, that gateway's network and WiFi fields as well. Page_Load
 * fills the controls, and when the sensor cannot be updated it locks them. uxSave_Click validates
 * the typed values and copies them into the sensor, the gateway and its three credentials, and the
 * resistance low, high and label values. It then saves, refreshes the host Desktop's copy of the
 * sensor and opens SensorDetails. A Sensor and a DesktopInstance must be set before the control
 * loads or saves.
 */
namespace ZalleDex.Views.Sensor.FenneTro._70 {
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using EllaTix;
    
    
    /// <summary>
    /// AdvancedEdit70
    /// </summary>
    public partial class AdvancedEdit70 : UserControl, ISensor, IDesktopInstance {
        
        /// <summary>
        /// Registered with a null default, but the Sensor property below reads and writes
        /// DataContext instead of this property.
        /// </summary>
        public static readonly DependencyProperty SensorProperty = DependencyProperty.Register("Sensor", typeof (Belvador.Sensor), typeof (AdvancedEdit70), new UIPropertyMetadata(null));
        
        public AdvancedEdit70() {
            this.InitializeComponent();
        }
        
        /// <summary>
        /// Backed by DataContext, so assigning a sensor also rebinds every XAML binding on this
        /// control.
        /// </summary>
        public Belvador.Sensor Sensor {
            get {
                return ((Belvador.Sensor)(this.DataContext));
            }
            set {
                this.DataContext = value;
            }
        }

        /// <summary>
        /// Host Desktop. After a save it refreshes its copy of the sensor from the database and
        /// switches the main content, so it must be set before uxSave_Click runs.
        /// </summary>
        Desktop desktopInstance;
        public Desktop DesktopInstance { get { return this.desktopInstance; } set { this.desktopInstance = value; } }
        
        private void Page_Load(object sender, RoutedEventArgs e) {
            // Replaces the sensor it was given with a fresh load by the same ID. Every later read
            // in this handler uses that reloaded object, which also becomes the new DataContext.
            this.Sensor = Belvador.Sensor.Load(this.Sensor.SensorID);
            Belvador.Gateway g = Belvador.Gateway.LoadBySensorID(this.Sensor.SensorID);
            // The WiFi panels appear only for a WiFi sensor whose gateway was found and has a
            // type. uxSave_Click tests the same condition before it writes the gateway back.
            if (this.Sensor.IsWiFiSensor && g != null && g.GatewayType != null) {

                uxRecoveryGrid.Visibility = Visibility.Visible;
                uxWiFiSensor.Visibility = Visibility.Visible;


                // grab wifi info here
                if (g.LedActiveTime > 0) {
                    uxWiFiSensor.uxFlashLED.IsChecked = true;
                } else {
                    uxWiFiSensor.uxFlashLED.IsChecked = false;
                }
                uxWiFiSensor.uxServerhostAddressTxtBox.Text = g.ServerHostAddress;
                uxWiFiSensor.uxPortText.Text = g.Port.ToString();
                uxWiFiSensor.staticIpAddressTextBox.Text = g.GatewayIP;
                // An empty stored static IP unchecks the static toggle. Otherwise the IP text box
                // is made visible.
                if (uxWiFiSensor.staticIpAddressTextBox.Text.Equals("") ||
                    uxWiFiSensor.staticIpAddressTextBox.Text == null) { uxWiFiSensor.uxToggleStatic.IsChecked = false; } else { uxWiFiSensor.staticIpAddressTextBox.Visibility = Visibility.Visible; }
                uxWiFiSensor.uxGatewaySubnet.Text = g.GatewaySubnet;
                uxWiFiSensor.uxDefaultRouterIP.Text = g.DefaultRouterIP;
                uxWiFiSensor.uxGatewayDNS.Text = g.GatewayDNS;
                // Fills the three credential slots, numbered 1 to 3, in order, one SSID and
                // passphrase pair each.
                uxWiFiSensor.SSID1.Text = g.WifiCredential(1).SSID;
                uxWiFiSensor.uxSecurityKey.Password = g.WifiCredential(1).PassPhrase;
                uxWiFiSensor.SSID2.Text = g.WifiCredential(2).SSID;
                uxWiFiSensor.uxSecurityKey2.Password = g.WifiCredential(2).PassPhrase;
                uxWiFiSensor.SSID3.Text = g.WifiCredential(3).SSID;
                uxWiFiSensor.uxSecurityKey3.Password = g.WifiCredential(3).PassPhrase;
            } else {
                uxRecoveryGrid.Visibility = Visibility.Collapsed;
                uxWiFiSensor.Visibility = Visibility.Collapsed;
            }

            // A sensor that cannot be updated gets every editable field made read-only or
            // disabled, the WiFi fields included even when they are hidden.
            if (!this.Sensor.CanUpdate) {
                this.uxActiveStateIntervalGrid.uxActiveStateInterval.IsReadOnly = true;
                this.uxActiveStateIntervalGrid.uxActiveStateIntervalSlider.IsEnabled = false;
                this.uxIsSensorActiveGrid.uxIsActive.IsEnabled = false;
                this.uxMinMaxHystGrid.uxMaxtxtbx.IsReadOnly = true;
                this.uxMinMaxHystGrid.uxMaxThresholdSlide.IsEnabled = false;
                this.uxMinMaxHystGrid.uxMintxtbx.IsReadOnly = true;
                this.uxMinMaxHystGrid.uxMinThresholdSlide.IsEnabled = false;
                this.uxSyncOffSetGrid.uxtogsync.IsEnabled = false;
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
        
        private void uxSave_Click(object sender, RoutedEventArgs e) {
            try {
                string st = this.uxSensorNameGrid.uxSensorName.Text;
                double ri = this.uxReportIntervalGrid.uxReportInterval.Text.ToDouble();
                double ai = this.uxActiveStateIntervalGrid.uxActiveStateInterval.Text.ToDouble();
                if (ri == double.MinValue) {
                    throw new Exception("Report Interval needs to be numeric");
                }
                if (ai == double.MinValue) {
                    throw new Exception("Active Interval needs to be numeric");
                }

                // Rejects a minimum threshold above the maximum, comparing the two entries after
                // each is converted to long. The exception aborts the save before anything is
                // written.
                if (this.uxMinMaxHystGrid.uxMintxtbx.Text.ToDouble().ToLong() > this.uxMinMaxHystGrid.uxMaxtxtbx.Text.ToDouble().ToLong() || this.uxMinMaxHystGrid.uxMaxtxtbx.Text.ToDouble().ToLong() < this.uxMinMaxHystGrid.uxMintxtbx.Text.ToDouble().ToLong()) {
                    throw new Exception("the minimum threshold can not be set Higher then the Maximum and the Maximum can not be set Lower then the Minimum.");
                }

                // More than one measurement per transmission is refused unless both threshold
                // boxes have text.
                if ((this.uxMinMaxHystGrid.uxMintxtbx.Text == "" || this.uxMinMaxHystGrid.uxMaxtxtbx.Text == "") && this.uxMeasurementsPerTransmissionGrid.uxMesurementsPerTransmission.Text.ToInt() > 1) {
                    throw new Exception("Multiple measurements not supported without thresholds set.");
                }

                // Intervals under 60, for example 30, raise a confirmation prompt. Cancel returns
                // before any value is written to the sensor or gateway.
                if (ri < 60) {
                    if (MessageBox.Show("Heartbeats of less than one hour may severly impact battery life. \r\nPress OK to acknowledge.", "Heartbeat Confirmation", MessageBoxButton.OKCancel) == MessageBoxResult.Cancel) {
                        return;
                    }
                }
                this.Sensor.SensorName = this.uxSensorNameGrid.uxSensorName.Text;
                this.Sensor.ReportInterval = this.uxReportIntervalGrid.uxReportInterval.Text.ToDouble();
                // Every save here resets the hop count to 1, whatever it was before.
                this.Sensor.MaximumNetworkHops = 1;
                // Local time minus UTC. Subtracting it turns the local start and end times into
                // UTC. In a UTC-5 zone the offset is -5h, so an 08:00 start is stored as 13:00.
                TimeSpan offSet = DateTime.Now.Subtract(DateTime.UtcNow);
                this.Sensor.SetTimeOfDayActive(this.uxStartEndTimeGrid.uxStartTime.Time.Subtract(offSet), this.uxStartEndTimeGrid.uxEndTime.Time.Subtract(offSet));
                this.Sensor.ActiveStateInterval = this.uxActiveStateIntervalGrid.uxActiveStateInterval.Text.ToDouble();

                // A count below 1 or a blank entry falls back to 1.
                if (this.uxMeasurementsPerTransmissionGrid.uxMesurementsPerTransmission.Text.ToInt() < 1 || String.IsNullOrWhiteSpace(this.uxMeasurementsPerTransmissionGrid.uxMesurementsPerTransmission.Text)) {
                    this.Sensor.MeasurementsPerTransmission = 1;
                } else {
                    this.Sensor.MeasurementsPerTransmission = this.uxMeasurementsPerTransmissionGrid.uxMesurementsPerTransmission.Text.ToInt();
                }

                // Empty or negative entries store 0, and entries above 100000 store 100000. Any
                // other entry is multiplied by ten before storage, so 2.5 becomes 25.
                if (String.IsNullOrEmpty(this.uxMinMaxHystGrid.uxHyst.Text) || this.uxMinMaxHystGrid.uxHyst.Text.ToDouble() < 0) {
                    this.Sensor.Hysteresis = 0;
                } else if (this.uxMinMaxHystGrid.uxHyst.Text.ToDouble() > 100000) {
                    this.Sensor.Hysteresis = 100000;
                } else { this.Sensor.Hysteresis = (this.uxMinMaxHystGrid.uxHyst.Text.ToDouble() * 10).ToLong(); }
                // Empty or negative entries use the application default. Entries above 145000
                // store 145000. Any other entry is multiplied by ten, so 12.3 becomes 123.
                if (String.IsNullOrEmpty(this.uxMinMaxHystGrid.uxMintxtbx.Text) || this.uxMinMaxHystGrid.uxMintxtbx.Text.ToDouble() < 0) {
                    this.Sensor.MinimumThreshold = Belvador.BelvadorApplicationBase.DefaultMinimumThreshold;
                } else if (this.uxMinMaxHystGrid.uxMintxtbx.Text.ToDouble().ToLong() > 145000) {
                    this.Sensor.MinimumThreshold = 145000;
                } else { this.Sensor.MinimumThreshold = (this.uxMinMaxHystGrid.uxMintxtbx.Text.ToDouble() * 10).ToLong(); }
                // Same rules as the minimum. A minimum above the maximum would store the minimum's
                // scaled value here, though the check above has already thrown for that case.
                if (String.IsNullOrEmpty(this.uxMinMaxHystGrid.uxMaxtxtbx.Text) || this.uxMinMaxHystGrid.uxMaxtxtbx.Text.ToDouble().ToLong() < 0) {
                    this.Sensor.MaximumThreshold = Belvador.BelvadorApplicationBase.DefaultMaximumThreshold;
                } else if (this.uxMinMaxHystGrid.uxMaxtxtbx.Text.ToDouble().ToLong() > 145000) {
                    this.Sensor.MaximumThreshold = 145000;
                } else if (this.uxMinMaxHystGrid.uxMintxtbx.Text.ToDouble().ToLong() > this.uxMinMaxHystGrid.uxMaxtxtbx.Text.ToLong()) {
                    this.Sensor.MaximumThreshold = (this.uxMinMaxHystGrid.uxMintxtbx.Text.ToDouble() * 10).ToLong();
                } else { this.Sensor.MaximumThreshold = (this.uxMinMaxHystGrid.uxMaxtxtbx.Text.ToDouble() * 10).ToLong(); }

                this.Sensor.Recovery = this.uxRecoveryGrid.uxLinkModeTransmission.Text.ToInt();

                // Checking the sync toggle stores an offset of 5, and clearing it stores 0.
                if (this.uxSyncOffSetGrid.uxtogsync.IsChecked) {
                    this.Sensor.TransmitOffset = 5;
                } else { this.Sensor.TransmitOffset = 0; }

                // The gateway is loaded again rather than reused from Page_Load. The same
                // three-part test decides whether its fields are written.
                Belvador.Gateway gway = Belvador.Gateway.LoadBySensorID(this.Sensor.SensorID);
                Belvador.GatewayWIFICredential cred1, cred2, cred3;
                if (this.Sensor.IsWiFiSensor && gway != null && gway.GatewayType != null) {

                    gway.LedActiveTime = (this.uxWiFiSensor.uxFlashLED.IsChecked) ? 1 : 0;
                    gway.ServerHostAddress = this.uxWiFiSensor.uxServerhostAddressTxtBox.Text;
                    gway.Port = this.uxWiFiSensor.uxPortText.Text.ToInt();
                    gway.GatewayIP = this.uxWiFiSensor.staticIpAddressTextBox.Text;
                    gway.GatewaySubnet = this.uxWiFiSensor.uxGatewaySubnet.Text;
                    gway.DefaultRouterIP = this.uxWiFiSensor.uxDefaultRouterIP.Text;
                    gway.GatewayDNS = this.uxWiFiSensor.uxGatewayDNS.Text;
                    cred1 = gway.WifiCredential(1);
                    cred2 = gway.WifiCredential(2);
                    cred3 = gway.WifiCredential(3);
                    cred1.SSID = this.uxWiFiSensor.SSID1.Text;
                    cred1.PassPhrase = this.uxWiFiSensor.uxSecurityKey.Password;
                    cred2.SSID = this.uxWiFiSensor.SSID2.Text;
                    cred2.PassPhrase = this.uxWiFiSensor.uxSecurityKey2.Password;
                    cred3.SSID = this.uxWiFiSensor.SSID3.Text;
                    cred3.PassPhrase = this.uxWiFiSensor.uxSecurityKey3.Password;
                    // All three credentials are saved before the gateway. Both happen before
                    // Sensor.Save, so a later failure leaves these already stored.
                    cred1.Save();
                    cred2.Save();
                    cred3.Save();
                    gway.Save();
                }

                // Each resistance value is sent only when its box has text, so a blank box makes
                // no call.
                if (!String.IsNullOrEmpty(this.uxLowHighLabelGrid.uxLowValue.Text)) {
                    Belvador.Resistance.SetLowValue(this.Sensor.SensorID, this.uxLowHighLabelGrid.uxLowValue.Text.ToDouble());
                }
                if (!String.IsNullOrEmpty(this.uxLowHighLabelGrid.uxHighValue.Text)) {
                    Belvador.Resistance.SetHighValue(this.Sensor.SensorID, this.uxLowHighLabelGrid.uxHighValue.Text.ToDouble());
                }
                if (!String.IsNullOrEmpty(this.uxLowHighLabelGrid.uxLabel.Text)) {
                    Belvador.Resistance.SetLabel(this.Sensor.SensorID, this.uxLowHighLabelGrid.uxLabel.Text);
                }

                // Order matters: save the sensor, have the Desktop reload it by ID, report
                // success, then open SensorDetails with the Desktop's refreshed copy.
                this.Sensor.Save();
                DesktopInstance.UpdateSensorFromDatabase(this.Sensor.SensorID);
                MessageBox.Show("Success");
                DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(this.Sensor.SensorID)));
            } catch (Exception ex) { MessageBox.Show("Error: " + ex.Message); Desktop.Log("AdvancedEdit1: " + ex.Message); }
        }
    }
}
