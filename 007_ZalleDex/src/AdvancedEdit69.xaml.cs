/*
 * Loads the sensor and, for Wi-Fi sensors with a typed gateway, that gateway's connection settings
 * into the child editors. It locks the editors when the sensor can't be updated. On Save it reads
 * the editors back, clamps the numeric fields, and writes the Wi-Fi credentials, the gateway and
 * the sensor to the store. The page and its children share one Sensor through DataContext, so
 * Page_Load reloads it by ID before the children display values. The caller must assign
 * DesktopInstance before Save, which uses it to refresh the cached sensor and open the details
 * view.
 */
using System;
using System.CodeDom.Compiler;
using System.Windows;

using Belvador;

using EllaTix;

namespace ZalleDex
{
    public partial class AdvancedEdit69 : ISensor, IDesktopInstance
    {
        private Desktop _desktopInstance;
        public Desktop DesktopInstance
        {
            get => _desktopInstance;
            set => _desktopInstance = value;
        }

        public AdvancedEdit69()
        {
#pragma warning disable BFA1001
            InitializeComponent();
#pragma warning restore BFA1001
        }

        public static readonly DependencyProperty SensorProperty = DependencyProperty.Register("Sensor", typeof(Sensor), typeof(AdvancedEdit69), new UIPropertyMetadata(null));
        /// <summary>
        /// Reads and writes the DataContext rather than SensorProperty. Assigning a sensor here
        /// also hands it to every child control that inherits this DataContext. The getter yields
        /// null if the context holds anything other than a Sensor.
        /// </summary>
        public Sensor Sensor { get => this.DataContext as Sensor; set => this.DataContext = value; }

