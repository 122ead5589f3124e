/*
 * Loads a 0–10 V sensor's advanced configuration into a stack of setting panels and writes the
 * edited values back. When the Loaded event fires, Page_Load reads the sensor from the DataContext
 * and fills the panels, turning stored thousandths into decimal text and milliseconds into
 * seconds. It also fills the gateway fields when a Wi-Fi gateway is found, then locks fields when
 * the sensor cannot be updated. uxSave_Click reads the same controls, converts and clamps the
 * values, and saves in order: the Wi-Fi credentials and gateway, then the scaling values, then the
 * sensor. It then refreshes the desktop copy and navigates away. Sensor must be set before the
 * control loads, and DesktopInstance before Save is clicked.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using Belvador;
using EllaTix;
using ToggleSwitch;

namespace ZalleDex.Views.Sensor.FenneTro._74
{
    public partial class AdvancedEdit74 : UserControl, ISensor, IDesktopInstance
    {
        public AdvancedEdit74()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Host window, used after a save to reload the sensor and switch the main content.
        /// </summary>
        private Desktop _desktop;

        #region ISensor Members

        public Desktop DesktopInstance
        {
            get { return _desktop; }
            set { _desktop = value; }
        }

        /// <summary>
        /// The sensor is carried as the DataContext, so WPF passes it down to the child panels; the
        /// getter returns null if the DataContext holds anything other than a Belvador.Sensor.
        /// </summary>
        public Belvador.Sensor Sensor
        {
            get { return this.DataContext as Belvador.Sensor; }
            set { this.DataContext = value; }
        }

        #endregion


        /// <summary>
        /// Fills every field from the sensor. Any exception shows a generic message and is logged,
        /// leaving the fields filled so far on screen.
        /// </summary>
        private void Page_Load(object sender, RoutedEventArgs e)
        {
            try
            {
                // Data loading runs only at run time, so the designer never reads a missing
                // sensor; the read-only block further down sits outside this check.
                if (!DesignerProperties.GetIsInDesignMode(new DependencyObject()))
                {
                    // This sensor shows the measurements, threshold and sync panels and hides
                    // event detection and rearm time.
                    uxMeasurementsPerTransmissionGrid.Visibility = Visibility.Visible;

                    uxMinMaxHystGrid.Visibility = Visibility.Visible;

                    uxSyncOffSetGrid.Visibility = Visibility.Visible;

                    uxEventDetectGrid.Visibility = Visibility.Collapsed;

                    uxRearmTimeGrid.Visibility = Visibility.Collapsed;

                    uxMeasurementsPerTransmissionGrid.uxMesurementsPerTransmission.Text = this.Sensor.MeasurementsPerTransmission.ToString();
                    // Thresholds and hysteresis are stored in thousandths and uint.MaxValue means
                    // unset, shown as blank; for example, a stored 2500 displays as "2.5" and 1234
                    // as "1.234".
                    uxMinMaxHystGrid.uxHysteresis.Text = (this.Sensor.Hysteresis == uint.MaxValue) ? "" : (Convert.ToDouble(this.Sensor.Hysteresis) / 1000.0).ToString("#0.###", CultureInfo.InvariantCulture);
                    uxMinMaxHystGrid.uxMaxThreshold.Text = (this.Sensor.MaximumThreshold == uint.MaxValue) ? "" : (Convert.ToDouble(this.Sensor.MaximumThreshold) / 1000.0).ToString("#0.###", CultureInfo.InvariantCulture);
                    uxMinMaxHystGrid.uxMinThreshold.Text = (this.Sensor.MinimumThreshold == uint.MaxValue) ? "" : (Convert.ToDouble(this.Sensor.MinimumThreshold) / 1000.0).ToString("#0.###", CultureInfo.InvariantCulture);
 
                    // The setting is compared case-sensitively to exactly "True"; any other value,
                    // including a missing one, collapses the whole power-options grid.
                    if (ConfigData.FindValue("AdvancedShowPowerOptions") == "True")
                    {

                        // The slider range of 0 to 30 whole seconds matches the clamp applied to
                        // the delay on save.
                        uxDelaySlider.Minimum = 0;
                        uxDelaySlider.Maximum = 30;
                        uxDelaySlider.TickFrequency = 1;
                        uxDelaySlider.IsSnapToTickEnabled = true;

                        List<ComboboxPairs> values = new List<ComboboxPairs>();

                        // Sensor type 4 gets only the first three options; every other type also
                        // gets option 3. Each option's value equals its list position.
                        if (this.Sensor.SensorTypeID == 4)
                        {
                          
                            values.Add(new ComboboxPairs("None", 0));
                            values.Add(new ComboboxPairs("Digital High", 1));
                            values.Add(new ComboboxPairs("Digital Low", 2));
                        }
                        else
                        {
                       
                            values.Add(new ComboboxPairs("None", 0));
                            values.Add(new ComboboxPairs("Digital High", 1));
                            values.Add(new ComboboxPairs("Digital Low", 2));
                            values.Add(new ComboboxPairs("Amplifier SP9 Active Low", 3));
                        }

                        // The combo box shows each pair's Display text, and SelectedValue returns
                        // its Value, which save writes into Calibration3.
                        uxPowerOptions.DisplayMemberPath="Display";
                        uxPowerOptions.SelectedValuePath="Value";
                       
                        uxPowerOptions.ItemsSource = values;
                        // Calibration3 is used directly as the list index, which works because
                        // values match positions; long.MinValue leaves nothing selected.
                        uxPowerOptions.SelectedIndex = this.Sensor.Calibration3 == long.MinValue ? -1 : ((int)this.Sensor.Calibration3);
                        // Calibration4 holds the delay in milliseconds and is shown in whole
                        // seconds, so 15000 shows "15" and long.MinValue shows "0".
                        uxDelay.Text = this.Sensor.Calibration4 == long.MinValue ? "0" : (this.Sensor.Calibration4 / 1000).ToString()
                                                                                                                                             ;
                    }
                    else
                    {
                        uxAdvancedPowerOptions.Visibility = Visibility.Collapsed;
                    }


                    // Scaling values and the label are stored per SensorID apart from the sensor
                    // record and are read here by ID.
                    uxHighVal.Text = ZeroToTenVolts.GetHighValue(this.Sensor.SensorID).ToStringSafe();
                    uxLowVal.Text = ZeroToTenVolts.GetLowValue(this.Sensor.SensorID).ToStringSafe();
                    uxLabel.Text = ZeroToTenVolts.GetLabel(this.Sensor.SensorID).ToStringSafe();

                    // The gateway panel and the recovery panel appear only for a Wi-Fi sensor
                    // whose gateway loads with a gateway type; otherwise both are collapsed.
                    Gateway gateway = Belvador.Gateway.LoadBySensorID(this.Sensor.SensorID);

                    if (this.Sensor.IsWiFiSensor && gateway != null && gateway.GatewayType != null)
                    {
                        uxRecoveryGrid.Visibility = Visibility.Visible;

                        uxWifiSensor.Visibility = Visibility.Visible;

                        // Any positive LED active time turns the flash switch on; save writes back
                        // 1 or 0.
                        if (gateway.LedActiveTime > 0)
                        {
                            uxWifiSensor.uxFlashLED.IsChecked = true;
                        }
                        else
                        {
                            uxWifiSensor.uxFlashLED.IsChecked = false;
                        }
                        uxWifiSensor.uxServerhostAddressTxtBox.Text = gateway.ServerHostAddress;
                        uxWifiSensor.uxPortText.Text = gateway.Port.ToString();
                        uxWifiSensor.staticIpAddressTextBox.Text = gateway.GatewayIP;
                        // An empty gateway IP turns the static-IP switch off; otherwise the static
                        // address box is made visible.
                        if (uxWifiSensor.staticIpAddressTextBox.Text.Equals("") || uxWifiSensor.staticIpAddressTextBox.Text == null) uxWifiSensor.uxToggleStatic.IsChecked = false;
                        else uxWifiSensor.staticIpAddressTextBox.Visibility = Visibility.Visible;
                        uxWifiSensor.uxGatewaySubnet.Text = gateway.GatewaySubnet;
                        uxWifiSensor.uxDefaultRouterIP.Text = gateway.DefaultRouterIP;
                        uxWifiSensor.uxGatewayDNS.Text = gateway.GatewayDNS;

                        // Credentials are read from slots 1 to 3, one per SSID and key pair on the
                        // panel.
                        uxWifiSensor.SSID1.Text = gateway.WifiCredential(1).SSID;
                        uxWifiSensor.uxSecurityKey.Password = gateway.WifiCredential(1).PassPhrase;
                        uxWifiSensor.SSID2.Text = gateway.WifiCredential(2).SSID;
                        uxWifiSensor.uxSecurityKey2.Password = gateway.WifiCredential(2).PassPhrase;
                        uxWifiSensor.SSID3.Text = gateway.WifiCredential(3).SSID;
                        uxWifiSensor.uxSecurityKey3.Password = gateway.WifiCredential(3).PassPhrase;

                    }
                    else
                    {
                        uxWifiSensor.Visibility = Visibility.Collapsed;
                        uxRecoveryGrid.Visibility = Visibility.Collapsed;
                    }
                }

                // Sensors that cannot be updated get their setting panels and gateway fields made
                // read-only or disabled.
                if (!this.Sensor.CanUpdate)
                {
                    uxActiveStateIntervalGrid.uxActiveStateInterval.IsReadOnly = true;
                    uxActiveStateIntervalGrid.uxActiveStateIntervalSlider.IsEnabled = false;

                    uxEventDetectGrid.uxEventDropDown.IsReadOnly = true;
                    uxEventDetectGrid.uxEventDetect.IsEnabled = false;
                    uxEventDetectGrid.uxEventLabel.IsEnabled = false;

                    uxMeasurementsPerTransmissionGrid.uxMesurementsPerTransmission.IsReadOnly = true;
                    uxMeasurementsPerTransmissionGrid.uxMesurementsPerTransmissionSlider.IsEnabled = false;

                    uxMinMaxHystGrid.uxHysteresis.IsReadOnly = true;
                    uxMinMaxHystGrid.uxMaxThreshold.IsReadOnly = true;
                    uxMinMaxHystGrid.uxMinThreshold.IsReadOnly = true;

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

                    uxSyncOffSetGrid.uxgSync.IsEnabled = false;
                    uxSyncOffSetGrid.uxtogsync.IsEnabled = false;

                    //unique elements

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
            catch (Exception ex)
            {
                MessageBox.Show("Error: Page_Load not successful");
                Desktop.Log("AdvancedEdit74: " + ex.Message);
            }

        }

        /// <summary>
        /// Writes every field back to the sensor and gateway, persists them, refreshes the desktop
        /// and opens the sensor details. Any exception shows "Error", logs the message and leaves
        /// this screen open.
        /// </summary>
        private void uxSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Sensor.SensorName = uxSensorNameGrid.uxSensorName.Text;
                this.Sensor.ReportInterval = uxReportIntervalGrid.uxReportInterval.Text.ToDouble();
                // The hop limit is always set to 1, whatever it held before.
                this.Sensor.MaximumNetworkHops = 1;


                // Local time minus UTC, so the offset is negative west of UTC.
                TimeSpan offset = DateTime.Now.Subtract(DateTime.UtcNow);


                // Subtracting the offset turns the local start and end times into UTC; at an
                // offset of -5 hours, 08:00 becomes 13:00.
                this.Sensor.SetTimeOfDayActive(uxStartEndTimeGrid.uxStartTime.Time.Subtract(offset), uxStartEndTimeGrid.uxEndTime.Time.Subtract(offset));

                this.Sensor.ActiveStateInterval = uxActiveStateIntervalGrid.uxActiveStateInterval.Text.ToDouble();

                this.Sensor.MeasurementsPerTransmission = uxMeasurementsPerTransmissionGrid.uxMesurementsPerTransmission.Text.ToInt();

                // code for delay and validation
                bool showPowerOptions = ConfigData.FindValue("AdvancedShowPowerOptions") == "True";

                if (showPowerOptions && (uxDelay.Text.ToInt() < 0 || string.IsNullOrEmpty(uxDelay.Text))) 
                {
                    this.Sensor.Calibration4 = 0;
                }

                if (showPowerOptions && (uxDelay.Text.ToInt()*1000) > 30000) 
                {
                    this.Sensor.Calibration4 = 30000;
                }

                if (showPowerOptions && !String.IsNullOrWhiteSpace(uxDelay.Text))
                {
                    this.Sensor.Calibration4 = uxDelay.Text.ToLong() * 1000;
                }


                if (String.IsNullOrEmpty(uxMinMaxHystGrid.uxHysteresis.Text)) this.Sensor.Hysteresis = BelvadorApplicationBase.DefaultHysteresis;
                else this.Sensor.Hysteresis = (uxMinMaxHystGrid.uxHysteresis.Text.ToDouble() * 1000.0).ToLong();
                if (String.IsNullOrEmpty(uxMinMaxHystGrid.uxMinThreshold.Text)) this.Sensor.MinimumThreshold = BelvadorApplicationBase.DefaultMinimumThreshold;
                // Thresholds are entered in volts and stored in thousandths, capped at 11000; for
                // example, "12.5" gives 12500 and stores 11000, while "4.2" stores 4200.
                else if ((uxMinMaxHystGrid.uxMinThreshold.Text.ToDouble() * 1000.0).ToLong() > 11000) this.Sensor.MinimumThreshold = 11000;
                else this.Sensor.MinimumThreshold = (uxMinMaxHystGrid.uxMinThreshold.Text.ToDouble() * 1000.0).ToLong();

                if (String.IsNullOrEmpty(uxMinMaxHystGrid.uxMaxThreshold.Text)) this.Sensor.MaximumThreshold = BelvadorApplicationBase.DefaultMaximumThreshold;
                else if ((uxMinMaxHystGrid.uxMaxThreshold.Text.ToDouble() * 1000.0).ToLong() > 11000) this.Sensor.MaximumThreshold = 11000;
                // This runs after the minimum is set, so an entered maximum below the new minimum
                // is raised to it; with a minimum of 5000, a maximum of "3" gives 3000 and stores
                // 5000.
                else if (this.Sensor.MinimumThreshold > (uxMinMaxHystGrid.uxMaxThreshold.Text.ToDouble() * 1000.0).ToLong()) this.Sensor.MaximumThreshold = this.Sensor.MinimumThreshold;
                else this.Sensor.MaximumThreshold = (uxMinMaxHystGrid.uxMaxThreshold.Text.ToDouble() * 1000.0).ToLong();


                // power options code here
                if (showPowerOptions)
                {

                if (uxDelay.Text.ToInt() < 0 || string.IsNullOrEmpty(uxDelay.Text)) 
                {
                    // An empty or negative delay is saved as 0 ms.
                    this.Sensor.Calibration4 = 0;
                }
                else if ((uxDelay.Text.ToInt() * 1000) > 30000) 
                {
                    // Delays over 30 seconds are capped at 30000 ms; for example, "45" gives 45000
                    // and is stored as 30000.
                    this.Sensor.Calibration4 = 30000;
                }
                else 
                {
                    // A delay in range is stored in milliseconds, so "12" becomes 12000.
                    this.Sensor.Calibration4 = uxDelay.Text.ToLong() * 1000;
                }

                
                this.Sensor.Calibration3 = uxPowerOptions.SelectedValue.ToInt();
                }
              

                this.Sensor.Recovery = uxRecoveryGrid.uxLinkModeTransmission.Text.ToInt();
                // The sync switch sets a fixed transmit offset of 5, or 0 when it is off.
                if (uxSyncOffSetGrid.uxtogsync.IsChecked) this.Sensor.TransmitOffset = 5;
                else this.Sensor.TransmitOffset = 0;

                // The gateway is loaded again here, and the same condition as in Page_Load means
                // gateway fields are saved only when their panel was shown.
                Gateway gateway = Belvador.Gateway.LoadBySensorID(this.Sensor.SensorID);
                if (this.Sensor.IsWiFiSensor && gateway != null && gateway.GatewayType != null)
                {
                    gateway.LedActiveTime = (uxWifiSensor.uxFlashLED.IsChecked == true) ? 1 : 0;

                    gateway.ServerHostAddress = uxWifiSensor.uxServerhostAddressTxtBox.Text;
                    gateway.Port = uxWifiSensor.uxPortText.Text.ToInt();
                    gateway.GatewayIP = uxWifiSensor.staticIpAddressTextBox.Text;
                    gateway.GatewaySubnet = uxWifiSensor.uxGatewaySubnet.Text;
                    gateway.DefaultRouterIP = uxWifiSensor.uxDefaultRouterIP.Text;
                    gateway.GatewayDNS = uxWifiSensor.uxGatewayDNS.Text;

                    // Each of the three credential slots is updated and saved on its own before
                    // the gateway record is saved.
                    GatewayWIFICredential WifiCredential1 = gateway.WifiCredential(1);
                    GatewayWIFICredential WifiCredential2 = gateway.WifiCredential(2);
                    GatewayWIFICredential WifiCredential3 = gateway.WifiCredential(3);

                    WifiCredential1.SSID = uxWifiSensor.SSID1.Text;
                    WifiCredential1.PassPhrase = uxWifiSensor.uxSecurityKey.Password;
                    WifiCredential2.SSID = uxWifiSensor.SSID2.Text;
                    WifiCredential2.PassPhrase = uxWifiSensor.uxSecurityKey2.Password;
                    WifiCredential3.SSID = uxWifiSensor.SSID3.Text;
                    WifiCredential3.PassPhrase = uxWifiSensor.uxSecurityKey3.Password;

                    WifiCredential1.Save();
                    WifiCredential2.Save();
                    WifiCredential3.Save();

                    gateway.Save();
                }

                // Scaling and label are saved only for firmware above 2.0.0.0. A FirmwareVersion
                // string that Version cannot parse throws here, after the gateway has been saved
                // and before the sensor is saved.
                if (new Version(this.Sensor.FirmwareVersion) > new Version("2.0.0.0"))
                {
                    // A blank field leaves the stored value for that setting unchanged.
                    if (!string.IsNullOrEmpty(uxLowVal.Text)) ZeroToTenVolts.SetLowValue(this.Sensor.SensorID, uxLowVal.Text.ToDouble());
                    if (!string.IsNullOrEmpty(uxHighVal.Text)) ZeroToTenVolts.SetHighValue(this.Sensor.SensorID, uxHighVal.Text.ToDouble());
                    if (!string.IsNullOrEmpty(uxLabel.Text)) ZeroToTenVolts.SetLabel(this.Sensor.SensorID, uxLabel.Text);
                }

                (this.Sensor as BaseDBObject).Save();
                // The desktop reloads its copy of the sensor first, so the details view built from
                // FindSensor shows the saved values.
                DesktopInstance.UpdateSensorFromDatabase(this.Sensor.SensorID);
                MessageBox.Show("Success");

                DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(this.Sensor.SensorID)));

            }
            catch (Exception ex)
            {
                MessageBox.Show("Error");
                Desktop.Log("AdvancedEdit74: " + ex.Message);
            }
        }
    }
}
