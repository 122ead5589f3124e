/*
 * Provides the advanced edit screen for a sensor, with an optional block of WiFi gateway settings.
 * Page_Load reloads the sensor by ID and reloads its gateway. It then fills the child grids,
 * turning stored values into slider steps, and locks every input when the sensor cannot be
 * updated. uxSave_Click reads the same controls back and converts them to stored values. For WiFi
 * sensors it saves the gateway and its three credentials, then saves the sensor, refreshes the
 * desktop's copy and navigates to the sensor details view.
 */
using Belvador;
using EllaTix;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace ZalleDex.Views.Sensor.FenneTro._42
{
    public partial class AdvancedEdit42 : UserControl, ISensor, IDesktopInstance
    {
        /// <summary>
        /// Host desktop used after a save to refresh the cached sensor, find it again and swap the
        /// main content; uxSave_Click needs it to be set before a save.
        /// </summary>
        public ZalleDex.Desktop DesktopInstance
        {
            get { return _DesktopInstance; }
            set { _DesktopInstance = value; }
        }
        private Desktop _DesktopInstance;

        public AdvancedEdit42()
        {
            InitializeComponent();
        }

        #region Properties
        /// <summary>
        /// The sensor lives in DataContext, so setting it rebinds the whole control; the getter
        /// yields null if DataContext holds anything else.
        /// </summary>
        public Belvador.Sensor Sensor
        {
            get { return this.DataContext as Belvador.Sensor; }
            set { DataContext = value; }
        }
        
        #endregion

        #region Event Handling
        private void Page_Load(object sender, RoutedEventArgs e)
        {
            // Sensor must already be set before load, because only its SensorID is used to fetch a
            // fresh copy, which replaces the DataContext so bindings show the stored values.
            this.Sensor = Belvador.Sensor.Load(this.Sensor.SensorID);
            Gateway g = Belvador.Gateway.LoadBySensorID(this.Sensor.SensorID);
            // Limits measurements per transmission to whole numbers from 1 to 250; uxSave_Click
            // clamps typed values to these same slider bounds.
            uxActiveStateIntervalGrid.uxMesuremetnsPerTransmissionSlider.Minimum = 1;
            uxActiveStateIntervalGrid.uxMesuremetnsPerTransmissionSlider.Maximum = 250;
            uxActiveStateIntervalGrid.uxMesuremetnsPerTransmissionSlider.IsSnapToTickEnabled = true;
            uxActiveStateIntervalGrid.uxMesuremetnsPerTransmissionSlider.TickFrequency = 1;

            // Maps the stored calibration to a slider step: 4000 to 4, 3000 to 3, 1000 to 1, and
            // any other value, including 2000, to 2.
            if (this.Sensor.Calibration1 == 4000)
            {
                uxSensitivityCalibrationGrid.uxCalibration1.Text = "4";
                uxSensitivityCalibrationGrid.uxCalibration1Slider.Value = 4;
            }
            else if (this.Sensor.Calibration1 == 3000)
            {
                uxSensitivityCalibrationGrid.uxCalibration1.Text = "3";
                uxSensitivityCalibrationGrid.uxCalibration1Slider.Value = 3;
            }
            else if (this.Sensor.Calibration1 == 1000)
            {
                uxSensitivityCalibrationGrid.uxCalibration1.Text = "1";
                uxSensitivityCalibrationGrid.uxCalibration1Slider.Value = 1;
            }
            else
            {
                uxSensitivityCalibrationGrid.uxCalibration1.Text = "2";
                uxSensitivityCalibrationGrid.uxCalibration1Slider.Value = 2; 
            }
               
            // The WiFi grid is shown only for WiFi sensors that have a gateway with a known type;
            // uxRecoveryGrid is made visible in both branches.
            if (this.Sensor.IsWiFiSensor && g != null && g.GatewayType != null)
            {
                uxRecoveryGrid.Visibility = Visibility.Visible;
                uxWifiSensorGrid.Visibility = Visibility.Visible;
                // Any positive LED active time shows as checked; on save the box writes back 1 or
                // 0.
                if (g.LedActiveTime > 0)
                {
                    uxWifiSensorGrid.uxFlashLED.IsChecked = true;
                }
                else
                {
                    uxWifiSensorGrid.uxFlashLED.IsChecked = false;
                }
                uxWifiSensorGrid.uxServerhostAddressTxtBox.Text = g.ServerHostAddress;
                uxWifiSensorGrid.uxPortText.Text = g.Port.ToString();
                uxWifiSensorGrid.staticIpAddressTextBox.Text = g.GatewayIP;
                // An empty static IP clears the static toggle; a filled one makes the IP box
                // visible.
                if (uxWifiSensorGrid.staticIpAddressTextBox.Text.Equals("") || uxWifiSensorGrid.staticIpAddressTextBox.Text == null)
                    uxWifiSensorGrid.uxToggleStatic.IsChecked = false;
                else
                    uxWifiSensorGrid.staticIpAddressTextBox.Visibility = Visibility.Visible;
                uxWifiSensorGrid.uxGatewaySubnet.Text = g.GatewaySubnet;
                uxWifiSensorGrid.uxDefaultRouterIP.Text = g.DefaultRouterIP;
                uxWifiSensorGrid.uxGatewayDNS.Text = g.GatewayDNS;
                // Credential slots 1 to 3 fill the three SSID and key pairs in order; uxSave_Click
                // writes them back to the same slots.
                uxWifiSensorGrid.SSID1.Text = g.WifiCredential(1).SSID;
                uxWifiSensorGrid.uxSecurityKey.Password = g.WifiCredential(1).PassPhrase;
                uxWifiSensorGrid.SSID2.Text = g.WifiCredential(2).SSID;
                uxWifiSensorGrid.uxSecurityKey2.Password = g.WifiCredential(2).PassPhrase;
                uxWifiSensorGrid.SSID3.Text = g.WifiCredential(3).SSID;
                uxWifiSensorGrid.uxSecurityKey3.Password = g.WifiCredential(3).PassPhrase;
            }
            else
            {
                uxWifiSensorGrid.Visibility = Visibility.Collapsed; 
                uxRecoveryGrid.Visibility = Visibility.Visible;
            }

            // When the sensor cannot be updated, every editable control in the child grids is made
            // read-only or disabled; the save handler itself is not gated here.
            if (!this.Sensor.CanUpdate)
            {
                uxActiveStateIntervalGrid.uxMesuremetnsPerTransmission.IsReadOnly = true;
                uxActiveStateIntervalGrid.uxMesuremetnsPerTransmissionSlider.IsEnabled = false;
                uxIsActiveGrid.uxIsActive.IsEnabled = false;
                uxRecoveryGrid.uxLinkModeTransmission.IsReadOnly = true;
                uxRecoveryGrid.uxLinkModeTransmissionSlider.IsEnabled = false;
                uxReportIntervalGrid.uxReportInterval.IsReadOnly = true;
                uxReportIntervalGrid.uxReportIntervalSlider.IsEnabled = false;
                uxSensitivityCalibrationGrid.uxCalibration1.IsReadOnly = true;
                uxSensitivityCalibrationGrid.uxCalibration1Slider.IsEnabled = false;
                uxStartEndTimeGrid.uxEndTime.IsEnabled = false;
                uxStartEndTimeGrid.uxSensorOn.IsEnabled = false;
                uxStartEndTimeGrid.uxSensorTime.IsEnabled = false;
                uxStartEndTimeGrid.uxStartTime.IsEnabled = false;
                uxSyncOffSet.uxgSync.IsEnabled = false;
                uxSyncOffSet.uxtogsync.IsEnabled = false;
                uxWifiSensorGrid.uxDefaultRouterIP.IsReadOnly = true;
                uxWifiSensorGrid.uxFlashLED.IsEnabled = false;
                uxWifiSensorGrid.uxGatewayDNS.IsReadOnly = true;
                uxWifiSensorGrid.uxGatewaySubnet.IsReadOnly = true;
                uxWifiSensorGrid.uxPortText.IsReadOnly = true;
                uxWifiSensorGrid.uxSecurityKey.IsEnabled = false;
                uxWifiSensorGrid.uxSecurityKey2.IsEnabled = false;
                uxWifiSensorGrid.uxSecurityKey3.IsEnabled = false;
                uxWifiSensorGrid.uxSecurityTypeComboBox.IsReadOnly = true;
                uxWifiSensorGrid.uxSecurityTypeComboBox2.IsReadOnly = true; 
                uxWifiSensorGrid.uxSecurityTypeComboBox3.IsReadOnly = true;
                uxWifiSensorGrid.uxServerhostAddressTxtBox.IsReadOnly = true;
                uxWifiSensorGrid.uxToggleStatic.IsEnabled = false;
                uxWifiSensorGrid.staticIpAddressTextBox.IsReadOnly = true;
                uxWifiSensorGrid.SSID1.IsReadOnly = true;
                uxWifiSensorGrid.SSID2.IsReadOnly = true;
                uxWifiSensorGrid.SSID3.IsReadOnly = true;
            }
        }

        private void uxSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Sensor.SensorName = uxSensorNameGrid.uxSensorName.Text;
                // The active state interval is always set equal to the report interval, so both go
                // out as one value.
                this.Sensor.ReportInterval = uxReportIntervalGrid.uxReportInterval.Text.ToLong();
                this.Sensor.ActiveStateInterval = this.Sensor.ReportInterval; 
                // Local offset from UTC; subtracting it turns the chosen local times into UTC, so
                // at UTC+2 a start of 08:00 is stored as 06:00.
                TimeSpan difference = DateTime.Now.Subtract(DateTime.UtcNow);
                this.Sensor.SetTimeOfDayActive(uxStartEndTimeGrid.uxStartTime.Time.Subtract(difference), uxStartEndTimeGrid.uxEndTime.Time.Subtract(difference));
                // Network hops is fixed at 1 on every save, whatever was stored before.
                this.Sensor.MaximumNetworkHops = 1;
                // Clamps the typed count to the slider range: 300 saves as 250, 0 saves as 1, and
                // 40 saves as 40.
                if (uxActiveStateIntervalGrid.uxMesuremetnsPerTransmission.Text.ToInt() > uxActiveStateIntervalGrid.uxMesuremetnsPerTransmissionSlider.Maximum)
                {
                    this.Sensor.MeasurementsPerTransmission = 250;
                }
                else if (uxActiveStateIntervalGrid.uxMesuremetnsPerTransmission.Text.ToInt() < uxActiveStateIntervalGrid.uxMesuremetnsPerTransmissionSlider.Minimum)
                {
                    this.Sensor.MeasurementsPerTransmission = 1;
                }
                else
                {
                    this.Sensor.MeasurementsPerTransmission = uxActiveStateIntervalGrid.uxMesuremetnsPerTransmission.Text.ToInt();
                }

                // Turns the sensitivity text back into a stored value: 4 or more gives 4000, 1 or
                // less gives 1000, 3 gives 3000 and 2 gives 2000; for any other value the
                // calibration keeps its earlier value.
                if (uxSensitivityCalibrationGrid.uxCalibration1.Text.ToInt() >= 4)
                    this.Sensor.Calibration1 = 4000;
                else if (uxSensitivityCalibrationGrid.uxCalibration1.Text.ToInt() <= 1)
                    this.Sensor.Calibration1 = 1000;
                else
                {
                    if (uxSensitivityCalibrationGrid.uxCalibration1.Text.ToInt() == 3)
                        this.Sensor.Calibration1 = 3000;
                    if (uxSensitivityCalibrationGrid.uxCalibration1.Text.ToInt() == 2)
                        this.Sensor.Calibration1 = 2000;
                }
                // A checked sync toggle sets the transmit offset to 5, and an unchecked one sets
                // it to 0.
                if (uxSyncOffSet.uxtogsync.IsChecked == true)
                {
                    this.Sensor.TransmitOffset = 5;
                }
                else
                {
                    this.Sensor.TransmitOffset = 0;
                }

                // The gateway is fetched again here instead of reusing the one from Page_Load, and
                // the same WiFi condition decides whether its fields are written.
                Gateway g = Belvador.Gateway.LoadBySensorID(this.Sensor.SensorID);
                GatewayWIFICredential w1, w2, w3; 
                if (this.Sensor.IsWiFiSensor && g != null && g.GatewayType != null)
                {
                    g.LedActiveTime = (uxWifiSensorGrid.uxFlashLED.IsChecked == true) ? 1 : 0;
                    g.ServerHostAddress = uxWifiSensorGrid.uxServerhostAddressTxtBox.Text;
                    g.Port = uxWifiSensorGrid.uxPortText.Text.ToInt();
                    g.GatewayIP = uxWifiSensorGrid.staticIpAddressTextBox.Text;
                    g.GatewaySubnet = uxWifiSensorGrid.uxGatewaySubnet.Text;
                    g.DefaultRouterIP = uxWifiSensorGrid.uxDefaultRouterIP.Text;
                    g.GatewayDNS = uxWifiSensorGrid.uxGatewayDNS.Text; 
                    w1 = g.WifiCredential(1);
                    w2 = g.WifiCredential(2);
                    w3 = g.WifiCredential(3);
                    w1.SSID = uxWifiSensorGrid.SSID1.Text;
                    w1.PassPhrase = uxWifiSensorGrid.uxSecurityKey.Password;
                    w2.SSID = uxWifiSensorGrid.SSID2.Text;
                    w2.PassPhrase = uxWifiSensorGrid.uxSecurityKey2.Password;
                    w3.SSID = uxWifiSensorGrid.SSID3.Text;
                    w3.PassPhrase = uxWifiSensorGrid.uxSecurityKey3.Password;
                    // The credentials and the gateway are saved before the sensor, so if a later
                    // step throws, these saves have already run.
                    w1.Save();
                    w2.Save();
                    w3.Save();
                    g.Save();
                }

                this.Sensor.Save();
                // Refreshes the desktop's cached sensor before the details view is built from
                // FindSensor, so that view shows the saved values.
                DesktopInstance.UpdateSensorFromDatabase(Sensor.SensorID);
                MessageBox.Show("Success");
                DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(this.Sensor.SensorID)));
            }
            catch (Exception ex)
            {
                MessageBox.Show("ERROR: Edit Not successful!");
                Desktop.Log("AdvancedEdit42: " + ex.Message);
            }


        }
        #endregion
    }
}
