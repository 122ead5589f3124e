/*
 * Edits an advanced sensor profile and, for Wi-Fi sensors, the settings of the gateway linked to
 * it. Page_Load reloads the sensor bound through DataContext by its ID, sets up the interval
 * sliders, fills the Wi-Fi and recovery panels from the gateway, and locks editing when the sensor
 * cannot be updated. uxSave_Click reads and clamps the form values, writes gateway and credential
 * changes, applies profile settings and saves the sensor, then refreshes the Desktop's copy and
 * opens SensorDetails. uxDefault_Click resets to defaults and follows the same
 * refresh-and-navigate path. DesktopInstance and Sensor must be set before these handlers run.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using EllaTix;
using ToggleSwitch;


namespace ZalleDex.Views.Sensor.FenneTro._11
{
    /// <summary>
    /// Interaction logic for AdvancedEdit11.xaml
    /// </summary>
    public partial class AdvancedEdit11 : UserControl, ISensor, IDesktopInstance
    {
        public static readonly DependencyProperty SensorProperty =
            DependencyProperty.Register("Sensor", typeof(Belvador.Sensor), typeof(AdvancedEdit11), new UIPropertyMetadata(null));

        private Desktop _DesktopInstance;

        public Desktop DesktopInstance
        {
            get { return _DesktopInstance; }
            set { _DesktopInstance = value; }
        }


        public AdvancedEdit11()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Stored in DataContext, so bindings in the child grids inherit the same sensor object
        /// that is later saved.
        /// </summary>
        public Belvador.Sensor Sensor
        {
            get { return this.DataContext as Belvador.Sensor; }
            set { this.DataContext = value; }
        }

        private void Page_Load(object sender, RoutedEventArgs e)
        {
            // Skipped in the designer so no data is loaded there; at runtime Sensor must already
            // be set, since its ID is read to reload it.
            if (!DesignerProperties.GetIsInDesignMode(new DependencyObject()))
            {
                this.Sensor = Belvador.Sensor.Load(this.Sensor.SensorID);//re-sync original sensor with gateway, to update updated UC

                Belvador.Gateway gateway = Belvador.Gateway.LoadBySensorID(this.Sensor.SensorID);

                // The report and active-state sliders both run from 1 to 720 in whole steps; the
                // save handler clamps typed values separately, down to 1/60.
                usReportIntervalGrid.uxReportIntervalSlider.Minimum = 1;
                usReportIntervalGrid.uxReportIntervalSlider.Maximum = 720;
                usReportIntervalGrid.uxReportIntervalSlider.IsSnapToTickEnabled = true;
                usReportIntervalGrid.uxReportIntervalSlider.TickFrequency = 1;

                uxActiveStateIntervalgrid.uxActiveStateIntervalSlider.Minimum = 1;
                uxActiveStateIntervalgrid.uxActiveStateIntervalSlider.Maximum = 720;
                uxActiveStateIntervalgrid.uxActiveStateIntervalSlider.IsSnapToTickEnabled = true;
                uxActiveStateIntervalgrid.uxActiveStateIntervalSlider.TickFrequency = 1;

                // Recovery and Gateway options

                if (this.Sensor.IsWiFiSensor && (gateway!= null && gateway.GatewayType != null))
                {
                    // Reached only for a Wi-Fi sensor whose gateway loaded and has a GatewayType;
                    // otherwise both panels are collapsed.
                    uxRecoveryGrid.Visibility = Visibility.Visible;
                    // The LED check box below is ticked for any positive LedActiveTime, while
                    // saving writes back only 1 or 0, so a stored 5 becomes 1 after a save.
                    uxWifiSensor.Visibility = Visibility.Visible;

                
                    // FlashLed init
                    if (gateway.LedActiveTime > 0)
                    { uxWifiSensor.uxFlashLED.IsChecked = true; }
                    else { uxWifiSensor.uxFlashLED.IsChecked = false; }


                    uxWifiSensor.uxServerhostAddressTxtBox.Text = gateway.ServerHostAddress;
                    uxWifiSensor.uxPortText.Text = gateway.Port.ToString();

                    // An empty stored IP leaves the static toggle off; any other value shows the
                    // address box.
                    uxWifiSensor.staticIpAddressTextBox.Text = gateway.GatewayIP;
                    if (uxWifiSensor.staticIpAddressTextBox.Text.Equals("") || uxWifiSensor.staticIpAddressTextBox.Text == null)
                    {
                        uxWifiSensor.uxToggleStatic.IsChecked = false;
                    }
                    else
                        uxWifiSensor.staticIpAddressTextBox.Visibility = Visibility.Visible;
                    uxWifiSensor.uxGatewaySubnet.Text = gateway.GatewaySubnet;
                    uxWifiSensor.uxDefaultRouterIP.Text = gateway.DefaultRouterIP;
                    uxWifiSensor.uxGatewayDNS.Text = gateway.GatewayDNS;

                    //Credentials 1-3

                    uxWifiSensor.SSID1.Text = gateway.WifiCredential(1).SSID;
                    // Credentials are read by slot number 1 to 3, and each slot fills one SSID box
                    // and one password box.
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
                // When the sensor cannot be updated, the interval, recovery, schedule, event and
                // Wi-Fi inputs are made read-only or disabled; the name and rearm fields are not
                // touched here.
                if (!this.Sensor.CanUpdate)
                {
                    uxActiveStateIntervalgrid.uxActiveStateInterval.IsReadOnly = true;
                    uxActiveStateIntervalgrid.uxActiveStateIntervalSlider.IsEnabled = false;
                    uxRecoveryGrid.uxLinkModeTransmission.IsReadOnly = true;
                    uxRecoveryGrid.uxLinkModeTransmissionSlider.IsEnabled = false;
                    uxSensorStartEndTimeGrid.uxEndTime.IsEnabled = false;
                    uxSensorStartEndTimeGrid.uxSensorOn.IsEnabled = false;
                    uxSensorStartEndTimeGrid.uxSensorTime.IsEnabled = false;
                    uxSensorStartEndTimeGrid.uxStartTime.IsEnabled = false;
                    uxEventDetectionGrid.uxEventDropDown.IsEnabled = false;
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
                    usReportIntervalGrid.uxReportInterval.IsReadOnly = true;
                    usReportIntervalGrid.uxReportIntervalSlider.IsEnabled = false;
                }
            }
        }

        private void uxDefault_Click(object sender, RoutedEventArgs e)
        {
            // Resets the sensor to defaults with false passed to SetDefaults and saves it. It then
            // refreshes the Desktop's cached sensor and shows details from that refreshed copy
            // rather than from this control's instance.
            this.Sensor.SetDefaults(false);
            this.Sensor.Save();
            DesktopInstance.UpdateSensorFromDatabase(this.Sensor.SensorID);
            DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(this.Sensor.SensorID)));
        }

        private void uxSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Carries the event-detection choice to SetProfileSettings; the key is added empty
                // first and replaced with the dropdown index further down.
                NameValueCollection form = new NameValueCollection();
                form.Add("EventDetectionType_Manual", "");

                //Sensor Name
                string uxSensorName = uxSensorNameGrid.uxSensorName.Text;

                double uxReportInterval = usReportIntervalGrid.uxReportInterval.Text.ToDouble();
                double uxActiveInterval = uxActiveStateIntervalgrid.uxActiveStateInterval.Text.ToDouble();

                // A result equal to double.MinValue is treated as a failed conversion; the thrown
                // message reaches only the log, because the catch shows a generic error.
                if (uxReportInterval == double.MinValue)
                    throw new Exception("Report Interval needs to be numeric");
                if (uxActiveInterval == double.MinValue)
                    throw new Exception("Active Interval needs to be numeric");
                // Intervals are in minutes here: a value under 60 asks for confirmation, and
                // Cancel returns before anything is changed or saved.
                if (uxReportInterval < 60)
                {
                    MessageBoxResult msgBox = MessageBox.Show("Heartbeats of less than one hour may severly impact battery life. \r\nPress OK to acknowledge.", "Heartbeat Confirmation", MessageBoxButton.OKCancel);
                    if (msgBox == MessageBoxResult.Cancel)
                        return;
                }
                // Both intervals are clamped to the range 1/60 through 720; for example, 0.005
                // becomes about 0.0167 and 900 becomes 720.
                if (uxReportInterval < (1 / 60.0)) uxReportInterval = (1 / 60.0);
                if (uxReportInterval > 720) uxReportInterval = 720;

                if (uxActiveInterval < (1 / 60.0)) uxActiveInterval = (1 / 60.0);
                if (uxActiveInterval > 720) uxActiveInterval = 720;
                // The active interval never exceeds the report interval: a report interval of 30
                // with an active interval of 45 saves the active interval as 30.
                if (uxReportInterval < uxActiveInterval) uxActiveInterval = uxReportInterval;




                this.Sensor.SensorName = uxSensorName;
                this.Sensor.ReportInterval = uxReportInterval;
                this.Sensor.ActiveStateInterval = uxActiveInterval;

                // offset is local time minus UTC, so subtracting it turns the local start and end
                // times into UTC; at UTC+2, 08:00 local is stored as 06:00.
                TimeSpan offset = DateTime.Now.Subtract(DateTime.UtcNow);
                Sensor.SetTimeOfDayActive(uxSensorStartEndTimeGrid.uxStartTime.Time.Subtract(offset), uxSensorStartEndTimeGrid.uxEndTime.Time.Subtract(offset));

                this.Sensor.RearmTime = uxRearmTime.uxRearmTxtBox.Text.ToInt();

                // Stored as the selected index in text form, so the first entry sends "0" and no
                // selection sends "-1".
                form["EventDetectionType_Manual"] = uxEventDetectionGrid.uxEventDropDown.SelectedIndex.ToString();



                // The gateway is reloaded here rather than kept from Page_Load, and the same Wi-Fi
                // condition decides whether gateway fields are written.
                Belvador.Gateway gateway = Belvador.Gateway.LoadBySensorID(this.Sensor.SensorID);
                if (this.Sensor.IsWiFiSensor && (gateway != null && gateway.GatewayType != null))
                {
                    this.Sensor.Recovery = uxRecoveryGrid.uxLinkModeTransmission.Text.ToInt();
                    gateway.LedActiveTime = uxWifiSensor.uxFlashLED.IsChecked ? 1 : 0;
                    gateway.ServerHostAddress = uxWifiSensor.uxServerhostAddressTxtBox.Text;
                    gateway.Port = uxWifiSensor.uxPortText.Text.ToInt();
                    gateway.GatewayIP = uxWifiSensor.staticIpAddressTextBox.Text;
                    gateway.GatewaySubnet = uxWifiSensor.uxGatewaySubnet.Text;
                    gateway.DefaultRouterIP = uxWifiSensor.uxDefaultRouterIP.Text;
                    gateway.GatewayDNS = uxWifiSensor.uxGatewayDNS.Text;


                    // Each credential slot is saved separately, before the gateway itself, and
                    // these writes are already done if a later step throws.
                    Belvador.GatewayWIFICredential wifi1 = gateway.WifiCredential(1);
                    Belvador.GatewayWIFICredential wifi2 = gateway.WifiCredential(2);
                    Belvador.GatewayWIFICredential wifi3 = gateway.WifiCredential(3);

                    wifi1.SSID = uxWifiSensor.SSID1.Text;
                    wifi1.PassPhrase = uxWifiSensor.uxSecurityKey.Password;
                    wifi2.SSID = uxWifiSensor.SSID2.Text;
                    wifi2.PassPhrase = uxWifiSensor.uxSecurityKey2.Password;
                    wifi3.SSID = uxWifiSensor.SSID3.Text;
                    wifi3.PassPhrase = uxWifiSensor.uxSecurityKey3.Password;

                    wifi1.Save();
                    wifi2.Save();
                    wifi3.Save();
                    gateway.Save();
                }

                // Recovery is clamped to 0 through 10 in the text box itself. Because this
                // assignment comes after the Wi-Fi branch, it is the value the sensor keeps; for
                // example, 15 is shown and saved as 10.
                if (uxRecoveryGrid.uxLinkModeTransmission.Text.ToInt() > 10) uxRecoveryGrid.uxLinkModeTransmission.Text = "10";
                if (uxRecoveryGrid.uxLinkModeTransmission.Text.ToInt() < 0) uxRecoveryGrid.uxLinkModeTransmission.Text = "0";
                this.Sensor.Recovery = uxRecoveryGrid.uxLinkModeTransmission.Text.ToInt();



                NameValueCollection rtnResult = new NameValueCollection();

                // Runs before Sensor.Save, so any changes it makes to the sensor object are
                // included in that save.
                Belvador.BelvadorApplicationBase.SetProfileSettings(this.Sensor, form, ref rtnResult);

                this.Sensor.Save();
                // Refreshes the Desktop's cached sensor from the database, so SensorDetails, built
                // from FindSensor, shows the saved values.
                DesktopInstance.UpdateSensorFromDatabase(this.Sensor.SensorID);

                MessageBox.Show("Success");

                DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(this.Sensor.SensorID)));
            }
            catch (Exception ex)
            {
                // Any failure, including the validation exceptions above, shows one generic
                // message and logs the exception text.
                MessageBox.Show("ERROR: Edit Not successful!");
                Desktop.Log("AdvancedEdit2: " + ex.Message);
            }
        }
    }
}
