/*
 * Edits a motion sensor's stored settings and, for a Wi-Fi sensor with a linked gateway, that
 * gateway's network settings. On load it reloads the sensor from storage, fills the Wi-Fi panel
 * from the gateway and locks the inputs when the sensor cannot be updated. Save reads the controls
 * back, clamps and derives dependent values, and saves the gateway with its three credential slots
 * and then the sensor. It then refreshes the desktop's copy and opens the details view, and Set
 * Defaults does the same after resetting the sensor. DesktopInstance and a DataContext sensor must
 * be set before the control loads.
 */
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using Belvador;
using EllaTix;

namespace ZalleDex.Views.Sensor.FenneTro._78
{
    /// <summary>
    /// Interaction logic for AdvancedEdit78.xaml
    /// </summary>
    public partial class AdvancedEdit78 : UserControl, ISensor, IDesktopInstance
    {
        #region - Properties -

        private Desktop desktopInstance;

        public static readonly DependencyProperty SensorProperty =
            DependencyProperty.Register(
            "Sensor",
            typeof(Belvador.Sensor),
            typeof(AdvancedEdit78),
            new UIPropertyMetadata(null));

        #endregion

        #region - Constructors -

        public AdvancedEdit78()
        {
            InitializeComponent();
        }

        #endregion

        #region - Methods -

        public Desktop DesktopInstance
        {
            get
            {
                return desktopInstance;
            }
            set
            {
                desktopInstance = value;
            }
        }

        /// <summary>
        /// Backed by DataContext, so assigning a sensor also rebinds every child grid to it.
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
            // Replaces the passed-in sensor with a fresh copy loaded by its ID, so the form shows
            // stored values; the incoming DataContext must already hold a sensor.
            this.Sensor = Belvador.Sensor.Load(this.Sensor.SensorID);
            
            Gateway gw = Gateway.LoadBySensorID(this.Sensor.SensorID);

            // The Wi-Fi and recovery panels appear only when the sensor is Wi-Fi and a gateway
            // with a type is found; the same test guards the gateway save.
            if (this.Sensor.IsWiFiSensor && gw != null && gw.GatewayType != null)
            {
                uxRecoveryGrid.Visibility = Visibility.Visible;

                uxWiFiSensor.Visibility = Visibility.Visible;
                // LED flashing is shown as on for any active time above zero; saving writes back 1
                // or 0.
                if (gw.LedActiveTime > 0) uxWiFiSensor.uxFlashLED.IsChecked = true;
                else uxWiFiSensor.uxFlashLED.IsChecked = false;
                uxWiFiSensor.uxServerhostAddressTxtBox.Text = gw.ServerHostAddress;
                uxWiFiSensor.uxPortText.Text = gw.Port.ToString();
                uxWiFiSensor.staticIpAddressTextBox.Text = gw.GatewayIP;
                // An empty static IP unchecks the static toggle; otherwise the IP box is made
                // visible.
                if (uxWiFiSensor.staticIpAddressTextBox.Text.Equals("") || uxWiFiSensor.staticIpAddressTextBox.Text == null) uxWiFiSensor.uxToggleStatic.IsChecked = false;
                else uxWiFiSensor.staticIpAddressTextBox.Visibility = Visibility.Visible;
                uxWiFiSensor.uxGatewaySubnet.Text = gw.GatewaySubnet;
                uxWiFiSensor.uxDefaultRouterIP.Text = gw.DefaultRouterIP;
                uxWiFiSensor.uxGatewayDNS.Text = gw.GatewayDNS;
                // Credentials are read from fixed slots 1 to 3, matching the three SSID and key
                // pairs written on save.
                uxWiFiSensor.SSID1.Text = gw.WifiCredential(1).SSID;
                uxWiFiSensor.uxSecurityKey.Password = gw.WifiCredential(1).PassPhrase;
                uxWiFiSensor.SSID2.Text = gw.WifiCredential(2).SSID;
                uxWiFiSensor.uxSecurityKey2.Password = gw.WifiCredential(2).PassPhrase;
                uxWiFiSensor.SSID3.Text = gw.WifiCredential(3).SSID;
                uxWiFiSensor.uxSecurityKey3.Password = gw.WifiCredential(3).PassPhrase;
            }
            else
            {
                uxRecoveryGrid.Visibility = Visibility.Collapsed;
                uxWiFiSensor.Visibility = Visibility.Collapsed;
            }

