/*
 * Edits the advanced settings of one sensor, using the Sensor held in the DataContext and the
 * Desktop supplied through DesktopInstance. On load, every input is locked when the sensor cannot
 * be updated. Save clamps form values in place, gathers interval, measurement and threshold values
 * into a name-value collection for SetProfileSettings, and sets other sensor fields directly. For
 * Wi-Fi sensors it also writes network settings and three credential slots to the sensor's
 * gateway. Both Save and Default end by saving the sensor, reloading it from the database and
 * showing a SensorDetails view of the reloaded sensor.
 */
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using Belvador;
using Token;
using EllaTix;


namespace ZalleDex
{
	/// <summary>
	/// Interaction logic for AdvancedEdit26.xaml
	/// </summary>
	public partial class AdvancedEdit26 : UserControl, ISensor, IDesktopInstance
	{
        /// <summary>
        /// Both button handlers call through this Desktop, so it has to be assigned before either
        /// button is clicked.
        /// </summary>
        Desktop _DesktopInstance;
        public Desktop DesktopInstance
        {
            get { return _DesktopInstance; }
            set { _DesktopInstance = value; }
        }
        
        public AdvancedEdit26()
		{
			this.InitializeComponent();
		}

        public static readonly DependencyProperty SensorProperty = DependencyProperty.Register("Sensor", typeof(Sensor), typeof(AdvancedEdit26), new UIPropertyMetadata(null));
        /// <summary>
        /// Reads and writes the DataContext, so the child grids bound in XAML see the same sensor
        /// object; returns null when the DataContext is not a Sensor.
        /// </summary>
        public Sensor Sensor
        {
            get { return this.DataContext as Sensor; }
            set { this.DataContext = value; }
        }

