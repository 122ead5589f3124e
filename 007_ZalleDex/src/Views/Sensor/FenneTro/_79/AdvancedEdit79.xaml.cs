/*
 * Edits the advanced settings of one sensor and, for Wi-Fi sensors, the gateway record loaded by
 * that sensor's ID. Page_Load reloads the sensor into DataContext and fills the form from it and
 * from the gateway. It locks the inputs when the sensor cannot be updated. uxSave_Click validates
 * the form, writes the sensor fields, and saves the gateway with its three Wi-Fi credentials. It
 * then applies the profile values, saves the sensor, refreshes the desktop's copy and switches to
 * SensorDetails. uxDefault_Click resets defaults and follows the same refresh and navigation path,
 * so both buttons need DesktopInstance assigned first.
 */
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using EllaTix;
using Belvador;

namespace ZalleDex.Views.Sensor.FenneTro._79
{
    /// <summary>
    /// Interaction logic for AdvancedEdit79.xaml
    /// </summary>
    public partial class AdvancedEdit79 : UserControl, ISensor, IDesktopInstance
    {
        /// <summary>
        /// Registered under the name Sensor, but the Sensor property below keeps its value in
        /// DataContext and never reads or writes this dependency property.
        /// </summary>
        public static readonly DependencyProperty SensorProperty =
                DependencyProperty.Register("Sensor",
                typeof(Belvador.Sensor), typeof(AdvancedEdit79), new UIPropertyMetadata(null));

        // The DesktopInstance that this console controls
	    private Desktop mDesktopInstance;

        #region Constructors