        private void Page_Load(object sender, RoutedEventArgs e)
        {
            // Replaces the passed-in object with a fresh copy loaded by the same ID, so the
            // editors show stored values. A Sensor must already be set, or this line throws.
            Sensor  = Sensor.Load(Sensor.SensorID);
            Gateway g = Gateway.LoadBySensorID(Sensor.SensorID);
            // Wi-Fi settings are shown only when the sensor is Wi-Fi and its gateway loads with a
            // type. Save repeats the same test, so settings that stay hidden are never written
            // back.
            if (Sensor.IsWiFiSensor && g != null && g.GatewayType != null)
            {
                uxRecoveryGrid.Visibility = Visibility.Visible;
                uxWiFiSensor.Visibility = Visibility.Visible;
                // Any positive LED active time shows as on. Save writes the toggle back as 1 or 0,
                // so a stored value of 5 becomes 1 after saving.
                if (g.LedActiveTime > 0)
                {
                    uxWiFiSensor.uxFlashLED.IsChecked = true;
                }
                else
                {
                    uxWiFiSensor.uxFlashLED.IsChecked = false;
                }
                uxWiFiSensor.uxServerhostAddressTxtBox.Text = g.ServerHostAddress;
                uxWiFiSensor.uxPortText.Text = g.Port.ToString();


                uxWiFiSensor.staticIpAddressTextBox.Text = g.GatewayIP;
                // With no static IP the static toggle is switched off; with one, the address box
                // is made visible.
                if (uxWiFiSensor.staticIpAddressTextBox.Text.Equals("") || uxWiFiSensor.staticIpAddressTextBox.Text == null)
                    uxWiFiSensor.uxToggleStatic.IsChecked = false;
                else
                    uxWiFiSensor.staticIpAddressTextBox.Visibility = Visibility.Visible;


                uxWiFiSensor.uxGatewaySubnet.Text = g.GatewaySubnet;
                uxWiFiSensor.uxDefaultRouterIP.Text = g.DefaultRouterIP;
                uxWiFiSensor.uxGatewayDNS.Text = g.GatewayDNS;

                // Credential slots 1 to 3 map to the three SSID and passphrase pairs, and Save
                // writes them back through the same slot numbers.
                uxWiFiSensor.SSID1.Text = g.WifiCredential(1).SSID;
                uxWiFiSensor.uxSecurityKey.Password = g.WifiCredential(1).PassPhrase;

                uxWiFiSensor.SSID2.Text = g.WifiCredential(2).SSID;
                uxWiFiSensor.uxSecurityKey2.Password = g.WifiCredential(2).PassPhrase;

                uxWiFiSensor.SSID3.Text = g.WifiCredential(3).SSID;
                uxWiFiSensor.uxSecurityKey3.Password = g.WifiCredential(3).PassPhrase;
            }
            else
            {
                uxRecoveryGrid.Visibility = Visibility.Collapsed;
                uxWiFiSensor.Visibility = Visibility.Collapsed;
            }

            // Without update rights, each editor is made read-only or disabled one by one. Any
            // editor not listed here stays editable.
            if (!Sensor.CanUpdate)
            {
                uxActiveStateIntervalGrid.uxActiveStateInterval.IsReadOnly = true;
                uxActiveStateIntervalGrid.uxActiveStateIntervalSlider.IsEnabled = false;

                uxIsSensorActiveGrid.uxIsActive.IsEnabled = false;

                uxCalval.uxCalVal1cmbobx.IsEnabled = false;

                uxCalval.uxCalVal2txtbx.IsReadOnly = true;
                uxCalval.uxCalval3ChkBx.IsEnabled = false;
                uxCalval.uxCalval4ChkBx.IsEnabled = false;

                uxCalval.uxcalVal4txtbx.IsReadOnly = true;

                uxMinMaxThresholdGrid.uxMaxtxtbx.IsReadOnly = true;
                uxMinMaxThresholdGrid.uxMaxThresholdSlide.IsEnabled = false;

                uxMinMaxThresholdGrid.uxMintxtbx.IsReadOnly = true;
                uxMinMaxThresholdGrid.uxMinThresholdSlide.IsEnabled = false;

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

        /// <summary>
        /// Copies every editor into the shared Sensor, saves the Wi-Fi credentials and gateway when
        /// they were shown, then saves the sensor, refreshes the desktop copy and opens the details
        /// view. Any exception shows a failure box and logs only its message. Saves that already
        /// ran before the exception are not undone here.
        /// </summary>
        private void uxSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // An empty minimum falls back to the application default; any other value is
                // clamped into 0..4294967294.
                if (string.IsNullOrEmpty(uxMinMaxThresholdGrid.uxMintxtbx.Text))
                    Sensor.MinimumThreshold = BelvadorApplicationBase.DefaultMinimumThreshold;
                else
                {
                    if (uxMinMaxThresholdGrid.uxMintxtbx.Text.ToLong() < 0)
                        Sensor.MinimumThreshold = 0;
                    else if (uxMinMaxThresholdGrid.uxMintxtbx.Text.ToLong() > 4294967294)
                        Sensor.MinimumThreshold = 4294967294;
                    else
                        Sensor.MinimumThreshold = uxMinMaxThresholdGrid.uxMintxtbx.Text.ToLong();
                }
                if (string.IsNullOrEmpty(uxMinMaxThresholdGrid.uxMaxtxtbx.Text))
                    Sensor.MaximumThreshold = BelvadorApplicationBase.DefaultMaximumThreshold;
                else
                {
                    // The maximum is clamped into the same range, then raised to the entered
                    // minimum when it is smaller. For example, min 50 and max 20 saves a maximum
                    // of 50.
                    if (uxMinMaxThresholdGrid.uxMaxtxtbx.Text.ToLong() < 0)
                        Sensor.MaximumThreshold = 0;
                    else if (uxMinMaxThresholdGrid.uxMaxtxtbx.Text.ToLong() > 4294967294)
                        Sensor.MaximumThreshold = 4294967294;
                    else if (uxMinMaxThresholdGrid.uxMintxtbx.Text.ToLong() > uxMinMaxThresholdGrid.uxMaxtxtbx.Text.ToLong())//min can't be bigger than max.
                        Sensor.MaximumThreshold = uxMinMaxThresholdGrid.uxMintxtbx.Text.ToLong();
                    else
                        Sensor.MaximumThreshold = uxMinMaxThresholdGrid.uxMaxtxtbx.Text.ToLong();
                }

                // The combo text picks the edge: "Negative Edge" stores 1 and anything else stores
                // 0. This matches the index mapping in _CalVal1Through4's Page_Load.
                Sensor.Calibration1 = (uxCalval.uxCalVal1cmbobx.SelectedValue.ToString() == "Negative Edge") ? 1 : 0;


                // Debounce is clamped into 1..30, the same range the field's LostFocus check
                // enforces: 45 saves as 30 and 0 saves as 1.
                if (uxCalval.uxCalVal2txtbx.Text.ToLong() < 1)
                    Sensor.Calibration2 = 1;
                else if (uxCalval.uxCalVal2txtbx.Text.ToLong() > 30)
                    Sensor.Calibration2 = 30;
                else
                    Sensor.Calibration2 = uxCalval.uxCalVal2txtbx.Text.ToLong();


                // Both toggles store 1 or 0. On load, 0 and Int64.MaxValue both read as off.
                Sensor.Calibration3 = uxCalval.uxCalval3ChkBx.IsChecked ? 1 : 0;
                Sensor.Calibration4 = uxCalval.uxCalval4ChkBx.IsChecked ? 1 : 0;

                // Label and scale are written only when both boxes hold non-blank text. Leaving
                // either one blank keeps the stored pair unchanged.
                if (!string.IsNullOrWhiteSpace(uxLowHighLabel.uxLabeltxtbx.Text) && !string.IsNullOrWhiteSpace(uxLowHighLabel.uxPulsetxtbx.Text))
                {
                    DualPulseCounter.SetLabel(Sensor.SensorID, uxLowHighLabel.uxLabeltxtbx.Text);
                    DualPulseCounter.SetTransform(Sensor.SensorID, uxLowHighLabel.uxPulsetxtbx.Text.ToDouble());
                }


                String sensorNameValue = uxSensorNameGrid.uxSensorName.Text;
                Sensor.SensorName = sensorNameValue;

                // The time-of-day window from the start and end time editors, in UTC.
                TimeSpan offset = DateTime.Now.Subtract(DateTime.UtcNow);
                Sensor.SetTimeOfDayActive(uxStartEndTimeGrid.uxStartTime.Time.Subtract(offset), uxStartEndTimeGrid.uxEndTime.Time.Subtract(offset));

                Sensor.ReportInterval = uxReportIntervalGrid.uxReportInterval.Text.ToDouble();

                Sensor.ActiveStateInterval = uxActiveStateIntervalGrid.uxActiveStateInterval.Text.ToDouble();

                Sensor.ReportInterval = uxReportIntervalGrid.uxReportInterval.Text.ToDouble();
                Sensor.ActiveStateInterval = uxActiveStateIntervalGrid.uxActiveStateInterval.Text.ToDouble();

                // Every save sets the hop limit to 1.
                Sensor.MaximumNetworkHops = 1;


                // The gateway is loaded again rather than reused from Page_Load, so the test below
                // sees its current stored state.
                Gateway myG = Gateway.LoadBySensorID(Sensor.SensorID);
                GatewayWIFICredential wc;
                GatewayWIFICredential wc2;
                GatewayWIFICredential wc3;


                if (Sensor.IsWiFiSensor && myG != null && myG.GatewayType != null)
                {
                    myG.LedActiveTime = uxWiFiSensor.uxFlashLED.IsChecked == true ? 1 : 0;
                    myG.ServerHostAddress = uxWiFiSensor.uxServerhostAddressTxtBox.Text;
                    myG.Port = uxWiFiSensor.uxPortText.Text.ToInt();
                    myG.GatewayIP = uxWiFiSensor.staticIpAddressTextBox.Text;
                    myG.GatewaySubnet = uxWiFiSensor.uxGatewaySubnet.Text;
                    myG.DefaultRouterIP = uxWiFiSensor.uxDefaultRouterIP.Text;
                    myG.GatewayDNS = uxWiFiSensor.uxGatewayDNS.Text;

                    wc = myG.WifiCredential(1);
                    wc2 = myG.WifiCredential(2);
                    wc3 = myG.WifiCredential(3);

                    wc.SSID = uxWiFiSensor.SSID1.Text;
                    wc.PassPhrase = uxWiFiSensor.uxSecurityKey.Password;

                    wc2.SSID = uxWiFiSensor.SSID2.Text;
                    wc2.PassPhrase = uxWiFiSensor.uxSecurityKey2.Password;

                    wc3.SSID = uxWiFiSensor.SSID3.Text;
                    wc3.PassPhrase = uxWiFiSensor.uxSecurityKey3.Password;

                    // Credentials are saved before the gateway that owns them, and both before the
                    // sensor. An exception in any of these saves stops the later ones.
                    wc.Save();
                    wc2.Save();
                    wc3.Save();
                    myG.Save();

                }

                Sensor.Save();

                // Refreshes the desktop's cached sensor from the store, so FindSensor below hands
                // the saved values to the details view.
                DesktopInstance.UpdateSensorFromDatabase(Sensor.SensorID);

                MessageBox.Show("Success");
                DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(Sensor.SensorID)));
            }
            catch (Exception ex)
            {
                MessageBox.Show("Update Failed.");
                Desktop.Log(ex.Message);
            }
        }
    }
}
