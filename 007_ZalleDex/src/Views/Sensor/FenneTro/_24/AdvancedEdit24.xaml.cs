/*
 * Edits the advanced settings of a sensor and, for WiFi sensors, the network and credential
 * settings of the gateway linked to it. Page_Load first reloads the sensor from storage by its ID,
 * so the caller must set Sensor beforehand. It then fills the WiFi panel, hides the threshold,
 * sync and measurement grids for version 1.0 sensors, and makes the inputs read-only when the
 * sensor cannot be updated. uxSave_Click copies the fields back, saves the gateway, its three
 * credentials and the sensor, then refreshes the desktop's cached copy and navigates to the
 * details view. DesktopInstance must be set before Save is clicked.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ToggleSwitch;
using EllaTix;

namespace ZalleDex.Views.Sensor.FenneTro._24
{
    /// <summary>
    /// Interaction logic for AdvancedEdit24.xaml
    /// </summary>
    public partial class AdvancedEdit24 : UserControl, ISensor, IDesktopInstance
    {
        private Desktop _DesktopInstance;
        public Desktop DesktopInstance
        {
            get { return _DesktopInstance; }
            set { _DesktopInstance = value; }
        }
        
        public AdvancedEdit24()
        {
            InitializeComponent();
        }

        public Belvador.Sensor Sensor
        {
            get { return this.DataContext as Belvador.Sensor; }
            set { this.DataContext = value; }
        }

        private void Page_Load(object sender, RoutedEventArgs e)
        {
            // Replaces the DataContext with a freshly loaded sensor, so the bindings show stored
            // values and not whatever object the caller passed in.
            this.Sensor = Belvador.Sensor.Load(this.Sensor.SensorID);
            Belvador.Gateway myGateway = Belvador.Gateway.LoadBySensorID(this.Sensor.SensorID);

            // The same three conditions gate the gateway write in uxSave_Click, so the panel is
            // filled only when its values will also be saved.
            if (this.Sensor.IsWiFiSensor && myGateway != null && myGateway.GatewayType != null)
            {
                this.uxWifiSensor.Visibility = Visibility.Visible;

                // Any positive LED time shows as checked, and saving writes back exactly 1 or 0.
                if (myGateway.LedActiveTime > 0)
                {
                    uxWifiSensor.uxFlashLED.IsChecked = true;
                }
                else
                {
                    uxWifiSensor.uxFlashLED.IsChecked = false; ;
                }
                this.uxWifiSensor.uxServerhostAddressTxtBox.Text = myGateway.ServerHostAddress;
                this.uxWifiSensor.uxPortText.Text = myGateway.Port.ToString();
                this.uxWifiSensor.staticIpAddressTextBox.Text = myGateway.GatewayIP;

                // An empty gateway IP leaves the static IP toggle off; otherwise the static
                // address box is made visible.
                if (this.uxWifiSensor.staticIpAddressTextBox.Text.Equals("") || this.uxWifiSensor.staticIpAddressTextBox.Text == null)
                    this.uxWifiSensor.uxToggleStatic.IsChecked = false;
                else
                    this.uxWifiSensor.staticIpAddressTextBox.Visibility = Visibility.Visible;


                this.uxWifiSensor.uxGatewaySubnet.Text = myGateway.GatewaySubnet;
                this.uxWifiSensor.uxDefaultRouterIP.Text = myGateway.DefaultRouterIP;
                this.uxWifiSensor.uxGatewayDNS.Text = myGateway.GatewayDNS;

                // Credential slots 1, 2 and 3 map in order to the SSID1/uxSecurityKey,
                // SSID2/uxSecurityKey2 and SSID3/uxSecurityKey3 field pairs, and save uses the
                // same mapping.
                this.uxWifiSensor.SSID1.Text = myGateway.WifiCredential(1).SSID;
                this.uxWifiSensor.uxSecurityKey.Password = myGateway.WifiCredential(1).PassPhrase;
                this.uxWifiSensor.SSID2.Text = myGateway.WifiCredential(2).SSID;
                this.uxWifiSensor.uxSecurityKey2.Password = myGateway.WifiCredential(2).PassPhrase;
                this.uxWifiSensor.SSID3.Text = myGateway.WifiCredential(3).SSID;
                this.uxWifiSensor.uxSecurityKey3.Password = myGateway.WifiCredential(3).PassPhrase;
            }
            else
            {
                this.uxWifiSensor.Visibility = Visibility.Collapsed; 
            }


            // Version 1.0 sensors hide these grids, and uxSave_Click skips their hysteresis,
            // threshold and offset values for such sensors.
            if (Belvador.VersionHelper.IsVersion_1_0(Sensor))
            {

                this.uxMeasurementsPerTransmissionGrid.Visibility = Visibility.Collapsed;
                this.uxThresholdsGrid.Visibility = Visibility.Collapsed;
                this.uxSyncGrid.Visibility = Visibility.Collapsed;

            }
            else
            {
                this.uxMeasurementsPerTransmissionGrid.Visibility = Visibility.Visible;
                this.uxThresholdsGrid.Visibility = Visibility.Visible;
                this.uxSyncGrid.Visibility = Visibility.Visible;

            }

            // Read-only mode disables the editing controls, but it does not hide or disable the
            // Save button.
            if (!Sensor.CanUpdate)
            {
                uxActiveStateIntervalGrid.uxActiveStateInterval.IsReadOnly = true;
                uxActiveStateIntervalGrid.uxActiveStateIntervalSlider.IsEnabled = false;

                uxHysteresisGrid.uxHysteresis.IsReadOnly = true;

                uxMeasurementsPerTransmissionGrid.uxMesurementsPerTransmission.IsReadOnly = true;
                uxMeasurementsPerTransmissionGrid.uxMesurementsPerTransmissionSlider.IsEnabled = false;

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

                uxThresholdsGrid.uxMaxThreshold.IsReadOnly = true;
                uxThresholdsGrid.uxMaxThresholdSlider.IsEnabled = false;

                uxThresholdsGrid.uxMinThreshold.IsReadOnly = true;
                uxThresholdsGrid.uxMinThresholdSlider.IsEnabled = false;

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

        private void uxSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Sensor.SensorName = uxSensorNameGrid.uxSensorName.Text;

                Sensor.ActiveStateInterval = uxActiveStateIntervalGrid.uxActiveStateInterval.Text.ToDouble();

                Sensor.ReportInterval = uxReportIntervalGrid.uxReportInterval.Text.ToLong();

                // ts is the local offset from UTC; for example, at UTC-5 ts is -5 hours, so
                // subtracting it turns a local 08:00 start into 13:00 before storing.
                TimeSpan ts = DateTime.Now.Subtract(DateTime.UtcNow);
                Sensor.SetTimeOfDayActive(uxStartEndTimeGrid.uxStartTime.Time.Subtract(ts), uxStartEndTimeGrid.uxEndTime.Time.Subtract(ts));
                Sensor.MeasurementsPerTransmission = uxMeasurementsPerTransmissionGrid.uxMesurementsPerTransmission.Text.ToInt();
                // The hop count is forced to 1 on every save, whatever was stored before.
                Sensor.MaximumNetworkHops = 1;
                // For version 1.0 sensors the stored hysteresis, thresholds and transmit offset
                // stay unchanged.
                if (Belvador.VersionHelper.IsVersion_1_0(Sensor))
                {
                    //NO EDITS
                }
                else
                {
                    Sensor.MeasurementsPerTransmission = uxMeasurementsPerTransmissionGrid.uxMesurementsPerTransmission.Text.ToInt();

                    Sensor.Hysteresis = uxHysteresisGrid.uxHysteresis.Text.ToInt();

                    // Thresholds are parsed as double and then converted to long, so the sensor
                    // stores whole numbers.
                    Sensor.MaximumThreshold = uxThresholdsGrid.uxMaxThreshold.Text.ToDouble().ToLong();
                    Sensor.MinimumThreshold = uxThresholdsGrid.uxMinThreshold.Text.ToDouble().ToLong();

                    // The sync toggle maps to a transmit offset of 5 when on and 0 when off.
                    if (uxSyncGrid.uxtogsync.IsChecked)
                    {
                        Sensor.TransmitOffset = 5;
                    }
                    else
                    {
                        Sensor.TransmitOffset = 0;
                    }

                }

                // The gateway is loaded again here instead of reusing the one from Page_Load, and
                // the edits are applied to this new instance.
                Belvador.Gateway myGateway = Belvador.Gateway.LoadBySensorID(this.Sensor.SensorID);

                if (Sensor.IsWiFiSensor && myGateway != null && myGateway.GatewayType != null)
                {
                    myGateway.LedActiveTime = (uxWifiSensor.uxFlashLED.IsChecked) ? 1 : 0;
                    myGateway.ServerHostAddress = this.uxWifiSensor.uxServerhostAddressTxtBox.Text;
                    myGateway.Port = this.uxWifiSensor.uxPortText.Text.ToInt();
                    myGateway.GatewayIP = this.uxWifiSensor.staticIpAddressTextBox.Text;
                    myGateway.GatewaySubnet = this.uxWifiSensor.uxGatewaySubnet.Text;
                    myGateway.DefaultRouterIP = this.uxWifiSensor.uxDefaultRouterIP.Text;
                    myGateway.GatewayDNS = this.uxWifiSensor.uxGatewayDNS.Text;

                    // Each credential is saved on its own before the gateway itself is saved.
                    Belvador.GatewayWIFICredential cred1 = myGateway.WifiCredential(1);
                    Belvador.GatewayWIFICredential cred2 = myGateway.WifiCredential(2);
                    Belvador.GatewayWIFICredential cred3 = myGateway.WifiCredential(3);

                    cred1.SSID = this.uxWifiSensor.SSID1.Text;
                    cred1.PassPhrase = this.uxWifiSensor.uxSecurityKey.Password;

                    cred2.SSID = this.uxWifiSensor.SSID2.Text;
                    cred2.PassPhrase = this.uxWifiSensor.uxSecurityKey2.Password;

                    cred3.SSID = this.uxWifiSensor.SSID3.Text;
                    cred3.PassPhrase = this.uxWifiSensor.uxSecurityKey3.Password;

                    cred1.Save();
                    cred2.Save();
                    cred3.Save();

                    myGateway.Save();

                }


                // The desktop refresh must follow this save, so that FindSensor below returns the
                // updated copy for the details view.
                this.Sensor.Save();
                DesktopInstance.UpdateSensorFromDatabase(this.Sensor.SensorID);

                MessageBox.Show("Success");
                DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(this.Sensor.SensorID)));
                
            }
            catch (Exception ex)
            {
                MessageBox.Show("ERROR: Edit Not successful!");
                Desktop.Log("AdvancedEdit24: " + ex.Message);
            }
        }
    }
}