        // Public build constructors
        public AdvancedEdit79()
        {
            this.InitializeComponent();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Host desktop used after saving to refresh the sensor cache and swap the main content; it
        /// is null until a caller assigns it.
        /// </summary>
        public Desktop DesktopInstance
        {
            get { return mDesktopInstance; }
            set { mDesktopInstance = value; }
        }

        /// <summary>
        /// Gets or sets the Sensor for this configuration window
        /// </summary>
        public Belvador.Sensor Sensor
        {
            // Backed by DataContext, so the XAML bindings see whatever is stored here; a
            // DataContext of any other type reads as null.
            get { return this.DataContext as Belvador.Sensor; }
            set { this.DataContext = value; }
        }
        #endregion

        private void Page_Load(object sender, RoutedEventArgs e)
        {
            // Requires a sensor already in DataContext for its SensorID; the fresh load replaces
            // that object so the form shows stored values.
            this.Sensor = Belvador.Sensor.Load(this.Sensor.SensorID);
            Gateway g = Gateway.LoadBySensorID(this.Sensor.SensorID);
            // The delay box shows Calibration3; uxSave_Click sends its parsed text back as the
            // "delay" profile value.
            uxDelaytxt.Text = this.Sensor.Calibration3.ToString();
            // The Wi-Fi and recovery panels appear only when the sensor is Wi-Fi and a gateway
            // with a non-null GatewayType exists for it; otherwise both are collapsed.
            if (this.Sensor.IsWiFiSensor && g != null && g.GatewayType != null)
            {
                uxRecoveryGrid.Visibility = Visibility.Visible;
                uxWiFiSensor.Visibility = Visibility.Visible;
                
                //LEDS
                if (g.LedActiveTime > 0)
                {
                    uxWiFiSensor.uxFlashLED.IsChecked = true;
                }
                else
                {
                    uxWiFiSensor.uxFlashLED.IsChecked = false;
                }


                //Server HostList
                uxWiFiSensor.uxServerhostAddressTxtBox.Text = g.ServerHostAddress;
                uxWiFiSensor.uxPortText.Text = g.Port.ToString();


                //Static IP
                uxWiFiSensor.staticIpAddressTextBox.Text = g.GatewayIP;
                // An empty gateway IP turns the static toggle off; any other value makes the IP
                // box visible.
                if (uxWiFiSensor.staticIpAddressTextBox.Text.Equals("") || uxWiFiSensor.staticIpAddressTextBox.Text == null)
                    uxWiFiSensor.uxToggleStatic.IsChecked = false;
                else
                    uxWiFiSensor.staticIpAddressTextBox.Visibility = Visibility.Visible;

                //Network settings
                uxWiFiSensor.uxGatewaySubnet.Text = g.GatewaySubnet;
                uxWiFiSensor.uxDefaultRouterIP.Text = g.DefaultRouterIP;
                uxWiFiSensor.uxGatewayDNS.Text = g.GatewayDNS;

                //wifi1
                uxWiFiSensor.SSID1.Text = g.WifiCredential(1).SSID;
                uxWiFiSensor.uxSecurityKey.Password = g.WifiCredential(1).PassPhrase;

                //WiFi 2
                uxWiFiSensor.SSID2.Text = g.WifiCredential(2).SSID;
                uxWiFiSensor.uxSecurityKey2.Password = g.WifiCredential(2).PassPhrase;

                //wifi3
                uxWiFiSensor.SSID3.Text = g.WifiCredential(3).SSID;
                uxWiFiSensor.uxSecurityKey3.Password = g.WifiCredential(3).PassPhrase;

                
            }
            else 
            {
                uxRecoveryGrid.Visibility = Visibility.Collapsed;
                uxWiFiSensor.Visibility = Visibility.Collapsed;
            }

            

            // When the sensor cannot be updated, the editable inputs are made read-only or
            // disabled, including the Wi-Fi ones even if that panel is collapsed.
            if (!this.Sensor.CanUpdate)
            {
                this.uxIsSensorActiveGrid.uxIsActive.IsEnabled = false;
                uxMinMaxHystGrid.uxMaxtxtbx.IsReadOnly = true;
                uxMinMaxHystGrid.uxMaxThresholdSlide.IsEnabled = false;
                uxMinMaxHystGrid.uxMintxtbx.IsReadOnly = true;
                uxMinMaxHystGrid.uxMinThresholdSlide.IsEnabled = false;
                uxMinMaxHystGrid.uxHyst.IsReadOnly = true;
                uxMinMaxHystGrid.uxHystSlide.IsEnabled = false;
                uxDelaytxt.IsReadOnly = true;
                this.uxSyncOffSetGrid.uxtogsync.IsEnabled = false;
                uxRecoveryGrid.uxLinkModeTransmission.IsReadOnly = true;
                uxRecoveryGrid.uxLinkModeTransmissionSlider.IsEnabled = false;
                uxReportIntervalGrid.uxReportInterval.IsReadOnly = true;
                uxReportIntervalGrid.uxReportIntervalSlider.IsEnabled = false;
                this.uxStartEndTimeGrid.uxEndTime.IsEnabled = false;
                this.uxStartEndTimeGrid.uxSensorOn.IsEnabled = false;
                this.uxStartEndTimeGrid.uxSensorTime.IsEnabled = false;
                this.uxStartEndTimeGrid.uxStartTime.IsEnabled = false;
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

        private void uxSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // All four keys are added first with empty values so SetProfileSettings always
                // receives them; "delay" stays empty when the delay box does not parse.
                NameValueCollection sensorProfileValues = new NameValueCollection();
                sensorProfileValues.Add("MaximumThreshold_Manual", String.Empty);
                sensorProfileValues.Add("Hysteresis_Manual", String.Empty);
                sensorProfileValues.Add("MinimumThreshold_Manual", String.Empty);
                sensorProfileValues.Add("delay", String.Empty);

                sensorProfileValues["Hysteresis_Manual"] = this.uxMinMaxHystGrid.uxHyst.Text;
                sensorProfileValues["MinimumThreshold_Manual"] = this.uxMinMaxHystGrid.uxMintxtbx.Text;
                sensorProfileValues["MaximumThreshold_Manual"] = this.uxMinMaxHystGrid.uxMaxtxtbx.Text;
                double value = 0;
                if (double.TryParse(this.uxDelaytxt.Text, out value))
                    sensorProfileValues["delay"] = value.ToString();

                double reportInterval = this.uxReportIntervalGrid.uxReportInterval.Text.ToDouble();
                if (reportInterval == double.MinValue)
                    throw new Exception("Report Interval needs to be numeric");

                // A minimum above the maximum aborts the save; equal values pass.
                if (this.uxMinMaxHystGrid.uxMintxtbx.Text.ToDouble().ToLong() > this.uxMinMaxHystGrid.uxMaxtxtbx.Text.ToDouble().ToLong()
                    || this.uxMinMaxHystGrid.uxMaxtxtbx.Text.ToDouble().ToLong() < this.uxMinMaxHystGrid.uxMintxtbx.Text.ToDouble().ToLong())
                    throw new Exception("the minimum threshold can not be set Higher then the Maximum and the Maximum can not be set Lower then the Minimum.");

                // Intervals under 60 ask for confirmation; Cancel returns before anything is
                // written.
                if (reportInterval < 60 && MessageBox.Show("Heartbeats of less than one hour may severly impact battery life. \r\nPress OK to acknowledge.", "Heartbeat Confirmation", MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
                    return;

                this.Sensor.SensorName = this.uxSensorNameGrid.uxSensorName.Text;
                // Values above 720 are capped, so 1000 becomes 720; an unparsable box falls back
                // to 120.
                if (double.TryParse(this.uxReportIntervalGrid.uxReportInterval.Text, out value))
                {
                    if (value > 720) value = 720;
                    this.Sensor.ReportInterval = value;
                }
                else
                    this.Sensor.ReportInterval = 120;

                this.Sensor.ActiveStateInterval = this.Sensor.ReportInterval;
                this.Sensor.MaximumNetworkHops = 1;
                // tz is local time minus UTC, so subtracting it turns the chosen local times into
                // UTC; at UTC+2 a 08:00 start is stored as 06:00.
                TimeSpan tz = DateTime.Now.Subtract(DateTime.UtcNow);
                this.Sensor.SetTimeOfDayActive(this.uxStartEndTimeGrid.uxStartTime.Time.Subtract(tz), this.uxStartEndTimeGrid.uxEndTime.Time.Subtract(tz));

                // Recovery is clamped to 0–10, and the clamped text is written back to the box
                // before it is stored, so 15 shows and saves as 10.
                if (this.uxRecoveryGrid.uxLinkModeTransmission.Text.ToInt() > 10)
                    this.uxRecoveryGrid.uxLinkModeTransmission.Text = "10";
                if (this.uxRecoveryGrid.uxLinkModeTransmission.Text.ToInt() < 0)
                    this.uxRecoveryGrid.uxLinkModeTransmission.Text = "0";
                this.Sensor.Recovery = this.uxRecoveryGrid.uxLinkModeTransmission.Text.ToInt();

                

                // The sync toggle maps to a transmit offset of 5 when checked and 0 otherwise.
                if (this.uxSyncOffSetGrid.uxtogsync.IsChecked)
                   this.Sensor.TransmitOffset = 5;
                else
                    this.Sensor.TransmitOffset = 0;

                // The gateway is reloaded here rather than kept from Page_Load, and it is saved
                // only under the same Wi-Fi condition that showed the panel.
                Gateway g = Gateway.LoadBySensorID(this.Sensor.SensorID);
                if (this.Sensor.IsWiFiSensor && g != null && g.GatewayType != null)
                {
                    // A checked LED box stores 1 and an unchecked one stores 0; Page_Load treats
                    // any value above 0 as checked.
                    g.LedActiveTime = this.uxWiFiSensor.uxFlashLED.IsChecked == true ? 1 : 0;      
                    g.ServerHostAddress = this.uxWiFiSensor.uxServerhostAddressTxtBox.Text;
                    g.Port = this.uxWiFiSensor.uxPortText.Text.ToInt();
               
                    g.GatewayIP = this.uxWiFiSensor.staticIpAddressTextBox.Text;
                    g.GatewaySubnet = this.uxWiFiSensor.uxGatewaySubnet.Text;
                    g.DefaultRouterIP = this.uxWiFiSensor.uxDefaultRouterIP.Text;
                    g.GatewayDNS = this.uxWiFiSensor.uxGatewayDNS.Text;



                    GatewayWIFICredential WiFi1 = g.WifiCredential(1);
                    GatewayWIFICredential WiFi2 = g.WifiCredential(2);
                    GatewayWIFICredential WiFi3 = g.WifiCredential(3);

                    WiFi1.SSID = this.uxWiFiSensor.SSID1.Text;
                    WiFi1.PassPhrase = this.uxWiFiSensor.uxSecurityKey.Password;

                    WiFi2.SSID = this.uxWiFiSensor.SSID2.Text;
                    WiFi2.PassPhrase = this.uxWiFiSensor.uxSecurityKey2.Password;

                    WiFi3.SSID = this.uxWiFiSensor.SSID3.Text;
                    WiFi3.PassPhrase = this.uxWiFiSensor.uxSecurityKey3.Password;

                    // Each credential is saved before the gateway, and all of these writes come
                    // before the sensor save, so a later exception leaves them stored.
                    WiFi1.Save();
                    WiFi2.Save();
                    WiFi3.Save();
                    g.Save();
                }



                NameValueCollection attributes = null;
                // Profile values are applied after the sensor fields are set and before Save.
                BelvadorApplicationBase.SetProfileSettings(this.Sensor, sensorProfileValues, ref attributes);
                // Derived from the capped interval: 120 gives 120*2+10 = 250, and the 720 cap
                // gives 1450.
                this.Sensor.MinimumCommunicationFrequency = (int)(this.Sensor.ReportInterval * 2) + 10;
                this.Sensor.Save();

                // Refreshes the desktop's copy from storage, then shows a details view built from
                // that refreshed copy.
                DesktopInstance.UpdateSensorFromDatabase(this.Sensor.SensorID);
                MessageBox.Show("Success");
                this.DesktopInstance.SetMainContent(new SensorDetails(this.DesktopInstance.FindSensor(this.Sensor.SensorID)));
            }
            catch (Exception ex)
            {
                // Any exception from validation or saving is shown and logged; steps that were
                // already saved are not undone.
                MessageBox.Show("Error: " + ex.Message);
                Desktop.Log("AdvancedEdit1: " + ex.Message);
            }
        }

        private void uxDefault_Click(object sender, RoutedEventArgs e)
        {
            // Resets to defaults with false, saves, and takes the same refresh and navigation path
            // as a successful save, with no confirmation or error handling.
            this.Sensor.SetDefaults(false);
            this.Sensor.Save();
            DesktopInstance.UpdateSensorFromDatabase(this.Sensor.SensorID);
            this.DesktopInstance.SetMainContent(new SensorDetails(this.DesktopInstance.FindSensor(this.Sensor.SensorID)));
        }

    }
}
