/*
 * Code-behind for a sensor's advanced edit screen: the standard edit panels plus a recovery
 * setting and, for Wi-Fi sensors, the gateway network settings. Page_Load reloads the sensor from
 * storage, sets up the report interval slider and fills the Wi-Fi panel from the sensor's gateway.
 * It also disables the inputs for users without update rights. uxSave_Click copies the inputs back
 * onto the sensor and gateway, validates the profile settings, saves and returns to the sensor
 * details view. uxDefault_Click resets the sensor to its defaults instead. Both handlers use
 * DesktopInstance, so it must be set first.
 */
using Belvador;
using EllaTix;
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;

//Uses Standard UI with added uxRecovery
namespace ZalleDex.Views.Sensor.FenneTro._80
{
    /// <summary>
    /// Interaction logic for AdvancedEdit80.xaml
    /// </summary>
    public partial class AdvancedEdit80 : UserControl, ISensor, IDesktopInstance
    {
        private Desktop _desktop = null;
        public Desktop DesktopInstance { get => _desktop; set => _desktop = value; }
        public AdvancedEdit80()
        {
            InitializeComponent();
            
        }
        public static readonly DependencyProperty SensorProperty = DependencyProperty.Register("Sensor",
            typeof(Belvador.Sensor), typeof(AdvancedEdit80), new UIPropertyMetadata(null));
        /// <summary>
        /// Stored as the DataContext, so replacing the sensor rebinds every panel inside the
        /// control.
        /// </summary>
        public Belvador.Sensor Sensor
        {
            get
            {
                return (this.DataContext as Belvador.Sensor);
            }
            set
            {
                this.DataContext = value;
            }
        }

