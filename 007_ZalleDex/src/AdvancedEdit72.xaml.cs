/*
 * Loads a Belvador.Sensor, supplied through the DataContext, into the edit fields when the control
 * loads, and writes the fields back when Save is clicked. On load, stored thousandths become
 * decimal text and the power-option list is filled. The 0–5 V scaling values are read by SensorID.
 * For Wi-Fi sensors, the linked gateway's server, network and credential settings are shown. On
 * save, the input is checked and converted back, values are clamped and written to the sensor and
 * gateway. The desktop copy is then refreshed and the view switches to the sensor's details.
 * Sensor and DesktopInstance must be set before these handlers run, and every failure goes to a
 * generic message box and the log.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using EllaTix;
using Belvador;


namespace ZalleDex
{
    /// <summary>
    /// Item for the power-option combo box; the combo binds with DisplayMemberPath "Display" and
    /// SelectedValuePath "Value", so those property names must match these strings.
    /// </summary>
    public class ComboboxPairs
    {
        private string _display;
        private int _value;
        public string Display
        {
            get { return _display; }
            set { _display = value; }
        }
        public int Value
        {
            get { return _value; }
            set { _value = value; }
        }
        /// <summary>
        /// The parameter shadows the field of the same name, but assigning through this.Value still
        /// stores it in the field.
        /// </summary>
        public ComboboxPairs(string display, int _value)
        {
            this.Display = display;
            this.Value = _value;
        }
        /// <summary>
        /// The string-keyed form: the combos built from a model dictionary bind with SelectedValuePath "Values".
        /// </summary>
        public string Values { get; set; }
        public ComboboxPairs(string display, string values)
        {
            this.Display = display;
            this.Values = values;
        }


    }

    /// <summary>
    /// Interaction logic for AdvancedEdit72.xaml
    /// </summary>
    public partial class AdvancedEdit72 : System.Windows.Controls.UserControl, ISensor, IDesktopInstance
    {
        /// <summary>
        /// Used only when saving, to refresh the sensor from the database and switch the main view.
        /// </summary>
        private Desktop _desktopInstance;
        public AdvancedEdit72()
        {
            this.InitializeComponent();
        }

        #region IDesktopInstance Members

        public Desktop DesktopInstance
        {
            get
            {
                return _desktopInstance;
            }
            set
            {
                _desktopInstance = value;
            }
        }

        /// <summary>
        /// Kept in DataContext rather than a field, so XAML bindings see the same object; returns
        /// null when DataContext is not a Belvador.Sensor, and the handlers below then throw into
        /// their catch blocks.
        /// </summary>
        public Belvador.Sensor Sensor
        {
            get { return this.DataContext as Belvador.Sensor; }
            set { this.DataContext = value; }
        }
        #endregion

        /// <summary>
        /// Field filling is skipped in the WPF designer, but the read-only locking at the end runs
        /// either way.
        /// </summary>
        private void Page_Load(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {

                if (!System.ComponentModel.DesignerProperties.GetIsInDesignMode(new System.Windows.DependencyObject()))
                {

                    uxMeasurementsPerTransmissionGrid.Visibility = Visibility.Visible;
                    uxMinMaxHystGrid.Visibility = Visibility.Visible;
                    uxSyncOffSetGrid.Visibility = Visibility.Visible;
                    uxEventDetectGrid.Visibility = Visibility.Hidden;
                    uxRearmTimeGrid.Visibility = Visibility.Hidden;

                    //Min Max Hysteresis
                    uxMinMaxHystGrid.uxHysteresis.Text = this.Sensor.Hysteresis == UInt32.MaxValue? "": (System.Convert.ToDouble(this.Sensor.Hysteresis) / 1000.0).ToString("#0.###", System.Globalization.CultureInfo.InvariantCulture);
                    // Thresholds and hysteresis are stored in thousandths, and UInt32.MaxValue
                    // means unset, shown as an empty box; for example, 2500 becomes "2.5" and 1234
                    // becomes "1.234", with invariant culture so the separator is always a dot.
                    uxMinMaxHystGrid.uxMaxThreshold.Text = this.Sensor.MaximumThreshold == UInt32.MaxValue?"":(System.Convert.ToDouble(this.Sensor.MaximumThreshold) / 1000.0).ToString("#0.###", System.Globalization.CultureInfo.InvariantCulture);
                    uxMinMaxHystGrid.uxMinThreshold.Text = this.Sensor.MinimumThreshold == UInt32.MaxValue? "": (System.Convert.ToDouble(this.Sensor.MinimumThreshold) / 1000.0).ToString("#0.###", System.Globalization.CultureInfo.InvariantCulture);

                    // The advanced power panel is filled only when this configuration value is
                    // exactly the string "True"; otherwise it is hidden and its fields keep their
                    // XAML defaults.
                    if (ConfigData.FindValue("AdvancedShowPowerOptions") == "True")
                    {
                        //Delay
                        uxDelaySlider.Minimum = 0;
                        // Whole seconds from 0 to 30, matching the 30000 ms ceiling applied on
                        // save.
                        uxDelaySlider.Maximum = 30;
                        uxDelaySlider.TickFrequency = 1;
                        uxDelaySlider.IsSnapToTickEnabled = true;

                        //Powe OPtion
                        List<ComboboxPairs> cmbpairs = new List<ComboboxPairs>();
                        // Sensor type 4 gets only options 0–2; every other type also gets option
                        // 3.
                        if (Sensor.SensorTypeID == 4)
                        {
                            cmbpairs.Add(new ComboboxPairs("None", 0));
                            cmbpairs.Add(new ComboboxPairs("Digital High", 1));
                            cmbpairs.Add(new ComboboxPairs("Digital Low", 2));
                        }
                        else
                        {
                            cmbpairs.Add(new ComboboxPairs("None", 0));
                            cmbpairs.Add(new ComboboxPairs("Digital High", 1));
                            cmbpairs.Add(new ComboboxPairs("Digital Low", 2));
                            cmbpairs.Add(new ComboboxPairs("Amplifier SP9 Active Low", 3));
                        }

                        uxPowerOptions.DisplayMemberPath = "Display";
                        uxPowerOptions.SelectedValuePath = "Value";
                        uxPowerOptions.ItemsSource = cmbpairs;

                        // The stored value is used directly as an index, which lines up because
                        // each list position equals its Value; Int64.MinValue means unset and
                        // gives -1, no selection.
                        uxPowerOptions.SelectedIndex = this.Sensor.Calibration3 == Int64.MinValue ? -1 : (int)this.Sensor.Calibration3;

                        // Calibration4 holds milliseconds and integer division truncates, so 2500
                        // shows as "2"; unset shows "0".
                        uxDelay.Text = this.Sensor.Calibration4 == Int64.MinValue ? "0" : (this.Sensor.Calibration4 / 1000).ToString(); 
                    }
                    else
                    {
                        // Only the control visibility changes here.
                        uxAdvancedPowerOptions.Visibility = Visibility.Hidden;
                    }

                    // Scaling high, low and label are kept per SensorID by ZeroToFiveVolts rather
                    // than on the Sensor object.
                    uxHighVal.Text = Belvador.ZeroToFiveVolts.GetHighValue(this.Sensor.SensorID).ToStringSafe();
                    uxLowVal.Text = Belvador.ZeroToFiveVolts.GetLowValue(this.Sensor.SensorID).ToStringSafe();
                    uxLabel.Text = Belvador.ZeroToFiveVolts.GetLabel(this.Sensor.SensorID).ToStringSafe();


                    // The Wi-Fi section appears only when the sensor is flagged Wi-Fi and a
                    // gateway with a type exists for it; save uses the same test.
                    Gateway g = Gateway.LoadBySensorID(Sensor.SensorID);
                    if (Sensor.IsWiFiSensor == true && g != null && g.GatewayType != null)
                    {
                        uxRecoveryGrid.Visibility = Visibility.Visible;
                        uxWifiSensor.Visibility = Visibility.Visible;

                        // Any positive LedActiveTime counts as flashing on; save writes back only
                        // 1 or 0.
                        if (g.LedActiveTime > 0)
                        {
                            uxWifiSensor.uxFlashLED.IsChecked = true;
                        }
                        else
                        {
                            uxWifiSensor.uxFlashLED.IsChecked = false;
                        }
                        uxWifiSensor.uxServerhostAddressTxtBox.Text = g.ServerHostAddress;
                        uxWifiSensor.uxPortText.Text = g.Port.ToString();

                        uxWifiSensor.staticIpAddressTextBox.Text = g.GatewayIP;
                        // With no static IP, the static toggle is switched off; otherwise the
                        // address box is made visible.
                        if (uxWifiSensor.staticIpAddressTextBox.Text.Equals("") || uxWifiSensor.staticIpAddressTextBox.Text == null)
                            uxWifiSensor.uxToggleStatic.IsChecked = false;
                        else
                            uxWifiSensor.staticIpAddressTextBox.Visibility = Visibility.Visible;
                        uxWifiSensor.uxGatewaySubnet.Text = g.GatewaySubnet;
                        uxWifiSensor.uxDefaultRouterIP.Text = g.DefaultRouterIP;
                        uxWifiSensor.uxGatewayDNS.Text = g.GatewayDNS;

                        // Three credential slots, numbered 1 to 3, each filled from its own
                        // gateway lookup.
                        uxWifiSensor.SSID1.Text = g.WifiCredential(1).SSID;
                        uxWifiSensor.uxSecurityKey.Password = g.WifiCredential(1).PassPhrase;
                        uxWifiSensor.SSID2.Text = g.WifiCredential(2).SSID;
                        uxWifiSensor.uxSecurityKey2.Password = g.WifiCredential(2).PassPhrase;
                        uxWifiSensor.SSID3.Text = g.WifiCredential(3).SSID;
                        uxWifiSensor.uxSecurityKey3.Password = g.WifiCredential(3).PassPhrase;
                    }
                    else
                    {
                        // Both Wi-Fi-only panels are hidden for other sensors.
                        uxWifiSensor.Visibility = Visibility.Hidden;
                        uxRecoveryGrid.Visibility = Visibility.Hidden;
                    }
                }
                // Sensors that cannot be updated get every input locked: text boxes become
                // read-only and sliders, toggles and password boxes are disabled.
                if (Sensor.CanUpdate == false)
                {
                    //Active State
                    uxActiveStateIntervalGrid.uxActiveStateInterval.IsReadOnly = true;
                    uxActiveStateIntervalGrid.uxActiveStateIntervalSlider.IsEnabled = false;
                    //EventDetection
                    uxEventDetectGrid.uxEventDropDown.IsReadOnly = true;
                    uxEventDetectGrid.uxEventDetect.IsEnabled = false;
                    uxEventDetectGrid.uxEventLabel.IsEnabled = false;
                    //MeasurmentsPerTransmission
                    uxMeasurementsPerTransmissionGrid.uxMesurementsPerTransmission.IsReadOnly = true;
                    uxMeasurementsPerTransmissionGrid.uxMesurementsPerTransmissionSlider.IsEnabled = false;
                    //MeasurementsPerTransmission
                    uxMeasurementsPerTransmissionGrid.uxMesurementsPerTransmission.IsReadOnly = true;
                    uxMeasurementsPerTransmissionGrid.uxMesurementsPerTransmissionSlider.IsEnabled = false;
                    //MinMaxHysterises
                    uxMinMaxHystGrid.uxHysteresis.IsReadOnly = true;
                    uxMinMaxHystGrid.uxMaxThreshold.IsReadOnly = true;
                    uxMinMaxHystGrid.uxMinThreshold.IsReadOnly = true;
                    //ReArm Time
                    uxRearmTimeGrid.uxRearmSlider.IsEnabled = false;
                    uxRearmTimeGrid.uxRearmTime.IsEnabled = false;
                    uxRearmTimeGrid.uxRearmTxtBox.IsReadOnly = true;
                    //Recovery
                    uxRecoveryGrid.uxLinkModeTransmission.IsReadOnly = true;
                    uxRecoveryGrid.uxLinkModeTransmissionSlider.IsEnabled = false;
                    //Report interval
                    uxReportIntervalGrid.uxReportInterval.IsReadOnly = true;
                    uxReportIntervalGrid.uxReportIntervalSlider.IsEnabled = false;
                    //Start end time
                    uxStartEndTimeGrid.uxEndTime.IsEnabled = false;
                    uxStartEndTimeGrid.uxSensorOn.IsEnabled = false;
                    uxStartEndTimeGrid.uxSensorTime.IsEnabled = false;
                    uxStartEndTimeGrid.uxStartTime.IsEnabled = false;
                    //Synconize offset
                    uxSyncOffSetGrid.uxgSync.IsEnabled = false;
                    uxSyncOffSetGrid.uxtogsync.IsEnabled = false;
                    //WifiSensorControl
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
            catch(Exception ex)
            {
                // Any exception during loading ends here, so fields after the failing step stay
                // unfilled; the user sees a generic message and only the exception text is logged.
                System.Windows.MessageBox.Show("Error: Page_Load not successful");
                Desktop.Log(@"AdvancedEdit1: " + ex.Message);
            }
        }

        /// <summary>
        /// Nothing is written to the sensor until all checks pass and any heartbeat warning is
        /// accepted; pressing Cancel on that warning returns with no changes.
        /// </summary>
        private void uxSave_Click(object sender, RoutedEventArgs e)
        {
            try
            { 
                //Name
                string name = uxSensorNameGrid.uxSensorName.Text;
                //Report
                double reportInterval = uxReportIntervalGrid.uxReportInterval.Text.ToDouble();
                //Active State
                double activeInterval = uxActiveStateIntervalGrid.uxActiveStateInterval.Text.ToDouble();

                if (reportInterval == double.MinValue)
                    throw new Exception("Report Interval needs to be numeric");
                if (activeInterval == double.MinValue)
                    throw new Exception("Active Interval needs to be numeric");
                //MinMaxHys Threshold
                if ((uxMinMaxHystGrid.uxMinThreshold.Text.ToDouble()) > uxMinMaxHystGrid.uxMaxThreshold.Text.ToDouble() || uxMinMaxHystGrid.uxMaxThreshold.Text.ToDouble() < uxMinMaxHystGrid.uxMinThreshold.Text.ToDouble())
                    throw new Exception("the minimum threshold can not be set Higher then the Maximum and the Maximum can not be set Lower then the Minimum.");
                //Mesurements per Transmission
                if ((uxMinMaxHystGrid.uxMinThreshold.Text == "" || uxMinMaxHystGrid.uxMaxThreshold.Text == "") && (uxMeasurementsPerTransmissionGrid.uxMesurementsPerTransmission.Text.ToInt() > 1))
                    throw new Exception("Multiple measurements not supported without thresholds set.");
                //Report Interval Less then 1 hour
                if (reportInterval < 60)
                    if (System.Windows.MessageBox.Show("Heartbeats of less than one hour may severly impact battery life. \r\nPress OK to acknowledge.", "Heartbeat Confirmation", System.Windows.MessageBoxButton.OKCancel) == System.Windows.MessageBoxResult.Cancel)
                        return;

                // The report interval is parsed again from the same text already validated above,
                // and network hops are always forced to 1.
                this.Sensor.SensorName = uxSensorNameGrid.uxSensorName.Text;
                this.Sensor.ReportInterval = uxReportIntervalGrid.uxReportInterval.Text.ToDouble();
                this.Sensor.MaximumNetworkHops = 1;

                // Local minus UTC; subtracting it turns the chosen local times into UTC, e.g. at
                // UTC-5 the offset is -5 h and a start of 08:00 is stored as 13:00.
                TimeSpan offset = DateTime.Now.Subtract(DateTime.UtcNow);
                this.Sensor.SetTimeOfDayActive(uxStartEndTimeGrid.uxStartTime.Time.Subtract(offset), uxStartEndTimeGrid.uxEndTime.Time.Subtract(offset));
                this.Sensor.ActiveStateInterval = uxActiveStateIntervalGrid.uxActiveStateInterval.Text.ToDouble();
                this.Sensor.MeasurementsPerTransmission = uxMeasurementsPerTransmissionGrid.uxMesurementsPerTransmission.Text.ToInt();

                //Hysys,Max,Min
                if (string.IsNullOrEmpty(uxMinMaxHystGrid.uxHysteresis.Text))
                {
                    // An empty box restores the application default; otherwise the decimal is
                    // turned into thousandths, e.g. "0.25" becomes 250.
                    this.Sensor.Hysteresis = BelvadorApplicationBase.DefaultHysteresis;
                }
                else
                {
                    this.Sensor.Hysteresis = (uxMinMaxHystGrid.uxHysteresis.Text.ToDouble() * 1000).ToLong();
                }


                // An empty box sets the default; otherwise the clamp test below sets the final
                // value.
                if (string.IsNullOrEmpty(uxMinMaxHystGrid.uxMinThreshold.Text))
                {
                    this.Sensor.MinimumThreshold = BelvadorApplicationBase.DefaultMinimumThreshold;
                }
                // Minimum is capped at 5500 thousandths, so "6" becomes 6000 and then 5500, while
                // "3.2" is stored as 3200.
                else if ((uxMinMaxHystGrid.uxMinThreshold.Text.ToDouble() * 1000).ToLong() > 5500)
                {
                    this.Sensor.MinimumThreshold = 5500;
                }
                else
                {
                    this.Sensor.MinimumThreshold = (uxMinMaxHystGrid.uxMinThreshold.Text.ToDouble() * 1000).ToLong();
                }


                if (string.IsNullOrEmpty(uxMinMaxHystGrid.uxMaxThreshold.Text))
                {
                    this.Sensor.MaximumThreshold = BelvadorApplicationBase.DefaultMaximumThreshold;
                }
                // The maximum gets the same 5500 cap as the minimum.
                else if ((uxMinMaxHystGrid.uxMaxThreshold.Text.ToDouble() * 1000).ToLong() > 5500)
                {
                    this.Sensor.MaximumThreshold = 5500;
                }

                // If the stored minimum exceeds the typed maximum, the maximum is raised to it,
                // e.g. minimum 3000 and "2" (2000) give a maximum of 3000.
                else if (this.Sensor.MinimumThreshold > (uxMinMaxHystGrid.uxMaxThreshold.Text.ToDouble() * 1000).ToLong())
                {
                    this.Sensor.MaximumThreshold = this.Sensor.MinimumThreshold;
                }
                else
                {
                    this.Sensor.MaximumThreshold = (uxMinMaxHystGrid.uxMaxThreshold.Text.ToDouble() * 1000).ToLong();
                }


                //Delay
                if (ConfigData.FindValue("AdvancedShowPowerOptions") == "True")
                {
                    if (uxDelay.Text.ToInt()<0 || string.IsNullOrEmpty(uxDelay.Text))
                    {
                        // Delay is typed in seconds and stored in milliseconds; negative or empty
                        // gives 0, above 30 s gives 30000, and "12" gives 12000.
                        this.Sensor.Calibration4 = 0;
                    }
                    else if (uxDelay.Text.ToInt()*1000>30000)
                    {
                        this.Sensor.Calibration4 = 30000;
                    }
                    else
                    {
                        this.Sensor.Calibration4 = uxDelay.Text.ToLong() * 1000;
                    }

                    //PowerOption
                    if (uxPowerOptions.SelectedValue.ToInt() == 0)
                    {
                        // Values 0–3 are copied as they are; with no selection, the null value
                        // converts to 0 and Calibration3 becomes 0.
                        this.Sensor.Calibration3 = 0;
                    }
                    else if (uxPowerOptions.SelectedValue.ToInt() == 1)
                    {
                        this.Sensor.Calibration3 = 1;
                    }
                    else if (uxPowerOptions.SelectedValue.ToInt() == 2)
                    {
                        this.Sensor.Calibration3 = 2;
                    }
                    else if (uxPowerOptions.SelectedValue.ToInt() == 3)
                    {
                        this.Sensor.Calibration3 = 3;
                    }
                }

                //Recovery
                this.Sensor.Recovery = uxRecoveryGrid.uxLinkModeTransmission.Text.ToInt();
                //Synconize Offset
                if (uxSyncOffSetGrid.uxtogsync.IsChecked == true)
                    this.Sensor.TransmitOffset = 5;
                else
                    this.Sensor.TransmitOffset = 0;


                //Wifi Sensor
                Gateway g = Gateway.LoadBySensorID(Sensor.SensorID);
                // The gateway is loaded again rather than reused from loading, so the write-back
                // uses current database values for anything this screen does not show.
                if (Sensor.IsWiFiSensor == true && g != null && g.GatewayType != null)
                {
                    // The flash checkbox becomes 1 or 0, matching the positive test used when
                    // loading.
                    g.LedActiveTime = uxWifiSensor.uxFlashLED.IsChecked == true ? 1 : 0;
                    g.ServerHostAddress = uxWifiSensor.uxServerhostAddressTxtBox.Text;
                    g.Port = uxWifiSensor.uxPortText.Text.ToInt();


                    g.GatewayIP = uxWifiSensor.staticIpAddressTextBox.Text;
                    g.GatewaySubnet = uxWifiSensor.uxGatewaySubnet.Text;
                    g.DefaultRouterIP = uxWifiSensor.uxDefaultRouterIP.Text;
                    g.GatewayDNS = uxWifiSensor.uxGatewayDNS.Text;


                    // Each credential object is fetched, edited and saved on its own before the
                    // gateway itself is saved.
                    GatewayWIFICredential g1 = g.WifiCredential(1);
                    GatewayWIFICredential g2 = g.WifiCredential(2);
                    GatewayWIFICredential g3 = g.WifiCredential(3);

                    g1.SSID = uxWifiSensor.SSID1.Text;
                    g1.PassPhrase = uxWifiSensor.uxSecurityKey.Password;
                    g2.SSID = uxWifiSensor.SSID2.Text;
                    g2.PassPhrase = uxWifiSensor.uxSecurityKey2.Password;
                    g3.SSID = uxWifiSensor.SSID3.Text;
                    g3.PassPhrase = uxWifiSensor.uxSecurityKey3.Password;

                    g1.Save();
                    g2.Save();
                    g3.Save();
                    g.Save();
                }


                if (new Version(this.Sensor.FirmwareVersion) > new Version("2.0.0.0"))
                {
                    if (!string.IsNullOrEmpty(uxLowVal.Text))
                        Belvador.ZeroToFiveVolts.SetLowValue(this.Sensor.SensorID, uxLowVal.Text.ToDouble());
                    if (!string.IsNullOrEmpty(uxHighVal.Text))
                        Belvador.ZeroToFiveVolts.SetHighValue(this.Sensor.SensorID, uxHighVal.Text.ToDouble());
                    if (!string.IsNullOrEmpty(uxLabel.Text))
                        Belvador.ZeroToFiveVolts.SetLabel(this.Sensor.SensorID, uxLabel.Text);
                }
                // The sensor is saved only after every field above is set, but the gateway and
                // scaling writes have already been saved by then.
                Sensor.Save();

                // The desktop's cached copy is reloaded from the database, so the FindSensor call
                // for the details view below gets the saved values.
                DesktopInstance.UpdateSensorFromDatabase(Sensor.SensorID);


                System.Windows.MessageBox.Show("Success");
                DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(Sensor.SensorID)));
            }
            catch(Exception ex)
            {
                // The user sees only "Error"; the cause is in the log, and any saves done before
                // the failure are kept.
                System.Windows.MessageBox.Show("Error");
                Desktop.Log(@"AdvancedEdit1: " + ex.Message);
            }
        }


    }
}
