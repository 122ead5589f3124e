/*
 * Loads one sensor, and the gateway record tied to it, into a set of child editor panels, and
 * writes the edited values back on Save. The sensor lives in the DataContext, so the host must set
 * it before the Loaded event fires. Page_Load reloads it by ID, fills the Wi-Fi panel only for
 * Wi-Fi sensors that have a typed gateway, and locks the inputs when the sensor cannot be updated.
 * Save clamps the numeric inputs and packs the profile values into a keyed table for
 * SetProfileSettings. It then saves the gateway, its credentials and the sensor, refreshes the
 * desktop's copy and opens the details view.
 */
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using EllaTix;

namespace ZalleDex.Views.Sensor.FenneTro._76
{
    public partial class AdvancedEdit76 : UserControl, ISensor, IDesktopInstance
    {
        private Desktop _DesktopInstance = null;
        /// <summary>
        /// Both click handlers use this for the refresh and the navigation, so the host must assign
        /// it before either button is pressed.
        /// </summary>
        public Desktop DesktopInstance { get { return _DesktopInstance; } set { _DesktopInstance = value; } }

        public AdvancedEdit76()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Backed by DataContext so that the XAML bindings and the code share one object; the
        /// as-cast yields null when the DataContext holds anything else.
        /// </summary>
        public Belvador.Sensor Sensor
        {
            get { return this.DataContext as Belvador.Sensor; }
            set { this.DataContext = value; }
        }

        private void Page_Load(object sender, RoutedEventArgs e)
        {
            // Replaces the sensor the host supplied with a fresh copy from the database, keyed by
            // that sensor's ID.
            Sensor = Belvador.Sensor.Load(Sensor.SensorID);

            Belvador.Gateway gate = Belvador.Gateway.LoadBySensorID(Sensor.SensorID);
            // Save tests this same condition, so the Wi-Fi fields are read back only when they
            // were filled and shown here.
            if (Sensor.IsWiFiSensor && gate != null && gate.GatewayType != null)
            {
                uxWifiSensor.Visibility = Visibility.Visible;

                // Any positive LED time counts as on; Save writes back only 1 or 0.
                if (gate.LedActiveTime > 0)
                    uxWifiSensor.uxFlashLED.IsChecked = true;
                else
                    uxWifiSensor.uxFlashLED.IsChecked = false;

                uxWifiSensor.uxServerhostAddressTxtBox.Text = gate.ServerHostAddress;
                uxWifiSensor.uxPortText.Text = gate.Port.ToString();

                //Static ip
                uxWifiSensor.staticIpAddressTextBox.Text = gate.GatewayIP;

                if (uxWifiSensor.staticIpAddressTextBox.Text.Equals("") || uxWifiSensor.staticIpAddressTextBox.Text == null)
                    uxWifiSensor.uxToggleStatic.IsChecked = false;
                else
                    uxWifiSensor.staticIpAddressTextBox.Visibility = Visibility.Visible;

                uxWifiSensor.uxGatewaySubnet.Text = gate.GatewaySubnet;
                uxWifiSensor.uxDefaultRouterIP.Text = gate.DefaultRouterIP;
                uxWifiSensor.uxGatewayDNS.Text = gate.GatewayDNS;

                //auth 1
                uxWifiSensor.SSID1.Text = gate.WifiCredential(1).SSID;
                uxWifiSensor.uxSecurityKey.Password = gate.WifiCredential(1).PassPhrase;

                //auth 2
                uxWifiSensor.SSID2.Text = gate.WifiCredential(2).SSID;
                uxWifiSensor.uxSecurityKey2.Password = gate.WifiCredential(2).PassPhrase;

                //auth 3
                uxWifiSensor.SSID3.Text = gate.WifiCredential(3).SSID;
                uxWifiSensor.uxSecurityKey3.Password = gate.WifiCredential(3).PassPhrase;
            }
            else
                uxWifiSensor.Visibility = Visibility.Collapsed;


            // Read-only mode disables the whole calibration panel, but only the individual inputs
            // of the other panels; the Wi-Fi inputs are locked even when that panel is collapsed.
            if (!Sensor.CanUpdate)
            {
                uxCalValGrid1.IsEnabled = false;

                uxHysteresisGrid.uxAwareStateBuffer.IsReadOnly = true;
                uxHysteresisGrid.uxAwareStateBufferSlider.IsEnabled = false;

                uxRecoveryGrid.uxLinkModeTransmission.IsReadOnly = true;
                uxRecoveryGrid.uxLinkModeTransmissionSlider.IsEnabled = false;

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

                uxReportIntervalGrid.uxReportInterval.IsReadOnly = true;
                uxReportIntervalGrid.uxReportIntervalSlider.IsEnabled = false;
            }
        }