            // When the sensor cannot be updated, every editable input in the child grids is made
            // read-only or disabled.
            if (!this.Sensor.CanUpdate)
            {
                uxActiveStateIntervalGrid.uxActiveStateInterval.IsReadOnly = true;
                uxActiveStateIntervalGrid.uxActiveStateIntervalSlider.IsEnabled = false;
                uxEventDetectGrid.uxEventDropDown.IsReadOnly = true;
                uxEventDetectGrid.uxEventDetect.IsEnabled = false;
                uxEventDetectGrid.uxEventLabel.IsEnabled = false;
                uxRearmTimeGrid.uxRearmSlider.IsEnabled = false;
                uxRearmTimeGrid.uxRearmTime.IsEnabled = false;
                uxRearmTimeGrid.uxRearmTxtBox.IsReadOnly = true;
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

        private void uxSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                NameValueCollection profileSettings = new NameValueCollection();
                NameValueCollection extraOptions = new NameValueCollection();

                // The key is added early with an empty value and set to the event dropdown index
                // later, before SetProfileSettings reads the collection.
                profileSettings.Add("EventDetectionType_Manual", "");

                this.Sensor.SensorName = uxSensorNameGrid.uxSensorName.Text;
                
                this.Sensor.ReportInterval = uxReportIntervalGrid.uxReportInterval.Text.ToDouble();

                this.Sensor.MaximumNetworkHops = 1;

                // span is local time minus UTC; in UTC+2 it is 2 hours, so a start of 08:00
                // entered in the control is stored as 06:00.
                TimeSpan span = DateTime.Now.Subtract(DateTime.UtcNow);

                // offset time to keep controls 24 hour format
                this.Sensor.SetTimeOfDayActive(uxStartEndTimeGrid.uxStartTime.Time.Subtract(span), uxStartEndTimeGrid.uxEndTime.Time.Subtract(span));

                this.Sensor.ActiveStateInterval = uxActiveStateIntervalGrid.uxActiveStateInterval.Text.ToDouble();
                
                this.Sensor.MeasurementsPerTransmission = 1;

                // The active state interval is capped at the report interval, so a report interval
                // of 10 and an active interval of 15 save as 10. This runs after both values are
                // read.
                if (this.Sensor.ActiveStateInterval > this.Sensor.ReportInterval) this.Sensor.ActiveStateInterval = this.Sensor.ReportInterval;

                profileSettings["EventDetectionType_Manual"] = uxEventDetectGrid.uxEventDropDown.SelectedIndex.ToStringSafe();

                Gateway gw = Gateway.LoadBySensorID(this.Sensor.SensorID);
                // The gateway and its credentials are saved before the sensor, so an exception
                // later in this method leaves them saved while the sensor is not.
                if (this.Sensor.IsWiFiSensor && gw != null && gw.GatewayType != null)
                {
                    gw.LedActiveTime = uxWiFiSensor.uxFlashLED.IsChecked ? 1 : 0;
                    gw.ServerHostAddress = uxWiFiSensor.uxServerhostAddressTxtBox.Text;
                    gw.Port = uxWiFiSensor.uxPortText.Text.ToInt();
                    gw.GatewayIP = uxWiFiSensor.staticIpAddressTextBox.Text;
                    gw.GatewaySubnet = uxWiFiSensor.uxGatewaySubnet.Text;
                    gw.DefaultRouterIP = uxWiFiSensor.uxDefaultRouterIP.Text;
                    gw.GatewayDNS = uxWiFiSensor.uxGatewayDNS.Text;

                    GatewayWIFICredential wiFiCred1 = gw.WifiCredential(1);
                    GatewayWIFICredential wiFiCred2 = gw.WifiCredential(2);
                    GatewayWIFICredential wiFiCred3 = gw.WifiCredential(3);
                    wiFiCred1.SSID = uxWiFiSensor.SSID1.Text;
                    wiFiCred1.PassPhrase = uxWiFiSensor.uxSecurityKey.Password;
                    wiFiCred2.SSID = uxWiFiSensor.SSID2.Text;
                    wiFiCred2.PassPhrase = uxWiFiSensor.uxSecurityKey2.Password;
                    wiFiCred3.SSID = uxWiFiSensor.SSID3.Text;
                    wiFiCred3.PassPhrase = uxWiFiSensor.uxSecurityKey3.Password;

                    wiFiCred1.Save();
                    wiFiCred2.Save();
                    wiFiCred3.Save();
                    gw.Save();
                }

                this.Sensor.RearmTime = uxRearmTimeGrid.uxRearmTxtBox.Text.ToInt();

                BelvadorApplicationBase.SetProfileSettings(this.Sensor, profileSettings, ref extraOptions);

                // Recovery is clamped to 0–10, and the text box is rewritten so the control shows
                // the value that is saved.
                if (uxRecoveryGrid.uxLinkModeTransmission.Text.ToInt() > 10) uxRecoveryGrid.uxLinkModeTransmission.Text = "10";
                if (uxRecoveryGrid.uxLinkModeTransmission.Text.ToInt() < 0) uxRecoveryGrid.uxLinkModeTransmission.Text = "0";
                this.Sensor.Recovery = uxRecoveryGrid.uxLinkModeTransmission.Text.ToInt();


                // Derived from the report interval and truncated by the cast: 600 gives 1210, and
                // 2.5 gives 5 + 10 = 15.
                this.Sensor.MinimumCommunicationFrequency = (int)(this.Sensor.ReportInterval * 2) + 10;

                this.Sensor.Save();

                // Refreshes the desktop's copy from storage before navigating, so the details view
                // built from FindSensor shows the saved values.
                DesktopInstance.UpdateSensorFromDatabase(this.Sensor.SensorID);

                MessageBox.Show("Success");
                DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(this.Sensor.SensorID)));
            }
            catch (Exception ex)
            {
                // Any failure in the steps above ends here; the user sees only "Error", and the
                // exception message goes to the log.
                MessageBox.Show("Error");
                Desktop.Log("AdvancedEdit: " + ex.Message);
            }
        }

        private void uxDefault_Click(object sender, RoutedEventArgs e)
        {
            // Resets the sensor's own settings only; the gateway and its credentials are left
            // unchanged.
            this.Sensor.SetDefaults(false);
            this.Sensor.Save();
            DesktopInstance.UpdateSensorFromDatabase(this.Sensor.SensorID);
            DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(this.Sensor.SensorID)));
        }

        #endregion
    }
}