        private void Page_Load(object sender, RoutedEventArgs e)
        {
            // Replaces the bound sensor with a fresh copy loaded by ID, so the panels show stored
            // values rather than those of the object passed in.
            Sensor = Belvador.Sensor.Load(Sensor.SensorID);

            //_ReportInterval
            
            uxReportIntervalGrid.uxReportIntervalSlider.Minimum = 1;
            // The slider covers 1 to 720 in whole-number steps, while uxSave_Click accepts typed
            // values as low as 0.017.
            uxReportIntervalGrid.uxReportIntervalSlider.Maximum = 720;
            uxReportIntervalGrid.uxReportIntervalSlider.IsSnapToTickEnabled = true;
            uxReportIntervalGrid.uxReportIntervalSlider.TickFrequency = 1;

            //_AdvancedWiFiSensor
            #region WiFiGatewaySettings (check both flags for now)
            Gateway gateway = Gateway.LoadBySensorID(Sensor.SensorID);
            // The Wi-Fi and recovery panels are shown only when the sensor is flagged as Wi-Fi and
            // its gateway exists with a GatewayType. The same test guards the gateway writes in
            // uxSave_Click.
            if (Sensor.IsWiFiSensor && gateway != null && gateway.GatewayType != null)
            {
                uxRecoveryGrid.Visibility = Visibility.Visible;
                uxWiFiSensor.Visibility = Visibility.Visible;

                // Any positive LED active time shows as checked. Saving writes back 1 or 0, so a
                // stored value such as 5 becomes 1 after a save.
                if (gateway.LedActiveTime > 0)
                    uxWiFiSensor.uxFlashLED.IsChecked = true;
                else
                    uxWiFiSensor.uxFlashLED.IsChecked = false;

                uxWiFiSensor.uxServerhostAddressTxtBox.Text = gateway.ServerHostAddress;
                uxWiFiSensor.uxPortText.Text = gateway.Port.ToString();

                uxWiFiSensor.staticIpAddressTextBox.Text = gateway.GatewayIP;
                // An empty gateway IP turns the static toggle off; any other value makes the
                // static IP box visible.
                if (uxWiFiSensor.staticIpAddressTextBox.Text.Equals("") || uxWiFiSensor.staticIpAddressTextBox.Text == null)
                    uxWiFiSensor.uxToggleStatic.IsChecked = false;
                else //Has a current Settings
                    uxWiFiSensor.staticIpAddressTextBox.Visibility = Visibility.Visible;

                uxWiFiSensor.uxGatewaySubnet.Text = gateway.GatewaySubnet;
                uxWiFiSensor.uxDefaultRouterIP.Text = gateway.DefaultRouterIP;
                uxWiFiSensor.uxGatewayDNS.Text = gateway.GatewayDNS;

                // Credential slots 1, 2 and 3 map in order to the three SSID and key field pairs.
                uxWiFiSensor.SSID1.Text = gateway.WifiCredential(1).SSID;
                uxWiFiSensor.uxSecurityKey.Password= gateway.WifiCredential(1).PassPhrase;
                
                uxWiFiSensor.SSID2.Text = gateway.WifiCredential(2).SSID;
                uxWiFiSensor.uxSecurityKey2.Password= gateway.WifiCredential(2).PassPhrase;
                
                uxWiFiSensor.SSID3.Text = gateway.WifiCredential(3).SSID;
                uxWiFiSensor.uxSecurityKey3.Password= gateway.WifiCredential(3).PassPhrase;
            }
            else
            {
                // Sensors not flagged as Wi-Fi, or whose gateway is missing or has no GatewayType,
                // get neither panel.
                uxRecoveryGrid.Visibility = Visibility.Collapsed;
                uxWiFiSensor.Visibility = Visibility.Collapsed;
            }


            
            #endregion WiFiGatewaySettings

            //Read-Only if user not access
            if (!Sensor.CanUpdate)
            {
                // Without update rights, every editable field is made read-only or disabled,
                // including the Wi-Fi fields when that panel is collapsed.
                uxIsSensorActiveGrid.uxIsActive.IsEnabled = false;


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

                // Keys are registered empty here and filled in later; the store carries the
                // profile values to SetProfileSettings.
                NameValueCollection Store = new NameValueCollection();
                Store.Add("ReportInterval", "");
                Store.Add("edge", "");
                Store.Add("debounce", "");

               
                string sensorName = uxSensorNameGrid.uxSensorName.Text;
                Sensor.SensorName = sensorName;

                // Local offset from UTC. Subtracting it converts the entered local start and end
                // times to UTC; for example, at UTC-5 the offset is -5 h and 08:00 becomes 13:00.
                var dif = DateTime.Now.Subtract(DateTime.UtcNow);
                this.Sensor.SetTimeOfDayActive(uxStartEndTimeGrid.uxStartTime.Time.Subtract(dif), uxStartEndTimeGrid.uxEndTime.Time.Subtract(dif));

                // The report interval is clamped to the range 0.017 to 720, and the clamped text
                // is written back to the box. For example, 1000 becomes 720 before it goes to both
                // the sensor and the store.
                if (uxReportIntervalGrid.uxReportInterval.Text.ToDouble() < .017)
                    uxReportIntervalGrid.uxReportInterval.Text = "0.017";
                if (uxReportIntervalGrid.uxReportInterval.Text.ToDouble() > 720)
                    uxReportIntervalGrid.uxReportInterval.Text = "720";
                Sensor.ReportInterval = uxReportIntervalGrid.uxReportInterval.Text.ToDouble();
                Store["ReportInterval"] = uxReportIntervalGrid.uxReportInterval.Text;
                Sensor.MaximumNetworkHops = 1;

                #region WiFi Gateway
                // The gateway is loaded again here rather than reused from Page_Load, so the edits
                // are applied to a fresh copy before it is saved.
                Gateway gateway = Gateway.LoadBySensorID(Sensor.SensorID);
                if (Sensor.IsWiFiSensor && gateway != null && gateway.GatewayType != null)
                {
                    // Checked stores 1; unchecked or indeterminate stores 0.
                    gateway.LedActiveTime = uxWiFiSensor.uxFlashLED.IsChecked == true ? 1 : 0;
                    {
                        gateway.ServerHostAddress = uxWiFiSensor.uxServerhostAddressTxtBox.Text;
                        gateway.Port = uxWiFiSensor.uxPortText.Text.ToInt();
                        gateway.GatewayIP = uxWiFiSensor.staticIpAddressTextBox.Text;
                        gateway.GatewaySubnet = uxWiFiSensor.uxGatewaySubnet.Text;
                        gateway.DefaultRouterIP = uxWiFiSensor.uxDefaultRouterIP.Text;
                        gateway.GatewayDNS = uxWiFiSensor.uxGatewayDNS.Text;

                        GatewayWIFICredential cred1 = gateway.WifiCredential(1);
                        GatewayWIFICredential cred2 = gateway.WifiCredential(2);
                        GatewayWIFICredential cred3 = gateway.WifiCredential(3);

                        cred1.SSID = uxWiFiSensor.SSID1.Text;
                        cred1.PassPhrase = uxWiFiSensor.uxSecurityKey.Password;

                        cred2.SSID = uxWiFiSensor.SSID2.Text;
                        cred2.PassPhrase = uxWiFiSensor.uxSecurityKey2.Password;

                        cred3.SSID = uxWiFiSensor.SSID3.Text;
                        cred3.PassPhrase = uxWiFiSensor.uxSecurityKey3.Password;

                        // Each of the three credentials is saved before the gateway itself.
                        cred1.Save();
                        cred2.Save();
                        cred3.Save();

                        gateway.Save();
                    }


                }
                #endregion WiFi Gateway
                // Pulse edge and stabilization delay come from the calibration panel; a null edge
                // selection throws and ends in the catch below.
                Store["edge"] = uxCalval3.uxPulseEdge.SelectedValue.ToString();
                Store["debounce"] = uxCalval3.uxStabilizationDelaytxtbx.Text;
                NameValueCollection errors = new NameValueCollection();
                // If any key comes back as Invalid, the method returns before the recovery step
                // and the sensor save. By then, the name, times and report interval are already
                // set on the in-memory sensor, and the gateway has already been saved.
                Belvador.BelvadorApplicationBase.SetProfileSettings(Sensor, Store, ref errors);
                if (Array.Exists(errors.AllKeys, key => errors[key] == "Invalid"))
                {
                    MessageBox.Show("ERROR: Edit Not successful!");
                    return;
                }
               
               
#region Recovery
                // Recovery is clamped to the range 0 to 10, with the clamped text shown in the
                // box; for example, 15 becomes 10 and -2 becomes 0.
                if (uxRecoveryGrid.uxLinkModeTransmission.Text.ToInt() > 10)
                    uxRecoveryGrid.uxLinkModeTransmission.Text = "10";
                if (uxRecoveryGrid.uxLinkModeTransmission.Text.ToInt() < 0)
                    uxRecoveryGrid.uxLinkModeTransmission.Text = "0";
                Sensor.Recovery = uxRecoveryGrid.uxLinkModeTransmission.Text.ToInt();
                #endregion End of Recovery
                // Minimum communication frequency is twice the report interval plus 10, truncated
                // to int. For example, an interval of 5 gives 20, and the lowest allowed 0.017
                // gives 10.
                Sensor.MinimumCommunicationFrequency = (int)(this.Sensor.ReportInterval * 2) + 10;
                // The sensor is persisted only at this point; the desktop then reloads it from the
                // database, and SensorDetails is built from that copy.
                Sensor.Save();
                DesktopInstance.UpdateSensorFromDatabase(Sensor.SensorID);
                MessageBox.Show("Success");
                DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(Sensor.SensorID)));

            }
            catch (Exception ex)
            {
                // Any exception, including one raised after the gateway was saved, shows the same
                // message and logs the exception text.
                MessageBox.Show("ERROR: Edit Not successful!");
                Desktop.Log("AdvancedEdit80: " + ex.Message);
            }
           
        }
        
        private void uxDefault_Click(object sender, RoutedEventArgs e)
        {
            // Resets and saves without the try/catch used in uxSave_Click, so a failure here is
            // not logged by this control.
            Sensor.SetDefaults(false);
            Sensor.Save();
            DesktopInstance.UpdateSensorFromDatabase(Sensor.SensorID);
            DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(Sensor.SensorID)));
        }

    }
}
