/*
 * Loads the sensor and its Wi-Fi gateway, fills the settings panels and the power-option controls,
 * and locks the inputs when the sensor cannot be updated. On Save, it gathers the threshold, delay
 * and power values into a name-value collection and copies the interval, schedule, sync and
 * recovery values onto the sensor. It writes the gateway and its three Wi-Fi credentials, hands
 * the collection to the application profile, then saves the sensor. After any save it refreshes
 * the desktop's copy of the sensor and opens its details view. Default resets the sensor and
 * follows the same refresh-and-navigate path.
 */
using Belvador;
using EllaTix;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;

namespace ZalleDex.Views.Sensor.FenneTro._59
{
    public partial class AdvancedEdit59 : UserControl, ISensor, IDesktopInstance
    {
        public AdvancedEdit59()
        {
            InitializeComponent();
        }

        Desktop _DesktopInstance;
        public Desktop DesktopInstance
        {
            get => _DesktopInstance;
            set => _DesktopInstance = value;
        }

        /// <summary>
        /// Backed by DataContext, so setting it rebinds every child panel that inherits the
        /// context, and the panels that read their own DataContext see this same sensor.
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

        private void Page_Load(object sender, RoutedEventArgs e)
        {
            // Needs a sensor already set as DataContext, whose ID is used to reload a fresh copy
            // from storage; that copy replaces the context.
            this.Sensor = Belvador.Sensor.Load((Sensor.SensorID));
            Gateway g = Gateway.LoadBySensorID(Sensor.SensorID);
            List<ComboboxPairs> pair = new List<ComboboxPairs>();

            // Type 4 gets only the first three power modes; every other type also gets option 3.
            if (Sensor.SensorTypeID == 4)
            {
                pair.Add(new ComboboxPairs("None", 0));
                pair.Add(new ComboboxPairs("Digital High", 1));
                pair.Add(new ComboboxPairs("Digital Low", 2));
            }
            else
            {
                pair.Add(new ComboboxPairs("None", 0));
                pair.Add(new ComboboxPairs("Digital High", 1));
                pair.Add(new ComboboxPairs("Digital Low", 2));
                pair.Add(new ComboboxPairs("Amplifier SP9 Active Low", 3));
            }

            uxPowerOptions.DisplayMemberPath = "Display";
            uxPowerOptions.SelectedValuePath = "Value";
            uxPowerOptions.ItemsSource = pair;
            // Index and stored value line up because the option values run 0, 1, 2, 3 in list
            // order. A stored long.MinValue counts as unset and leaves nothing selected (-1).
            uxPowerOptions.SelectedIndex = Sensor.Calibration3 == long.MinValue ? -1 : (int)Sensor.Calibration3;
            // The stored delay is shown divided by 1000, so 5000 appears as "5"; an unset value
            // shows "0".
            uxDelay.Text = Sensor.Calibration4 == long.MinValue ? "0" : (Sensor.Calibration4 / 1000).ToString();

            //WIFI
            if (Sensor.IsWiFiSensor && g != null && g.GatewayType != null)
            {
                uxWifiSensor.Visibility = Visibility.Visible;

                // Any positive LED active time ticks the flash box; Save writes it back as exactly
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

                // An empty stored address turns the static-IP toggle off; any address makes the
                // address box visible instead.
                if (uxWifiSensor.staticIpAddressTextBox.Text.Equals("") || uxWifiSensor.staticIpAddressTextBox.Text == null)
                    uxWifiSensor.uxToggleStatic.IsChecked = false;
                else
                    uxWifiSensor.staticIpAddressTextBox.Visibility = Visibility.Visible;

                uxWifiSensor.uxGatewaySubnet.Text = g.GatewaySubnet;
                uxWifiSensor.uxDefaultRouterIP.Text = g.DefaultRouterIP;
                uxWifiSensor.uxGatewayDNS.Text = g.GatewayDNS;
                // Credential slots 1 to 3 fill the three SSID and pass-phrase pairs in order.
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
            }

            //*****CanUpDate

            uxMeasurementsPerTransmissionGrid.Visibility = Visibility.Visible;
            uxMinMaxThresholdGrid.Visibility = Visibility.Visible;
            uxMinMaxThresholdGrid.uxHysteresis.Visibility = Visibility.Visible;
            uxSyncGrid.Visibility = Visibility.Visible;

            // A sensor that cannot be updated still shows its values, but every editable input is
            // made read-only or disabled.
            if (!Sensor.CanUpdate)
            {
                uxActiveStateIntervalGrid.uxActiveStateInterval.IsReadOnly = true;
                uxActiveStateIntervalGrid.uxActiveStateIntervalSlider.IsEnabled = false;
                uxMinMaxThresholdGrid.uxHysteresis.IsEnabled = false;
                uxMeasurementsPerTransmissionGrid.uxMesurementsPerTransmission.IsReadOnly = true;
                uxMeasurementsPerTransmissionGrid.uxMesurementsPerTransmissionSlider.IsEnabled = false;
                uxMeasurementsPerTransmissionGrid.uxMesurementsPerTransmission.IsReadOnly = true;
                uxMeasurementsPerTransmissionGrid.uxMesurementsPerTransmissionSlider.IsEnabled = false;
                uxMinMaxThresholdGrid.uxMaxThreshold.IsReadOnly = true;
                uxMinMaxThresholdGrid.uxMinThreshold.IsReadOnly = true;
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

        /// <summary>
        /// The Sensor property reads and writes DataContext, not this registered property.
        /// </summary>
        public static readonly DependencyProperty SensorProperty = DependencyProperty.Register("Sensor", typeof(Belvador.Sensor), typeof(AdvancedEdit59), new UIPropertyMetadata(null));

        private void uxSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // All six keys are added first with empty values; the five read from the form are
                // then overwritten, and showAdvCal stays empty.
                NameValueCollection appBaseProperties = new NameValueCollection();
                appBaseProperties.Add("MaximumThreshold_Manual", "");
                appBaseProperties.Add("Hysteresis_Manual", "");
                appBaseProperties.Add("MinimumThreshold_Manual", "");
                appBaseProperties.Add("delay", "");
                appBaseProperties.Add("power", "");
                appBaseProperties.Add("showAdvCal", "");

                appBaseProperties["Hysteresis_Manual"] = uxMinMaxThresholdGrid.uxHysteresis.Text;
                appBaseProperties["MinimumThreshold_Manual"] = uxMinMaxThresholdGrid.uxMinThreshold.Text;
                appBaseProperties["MaximumThreshold_Manual"] = uxMinMaxThresholdGrid.uxMaxThreshold.Text;
                appBaseProperties["delay"] = uxDelay.Text;
                // The selected option's Value, 0 to 3, goes out as text; with none selected, empty text.
                appBaseProperties["power"] = uxPowerOptions.SelectedValue?.ToString() ?? "";

                Sensor.SensorName = uxSensorNameGrid.uxSensorName.Text;
                Sensor.ActiveStateInterval = Extensions.ToDouble(uxActiveStateIntervalGrid.uxActiveStateInterval.Text);
                Sensor.ReportInterval = Extensions.ToDouble(uxReportIntervalGrid.uxReportInterval.Text);
                // Local minus UTC time; subtracting it turns the entered local start and end times
                // into UTC. At UTC-5 the offset is -5 h, so 08:00 becomes 13:00.
                TimeSpan localOffset = DateTime.Now.Subtract(DateTime.UtcNow);
                Sensor.SetTimeOfDayActive((uxStartEndTimeGrid.uxStartTime.Time.Subtract(localOffset)), (uxStartEndTimeGrid.uxEndTime.Time.Subtract(localOffset)));
                // Every save sets the hop count to 1, whatever it was.
                Sensor.MaximumNetworkHops = 1;
                Sensor.MeasurementsPerTransmission = Extensions.ToInt(uxMeasurementsPerTransmissionGrid.uxMesurementsPerTransmission.Text);

                // The sync toggle maps to a transmit offset of 5 when on and 0 otherwise.
                if (uxSyncGrid.uxtogsync.IsChecked == true) Sensor.TransmitOffset = 5;
                else Sensor.TransmitOffset = 0;

                // The gateway is loaded again here, rather than reused from Page_Load, and must
                // pass the same checks before anything is written to it.
                Gateway wifi = Gateway.LoadBySensorID(Sensor.SensorID);

                if (Sensor.IsWiFiSensor && wifi != null && wifi.GatewayType != null)
                {
                    wifi.LedActiveTime = uxWifiSensor.uxFlashLED.IsChecked == true ? 1 : 0;
                    wifi.ServerHostAddress = uxWifiSensor.uxServerhostAddressTxtBox.Text;
                    wifi.Port = Extensions.ToInt(uxWifiSensor.uxPortText.Text);
                    wifi.GatewayIP = uxWifiSensor.staticIpAddressTextBox.Text;
                    wifi.GatewaySubnet = uxWifiSensor.uxGatewaySubnet.Text;
                    wifi.DefaultRouterIP = uxWifiSensor.uxDefaultRouterIP.Text;
                    wifi.GatewayDNS = uxWifiSensor.uxGatewayDNS.Text;

                    GatewayWIFICredential WifiCred1 = wifi.WifiCredential(1);
                    GatewayWIFICredential WifiCred2 = wifi.WifiCredential(2);
                    GatewayWIFICredential WifiCred3 = wifi.WifiCredential(3);

                    WifiCred1.SSID = uxWifiSensor.SSID1.Text;
                    WifiCred1.PassPhrase = uxWifiSensor.uxSecurityKey.Password;
                    WifiCred2.SSID = uxWifiSensor.SSID2.Text;
                    WifiCred2.PassPhrase = uxWifiSensor.uxSecurityKey2.Password;
                    WifiCred3.SSID = uxWifiSensor.SSID3.Text;
                    WifiCred3.PassPhrase = uxWifiSensor.uxSecurityKey3.Password;

                    // Each credential is saved on its own before the gateway. These writes stay
                    // saved even if a later step throws.
                    WifiCred1.Save();
                    WifiCred2.Save();
                    WifiCred3.Save();
                    wifi.Save();

                }
                // Recovery is clamped to 0 to 10, and the clamped text is written back to the box,
                // so an entry of 15 is saved and shown as 10.
                if (Extensions.ToInt(uxRecoveryGrid.uxLinkModeTransmission.Text) > 10) uxRecoveryGrid.uxLinkModeTransmission.Text = "10";
                if (Extensions.ToInt(uxRecoveryGrid.uxLinkModeTransmission.Text) < 0) uxRecoveryGrid.uxLinkModeTransmission.Text = "0";

                Sensor.Recovery = Extensions.ToInt(uxRecoveryGrid.uxLinkModeTransmission.Text);

                NameValueCollection ExtraSettings = null;
                // Receives the sensor and the collected values; it runs before Sensor.Save so that
                // whatever it sets on the sensor is saved with the rest.
                BelvadorApplicationBase.SetProfileSettings(Sensor, appBaseProperties, ref ExtraSettings);

                // Twice the report interval plus 10: a 600 interval gives 1210.
                Sensor.MinimumCommunicationFrequency = (int)(Sensor.ReportInterval * 2d) + 10;
                Sensor.Save();

                // The desktop's copy is refreshed from storage before FindSensor is used, so the
                // details view shows the saved values.
                DesktopInstance.UpdateSensorFromDatabase(Sensor.SensorID);

                MessageBox.Show("Success");

                DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(Sensor.SensorID)));
            }
            catch (Exception ex)
            {
                MessageBox.Show("ERROR: Edit Not successful!");

                Desktop.Log("AdvancedEdit55" + ex.Message);
            }
        }

        private void uxDefault_Click(object sender, RoutedEventArgs e)
        {
            // Resets the sensor with the false option, saves it, then refreshes and navigates as
            // Save does.
            Sensor.SetDefaults(false);

            Sensor.Save();

            DesktopInstance.UpdateSensorFromDatabase(Sensor.SensorID);

            DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(Sensor.SensorID)));
        }
    }
}
