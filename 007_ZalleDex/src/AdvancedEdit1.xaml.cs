/*
 * A WPF user control for editing a sensor's advanced settings, with the Sensor object held as the
 * control's DataContext. Page_Load fills the fields from the sensor, its gateway and its analog
 * values. It shows or hides grids by application profile and by whether the sensor is WiFi with a
 * typed gateway, and locks inputs when the sensor cannot be updated. uxSave_Click writes the
 * fields back in a fixed order: sensor properties, then gateway and WiFi credentials, then analog
 * values, then Sensor.Save. It then refreshes the desktop copy and navigates to the sensor details
 * view. Both handlers catch any exception, show a message box and log the exception message.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Belvador;
using EllaTix;
using ZalleDex;

namespace ZalleDex
{
    /// <summary>
    /// Interaction logic for AdvancedEdit1.xaml
    /// </summary>
    public partial class AdvancedEdit1 : UserControl, ISensor, IDesktopInstance
    {
        public AdvancedEdit1()
        {
            InitializeComponent();
        }
        Desktop _DesktopInstance;
        /// <summary>
        /// Must be set before saving, because the last steps of uxSave_Click use it to reload the
        /// sensor and swap the main content.
        /// </summary>
        public Desktop DesktopInstance
        {
            get { return _DesktopInstance; }
            set { _DesktopInstance = value; }
        }
        /// <summary>
        /// Backed by DataContext, so XAML bindings and code share one object; the getter yields
        /// null if DataContext holds anything that is not a Belvador.Sensor.
        /// </summary>
        public Belvador.Sensor Sensor
        {
            get { return this.DataContext as Belvador.Sensor; }
            set { this.DataContext = value; }
        }
        private void Page_Load(object sender, RoutedEventArgs e)
        {
            try
            { 
                // Skips the profile, gateway and WiFi setup while the control is shown in a
                // designer; the CanUpdate locking and analog loading below run either way.
                if (!DesignerProperties.GetIsInDesignMode(new DependencyObject()))
                {
                    // The Trigger profile shows the transmission count, threshold and sync grids
                    // and hides event detect and rearm. Thresholds are stored as integer
                    // thousandths, so a stored Hysteresis of 1500 is shown as "1.50".
                    if (Sensor.BelvadorApplication.IsTriggerProfile == eApplicationProfileType.Trigger)
                    {
                        uxMeasurementsPerTransmissionGrid.Visibility = Visibility.Visible;
                        uxMinMaxHystGrid.Visibility = Visibility.Visible;
                        uxSyncOffSetGrid.Visibility = Visibility.Visible;

                        uxEventDetectGrid.Visibility = Visibility.Collapsed;
                        uxRearmTimeGrid.Visibility = Visibility.Collapsed;

                        uxMinMaxHystGrid.uxHysteresis.Text = (Sensor.Hysteresis / 1000d).ToString("0.00");
                        uxMinMaxHystGrid.uxMaxThreshold.Text = (Sensor.MaximumThreshold / 1000d).ToString("0.00");
                        uxMinMaxHystGrid.uxMinThreshold.Text = (Sensor.MinimumThreshold / 1000d).ToString("0.00");
                    }
                    else
                    {
                        uxMeasurementsPerTransmissionGrid.Visibility = Visibility.Collapsed;
                        uxMinMaxHystGrid.Visibility = Visibility.Collapsed;
                        uxSyncOffSetGrid.Visibility = Visibility.Collapsed;

                        uxEventDetectGrid.Visibility = Visibility.Visible;
                        uxRearmTimeGrid.Visibility = Visibility.Visible;
                    }

                    // The WiFi and recovery panels are shown only when the sensor is WiFi and a
                    // gateway with a non-null type is found for it; the same test guards the
                    // gateway write in uxSave_Click.
                    Belvador.Gateway g = Gateway.LoadBySensorID(Sensor.SensorID);

                    if (Sensor.IsWiFiSensor && g != null && g.GatewayType != null)
                    {
                        uxRecoveryGrid.Visibility = Visibility.Visible;
                        uxWifiSensor.Visibility = Visibility.Visible;

                        // Any positive LED time checks the box; saving writes back 1 or 0, so
                        // other positive values are not preserved.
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
                        // An empty static IP unchecks the static toggle; any other value makes the
                        // IP text box visible.
                        if (uxWifiSensor.staticIpAddressTextBox.Text.Equals("") || uxWifiSensor.staticIpAddressTextBox.Text == null)
                            uxWifiSensor.uxToggleStatic.IsChecked = false;
                        else
                            uxWifiSensor.staticIpAddressTextBox.Visibility = Visibility.Visible;
                        uxWifiSensor.uxGatewaySubnet.Text = g.GatewaySubnet;
                        uxWifiSensor.uxDefaultRouterIP.Text = g.DefaultRouterIP;
                        uxWifiSensor.uxGatewayDNS.Text = g.GatewayDNS;
                        // Credential slots 1 to 3 map in order to the three SSID and password
                        // field pairs.
                        uxWifiSensor.SSID1.Text = g.WifiCredential(1).SSID;
                        uxWifiSensor.uxSecurityKey.Password = g.WifiCredential(1).PassPhrase;
                        uxWifiSensor.SSID2.Text = g.WifiCredential(2).SSID;
                        uxWifiSensor.uxSecurityKey2.Password = g.WifiCredential(2).PassPhrase;
                        uxWifiSensor.SSID3.Text = g.WifiCredential(3).SSID;
                        uxWifiSensor.uxSecurityKey3.Password = g.WifiCredential(3).PassPhrase;
                    }
                    else
                    {
                        uxWifiSensor.Visibility = Visibility.Collapsed;
                        uxRecoveryGrid.Visibility = Visibility.Collapsed;
                    }
                }
                // Controls are made read-only or disabled rather than hidden, so values stay
                // visible when the sensor cannot be updated.
                if (!Sensor.CanUpdate)
                {
                    uxActiveStateIntervalGrid.uxActiveStateInterval.IsReadOnly = true;
                    uxActiveStateIntervalGrid.uxActiveStateIntervalSlider.IsEnabled = false;

                    uxEventDetectGrid.uxEventDropDown.IsReadOnly = true;
                    uxEventDetectGrid.uxEventDetect.IsEnabled = false;
                    uxEventDetectGrid.uxEventLabel.IsEnabled = false;

                    uxMeasurementsPerTransmissionGrid.uxMesurementsPerTransmission.IsReadOnly = true;
                    uxMeasurementsPerTransmissionGrid.uxMesurementsPerTransmissionSlider.IsEnabled = false;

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
                // Low, high and label are loaded for every sensor, but uxSave_Click writes them
                // back only for newer firmware.
                uxLowVal.Text = Belvador.Analog.GetLowValue(Sensor.SensorID).ToString("0.00");
                uxHighVal.Text = Belvador.Analog.GetHighValue(Sensor.SensorID).ToString("0.00");
                uxLabel.Text = Belvador.Analog.GetLabel(Sensor.SensorID);
            }
            catch (Exception ex)
            {
                // An exception stops loading at that point, so the form may be only partly filled.
                MessageBox.Show("Error: Page_Load not successful");
                Desktop.Log("AdvancedEdit1: " + ex.Message);
            }
        }
        private void uxSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Sensor.SensorName = uxSensorNameGrid.uxSensorName.Text;
                Sensor.ReportInterval = uxReportIntervalGrid.uxReportInterval.Text.ToDouble();
                // Every save forces one network hop, whatever was stored before.
                Sensor.MaximumNetworkHops = 1;

                // The local offset from UTC: in a UTC+2 zone this is two hours, so a start time of
                // 08:00 in the picker is stored as 06:00.
                TimeSpan timeOffSet = DateTime.Now.Subtract(DateTime.UtcNow);

                Sensor.SetTimeOfDayActive(uxStartEndTimeGrid.uxStartTime.Time.Subtract(timeOffSet), uxStartEndTimeGrid.uxEndTime.Time.Subtract(timeOffSet));
                Sensor.ActiveStateInterval = uxActiveStateIntervalGrid.uxActiveStateInterval.Text.ToDouble();
                // Defaults to 1 when the field is blank or whitespace.
                Sensor.MeasurementsPerTransmission = 1;
                if (!string.IsNullOrWhiteSpace(uxMeasurementsPerTransmissionGrid.uxMesurementsPerTransmission.Text))
                    Sensor.MeasurementsPerTransmission = uxMeasurementsPerTransmissionGrid.uxMesurementsPerTransmission.Text.ToInt();
                // Reverses the load scaling, so "1.50" becomes 1500. These three values are
                // written in every profile, even when their grid is collapsed.
                Sensor.Hysteresis = (uxMinMaxHystGrid.uxHysteresis.Text.ToDouble() * 1000).ToLong();
                Sensor.MinimumThreshold = (uxMinMaxHystGrid.uxMinThreshold.Text.ToDouble() * 1000).ToLong();
                Sensor.MaximumThreshold = (uxMinMaxHystGrid.uxMaxThreshold.Text.ToDouble() * 1000).ToLong();
                // The sync toggle maps to a fixed offset of 5 when checked and 0 when not.
                if (uxSyncOffSetGrid.uxtogsync.IsChecked)
                    Sensor.TransmitOffset = 5;
                else
                    Sensor.TransmitOffset = 0;

                // The gateway is loaded again here instead of reusing the one from Page_Load, and
                // the same condition decides whether its fields are written.
                Belvador.Gateway g = Gateway.LoadBySensorID(Sensor.SensorID);

                if (Sensor.IsWiFiSensor && g != null && g.GatewayType != null)
                {
                    g.LedActiveTime = (uxWifiSensor.uxFlashLED.IsChecked) ? 1 : 0;
                    g.ServerHostAddress = uxWifiSensor.uxServerhostAddressTxtBox.Text;
                    g.Port = uxWifiSensor.uxPortText.Text.ToInt();
                    g.GatewayIP = uxWifiSensor.staticIpAddressTextBox.Text;
                    g.GatewaySubnet = uxWifiSensor.uxGatewaySubnet.Text;
                    g.DefaultRouterIP = uxWifiSensor.uxDefaultRouterIP.Text;
                    g.GatewayDNS = uxWifiSensor.uxGatewayDNS.Text;

                    // Each credential is saved on its own before the gateway itself is saved.
                    Belvador.GatewayWIFICredential credential1 = g.WifiCredential(1);
                    Belvador.GatewayWIFICredential credential2 = g.WifiCredential(2);
                    Belvador.GatewayWIFICredential credential3 = g.WifiCredential(3);

                    credential1.SSID = uxWifiSensor.SSID1.Text;
                    credential1.PassPhrase = uxWifiSensor.uxSecurityKey.Password;
                    credential2.SSID = uxWifiSensor.SSID2.Text;
                    credential2.PassPhrase = uxWifiSensor.uxSecurityKey2.Password;
                    credential3.SSID = uxWifiSensor.SSID3.Text;
                    credential3.PassPhrase = uxWifiSensor.uxSecurityKey3.Password;

                    credential1.Save();
                    credential2.Save();
                    credential3.Save();
                    g.Save();
                }

                if (new Version(Sensor.FirmwareVersion) > new Version("2.0.0.0"))
                {
                    if (!string.IsNullOrEmpty(uxLowVal.Text))
                        Belvador.Analog.SetLowValue(Sensor.SensorID, uxLowVal.Text.ToDouble());

                    if (!string.IsNullOrEmpty(uxHighVal.Text))
                        Belvador.Analog.SetHighValue(Sensor.SensorID, uxHighVal.Text.ToDouble());

                    if (!string.IsNullOrEmpty(uxLabel.Text))
                        Belvador.Analog.SetLabel(Sensor.SensorID, uxLabel.Text);
                }

                // The sensor is saved last, then the desktop reloads it from the database, and the
                // details view is built from that refreshed copy found by ID.
                Sensor.Save();
                DesktopInstance.UpdateSensorFromDatabase(Sensor.SensorID);
                MessageBox.Show("Success");
                DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(Sensor.SensorID)));
            }
            catch (Exception ex)
            {
                // Any failure shows only a generic error. Gateway, credential or analog saves that
                // finished before the failure are not rolled back.
                MessageBox.Show("Error");
                Desktop.Log("AdvancedEdit1: " + ex.Message);
            }



        }
    }
}
