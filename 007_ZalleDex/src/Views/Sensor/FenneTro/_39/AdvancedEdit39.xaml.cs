/*
 * Advanced edit screen for one sensor. When the sensor is a Wi-Fi sensor with a typed gateway, it
 * also edits that gateway's network settings and three Wi-Fi credentials. Page_Load reloads the
 * sensor by ID, forces defaults, clamps out-of-range threshold text, fills the Wi-Fi fields and
 * locks inputs when the sensor cannot be updated. uxSave_Click copies the edits back, saves the
 * credentials, then the gateway, then the sensor, and finally refreshes the desktop and returns to
 * the details view. Both the Sensor and DesktopInstance properties must be assigned before the
 * control loads or saves.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using EllaTix;
using Belvador;

namespace ZalleDex.Views.Sensor.FenneTro._39
{
    /// <summary>
    /// Interaction logic for AdvancedEdit39.xaml
    /// </summary>
    public partial class AdvancedEdit39 : UserControl, ISensor, IDesktopInstance
    {
        Desktop _DesktopInstance;
        #region IDesktopInstance Members

        /// <summary>
        /// Host desktop used after a save to reload the sensor, find it again and switch the main
        /// content. It is null until assigned.
        /// </summary>
        public Desktop DesktopInstance
        {
            get { return _DesktopInstance; }
            set { _DesktopInstance = value; }
        }

        #endregion

        public AdvancedEdit39()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Active Sensor
        /// </summary>
        public Belvador.Sensor Sensor
        {
            // Kept in DataContext so the XAML bindings see the same sensor. The getter returns
            // null if DataContext holds anything else.
            get { return this.DataContext as Belvador.Sensor; }
            set { this.DataContext = value; }
        }

        private void Page_Load(object sender, RoutedEventArgs e)
        {
            // Reloads the sensor using the ID of the one passed in and replaces DataContext with
            // the stored copy. This throws if no sensor was assigned beforehand.
            this.Sensor = Belvador.Sensor.Load(this.Sensor.SensorID);
            // The gateway is looked up by sensor ID. It may be null, which the Wi-Fi test below
            // allows for.
            Gateway gw = Belvador.Gateway.LoadBySensorID(this.Sensor.SensorID);
            
            // Set default Measurement Per Transmission
            this.Sensor.MeasurementsPerTransmission = 1;
            // Set default Hysteresis
            this.Sensor.Hysteresis = 0;
            // Set default Min Threshold 
            if (this.Sensor.MinimumThreshold < 0)
                this.uxMaxThresholdGrid.uxMinThreshold.Text = "0";
            // Set default Min Threshold
            if (this.Sensor.MinimumThreshold > 250)
                this.uxMaxThresholdGrid.uxMinThreshold.Text = "250";
            // Set default Max Threshold
            if (this.Sensor.MaximumThreshold < 20)
                this.uxMaxThresholdGrid.uxMaxThreshold.Text = "20";
            // Set default Max Threshold
            if (this.Sensor.MaximumThreshold > 3000)
                this.uxMaxThresholdGrid.uxMaxThreshold.Text = "3000";

            // The Wi-Fi fields are filled only for a Wi-Fi sensor whose gateway exists and has a
            // type. The recovery grid is made visible in both branches.
            if (this.Sensor.IsWiFiSensor && gw != null && gw.GatewayType != null)
            {
                this.uxRecoveryGrid.Visibility = Visibility.Visible;
                this.uxWifiSensorGrid.Visibility = Visibility.Visible;                
                // Any positive LED active time checks the flash box. Save writes the box back as 1
                // or 0, so a stored time of 5 becomes 1 after saving.
                if (gw.LedActiveTime > 0)
                {
                    this.uxWifiSensorGrid.uxFlashLED.IsChecked = true;    
                }
                else
                {
                    this.uxWifiSensorGrid.uxFlashLED.IsChecked = false;    
                }
                
                this.uxWifiSensorGrid.uxServerhostAddressTxtBox.Text = gw.ServerHostAddress;
                this.uxWifiSensorGrid.uxPortText.Text = gw.Port.ToString();
                this.uxWifiSensorGrid.staticIpAddressTextBox.Text = gw.GatewayIP;
                // An empty static IP turns the static toggle off. A non-empty one makes its text
                // box visible and leaves the toggle unchanged here.
                if (this.uxWifiSensorGrid.staticIpAddressTextBox.Text.Equals("") || this.uxWifiSensorGrid.staticIpAddressTextBox.Text == null)
                    this.uxWifiSensorGrid.uxToggleStatic.IsChecked = false;
                else
                    this.uxWifiSensorGrid.staticIpAddressTextBox.Visibility = Visibility.Visible;
                this.uxWifiSensorGrid.uxGatewaySubnet.Text = gw.GatewaySubnet;
                this.uxWifiSensorGrid.uxDefaultRouterIP.Text = gw.DefaultRouterIP;
                this.uxWifiSensorGrid.uxGatewayDNS.Text = gw.GatewayDNS;
                // Credential slots 1 to 3 map in order to the three SSID and security key pairs.
                // Save writes them back through the same slot numbers.
                this.uxWifiSensorGrid.SSID1.Text = gw.WifiCredential(1).SSID;
                this.uxWifiSensorGrid.uxSecurityKey.Password = gw.WifiCredential(1).PassPhrase;
                this.uxWifiSensorGrid.SSID2.Text = gw.WifiCredential(2).SSID;
                this.uxWifiSensorGrid.uxSecurityKey2.Password = gw.WifiCredential(2).PassPhrase;
                this.uxWifiSensorGrid.SSID3.Text = gw.WifiCredential(3).SSID;
                this.uxWifiSensorGrid.uxSecurityKey3.Password = gw.WifiCredential(3).PassPhrase;              

            }
            else
            {
                // Without a usable Wi-Fi gateway the Wi-Fi grid is collapsed. Save repeats the
                // same test and then skips the gateway entirely.
                this.uxWifiSensorGrid.Visibility = Visibility.Collapsed;
                this.uxRecoveryGrid.Visibility = Visibility.Visible;
            }
            
            // When the sensor cannot be updated, the interval, threshold, schedule, recovery and
            // Wi-Fi inputs are made read-only or disabled. The sensor name, the minimum threshold
            // and the save button are not changed here.
            if (this.Sensor.CanUpdate == false)
            {
                this.uxActiveStateIntervalGrid.uxActiveStateInterval.IsReadOnly = true;
                this.uxActiveStateIntervalGrid.uxActiveStateIntervalSlider.IsEnabled = false;
                this.uxIsActiveGrid.uxIsActive.IsEnabled = false;
                this.uxMeasurementPerTransmissionGrid.uxMesurementsPerTransmission.IsReadOnly = true;
                this.uxMeasurementPerTransmissionGrid.uxMesurementsPerTransmissionSlider.IsEnabled = false;
                this.uxMaxThresholdGrid.uxMaxThreshold.IsReadOnly = true;
                this.uxRecoveryGrid.uxLinkModeTransmission.IsReadOnly = true;
                this.uxRecoveryGrid.uxLinkModeTransmissionSlider.IsEnabled = false;
                this.uxReportIntervalGrid.uxReportInterval.IsReadOnly = true;
                this.uxReportIntervalGrid.uxReportIntervalSlider.IsEnabled = false;
                this.uxStartEndTimeGrid.uxEndTime.IsEnabled = false;
                this.uxStartEndTimeGrid.uxSensorOn.IsEnabled = false;
                this.uxStartEndTimeGrid.uxSensorTime.IsEnabled = false;
                this.uxStartEndTimeGrid.uxStartTime.IsEnabled = false;
                this.uxWifiSensorGrid.uxDefaultRouterIP.IsReadOnly = true;
                this.uxWifiSensorGrid.uxFlashLED.IsEnabled = false;
                this.uxWifiSensorGrid.uxGatewayDNS.IsReadOnly = true;
                this.uxWifiSensorGrid.uxGatewaySubnet.IsReadOnly = true;
                this.uxWifiSensorGrid.uxPortText.IsReadOnly = true;
                this.uxWifiSensorGrid.uxSecurityKey.IsEnabled = false;
                this.uxWifiSensorGrid.uxSecurityKey2.IsEnabled = false;
                this.uxWifiSensorGrid.uxSecurityKey3.IsEnabled = false;
                this.uxWifiSensorGrid.uxSecurityTypeComboBox.IsReadOnly = true;
                this.uxWifiSensorGrid.uxSecurityTypeComboBox2.IsReadOnly = true;
                this.uxWifiSensorGrid.uxSecurityTypeComboBox3.IsReadOnly = true;
                this.uxWifiSensorGrid.uxServerhostAddressTxtBox.IsReadOnly = true;
                this.uxWifiSensorGrid.uxToggleStatic.IsEnabled = false;
                this.uxWifiSensorGrid.staticIpAddressTextBox.IsReadOnly = true;
                this.uxWifiSensorGrid.SSID1.IsReadOnly = true;
                this.uxWifiSensorGrid.SSID2.IsReadOnly = true;
                this.uxWifiSensorGrid.SSID3.IsReadOnly = true;

            }
        }

        /// <summary>
        /// Copies the edited values onto the loaded sensor and, for a Wi-Fi sensor, onto its
        /// gateway, then saves them in order and reloads the desktop's copy.
        /// </summary>
        private void uxSave_Click(object sender, RoutedEventArgs e)
        {   
            // Every step runs inside one try block, so any failure shows an error and logs the
            // message. Credentials or a gateway saved before a later failure stay saved.
            try
            {
                // SensorName
                string sensorName = this.uxSensorNameGrid.uxSensorName.Text;
                // The time-of-day window comes from the start and stop editors.
                // MinimumCommunicationFrequency comes from the sensor's current ReportInterval,
                // not from a field on this screen: below 30 it is 60, otherwise it is twice the
                // interval plus 5, so an interval of 60 gives 125.
                this.Sensor.SensorName = sensorName;

                // TimeOfDay (start and stop time from the editors, in UTC)
                TimeSpan offset = DateTime.Now.Subtract(DateTime.UtcNow);
                this.Sensor.SetTimeOfDayActive(this.uxStartEndTimeGrid.uxStartTime.Time.Subtract(offset), this.uxStartEndTimeGrid.uxEndTime.Time.Subtract(offset));

                // MeasurementsPerTransmission 
                this.Sensor.MeasurementsPerTransmission = this.uxMeasurementPerTransmissionGrid.uxMesurementsPerTransmission.Text.ToInt();

                // MinimumCommunicationFrequency
                if (this.Sensor.ReportInterval < 30)
                    this.Sensor.MinimumCommunicationFrequency = 60;
                else
                    this.Sensor.MinimumCommunicationFrequency = (this.Sensor.ReportInterval.ToInt() * 2) + 5;
                
                // MinThreshold
                if (this.uxMaxThresholdGrid.uxMinThreshold.Text.ToInt() < 0)
                    this.Sensor.MinimumThreshold = 0;
                // Text below 0 sets 0 and text above 250 sets 250. Text in range leaves
                // MinimumThreshold as it already is on the sensor.
                if (this.uxMaxThresholdGrid.uxMinThreshold.Text.ToInt() > 250)
                    this.Sensor.MinimumThreshold = 250;

                // MaxThreshold
                if (this.uxMaxThresholdGrid.uxMaxThreshold.Text.ToInt() < 20)
                    this.Sensor.MaximumThreshold = 20;
                // Text below 20 sets 20 and text above 3000 sets 3000, so 5000 stores 3000. Text
                // in range leaves MaximumThreshold unchanged.
                if (this.uxMaxThresholdGrid.uxMaxThreshold.Text.ToInt() > 3000)
                    this.Sensor.MaximumThreshold = 3000;

                // Wi-Fi Sensor
                Gateway gw = Belvador.Gateway.LoadBySensorID(this.Sensor.SensorID);
                // The gateway is loaded again and the same test as Page_Load is applied, so fields
                // are written back only when they were filled on load.
                if (this.Sensor.IsWiFiSensor && gw != null && gw.GatewayType != null)
                {
                    // LedFlash
                    gw.LedActiveTime = this.uxWifiSensorGrid.uxFlashLED.IsChecked == true ? 1 : 0;
                    // Server Host Address 
                    gw.ServerHostAddress = this.uxWifiSensorGrid.uxServerhostAddressTxtBox.Text;
                    // Port
                    gw.Port = this.uxWifiSensorGrid.uxPortText.Text.ToInt();
                    // IP Address
                    gw.GatewayIP = this.uxWifiSensorGrid.staticIpAddressTextBox.Text;
                    // Gateway Subnet
                    gw.GatewaySubnet = this.uxWifiSensorGrid.uxGatewaySubnet.Text;
                    // Default Router
                    gw.DefaultRouterIP = this.uxWifiSensorGrid.uxDefaultRouterIP.Text;
                    // Gateway DNS
                    gw.GatewayDNS = this.uxWifiSensorGrid.uxGatewayDNS.Text;
                    // Wifi Credentials
                    GatewayWIFICredential wifiCredential1 = gw.WifiCredential(1);
                    // All three credentials are fetched first, then edited from the matching SSID
                    // and security key fields.
                    GatewayWIFICredential wifiCredential2 = gw.WifiCredential(2);
                    GatewayWIFICredential wifiCredential3 = gw.WifiCredential(3);

                    wifiCredential1.SSID = this.uxWifiSensorGrid.SSID1.Text;
                    wifiCredential1.PassPhrase = this.uxWifiSensorGrid.uxSecurityKey.Password;
                    wifiCredential2.SSID = this.uxWifiSensorGrid.SSID2.Text;
                    wifiCredential2.PassPhrase = this.uxWifiSensorGrid.uxSecurityKey2.Password;
                    wifiCredential3.SSID = this.uxWifiSensorGrid.SSID3.Text;
                    wifiCredential3.PassPhrase = this.uxWifiSensorGrid.uxSecurityKey3.Password;

                    // Each credential is saved on its own, and the gateway is saved after all
                    // three.
                    wifiCredential1.Save();
                    wifiCredential2.Save();
                    wifiCredential3.Save();

                    gw.Save();
                }

                // The sensor is saved last. The desktop then reloads its copy from the database so
                // the details view built next shows the new values.
                this.Sensor.Save();
                DesktopInstance.UpdateSensorFromDatabase(Sensor.SensorID);
                MessageBox.Show("Success");
                // The sensor is looked up again by ID so the details view receives the desktop's
                // refreshed instance rather than this control's copy.
                DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(Sensor.SensorID)));
            }
            catch (Exception ex)
            {
                // The user sees a fixed error text, and only the exception message is logged,
                // prefixed with the control name.
                MessageBox.Show("ERROR: Edit Not successful!");
                Desktop.Log("AdvancedEdit39: " + ex.Message);
            }

        }        

    }
}