        private void uxDefault_Click(object sender, RoutedEventArgs e)
        {
            // Restores the defaults and saves them at once, with no confirmation, and discards
            // whatever is in the form.
            Sensor.SetDefaults(false);
            Sensor.Save();
            DesktopInstance.UpdateSensorFromDatabase(Sensor.SensorID);
            DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(Sensor.SensorID)));
        }

        private void uxSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Every profile key gets an empty entry first, so the indexer assignments below
                // overwrite one value per key.
                NameValueCollection maskingTable = new NameValueCollection();
                maskingTable.Add("Cal1", "");
                maskingTable.Add("Cal2", "");
                maskingTable.Add("Cal3", "");
                maskingTable.Add("Cal4", "");
                maskingTable.Add("Relay1Name", "");

                Sensor.SensorName = this.uxSensorNameGrid.uxSensorName.Text;

                // Clamps the interval to the range .017 to 720 and writes the clamped text back
                // into the box, so the user sees it; for example, 0 becomes .017 and 1000 becomes
                // 720.
                if (EllaTix.Extensions.ToDouble(this.uxReportIntervalGrid.uxReportInterval.Text) < 0.017)
                    uxReportIntervalGrid.uxReportInterval.Text = ".017";

                if (EllaTix.Extensions.ToDouble(this.uxReportIntervalGrid.uxReportInterval.Text) > 720)
                    uxReportIntervalGrid.uxReportInterval.Text = "720";

                Sensor.ReportInterval = EllaTix.Extensions.ToDouble(this.uxReportIntervalGrid.uxReportInterval.Text);
                Sensor.SetTimeOfDayActive(new TimeSpan(0), new TimeSpan(0));

                if (uxCalValGrid1.CalVal1Chk.IsChecked)
                    maskingTable["Cal1"] = "1";
                else
                    maskingTable["Cal1"] = "0";

                maskingTable["Relay1Name"] = uxRelayNameGrid.uxRelay1Name.Text;
                // Fixed at 1 on every save, whatever was stored before.
                Sensor.MaximumNetworkHops = 1;

                // An empty buffer box falls back to 60; otherwise the value is clamped to 0
                // through 65535 and written back into the box.
                if (!string.IsNullOrWhiteSpace(this.uxHysteresisGrid.uxAwareStateBuffer.Text))
                {
                    if (EllaTix.Extensions.ToLong(this.uxHysteresisGrid.uxAwareStateBuffer.Text) < 0)
                        uxHysteresisGrid.uxAwareStateBuffer.Text = "0";

                    if (EllaTix.Extensions.ToLong(this.uxHysteresisGrid.uxAwareStateBuffer.Text) > 65535)
                        uxHysteresisGrid.uxAwareStateBuffer.Text = "65535";

                    maskingTable["Cal2"] = uxHysteresisGrid.uxAwareStateBuffer.Text;
                }
                else
                    maskingTable["Cal2"] = "60";

                // The report interval and the buffer are both in minutes, and a buffer longer than
                // the interval is capped at it: with an interval of 0.5 and a buffer of 60,
                // 0.5 < 60, so Cal2 becomes "0.5".
                if (Sensor.ReportInterval < maskingTable["Cal2"].ToDouble())
                    maskingTable["Cal2"] = Sensor.ReportInterval.ToString();

                maskingTable["Cal3"] = uxHysteresisGrid.CalVal3Chk.IsChecked ? "1" : "0";
                maskingTable["Cal4"] = uxHysteresisGrid.CalVal4cmbx.SelectedValue.ToString();

                // This unclamped value is replaced further down, after clamping, before the sensor
                // is saved.
                Sensor.Recovery = uxRecoveryGrid.uxLinkModeTransmission.Text.ToInt();


                //Wifi stuff
                Belvador.Gateway gate = Belvador.Gateway.LoadBySensorID(Sensor.SensorID);

                // The gateway is loaded again here rather than reused from Page_Load, so the edits
                // go onto the current database record.
                if (Sensor.IsWiFiSensor && gate != null && gate.GatewayType != null)
                {
                    gate.LedActiveTime = uxWifiSensor.uxFlashLED.IsChecked ? 1 : 0;
                    gate.ServerHostAddress = uxWifiSensor.uxServerhostAddressTxtBox.Text;
                    gate.Port = uxWifiSensor.uxPortText.Text.ToInt();
                    gate.GatewayIP = uxWifiSensor.staticIpAddressTextBox.Text;
                    gate.GatewaySubnet = uxWifiSensor.uxGatewaySubnet.Text;
                    gate.DefaultRouterIP = uxWifiSensor.uxDefaultRouterIP.Text;
                    gate.GatewayDNS = uxWifiSensor.uxGatewayDNS.Text;
                    Belvador.GatewayWIFICredential credential = gate.WifiCredential(1);
                    Belvador.GatewayWIFICredential credential2 = gate.WifiCredential(2);
                    Belvador.GatewayWIFICredential credential3 = gate.WifiCredential(3);
                    credential.SSID = uxWifiSensor.SSID1.Text;
                    credential.PassPhrase = uxWifiSensor.uxSecurityKey.Password;
                    credential2.SSID = uxWifiSensor.SSID2.Text;
                    credential2.PassPhrase = uxWifiSensor.uxSecurityKey2.Password;
                    credential3.SSID = uxWifiSensor.SSID3.Text;
                    credential3.PassPhrase = uxWifiSensor.uxSecurityKey3.Password;
                    // Each of the three credential slots is saved before the gateway itself,
                    // whether or not its fields were changed.
                    credential.Save();
                    credential2.Save();
                    credential3.Save();
                    gate.Save();
                }

                NameValueCollection resultValue = new NameValueCollection();
                // Sends the packed Cal1 to Cal4 and Relay1Name values into the sensor's profile
                // before the sensor is saved.
                Belvador.BelvadorApplicationBase.SetProfileSettings(Sensor, maskingTable, ref resultValue);

                // Clamps Recovery to 0 through 25 and writes the result back into the box; for
                // example, 30 becomes 25.
                if (uxRecoveryGrid.uxLinkModeTransmission.Text.ToInt() > 25)
                    uxRecoveryGrid.uxLinkModeTransmission.Text = "25";

                if (uxRecoveryGrid.uxLinkModeTransmission.Text.ToInt() < 0)
                    uxRecoveryGrid.uxLinkModeTransmission.Text = "0";

                Sensor.Recovery = uxRecoveryGrid.uxLinkModeTransmission.Text.ToInt();
                // Derived from the clamped interval: 10 gives (int)20 + 10 = 30, and .017 gives
                // (int)0.034 + 10 = 10.
                Sensor.MinimumCommunicationFrequency = (int)(Sensor.ReportInterval * 2) + 10;
                Sensor.Save();
                // The desktop copy is refreshed first, so FindSensor hands the details view the
                // sensor as it was just saved.
                DesktopInstance.UpdateSensorFromDatabase(Sensor.SensorID);
                MessageBox.Show("Success");
                DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(Sensor.SensorID)));
            }

            catch (Exception x)
            {

                // Any exception in the save steps ends up here; gateway or credential saves that
                // finished before the failure are not rolled back.
                MessageBox.Show("ERROR: Edit Was not successful!");
                Desktop.Log("AdvancedEdit12: " + x.Message);
            }
        }



    }
}