        /// <summary>
        /// Restores defaults on the sensor itself without reading any form field, then follows the
        /// same save, reload and navigate sequence as Save.
        /// </summary>
        private void uxDefault_Click(object sender, RoutedEventArgs e)
        {
            Sensor.SetDefaults(false);
            Sensor.Save();
            DesktopInstance.UpdateSensorFromDatabase(Sensor.SensorID);
            DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(Sensor.SensorID)));
        }

        /// <summary>
        /// Locks inputs when the sensor cannot be updated, then fills the Wi-Fi fields from the
        /// sensor's gateway, as Save writes them back. The sync offset grid is disabled as a whole
        /// rather than control by control.
        /// </summary>
        private void Page_Load(object sender, RoutedEventArgs e)
        {
            if (!Sensor.CanUpdate)
            {
                this.uxReportIntervalGrid.uxReportInterval.IsReadOnly = true;
                this.uxReportIntervalGrid.uxReportIntervalSlider.IsEnabled = false;
                this.uxActiveStateIntervalGrid.uxActiveStateInterval.IsReadOnly = true;
                this.uxActiveStateIntervalGrid.uxActiveStateIntervalSlider.IsEnabled = false;
                this.uxMeasurementsPerTransmissionGrid.uxMesurementsPerTransmission.IsReadOnly = true;
                this.uxMeasurementsPerTransmissionGrid.uxMesurementsPerTransmissionSlider.IsEnabled = false;
                this.uxStartEndTimeGrid.uxSensorOn.IsEnabled = false;
                this.uxMinMaxHystGrid.uxHysteresis.IsReadOnly = true;
                this.uxMinMaxHystGrid.uxMaxThreshold.IsReadOnly = true;
                this.uxMinMaxHystGrid.uxMinThreshold.IsReadOnly = true;
                this.uxSyncOffSetGrid.IsEnabled = false;
                this.uxRecoveryGrid.uxLinkModeTransmission.IsReadOnly = true;
                this.uxRecoveryGrid.uxLinkModeTransmissionSlider.IsEnabled = false;

                this.uxWifiSensor.uxDefaultRouterIP.IsReadOnly = true;
                this.uxWifiSensor.uxFlashLED.IsEnabled = false;
                this.uxWifiSensor.uxGatewayDNS.IsReadOnly = true;
                this.uxWifiSensor.uxGatewaySubnet.IsReadOnly = true;
                this.uxWifiSensor.uxPortText.IsReadOnly = true;
                this.uxWifiSensor.uxSecurityKey.IsEnabled = false;
                this.uxWifiSensor.uxSecurityKey2.IsEnabled = false;
                this.uxWifiSensor.uxSecurityKey3.IsEnabled = false;
                this.uxWifiSensor.uxSecurityTypeComboBox.IsReadOnly = true;
                this.uxWifiSensor.uxSecurityTypeComboBox2.IsReadOnly = true;
                this.uxWifiSensor.uxSecurityTypeComboBox3.IsReadOnly = true;
                this.uxWifiSensor.uxServerhostAddressTxtBox.IsReadOnly = true;
                this.uxWifiSensor.uxToggleStatic.IsEnabled = false;
                this.uxWifiSensor.staticIpAddressTextBox.IsReadOnly = true;
                this.uxWifiSensor.SSID1.IsReadOnly = true;
                this.uxWifiSensor.SSID2.IsReadOnly = true;
                this.uxWifiSensor.SSID3.IsReadOnly = true;
            }

            Gateway gat = Gateway.LoadBySensorID(Sensor.SensorID);
            if (Sensor.IsWiFiSensor && gat != null && gat.GatewayType != null)
            {
                this.uxWifiSensor.uxFlashLED.IsChecked = gat.LedActiveTime != 0;
                this.uxWifiSensor.uxServerhostAddressTxtBox.Text = gat.ServerHostAddress;
                this.uxWifiSensor.uxPortText.Text = gat.Port.ToString();
                this.uxWifiSensor.staticIpAddressTextBox.Text = gat.GatewayIP;
                this.uxWifiSensor.uxGatewaySubnet.Text = gat.GatewaySubnet;
                this.uxWifiSensor.uxDefaultRouterIP.Text = gat.DefaultRouterIP;
                this.uxWifiSensor.uxGatewayDNS.Text = gat.GatewayDNS;
            }
        }

        private void uxSave_Click(object sender, RoutedEventArgs e)
        {
            NameValueCollection col = new NameValueCollection();

            // The indexer assignments below replace these empty values; calling Add again on an
            // existing key would join the values with a comma instead.
            col.Add("ReportInterval", "");
            col.Add("ActiveStateInterval", "");
            col.Add("MeasurementsPerTransmission", "");
            col.Add("Hysteresis_Manual", "");
            col.Add("MinimumThreshold_Manual", "");
            col.Add("MaximumThreshold_Manual", "");

            // Assigned before the heartbeat prompt, so a Cancel there leaves the new name on the
            // in-memory sensor without saving it.
            Sensor.SensorName = this.uxSensorNameGrid.uxSensorName.Text;

            // Both intervals are clamped to the range 0.017 to 720 by rewriting the text boxes, so
            // the user sees the corrected value; for example 1000 becomes 720.
            if (this.uxReportIntervalGrid.uxReportInterval.Text.ToDouble() < 0.017)
                this.uxReportIntervalGrid.uxReportInterval.Text = ".017";

            if (this.uxReportIntervalGrid.uxReportInterval.Text.ToDouble() > 720)
                this.uxReportIntervalGrid.uxReportInterval.Text = "720";

            if (this.uxActiveStateIntervalGrid.uxActiveStateInterval.Text.ToDouble() < 0.017)
                this.uxActiveStateIntervalGrid.uxActiveStateInterval.Text = ".017";

            if (this.uxActiveStateIntervalGrid.uxActiveStateInterval.Text.ToDouble() > 720)
                this.uxActiveStateIntervalGrid.uxActiveStateInterval.Text = "720";

            // Any report interval under 60 asks for confirmation; Cancel returns before anything
            // is saved, although the clamped text stays in the boxes.
            if (this.uxReportIntervalGrid.uxReportInterval.Text.ToDouble() < 60)
                if (System.Windows.MessageBox.Show("Heartbeats of less than one hour may severly impact battery life. \r\nPress OK to acknowledge.", "Heartbeat Confirmation", MessageBoxButton.OKCancel) == MessageBoxResult.Cancel) return;

            col["ReportInterval"] = this.uxReportIntervalGrid.uxReportInterval.Text;
            // The active state interval is capped at the entered report interval; for example,
            // with a ReportInterval of 10 and an entry of 30, the box is set to 10.
            if (this.uxReportIntervalGrid.uxReportInterval.Text.ToDouble() < this.uxActiveStateIntervalGrid.uxActiveStateInterval.Text.ToDouble())
                this.uxActiveStateIntervalGrid.uxActiveStateInterval.Text = this.uxReportIntervalGrid.uxReportInterval.Text;
            col["ActiveStateInterval"] = this.uxActiveStateIntervalGrid.uxActiveStateInterval.Text;
            // Local offset from UTC; subtracting it turns the local start and end times into UTC.
            // At UTC-5 the offset is -5 hours, so a local 08:00 start is stored as 13:00.
            TimeSpan tsOffset = DateTime.Now.Subtract(DateTime.UtcNow);
            Sensor.SetTimeOfDayActive(this.uxStartEndTimeGrid.uxStartTime.Time.Subtract(tsOffset), this.uxStartEndTimeGrid.uxEndTime.Time.Subtract(tsOffset));

            col["MeasurementsPerTransmission"] = this.uxMeasurementsPerTransmissionGrid.uxMesurementsPerTransmission.Text;
            col["Hysteresis_Manual"] = this.uxMinMaxHystGrid.uxHysteresis.Text;

            // Application 26 allows thresholds 0 to 8, others 0 to 24. An out-of-range minimum
            // falls back to 0 and an out-of-range maximum to the top of the range.
            if (Sensor.BelvadorApplicationID == 26)
            {
                if (this.uxMinMaxHystGrid.uxMinThreshold.Text.ToInt() >= 0 && this.uxMinMaxHystGrid.uxMinThreshold.Text.ToInt() <= 8)
                    col["MinimumThreshold_Manual"] = this.uxMinMaxHystGrid.uxMinThreshold.Text;
                else
                    col["MinimumThreshold_Manual"] = "0";

                if (this.uxMinMaxHystGrid.uxMaxThreshold.Text.ToInt() >= 0 && this.uxMinMaxHystGrid.uxMaxThreshold.Text.ToInt() <= 8)
                    col["MaximumThreshold_Manual"] = this.uxMinMaxHystGrid.uxMaxThreshold.Text;
                else
                    col["MaximumThreshold_Manual"] = "8";

                // A minimum above the maximum raises the maximum to match; a minimum of 6 with a
                // maximum of 3 stores 6 for both.
                if (col["MinimumThreshold_Manual"].ToLong() > col["MaximumThreshold_Manual"].ToLong())
                    col["MaximumThreshold_Manual"] = col["MinimumThreshold_Manual"];
            }
            else
            {
                if (this.uxMinMaxHystGrid.uxMinThreshold.Text.ToInt() >= 0 && this.uxMinMaxHystGrid.uxMinThreshold.Text.ToInt() <= 24)
                    col["MinimumThreshold_Manual"] = this.uxMinMaxHystGrid.uxMinThreshold.Text;
                else
                    col["MinimumThreshold_Manual"] = "0";

                if (this.uxMinMaxHystGrid.uxMaxThreshold.Text.ToInt() >= 0 && this.uxMinMaxHystGrid.uxMaxThreshold.Text.ToInt() <= 24)
                    col["MaximumThreshold_Manual"] = this.uxMinMaxHystGrid.uxMaxThreshold.Text;
                else
                    col["MaximumThreshold_Manual"] = "24";

                if (col["MinimumThreshold_Manual"].ToLong() > col["MaximumThreshold_Manual"].ToLong())
                    col["MaximumThreshold_Manual"] = col["MinimumThreshold_Manual"];

            }

            // Always set to 1 on every save, whatever it was before.
            Sensor.MaximumNetworkHops = 1;

            // The offset is 5 when the sync toggle is on and 0 otherwise; no other value can be
            // chosen here.
            if( this.uxSyncOffSetGrid.uxtogsync.IsChecked )
            {
                Sensor.TransmitOffset = 5;
            }
            else
            {
                Sensor.TransmitOffset = 0;
            }
             
            // The Wi-Fi block runs only when the sensor is a Wi-Fi sensor and a gateway with a
            // type was loaded for it; otherwise the gateway is left untouched.
            Gateway gat = Gateway.LoadBySensorID(Sensor.SensorID);
            // Just to safeguard that we are not adding Wifi specific configs to a gateway
            if (Sensor.IsWiFiSensor && gat != null && gat.GatewayType != null)
            {
                gat.LedActiveTime = (uxWifiSensor.uxFlashLED.IsChecked) ? 1 : 0;
                gat.ServerHostAddress = uxWifiSensor.uxServerhostAddressTxtBox.Text;
                // The port text goes through ToInt, so whatever that conversion yields for
                // non-numeric text is what gets stored.
                gat.Port = uxWifiSensor.uxPortText.Text.ToInt();
                gat.GatewayIP = uxWifiSensor.staticIpAddressTextBox.Text;
                gat.GatewaySubnet = uxWifiSensor.uxGatewaySubnet.Text;
                gat.DefaultRouterIP = uxWifiSensor.uxDefaultRouterIP.Text;
                gat.GatewayDNS = uxWifiSensor.uxGatewayDNS.Text;
                
                // Credential slots 1 to 3 map one-to-one to the SSID1 to SSID3 boxes and the three
                // security key boxes, and all three are saved even when left blank.
                GatewayWIFICredential WifiCredential = gat.WifiCredential(1);
                GatewayWIFICredential WifiCredential2 = gat.WifiCredential(2);
                GatewayWIFICredential WifiCredential3 = gat.WifiCredential(3);
                WifiCredential.SSID = uxWifiSensor.SSID1.Text;
                WifiCredential.PassPhrase = uxWifiSensor.uxSecurityKey.Password;
            
                WifiCredential2.SSID = uxWifiSensor.SSID2.Text;
                WifiCredential2.PassPhrase = uxWifiSensor.uxSecurityKey2.Password;

                WifiCredential3.SSID = uxWifiSensor.SSID3.Text;
                WifiCredential3.PassPhrase = uxWifiSensor.uxSecurityKey3.Password;

                

                WifiCredential.Save();
                WifiCredential2.Save();
                WifiCredential3.Save();
                // The gateway is saved after its credentials, so the gateway and credential writes
                // are separate saves.
                gat.Save();
            }
            

            // Recovery is clamped to 0 to 10 in the text box before being stored; for example 15
            // becomes 10 and -2 becomes 0.
            if (this.uxRecoveryGrid.uxLinkModeTransmission.Text.ToInt() > 10)
                this.uxRecoveryGrid.uxLinkModeTransmission.Text = "10";

            if (this.uxRecoveryGrid.uxLinkModeTransmission.Text.ToInt() < 0)
                this.uxRecoveryGrid.uxLinkModeTransmission.Text = "0";

            Sensor.Recovery = this.uxRecoveryGrid.uxLinkModeTransmission.Text.ToInt();

            System.Collections.Specialized.NameValueCollection resultCol = new System.Collections.Specialized.NameValueCollection();
            // Applies the collected report interval, active interval, measurement count,
            // hysteresis and thresholds to the sensor.
            Belvador.BelvadorApplicationBase.SetProfileSettings(Sensor, col, ref resultCol);


            // Derived after SetProfileSettings so it uses the interval left on the sensor by that
            // call; the cast truncates, so 60 gives 130 and 0.017 gives 10.
            Sensor.MinimumCommunicationFrequency = (int)(Sensor.ReportInterval * 2) + 10;

            Sensor.Save();
            // Reloads from the database before navigating so SensorDetails shows the stored values
            // rather than this form's in-memory object.
            DesktopInstance.UpdateSensorFromDatabase(Sensor.SensorID);
            MessageBox.Show("Success");
            DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(Sensor.SensorID)));

        }



    }
}
