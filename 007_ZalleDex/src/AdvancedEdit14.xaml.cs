/*
 * Loads a sensor and, for a WiFi sensor with a typed gateway, that gateway, fills the child
 * setting panels from them, and writes the edits back on Save. Page_Load reloads the sensor by the
 * ID already in DataContext, so the host must set Sensor before the control loads. Save copies
 * panel values onto that same Sensor object, reloads the gateway, and saves the credentials, then
 * the gateway, then the sensor. It then asks DesktopInstance to refresh its copy and show the
 * details screen.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Belvador;
using System.ServiceProcess;
using EllaTix;
using System.Xml.Serialization;


namespace ZalleDex
{
    public partial class AdvancedEdit14 : UserControl, ISensor, IDesktopInstance
    {
        /// <summary>
        /// Host desktop used only after the database writes in Save, so it must be assigned before
        /// the Save button is clicked.
        /// </summary>
        public Desktop DesktopInstance { get; set; }
        public AdvancedEdit14()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Kept in DataContext so the child panels, which inherit it, bind to the same sensor;
        /// reads as null if DataContext holds anything else.
        /// </summary>
        public Belvador.Sensor Sensor
        {
            get { return DataContext as Belvador.Sensor; }
            set { DataContext = value; }
        }

        private void Page_Load(object sender, RoutedEventArgs e)
        {
            // Replaces the caller's sensor with a fresh database copy by ID, so the screen shows
            // stored values; resetting DataContext also rebinds every child panel.
            Sensor = Belvador.Sensor.Load(Sensor.SensorID);
            Belvador.Gateway gateway = Belvador.Gateway.LoadBySensorID(Sensor.SensorID);

            long on, out1;
            this.Sensor.DefaultThresholds(out on, out out1);

            // Save skips ActiveStateInterval under the same ID test, so hiding the panel here and
            // skipping the field there must stay in step.
            if (this.Sensor.BelvadorApplicationID == 66)
            {
                uxActiveStatteIntervalGrid.Visibility = Visibility.Collapsed;
            }


            // The WiFi and recovery panels appear only when all three conditions hold. Save
            // repeats the same test against a freshly loaded gateway.
            if (this.Sensor.IsWiFiSensor && gateway != null && gateway.GatewayType != null)
            {
                this.uxRecoveryGrid.Visibility = Visibility.Visible;
                this.uxWifiSensor.Visibility = Visibility.Visible;

                // Any positive active time shows as checked, and Save writes back 1 or 0, so a
                // stored 5 becomes 1 after the next save.
                if (gateway.LedActiveTime > 0)
                {
                    this.uxWifiSensor.uxFlashLED.IsChecked = true;
                }
                else
                {
                    this.uxWifiSensor.uxFlashLED.IsChecked = false;
                }
                this.uxWifiSensor.uxServerhostAddressTxtBox.Text = gateway.ServerHostAddress;
                this.uxWifiSensor.uxPortText.Text = gateway.Port.ToString();
                this.uxWifiSensor.staticIpAddressTextBox.Text = gateway.GatewayIP;
                // With no stored gateway IP the static toggle is switched off; otherwise the
                // address box is made visible.
                if(uxWifiSensor.staticIpAddressTextBox.Text.Equals("") || uxWifiSensor.staticIpAddressTextBox.Text == null)
                uxWifiSensor.uxToggleStatic.IsChecked = false;
                else
                    uxWifiSensor.staticIpAddressTextBox.Visibility = Visibility.Visible;
                this.uxWifiSensor.uxGatewaySubnet.Text = gateway.GatewaySubnet;
                this.uxWifiSensor.uxDefaultRouterIP.Text = gateway.DefaultRouterIP;
                this.uxWifiSensor.uxGatewayDNS.Text = gateway.GatewayDNS;

                // Slots 1 to 3 map to the three SSID and password box pairs in the same order Save
                // reads them back.
                this.uxWifiSensor.SSID1.Text = gateway.WifiCredential(1).SSID;
                this.uxWifiSensor.uxSecurityKey.Password = gateway.WifiCredential(1).PassPhrase;
                this.uxWifiSensor.SSID2.Text = gateway.WifiCredential(2).SSID;
                this.uxWifiSensor.uxSecurityKey2.Password = gateway.WifiCredential(2).PassPhrase;
                this.uxWifiSensor.SSID3.Text = gateway.WifiCredential(3).SSID;
                this.uxWifiSensor.uxSecurityKey3.Password = gateway.WifiCredential(3).PassPhrase;

            }
            else
            {
                this.uxRecoveryGrid.Visibility = Visibility.Collapsed;
                this.uxWifiSensor.Visibility = Visibility.Collapsed;
            }
            // A sensor that cannot be updated has every setting input locked: text boxes become
            // read-only, and sliders, toggles, pickers and password boxes are disabled.
            if (!Sensor.CanUpdate)
            {
                this.uxActiveStatteIntervalGrid.uxActiveStateInterval.IsReadOnly = true;
                this.uxActiveStatteIntervalGrid.uxActiveStateIntervalSlider.IsEnabled = false;
                this.uxIsActvieGrid.uxIsActive.IsEnabled = false;

                this.uxRecoveryGrid.uxLinkModeTransmission.IsReadOnly = true;
                this.uxRecoveryGrid.uxLinkModeTransmissionSlider.IsEnabled = false;

                this.uxReportIntervalGrid.uxReportInterval.IsReadOnly = true;
                this.uxReportIntervalGrid.uxReportIntervalSlider.IsEnabled = false;
                this.uxStartEndTimeOffsetGrid.uxEndTime.IsEnabled = false;
                this.uxStartEndTimeOffsetGrid.uxSensorOn.IsEnabled = false;
                this.uxStartEndTimeOffsetGrid.uxSensorTime.IsEnabled = false;
                this.uxStartEndTimeOffsetGrid.uxStartTime.IsEnabled = false;
                this.uxSyncGrid.uxgSync.IsEnabled = false;
                this.uxSyncGrid.uxtogsync.IsEnabled = false;
                this.uxWifiSensor.uxDefaultRouterIP.IsReadOnly = true;
                this.uxWifiSensor.uxFlashLED.IsEnabled = false;
                this.uxWifiSensor.uxGatewayDNS.IsReadOnly = true;
                this.uxWifiSensor.uxGatewaySubnet.IsReadOnly = true;
                this.uxWifiSensor.uxPortText.IsReadOnly = true;
                this.uxWifiSensor.uxSecurityKey.IsEnabled = false;
                this.uxWifiSensor.uxSecurityKey2.IsEnabled = false;
                this.uxWifiSensor.uxSecurityKey3.IsEnabled = false;
                this.uxWifiSensor.uxSecurityTypeComboBox.IsReadOnly = true; ;
                this.uxWifiSensor.uxSecurityTypeComboBox2.IsReadOnly = true;
                this.uxWifiSensor.uxSecurityTypeComboBox3.IsReadOnly = true;
                this.uxWifiSensor.uxServerhostAddressTxtBox.IsReadOnly = true;
                this.uxWifiSensor.uxToggleStatic.IsEnabled = false;
                this.uxWifiSensor.staticIpAddressTextBox.IsReadOnly = true;
                this.uxWifiSensor.SSID1.IsReadOnly = true;
                this.uxWifiSensor.SSID2.IsReadOnly = true;
                this.uxWifiSensor.SSID3.IsReadOnly = true;


               
            }

           
        }

        /// <summary>
        /// Every step is inside one try block, so any failure shows a generic error. Database
        /// writes that finished before the failure stay in place.
        /// </summary>
        private void uxSave_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                
                this.Sensor.SensorName = uxSensorNameGrid.uxSensorName.Text;
                this.Sensor.ReportInterval = this.uxReportIntervalGrid.uxReportInterval.Text.ToDouble();
                if(Sensor.BelvadorApplicationID != 66)
                this.Sensor.ActiveStateInterval = this.uxActiveStatteIntervalGrid.uxActiveStateInterval.Text.ToDouble();


                // The offset is local time minus UTC, so at UTC+2 it is two hours and a picked
                // start of 08:00 is stored as 06:00. Times in the pickers are treated as local and
                // stored as UTC.
                TimeSpan localOffset = DateTime.Now.Subtract(DateTime.UtcNow);
                Sensor.SetTimeOfDayActive(uxStartEndTimeOffsetGrid.uxStartTime.Time.Subtract(localOffset), uxStartEndTimeOffsetGrid.uxEndTime.Time.Subtract(localOffset));
                // Every save from this screen sets the hop count to 1, whatever value was stored.
                Sensor.MaximumNetworkHops = 1;
                // The gateway is reloaded here rather than kept from Page_Load, so the WiFi
                // condition is checked again against the current database state.
                Belvador.Gateway gateway = Belvador.Gateway.LoadBySensorID(Sensor.SensorID);
                if (this.Sensor.IsWiFiSensor && gateway != null && gateway.GatewayType != null)
                {
                    this.Sensor.Recovery = this.uxRecoveryGrid.uxLinkModeTransmission.Text.ToInt();
                    gateway.LedActiveTime = this.uxWifiSensor.uxFlashLED.IsChecked == true ? 1 : 0;
                    gateway.ServerHostAddress = this.uxWifiSensor.uxServerhostAddressTxtBox.Text;
                    gateway.Port = this.uxWifiSensor.uxPortText.Text.ToInt();
                    gateway.GatewayIP = this.uxWifiSensor.staticIpAddressTextBox.Text;
                    gateway.GatewaySubnet = this.uxWifiSensor.uxGatewaySubnet.Text;
                    gateway.DefaultRouterIP = this.uxWifiSensor.uxDefaultRouterIP.Text;
                    gateway.GatewayDNS = this.uxWifiSensor.uxGatewayDNS.Text;

                    // Each credential is fetched, edited and saved on its own, and the gateway is
                    // saved after them. The sensor itself is saved last, after this block.
                    Belvador.GatewayWIFICredential credential1 = gateway.WifiCredential(1);
                    Belvador.GatewayWIFICredential credential2 = gateway.WifiCredential(2);
                    Belvador.GatewayWIFICredential credential3 = gateway.WifiCredential(3);
                    
                    credential1.SSID = this.uxWifiSensor.SSID1.Text;
                    credential1.PassPhrase = this.uxWifiSensor.uxSecurityKey.Password;
                    credential2.SSID = this.uxWifiSensor.SSID2.Text;
                    credential2.PassPhrase = this.uxWifiSensor.uxSecurityKey2.Password;
                    credential3.SSID = this.uxWifiSensor.SSID3.Text;
                    credential3.PassPhrase = this.uxWifiSensor.uxSecurityKey3.Password;

                    credential1.Save();
                    credential2.Save();
                    credential3.Save();
                    
                    gateway.Save();

                }

                // The desktop's cached sensor is refreshed from the database before the details
                // screen is built from it, so that screen shows the saved values.
                this.Sensor.Save();
                this.DesktopInstance.UpdateSensorFromDatabase(Sensor.SensorID);
                MessageBox.Show("Success");
                DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(Sensor.SensorID)));
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, with the class name as a prefix; the stack
                // trace is not kept.
                MessageBox.Show("ERROR: Edit Was not successful!");
                Desktop.Log("AdvancedEdit14: " + ex.Message);
            }
        }

    }
}
