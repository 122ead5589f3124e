/*
 * Edits one sensor and, for Wi-Fi sensors, the network settings of its gateway. On load it reloads
 * the sensor by ID, fills and shows the Wi-Fi panels only when a gateway with a type is found, and
 * locks the inputs when the sensor cannot be updated. On save it copies values from the child
 * grids back to the sensor. Under the same Wi-Fi condition it saves the gateway credentials and
 * the gateway, then saves the sensor, refreshes the desktop and navigates to the sensor details
 * view. Sensor and DesktopInstance must be set before these handlers run.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

using EllaTix;

namespace ZalleDex.Views.Sensor.FenneTro._52
{
    /// <summary>
    /// Interaction logic for AdvancedEdit52.xaml
    /// </summary>
    public partial class AdvancedEdit52 : UserControl, ISensor, IDesktopInstance
    {

        /// <summary>
        /// Host desktop supplied through IDesktopInstance. uxSave_Click uses it to refresh the
        /// saved sensor and to swap the main content, so it must be assigned before saving.
        /// </summary>
        private Desktop _DesktopInstance;
        public Desktop DesktopInstance { get { return _DesktopInstance; } set { _DesktopInstance = value; } }
        
        // Constructor
        public AdvancedEdit52()
        {
            this.InitializeComponent();
        }


        // Sensor Object
        public Belvador.Sensor Sensor
        {
            // The sensor is the control's DataContext, so child grids that do not set their own
            // DataContext inherit the same object.
            get { return this.DataContext as Belvador.Sensor; }
            set { this.DataContext = value; }
        }

        // Page_Load
        void Page_Load(object sender, RoutedEventArgs e)
        {   
            // Replaces the DataContext with a fresh copy loaded by the current sensor's ID, so
            // Sensor must already be set when the control loads. Every later read in this handler
            // uses the reloaded copy.
            this.Sensor = Belvador.Sensor.Load(this.Sensor.SensorID);
            Belvador.Gateway gat = Belvador.Gateway.LoadBySensorID(this.Sensor.SensorID);


            // Get Default Values
            long minimumThreshold;
            long maximumThreshold;
            Belvador.BelvadorApplicationBase.DefaultThresholds(this.Sensor, out minimumThreshold, out maximumThreshold);


            // The report interval slider snaps to whole steps from 1 to 720; for example, a drag
            // to 36.4 settles on 36.
            uxReportIntervalGrid.uxReportIntervalSlider.Minimum = 1;
            uxReportIntervalGrid.uxReportIntervalSlider.Maximum = 720;
            uxReportIntervalGrid.uxReportIntervalSlider.IsSnapToTickEnabled = true;
            uxReportIntervalGrid.uxReportIntervalSlider.TickFrequency = 1;

            // The Wi-Fi panels appear only when the sensor is Wi-Fi and its gateway is found with
            // a type. uxSave_Click tests the same condition before writing gateway fields back.
            if (this.Sensor.IsWiFiSensor && gat != null && gat.GatewayType != null)
            {
                uxRecoveryGrid.Visibility = System.Windows.Visibility.Visible;
                uxWiFiSensor.Visibility = System.Windows.Visibility.Visible;

                // Any positive LED time shows as checked; for example, 30 is shown checked and is
                // saved back as 1.
                if (gat.LedActiveTime > 0)
                {
                    uxWiFiSensor.uxFlashLED.IsChecked = true;
                }
                else
                {
                    uxWiFiSensor.uxFlashLED.IsChecked = false;
                }
                uxWiFiSensor.uxServerhostAddressTxtBox.Text = gat.ServerHostAddress;
                uxWiFiSensor.uxPortText.Text = gat.Port.ToString();                
                uxWiFiSensor.staticIpAddressTextBox.Text = gat.GatewayIP;
                // An empty gateway IP leaves static addressing off, and any other text shows the
                // static IP box.
                if (uxWiFiSensor.staticIpAddressTextBox.Text.Equals("") || uxWiFiSensor.staticIpAddressTextBox.Text == null)
                    uxWiFiSensor.uxToggleStatic.IsChecked = false;
                else
                    uxWiFiSensor.staticIpAddressTextBox.Visibility = Visibility.Visible;
                uxWiFiSensor.uxGatewaySubnet.Text = gat.GatewaySubnet;
                uxWiFiSensor.uxDefaultRouterIP.Text = gat.DefaultRouterIP;
                uxWiFiSensor.uxGatewayDNS.Text = gat.GatewayDNS;
                // Credential slots 1 to 3 each fill one SSID and passphrase pair.
                uxWiFiSensor.SSID1.Text = gat.WifiCredential(1).SSID;
                uxWiFiSensor.uxSecurityKey.Password = gat.WifiCredential(1).PassPhrase;
                uxWiFiSensor.SSID2.Text = gat.WifiCredential(2).SSID;
                uxWiFiSensor.uxSecurityKey2.Password = gat.WifiCredential(2).PassPhrase;
                uxWiFiSensor.SSID3.Text = gat.WifiCredential(3).SSID;
                uxWiFiSensor.uxSecurityKey3.Password = gat.WifiCredential(3).PassPhrase;
            }
            else
            {
                // Hidden rather than collapsed, so the panels still take up their layout space.
                uxRecoveryGrid.Visibility = System.Windows.Visibility.Hidden;
                uxWiFiSensor.Visibility = System.Windows.Visibility.Hidden;
            }

            // Set Controls to ReadOnly if User Cannot Edit
            if (!this.Sensor.CanUpdate)
            {
                uxActiveStateIntervalGrid.uxActiveStateInterval.IsReadOnly = true;
                uxActiveStateIntervalGrid.uxActiveStateIntervalSlider.IsEnabled = false;

                uxAssessmentCalValGrid.uxCalibration1.IsReadOnly = true;
                uxAssessmentCalValGrid.uxCalibration1Slider.IsEnabled = false;

                uxIsSensorActiveGrid.uxIsActive.IsEnabled = false;

                uxMaxThresholdGrid.uxMaxThreshold.IsReadOnly = true;
                uxMaxThresholdGrid.uxMaxThresholdSlider.IsEnabled = false;

                uxRecoveryGrid.uxLinkModeTransmission.IsReadOnly = true;
                uxRecoveryGrid.uxLinkModeTransmissionSlider.IsEnabled = false;

                uxReportIntervalGrid.uxReportInterval.IsReadOnly = true;
                uxReportIntervalGrid.uxReportIntervalSlider.IsEnabled = false;

                uxStartEndTimeGrid.uxEndTime.IsEnabled = false;
                uxStartEndTimeGrid.uxSensorOn.IsEnabled = false;
                uxStartEndTimeGrid.uxSensorTime.IsEnabled = false;
                uxStartEndTimeGrid.uxStartTime.IsEnabled = false;

                uxWiFiSensor.uxDefaultRouterIP.IsReadOnly = true;
                uxWiFiSensor.uxFlashLED.IsEnabled = false;
                uxWiFiSensor.uxGatewayDNS.IsReadOnly = true;
                uxWiFiSensor.uxGatewaySubnet.IsReadOnly = true;
                uxWiFiSensor.uxPortText.IsReadOnly = true;
                uxWiFiSensor.uxSecurityKey.IsEnabled = false;
                uxWiFiSensor.uxSecurityKey2.IsEnabled = false;
                uxWiFiSensor.uxSecurityKey3.IsEnabled = false;
                uxWiFiSensor.uxSecurityTypeComboBox.IsReadOnly = true;
                uxWiFiSensor.uxSecurityTypeComboBox2.IsReadOnly = true;
                uxWiFiSensor.uxSecurityTypeComboBox3.IsReadOnly = true;
                uxWiFiSensor.uxServerhostAddressTxtBox.IsReadOnly = true;
                uxWiFiSensor.uxToggleStatic.IsEnabled = false;
                uxWiFiSensor.staticIpAddressTextBox.IsReadOnly = true;
                uxWiFiSensor.SSID1.IsReadOnly = true;
                uxWiFiSensor.SSID2.IsReadOnly = true;
                uxWiFiSensor.SSID3.IsReadOnly = true;

            }

        }

        // Save Button Click
        void uxSave_Click(object sender, RoutedEventArgs e)
        {
            // Any exception from parsing or saving lands in the catch below. Values already
            // assigned to the in-memory Sensor stay changed.
            try
            {
                string _name = uxSensorNameGrid.uxSensorName.Text;

                this.Sensor.SensorName = _name;
                TimeSpan timeZoneOffset = DateTime.Now.Subtract(DateTime.UtcNow);
                this.Sensor.SetTimeOfDayActive(new System.TimeSpan(), new System.TimeSpan());
                // Text fields are converted with string extension methods before they are
                // assigned.
                this.Sensor.ReportInterval = uxReportIntervalGrid.uxReportInterval.Text.ToDouble();
                this.Sensor.ActiveStateInterval = uxActiveStateIntervalGrid.uxActiveStateInterval.Text.ToDouble();
                this.Sensor.ReportInterval = uxReportIntervalGrid.uxReportInterval.Text.ToDouble();
                // The field holds thousands, so typing 5 stores 5000; _MaxThreshold52 divides by
                // 1000 when it shows the value.
                this.Sensor.MaximumThreshold = (uxMaxThresholdGrid.uxMaxThreshold.Text.ToLong() * 1000);
                // Calibration text is parsed as a double first, so a decimal entry such as 1500.5
                // is accepted before it is converted to long.
                this.Sensor.Calibration1 = uxAssessmentCalValGrid.uxCalibration1.Text.ToDouble().ToLong();
                // Measurements per transmission comes from the same active-state interval text,
                // parsed as an integer.
                this.Sensor.MeasurementsPerTransmission = uxActiveStateIntervalGrid.uxActiveStateInterval.Text.ToInt();
                // The gateway is loaded again here rather than reused from Page_Load.
                Belvador.Gateway gat = Belvador.Gateway.LoadBySensorID(this.Sensor.SensorID);

                if (this.Sensor.IsWiFiSensor && gat != null && gat.GatewayType != null)
                {
                    gat.LedActiveTime = (uxWiFiSensor.uxFlashLED.IsChecked ? 1 : 0);
                    gat.ServerHostAddress = uxWiFiSensor.uxServerhostAddressTxtBox.Text;
                    gat.Port = uxWiFiSensor.uxPortText.Text.ToInt();
                    gat.GatewayIP = uxWiFiSensor.staticIpAddressTextBox.Text;
                    gat.GatewaySubnet = uxWiFiSensor.uxGatewaySubnet.Text;
                    gat.DefaultRouterIP = uxWiFiSensor.uxDefaultRouterIP.Text;
                    gat.GatewayDNS = uxWiFiSensor.uxGatewayDNS.Text;

                    // Each credential object is fetched once, updated from its SSID and key
                    // fields, and saved before the gateway itself.
                    Belvador.GatewayWIFICredential wifi1 = gat.WifiCredential(1);
                    Belvador.GatewayWIFICredential wifi2 = gat.WifiCredential(2);
                    Belvador.GatewayWIFICredential wifi3 = gat.WifiCredential(3);

                    wifi1.SSID = uxWiFiSensor.SSID1.Text;
                    wifi1.PassPhrase = uxWiFiSensor.uxSecurityKey.Password;
                    wifi2.SSID = uxWiFiSensor.SSID2.Text;
                    wifi2.PassPhrase = uxWiFiSensor.uxSecurityKey2.Password;
                    wifi3.SSID = uxWiFiSensor.SSID3.Text;
                    wifi3.PassPhrase = uxWiFiSensor.uxSecurityKey3.Password;

                    wifi1.Save();
                    wifi2.Save();
                    wifi3.Save();
                    gat.Save();
                }


                // The sensor is saved after the gateway. The desktop is then asked to update it
                // from the database before the details view is built from the result of
                // FindSensor.
                this.Sensor.Save();
                DesktopInstance.UpdateSensorFromDatabase(this.Sensor.SensorID);

                MessageBox.Show("Success");
                DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(this.Sensor.SensorID)));
            }
            catch(Exception ex)
            {
                // A failure shows a generic message and logs the exception text with this
                // control's name as a prefix. Navigation is skipped when the failure comes before
                // it.
                MessageBox.Show("ERROR: Edit Not successful!");
                Desktop.Log("AdvancedEdit52: " + ex.Message);
            }
        }

    }
}
