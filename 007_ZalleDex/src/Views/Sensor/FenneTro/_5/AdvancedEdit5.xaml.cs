/*
 * Loads a sensor and, for WiFi sensors, its gateway into an edit form, then writes the edited
 * values back and saves them. Page_Load needs the DataContext to already hold a Sensor with a
 * SensorID. It reloads that sensor, sets up the report interval slider, shows or hides grids by
 * sensor version and WiFi status, and locks input when the sensor cannot be updated. uxSave_Click
 * reads the same controls and clamps or fixes some values. It then saves the WiFi credentials, the
 * gateway and the sensor in that order, refreshes the desktop and opens the sensor details. An
 * exception during save is shown in a message box and logged rather than rethrown.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using static Belvador.BelvadorApplicationBase;
using EllaTix;


namespace ZalleDex.Views.Sensor.FenneTro._5
{
    /// <summary>
    /// This control is used for editing an existing sensor by it's sensor id.
    /// </summary>
    public partial class AdvancedEdit5 : UserControl, ISensor, IDesktopInstance
    {
        /// <summary>
        /// Host desktop set by the caller; uxSave_Click uses it to refresh the cached sensor and
        /// swap the main content, so it must be assigned before a save.
        /// </summary>
        public Desktop DesktopInstance { get; set; }
        #region _Constructors

        public AdvancedEdit5()
        {
            InitializeComponent(); 
        }
        #endregion

        #region ISensor Members

        /// <summary>
        /// Backed by DataContext, so XAML bindings and this property share one object; the as cast
        /// yields null if DataContext holds anything other than a Sensor.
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

        #endregion

        #region _Events

        private void Page_Load(object sender, RoutedEventArgs e)
        {
            // Replaces the DataContext with a fresh copy loaded by the ID of the sensor the caller
            // placed there, so bindings show stored values; a null DataContext makes the SensorID
            // read throw.
            this.Sensor = Belvador.Sensor.Load(Sensor.SensorID);
            Belvador.Gateway gateway = Belvador.Gateway.LoadBySensorID(this.Sensor.SensorID);

            long DefaultHighThreshhold;
            long DefaultLowThreshHold;

            Belvador.BelvadorApplicationBase.DefaultThresholds(this.Sensor, out DefaultHighThreshhold, out DefaultLowThreshHold);

            // Snapping with a tick frequency of 1 keeps every drag on a whole number from 1 to
            // 720.
            uxReportIntervalGrid.uxReportIntervalSlider.Minimum = 1.000000;
            uxReportIntervalGrid.uxReportIntervalSlider.Maximum = 720.000000;
            uxReportIntervalGrid.uxReportIntervalSlider.IsSnapToTickEnabled = true;
            uxReportIntervalGrid.uxReportIntervalSlider.TickFrequency = 1.000000;

            // Version 1.0 sensors get no event detection, rearm or sensitivity controls;
            // uxSave_Click runs the same version test and skips writing rearm time and detection
            // period for them.
            if (Belvador.VersionHelper.IsVersion_1_0(Sensor))
            {
                uxEventDetectGrid.Visibility = Visibility.Collapsed;
                uxRearmTimeGrid.Visibility = Visibility.Collapsed;
                uxSensitivityGrid.Visibility = Visibility.Collapsed;
            }
            else
            {
                uxEventDetectGrid.Visibility = Visibility.Visible;
                uxRearmTimeGrid.Visibility = Visibility.Visible;
                uxSensitivityGrid.Visibility = Visibility.Visible;




            }

            //WiFi Sensors only!!
            if (Sensor.IsWiFiSensor && gateway != null && gateway.GatewayType != null)
            {
                // The same three-part test (WiFi sensor, gateway found, gateway type set) guards
                // the save path; if any part fails, the recovery and WiFi panels are collapsed and
                // the gateway is not touched.
                uxRecoveryGrid.Visibility = Visibility.Visible;
                uxWiFiSensor.Visibility = Visibility.Visible;
                // Any positive LedActiveTime shows as checked, and saving writes back 1 or 0, so a
                // stored value such as 5 becomes 1 after a save with the box left checked.
                if (gateway.LedActiveTime > 0)
                {
                    uxWiFiSensor.uxFlashLED.IsChecked = true;
                }
                else
                {
                    uxWiFiSensor.uxFlashLED.IsChecked = false;
                }
                uxWiFiSensor.uxServerhostAddressTxtBox.Text = gateway.ServerHostAddress;
                uxWiFiSensor.uxPortText.Text = gateway.Port.ToString();
                uxWiFiSensor.staticIpAddressTextBox.Text = gateway.GatewayIP;
                // An empty stored IP turns the static toggle off; any other value reveals the
                // static IP box so the loaded address is visible.
                if (uxWiFiSensor.staticIpAddressTextBox.Text.Equals("") || uxWiFiSensor.staticIpAddressTextBox.Text == null)
                    uxWiFiSensor.uxToggleStatic.IsChecked = false;
                else
                    uxWiFiSensor.staticIpAddressTextBox.Visibility = Visibility.Visible;
                uxWiFiSensor.uxGatewaySubnet.Text = gateway.GatewaySubnet;
                uxWiFiSensor.uxDefaultRouterIP.Text = gateway.DefaultRouterIP;
                uxWiFiSensor.uxGatewayDNS.Text = gateway.GatewayDNS;
                // Credential slots 1 to 3 are each fetched twice, once for the SSID and once for
                // the passphrase; uxSave_Click writes to the same three slots.
                uxWiFiSensor.SSID1.Text = gateway.WifiCredential(1).SSID;
                uxWiFiSensor.uxSecurityKey.Password = gateway.WifiCredential(1).PassPhrase;
                uxWiFiSensor.SSID2.Text = gateway.WifiCredential(2).SSID;
                uxWiFiSensor.uxSecurityKey2.Password = gateway.WifiCredential(2).PassPhrase;
                uxWiFiSensor.SSID3.Text = gateway.WifiCredential(3).SSID;
                uxWiFiSensor.uxSecurityKey3.Password = gateway.WifiCredential(3).PassPhrase;


            }
            else
            {
                uxRecoveryGrid.Visibility = Visibility.Collapsed;
                uxWiFiSensor.Visibility = Visibility.Collapsed;
            }
            // When the sensor cannot be updated, each listed field is made read-only or disabled,
            // including WiFi fields even when that panel is collapsed.
            if (!Sensor.CanUpdate)

            {
                uxActiveStateIntervalGrid.uxActiveStateInterval.IsReadOnly = true;
                uxActiveStateIntervalGrid.uxActiveStateIntervalSlider.IsEnabled = false;
                uxIsSensorActiveGrid.uxIsActive.IsEnabled = false;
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
                uxSensitivityGrid.uxEventDetectionPeriod.IsReadOnly = true;
                uxSensitivityGrid.uxEventDetectionPeriodSlider.IsEnabled = false;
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
                string bSensorName = uxSensorNameGrid.uxSensorName.Text;
                Sensor.SensorName = bSensorName;

                // Local offset from UTC; on a machine at UTC-5 this is about -5 hours, so a start
                // time of 08:00 minus it becomes 13:00, storing the active window in UTC.
                TimeSpan close = DateTime.Now.Subtract(DateTime.UtcNow);
                Sensor.SetTimeOfDayActive(uxStartEndTimeGrid.uxStartTime.Time.Subtract(close), uxStartEndTimeGrid.uxEndTime.Time.Subtract(close));
                Sensor.ReportInterval = uxReportIntervalGrid.uxReportInterval.Text.ToDouble();
                Sensor.ActiveStateInterval = uxActiveStateIntervalGrid.uxActiveStateInterval.Text.ToDouble();
                Sensor.ReportInterval = uxReportIntervalGrid.uxReportInterval.Text.ToDouble();
                Sensor.Recovery = uxRecoveryGrid.uxLinkModeTransmission.Text.ToInt();

                if (Belvador.VersionHelper.IsVersion_1_0(Sensor))
                {
                    //do nothing
                }
                else
                {

                    Sensor.RearmTime = uxRearmTimeGrid.uxRearmTxtBox.Text.ToInt();
                    // Detection period is held to 25..1000, the same range as the _Sensitivity5
                    // slider: typed 10 saves 25, 1500 saves 1000, 300 saves 300.
                    if (uxSensitivityGrid.uxEventDetectionPeriod.Text.ToInt() < 25)
                        Sensor.EventDetectionPeriod = 25;
                    else if (uxSensitivityGrid.uxEventDetectionPeriod.Text.ToInt() > 1000)
                        Sensor.EventDetectionPeriod = 1000;
                    else
                        Sensor.EventDetectionPeriod = uxSensitivityGrid.uxEventDetectionPeriod.Text.ToInt();
                }

                //Hops should not be a user defined value
                Sensor.MaximumNetworkHops = 1;
                // This sits outside the version check, so the event type is written for every
                // sensor; index 0 gives 0 and any other index, including -1 with nothing selected,
                // gives 1.
                Sensor.EventDetectionType = ((uxEventDetectGrid.uxEventDropDown.SelectedIndex == 0) ? 0 : 1);

                //Wifi Only options 
                Belvador.Gateway gateway = Belvador.Gateway.LoadBySensorID(this.Sensor.SensorID);

                Belvador.GatewayWIFICredential wifiSSID1;
                Belvador.GatewayWIFICredential wifiSSID2;
                Belvador.GatewayWIFICredential wifiSSID3;
                // The gateway is loaded again at save time rather than reused from Page_Load, and
                // the same guard as on load decides whether WiFi fields are written.
                if (Sensor.IsWiFiSensor && gateway != null && gateway.GatewayType != null)
                {
                    gateway.LedActiveTime = uxWiFiSensor.uxFlashLED.IsChecked ? 1 : 0;
                    gateway.ServerHostAddress = uxWiFiSensor.uxServerhostAddressTxtBox.Text;
                    gateway.Port = uxWiFiSensor.uxPortText.Text.ToInt();
                    gateway.GatewayIP = uxWiFiSensor.staticIpAddressTextBox.Text;
                    gateway.GatewaySubnet = uxWiFiSensor.uxGatewaySubnet.Text;
                    gateway.DefaultRouterIP = uxWiFiSensor.uxDefaultRouterIP.Text;
                    gateway.GatewayDNS = uxWiFiSensor.uxGatewayDNS.Text;
                    // Each slot is fetched once into a local so the SSID and passphrase set below
                    // go onto the object whose Save is called.
                    wifiSSID1 = gateway.WifiCredential(1);
                    wifiSSID2 = gateway.WifiCredential(2);
                    wifiSSID3 = gateway.WifiCredential(3);
                    wifiSSID1.SSID = uxWiFiSensor.SSID1.Text;
                    wifiSSID1.PassPhrase = uxWiFiSensor.uxSecurityKey.Password;
                    wifiSSID2.SSID = uxWiFiSensor.SSID2.Text;
                    wifiSSID2.PassPhrase = uxWiFiSensor.uxSecurityKey2.Password;
                    wifiSSID3.SSID = uxWiFiSensor.SSID3.Text;
                    wifiSSID3.PassPhrase = uxWiFiSensor.uxSecurityKey3.Password;
                    // Credentials are saved before the gateway and both before the sensor; this
                    // method does not undo an earlier save if a later one throws.
                    wifiSSID1.Save();
                    wifiSSID2.Save();
                    wifiSSID3.Save();
                    gateway.Save();
                }

                Sensor.Save();

                // The desktop reloads the saved sensor from the database, and the details view is
                // built from that refreshed copy.
                DesktopInstance.UpdateSensorFromDatabase(Sensor.SensorID);
                MessageBox.Show("Success");
                DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(Sensor.SensorID)));
            }
            catch (Exception ex)
            {
                // Failures show a generic message and log only the exception message, prefixed
                // with the control name.
                MessageBox.Show("ERROR: Edit Not successful!");

                Desktop.Log("AdvancedEdit5: " + ex.Message);
            }
        }

        #endregion
    }
}
