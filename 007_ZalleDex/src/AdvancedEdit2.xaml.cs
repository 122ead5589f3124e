/*
 * Provides an editing screen for one sensor and its Wi-Fi gateway, which the host drives by
 * setting Sensor, which is stored as the DataContext, and DesktopInstance before the control
 * loads. On Loaded, Page_Load reloads the sensor and its gateway by SensorID, fills or hides the
 * Wi-Fi and recovery sections, and makes every editing control read-only when the sensor cannot be
 * updated. The Fahrenheit and Celsius toggle handlers reset the threshold slider ranges and
 * rewrite the threshold text in the chosen unit. uxSave_Click reads the controls back, validates
 * them, asks for confirmation on short intervals, and scales thresholds by 10 before storing them.
 * It then saves the credentials, gateway and sensor, refreshes the desktop's copy and navigates to
 * the details view, and any exception along the way ends in one generic message plus a log line.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ToggleSwitch;
using Belvador;
using EllaTix;

namespace ZalleDex
{

    public partial class AdvancedEdit2 : System.Windows.Controls.UserControl, ISensor, IDesktopInstance
    {

        /// <summary>
        /// Backing field for the host window; uxSave_Click uses it to refresh the sensor and change
        /// the main content, so it must be set before Save is pressed.
        /// </summary>
        Desktop _DesktopInstance;
        public Desktop DesktopInstance
        {
            get { return _DesktopInstance; }
            set { _DesktopInstance = value; }
        }

        /// <summary>
        /// InitializeComponent builds the markup tree, so the named child grids used by every other
        /// method exist only after this call.
        /// </summary>
        public AdvancedEdit2()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Reads and writes DataContext rather than its own field, so assigning a sensor also
        /// becomes the binding source for the child grids; a DataContext that is not a
        /// Belvador.Sensor reads back as null.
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

        /// <summary>
        /// Wired to Loaded in the markup, so it runs after the host has assigned Sensor; Sensor is
        /// dereferenced without a null check, so a missing sensor throws here.
        /// </summary>
        private void Page_Load(object sender, RoutedEventArgs e)
        {
            // In the designer there is no database to load from, so all loading and control setup
            // is skipped there.
            if (!System.ComponentModel.DesignerProperties.GetIsInDesignMode(new DependencyObject()))
            {
                // Replaces the passed-in sensor with a freshly loaded copy by ID, and because this
                // resets DataContext, bound fields show the stored values rather than the caller's
                // object.
                Sensor = Sensor.Load(Sensor.SensorID);

                // The gateway may be null; the Wi-Fi branch below tests for that before touching
                // it.
                Belvador.Gateway gateway = Gateway.LoadBySensorID(Sensor.SensorID);

                // The unit preference is stored per sensor ID, apart from the sensor object; the
                // toggle's Checked and Unchecked handlers are the ones that fill the threshold
                // fields.
                uxIsFahrenheit.IsChecked = Temperature.IsFahrenheit(Sensor.SensorID);

                long _DefaultMin;
                long _DefaultMax;

                BelvadorApplicationBase.DefaultThresholds(Sensor, out _DefaultMin, out _DefaultMax);
                uxIsFahrenheit.CheckedContent = "Fahrenheit";
                uxIsFahrenheit.UncheckedContent = "Celsius";

                //Report Interval
                usReportIntervalGrid.uxReportIntervalSlider.Minimum = 1;
                // Report interval slider runs from 1 to 720 in whole steps; uxSave_Click warns
                // when the value read back is below 60.
                usReportIntervalGrid.uxReportIntervalSlider.Maximum = 720;
                usReportIntervalGrid.uxReportIntervalSlider.IsSnapToTickEnabled = true;
                usReportIntervalGrid.uxReportIntervalSlider.TickFrequency = 1;

                //Wifi Gateway and Sensor
                if (Sensor.IsWiFiSensor && gateway != null && gateway.GatewayType != null)
                {
					// Recovery and Wi-Fi sections appear only under the same three-part test that
					// uxSave_Click uses before writing Recovery and gateway fields, so hidden
					// fields are never saved.
					uxRecoveryGrid.Visibility = System.Windows.Visibility.Visible;
                    uxWifiSensor.Visibility = System.Windows.Visibility.Visible;

					//LED Flash
					if (gateway.LedActiveTime > 0) {
					    // Any positive LedActiveTime shows as on, while saving writes back only 1
					    // or 0, so a stored value of 5 comes back as 1 after a save.
					    uxWifiSensor.uxFlashLED.IsChecked  = true ;  
					}
					else {
					    uxWifiSensor.uxFlashLED.IsChecked  = false ;
					}
					//Server Host address
					uxWifiSensor.uxServerhostAddressTxtBox.Text = gateway.ServerHostAddress;
					//Port
					uxWifiSensor.uxPortText.Text = gateway.Port.ToString();
					//static IP
					uxWifiSensor.staticIpAddressTextBox.Text = gateway.GatewayIP;
					// A blank static IP leaves the static toggle off and the address box as it is;
					// otherwise the address box is made visible.
					if (uxWifiSensor.staticIpAddressTextBox.Text.Equals("") || uxWifiSensor.staticIpAddressTextBox.Text == null)
					    uxWifiSensor.uxToggleStatic.IsChecked = false;
					else
					    uxWifiSensor.staticIpAddressTextBox.Visibility = System.Windows.Visibility.Visible;
					//Gateway subnet
					uxWifiSensor.uxGatewaySubnet.Text = gateway.GatewaySubnet;
					//defualt router ip
					uxWifiSensor.uxDefaultRouterIP.Text = gateway.DefaultRouterIP;
					//Gateway DNS
					uxWifiSensor.uxGatewayDNS.Text = gateway.GatewayDNS;
					//SSID 
					uxWifiSensor.SSID1.Text = gateway.WifiCredential(1).SSID;
					//Security key
					uxWifiSensor.uxSecurityKey.Password = gateway.WifiCredential(1).PassPhrase;
					//SSID 2
					uxWifiSensor.SSID2.Text =  gateway.WifiCredential(2).SSID;
					//Security key 2
					uxWifiSensor.uxSecurityKey2.Password =  gateway.WifiCredential(2).PassPhrase;
					//SSID 3
					uxWifiSensor.SSID3.Text  = gateway.WifiCredential(3).SSID;
					//security key 3
					uxWifiSensor.uxSecurityKey3.Password  = gateway.WifiCredential(3).PassPhrase;
                }
                else
                {
                    // Non-Wi-Fi sensors, or a missing or untyped gateway, hide both Wi-Fi-only
                    // sections.
                    uxWifiSensor.Visibility = System.Windows.Visibility.Collapsed;
					uxRecoveryGrid.Visibility = System.Windows.Visibility.Collapsed;
                }

                // When the sensor cannot be updated, each interval, threshold, schedule, sync,
                // recovery and Wi-Fi input is made read-only or disabled, both the text boxes and
                // their sliders.
                if (!Sensor.CanUpdate)
                {
                    uxActiveStateIntervalgrid.uxActiveStateInterval.IsReadOnly = true;
                    uxActiveStateIntervalgrid.uxActiveStateIntervalSlider.IsEnabled = false;
                    uxIsActive.uxIsActive.IsEnabled = false;

                    uxMesurementsPerTransmissionGrid.uxMesurementsPerTransmission.IsReadOnly = true;
                    uxMesurementsPerTransmissionGrid.uxMesurementsPerTransmissionSlider.IsEnabled = false;

                    uxMinMaxThresholdGrid.uxMaxThreshold.IsReadOnly = true;
                    uxMinMaxThresholdGrid.uxMinThreshold.IsReadOnly = true;
                    uxMinMaxThresholdGrid.uxMaxThresholdSlide.IsEnabled = false;
                    uxMinMaxThresholdGrid.uxMinThresholdSlide.IsEnabled = false;

                    uxRecoveryGrid.uxLinkModeTransmission.IsReadOnly = true;
                    uxRecoveryGrid.uxLinkModeTransmissionSlider.IsEnabled = false;

                    uxSensorStartEndTimeGrid.uxEndTime.IsEnabled = false;
                    uxSensorStartEndTimeGrid.uxSensorOn.IsEnabled = false;
                    uxSensorStartEndTimeGrid.uxSensorTime.IsEnabled = false;
                    uxSensorStartEndTimeGrid.uxStartTime.IsEnabled = false;

                    uxTransmitOffSet.uxgSync.IsEnabled = false;
                    uxTransmitOffSet.uxtogsync.IsEnabled = false;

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

                    usReportIntervalGrid.uxReportInterval.IsReadOnly = true;
                    usReportIntervalGrid.uxReportIntervalSlider.IsEnabled = false;

                }
            }
        }

        /// <summary>
        /// Validation failures are thrown as exceptions, so they land in the catch below like any
        /// other error and the user sees only the generic message while the detail goes to the log.
        /// </summary>
        private void uxSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                string sensorName = uxSensorNameGrid.uxSensorName.Text;
                double reportInterval = usReportIntervalGrid.uxReportInterval.Text.ToDouble();
                double activeInterval = uxActiveStateIntervalgrid.uxActiveStateInterval.Text.ToDouble();

                if (reportInterval == double.MinValue) throw new Exception("Report Interval needs to be numeric");
                if (activeInterval == double.MinValue) throw new Exception("Active Interval needs to be numeric");

                // Both sides are compared as entered, so a minimum of 20.9 against a maximum of
                // 20.1 is refused.
                if (uxMinMaxThresholdGrid.uxMinThreshold.Text.ToDouble() > uxMinMaxThresholdGrid.uxMaxThreshold.Text.ToDouble() || uxMinMaxThresholdGrid.uxMaxThreshold.Text.ToDouble() < uxMinMaxThresholdGrid.uxMinThreshold.Text.ToDouble())
                    throw new Exception("the minimum threshold can not be set Higher then the Maximum and the Maximum can not be set Lower then the Minimum.");

                // More than one measurement per report is refused while either threshold box is
                // blank.
                if ((uxMinMaxThresholdGrid.uxMinThreshold.Text == "" || uxMinMaxThresholdGrid.uxMaxThreshold.Text == "") && uxMesurementsPerTransmissionGrid.uxMesurementsPerTransmission.Text.ToInt() > 1)
                    throw new Exception("Multiple measurements not supported without thresholds set.");

                // Pressing Cancel returns before anything is written, with no message; OK
                // continues to the save.
                if (reportInterval < 60)
                {
                    if (MessageBox.Show("Heartbeats of less than one hour may severly impact battery life. \r\nPress OK to acknowledge.", "Heartbeat Confirmation", MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
                        return;
                }

                // Nothing on the sensor is changed until every check and the confirmation have
                // passed.
                Sensor.SensorName = sensorName;
                Sensor.ReportInterval = reportInterval;
                Sensor.ActiveStateInterval = activeInterval;
                // Local time minus UTC gives the local offset; at UTC−5 it is −5 hours, so a local
                // start of 08:00 minus −5 hours is stored as 13:00 UTC.
                TimeSpan time = System.DateTime.Now.Subtract(DateTime.UtcNow);
                Sensor.SetTimeOfDayActive(uxSensorStartEndTimeGrid.uxStartTime.Time.Subtract(time),uxSensorStartEndTimeGrid.uxEndTime.Time.Subtract(time));
                Sensor.MeasurementsPerTransmission = uxMesurementsPerTransmissionGrid.uxMesurementsPerTransmission.Text.ToInt();
                // Hysteresis is a difference, so only the 5/9 factor applies in Fahrenheit, with
                // no 32 offset; 9 entered in Fahrenheit stores 9 × 5/9 × 10 = 50, and a blank box
                // leaves the old value.
                if (!String.IsNullOrEmpty(uxMinMaxThresholdGrid.uxHysterisis.Text))
                    Sensor.Hysteresis = (uxMinMaxThresholdGrid.uxHysterisis.Text.ToDouble() * (uxIsFahrenheit.IsChecked ? 5d / 9d : 1) * 10).ToLong();
                // Thresholds are stored in Celsius scaled by 10, so 25.5 typed in Celsius mode
                // stores 255; a blank box keeps the current stored threshold.
                if (!String.IsNullOrEmpty(uxMinMaxThresholdGrid.uxMinThreshold.Text))
                    Sensor.MinimumThreshold = ((uxIsFahrenheit.IsChecked ? uxMinMaxThresholdGrid.uxMinThreshold.Text.ToDouble().ToCelsius() : uxMinMaxThresholdGrid.uxMinThreshold.Text.ToDouble()) * 10).ToLong();
                if (!String.IsNullOrEmpty(uxMinMaxThresholdGrid.uxMaxThreshold.Text))
                    Sensor.MaximumThreshold = ((uxIsFahrenheit.IsChecked ? uxMinMaxThresholdGrid.uxMaxThreshold.Text.ToDouble().ToCelsius() : uxMinMaxThresholdGrid.uxMaxThreshold.Text.ToDouble()) * 10).ToLong();
                // Hop count is always forced to 1 on save, whatever the sensor held before.
                Sensor.MaximumNetworkHops = 1;
                // The sync toggle maps to a transmit offset of 5 when on and 0 otherwise.
                if (uxTransmitOffSet.uxtogsync.IsChecked == true)
                {
                    Sensor.TransmitOffset = 5;
                }
                else
                {
                    Sensor.TransmitOffset = 0;
                }
                // Persists the toggle as the sensor's unit preference, read back by
                // Temperature.IsFahrenheit on the next load.
                if (!(bool)uxIsFahrenheit.IsChecked)
                    Temperature.MakeCelsius(Sensor.SensorID);
                else { Belvador.Temperature.MakeFahrenheit(Sensor.SensorID); }

                //wifi gateway and sensor done in this block
                Belvador.Gateway gateway = Belvador.Gateway.LoadBySensorID(Sensor.SensorID);

                // Gateway is loaded again by sensor ID and checked with the same test as
                // Page_Load, so Recovery and gateway fields are written only when they were shown.
                if (Sensor.IsWiFiSensor && gateway != null && gateway.GatewayType != null)
                {
					Sensor.Recovery = uxRecoveryGrid.uxLinkModeTransmission.Text.ToInt();
					
					gateway.LedActiveTime = (bool)uxWifiSensor.uxFlashLED.IsChecked ? 1 : 0;
                    gateway.ServerHostAddress = uxWifiSensor.uxServerhostAddressTxtBox.Text;
                    gateway.Port = uxWifiSensor.uxPortText.Text.ToInt();
                    gateway.GatewayIP = uxWifiSensor.staticIpAddressTextBox.Text;
                    gateway.GatewaySubnet = uxWifiSensor.uxGatewaySubnet.Text;
                    gateway.DefaultRouterIP = uxWifiSensor.uxDefaultRouterIP.Text;
                    gateway.GatewayDNS = uxWifiSensor.uxGatewayDNS.Text;

                    // The gateway holds three credential slots, numbered 1 to 3, and each is
                    // filled from its matching SSID and key controls.
                    var wifi1 = gateway.WifiCredential(1);
                    var wifi2 = gateway.WifiCredential(2);
                    var wifi3 = gateway.WifiCredential(3);

                    //SSID 
                    wifi1.SSID = uxWifiSensor.SSID1.Text;
                    //Security key
                    wifi1.PassPhrase = uxWifiSensor.uxSecurityKey.Password;
                    //SSID 2
                    wifi2.SSID = uxWifiSensor.SSID2.Text;
                    //Security key 2
                    wifi2.PassPhrase = uxWifiSensor.uxSecurityKey2.Password;
                    //SSID 3
                    wifi3.SSID = uxWifiSensor.SSID3.Text;
                    //security key 3
                    wifi3.PassPhrase = uxWifiSensor.uxSecurityKey3.Password;
                    // Each credential is saved on its own before the gateway; a throw partway
                    // leaves the earlier ones saved and skips Sensor.Save below.
                    wifi1.Save();
                    wifi2.Save();
                    wifi3.Save();
                    gateway.Save();
                }

                // The sensor is saved only after the gateway, and the desktop reloads it from the
                // database next, so that reload must stay after this save.
                Sensor.Save();
                DesktopInstance.UpdateSensorFromDatabase(Sensor.SensorID);

                MessageBox.Show("Success");
                // Opens the details view with the desktop's refreshed sensor rather than this
                // control's copy.
                DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(Sensor.SensorID)));



            }
            catch (Exception ex)
            {
                // Every failure shows the same text; ex.Message, including the validation messages
                // above, is recorded only through Desktop.Log.
                MessageBox.Show("ERROR: Edit Not successful!");
                Desktop.Log("AdvancedEdit2: " + ex.Message);
            }

        }
        /// <summary>
        /// Handles the toggle's Checked event from the markup; IsChecked is set again so the flag
        /// read by uxSave_Click matches the shown unit.
        /// </summary>
        private void Fahrenheit(object sender, RoutedEventArgs e)
        {
            try
            {
                uxIsFahrenheit.IsChecked = true;

                // Application IDs 35 and 46 get their own threshold slider ranges; every other
                // sensor falls to the last branch.
                if (Sensor.BelvadorApplicationID == 35)
                {

                    //Thresholds
                    uxMinMaxThresholdGrid.uxMinThresholdSlide.Minimum = -1768;
                    uxMinMaxThresholdGrid.uxMinThresholdSlide.IsSnapToTickEnabled = true;
                    uxMinMaxThresholdGrid.uxMinThresholdSlide.TickFrequency = 1;
                    // Each Fahrenheit bound equals the matching Celsius-branch bound run through F
                    // = C × 9/5 + 32, as with −1000 to −1768 and 4500 to 8132.
                    uxMinMaxThresholdGrid.uxMinThresholdSlide.Maximum = 8132;

                    uxMinMaxThresholdGrid.uxMaxThresholdSlide.Minimum = -1768;
                    uxMinMaxThresholdGrid.uxMaxThresholdSlide.Maximum = 8132;
                    uxMinMaxThresholdGrid.uxMaxThresholdSlide.IsSnapToTickEnabled = true;
                    uxMinMaxThresholdGrid.uxMaxThresholdSlide.TickFrequency = 1;

                    // Stored thresholds are converted with ToFahrenheit for display, while
                    // uxSave_Click converts typed Fahrenheit back with ToCelsius.
                    uxMinMaxThresholdGrid.uxMaxThreshold.Text = (Sensor.MaximumThreshold.ToDouble() / 10).ToFahrenheit().ToString();
                    uxMinMaxThresholdGrid.uxMinThreshold.Text = (Sensor.MinimumThreshold.ToDouble() / 10).ToFahrenheit().ToString();
                }
                else if (Sensor.BelvadorApplicationID == 46)
                {
                    // Same conversion as above: −2500 and 2500 in the Celsius branch become −4468
                    // and 4532 here.
                    uxMinMaxThresholdGrid.uxMinThresholdSlide.Minimum = -4468;
                    uxMinMaxThresholdGrid.uxMinThresholdSlide.IsSnapToTickEnabled = true;
                    uxMinMaxThresholdGrid.uxMinThresholdSlide.TickFrequency = 1;
                    uxMinMaxThresholdGrid.uxMinThresholdSlide.Maximum = 4532;

                    uxMinMaxThresholdGrid.uxMaxThresholdSlide.Minimum = -4468;
                    uxMinMaxThresholdGrid.uxMaxThresholdSlide.Maximum = 4532;
                    uxMinMaxThresholdGrid.uxMaxThresholdSlide.IsSnapToTickEnabled = true;
                    uxMinMaxThresholdGrid.uxMaxThresholdSlide.TickFrequency = 1;

                    uxMinMaxThresholdGrid.uxMaxThreshold.Text = Sensor.MaximumThreshold.ToDouble().ToFahrenheit().ToString();
                    uxMinMaxThresholdGrid.uxMinThreshold.Text = Sensor.MinimumThreshold.ToDouble().ToFahrenheit().ToString();
                }
                else
                {
                    // Default range of −40 to 257 matches the Celsius default of −40 to 125, since
                    // 125 × 9/5 + 32 = 257.
                    uxMinMaxThresholdGrid.uxMinThresholdSlide.Minimum = -40d;
                    uxMinMaxThresholdGrid.uxMinThresholdSlide.IsSnapToTickEnabled = true;
                    uxMinMaxThresholdGrid.uxMinThresholdSlide.TickFrequency = 1;
                    uxMinMaxThresholdGrid.uxMinThresholdSlide.Maximum = 257;

                    uxMinMaxThresholdGrid.uxMaxThresholdSlide.Minimum = -40d;
                    uxMinMaxThresholdGrid.uxMaxThresholdSlide.Maximum = 257;
                    uxMinMaxThresholdGrid.uxMaxThresholdSlide.IsSnapToTickEnabled = true;
                    uxMinMaxThresholdGrid.uxMaxThresholdSlide.TickFrequency = 1;

                    uxMinMaxThresholdGrid.uxMaxThreshold.Text = (Sensor.MaximumThreshold.ToDouble() / 10).ToFahrenheit().ToString();
                    uxMinMaxThresholdGrid.uxMinThreshold.Text = (Sensor.MinimumThreshold.ToDouble() / 10).ToFahrenheit().ToString();
                }
            }
            catch (Exception ex)
            {
                // A failure while switching units shows the same generic message as a failed save.
                MessageBox.Show("ERROR: Edit Not successful!");
                Desktop.Log("AdvancedEdit2: " + ex.Message);
            }
        }

        /// <summary>
        /// Handles the toggle's Unchecked event; the stored thresholds are shown with no
        /// Fahrenheit conversion in every branch.
        /// </summary>
        private void Celsius(object sender, RoutedEventArgs e)
        {
            try
            {
                uxIsFahrenheit.IsChecked = false;
                // Branches use the same application IDs as the Fahrenheit handler, so their slider
                // ranges stay paired.
                if (Sensor.BelvadorApplicationID == 35)
                {
                    //Thresholds
                    uxMinMaxThresholdGrid.uxMinThresholdSlide.Minimum = -1000;
                    uxMinMaxThresholdGrid.uxMinThresholdSlide.IsSnapToTickEnabled = true;
                    uxMinMaxThresholdGrid.uxMinThresholdSlide.TickFrequency = 1;
                    uxMinMaxThresholdGrid.uxMinThresholdSlide.Maximum = 4500;

                    uxMinMaxThresholdGrid.uxMaxThresholdSlide.Minimum = -1000;
                    uxMinMaxThresholdGrid.uxMaxThresholdSlide.Maximum = 4500;
                    uxMinMaxThresholdGrid.uxMaxThresholdSlide.IsSnapToTickEnabled = true;
                    uxMinMaxThresholdGrid.uxMaxThresholdSlide.TickFrequency = 1;

                    uxMinMaxThresholdGrid.uxMaxThreshold.Text = (Sensor.MaximumThreshold.ToDouble() / 10).ToString();
                    uxMinMaxThresholdGrid.uxMinThreshold.Text = (Sensor.MinimumThreshold.ToDouble() / 10).ToString();
                }
                else if (Sensor.BelvadorApplicationID == 46)
                {
                    uxMinMaxThresholdGrid.uxMinThresholdSlide.Minimum = -2500;
                    uxMinMaxThresholdGrid.uxMinThresholdSlide.IsSnapToTickEnabled = true;
                    uxMinMaxThresholdGrid.uxMinThresholdSlide.TickFrequency = 1;
                    uxMinMaxThresholdGrid.uxMinThresholdSlide.Maximum = 2500;

                    uxMinMaxThresholdGrid.uxMaxThresholdSlide.Minimum = -2500;
                    uxMinMaxThresholdGrid.uxMaxThresholdSlide.Maximum = 2500;
                    uxMinMaxThresholdGrid.uxMaxThresholdSlide.IsSnapToTickEnabled = true;
                    uxMinMaxThresholdGrid.uxMaxThresholdSlide.TickFrequency = 1;

                    uxMinMaxThresholdGrid.uxMaxThreshold.Text = Sensor.MaximumThreshold.ToDouble().ToString();
                    uxMinMaxThresholdGrid.uxMinThreshold.Text = Sensor.MinimumThreshold.ToDouble().ToString();
                }
                else
                {
                    // Default Celsius slider range is −40 to 125 for both thresholds.
                    uxMinMaxThresholdGrid.uxMinThresholdSlide.Minimum = -40d;
                    uxMinMaxThresholdGrid.uxMinThresholdSlide.Maximum = 125;
                    uxMinMaxThresholdGrid.uxMinThresholdSlide.IsSnapToTickEnabled = true;
                    uxMinMaxThresholdGrid.uxMinThresholdSlide.TickFrequency = 1;

                    uxMinMaxThresholdGrid.uxMaxThresholdSlide.Minimum = -40d;
                    uxMinMaxThresholdGrid.uxMaxThresholdSlide.Maximum = 125;
                    uxMinMaxThresholdGrid.uxMaxThresholdSlide.IsSnapToTickEnabled = true;
                    uxMinMaxThresholdGrid.uxMaxThresholdSlide.TickFrequency = 1;

                    uxMinMaxThresholdGrid.uxMaxThreshold.Text = (Sensor.MaximumThreshold.ToDouble() / 10).ToString();
                    uxMinMaxThresholdGrid.uxMinThreshold.Text = (Sensor.MinimumThreshold.ToDouble() / 10).ToString();
                }
            }
            catch (Exception ex)
            {
                // Errors here are logged under the same prefix as save errors, so log lines do not
                // show which handler failed.
                MessageBox.Show("ERROR: Edit Not successful!");
                Desktop.Log("AdvancedEdit2: " + ex.Message);
            }
        }


        /// <summary>
        /// Registers a Sensor dependency property with a null default; the Sensor property above
        /// stores its value in DataContext, not in this property.
        /// </summary>
        public static readonly DependencyProperty SensorProperty =
     DependencyProperty.Register("Sensor", typeof(Belvador.Sensor), typeof(AdvancedEdit2),
     new UIPropertyMetadata(null));
    }
}
