/*
 * Edits a sensor's general settings and, for WiFi sensors whose gateway has a type, the gateway's
 * network settings and three WiFi credentials. Page_Load reloads the sensor from the database,
 * sets up the report-interval slider, fills in the name, decides whether the WiFi panel is shown
 * and locks the inputs when the sensor cannot be updated. The save handler copies the controls
 * back onto the sensor and gateway, persists the credentials, then the gateway, then the sensor,
 * and returns to the details view. A sensor with a SensorID must be in DataContext and
 * DesktopInstance must be set before the control loads.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using EllaTix;

namespace ZalleDex
{

    public partial class AdvancedEditNoAware : UserControl, ISensor, IDesktopInstance
    {
        public static readonly DependencyProperty SensorProperty =
            DependencyProperty.Register("Sensor", typeof(Belvador.Sensor), typeof(AdvancedEditNoAware), new UIPropertyMetadata(null));
       private Desktop _DesktopInstance;
        public Desktop DesktopInstance
        {
            set { _DesktopInstance = value; }
            get { return _DesktopInstance; }
        }
        public AdvancedEditNoAware()
        {
            InitializeComponent();
        }

        public Belvador.Sensor Sensor
        {
            get { return DataContext as Belvador.Sensor; }
            set { DataContext = value; }
        }


        private void Page_Load(object sender, RoutedEventArgs e)
        {


            // Replaces DataContext with a fresh copy loaded by the current sensor's ID, so
            // bindings show stored values rather than the object that was passed in.
            Sensor = Belvador.Sensor.Load(Sensor.SensorID);
            Belvador.Gateway _Gateway = Belvador.Gateway.LoadBySensorID(Sensor.SensorID);
            long mstep;
            long mdelt;
            Belvador.BelvadorApplicationBase.DefaultThresholds(Sensor, out mstep, out mdelt);

            // The slider accepts only whole values from 1 to 720.
            uxReportIntervalGrid.uxReportIntervalSlider.Minimum = 1;
            uxReportIntervalGrid.uxReportIntervalSlider.Maximum = 720;
            uxReportIntervalGrid.uxReportIntervalSlider.IsSnapToTickEnabled = true;
            uxReportIntervalGrid.uxReportIntervalSlider.TickFrequency = 1;

            // These values are set on the in-memory sensor and reach storage only when Save is
            // clicked.
            Sensor.MeasurementsPerTransmission = 1;
            Sensor.Hysteresis = 0;

            uxSensorNameGrid.uxSensorName.Text = Sensor.SensorName;

            // This is the same condition the save handler uses, so the WiFi panel is visible
            // exactly when its values will be written.
            if (Sensor.IsWiFiSensor && _Gateway != null && _Gateway.GatewayType != null)
            {
                uxWifiSensor.Visibility = Visibility.Visible;

                uxWifiSensor.uxFlashLED.IsChecked = _Gateway.LedActiveTime != 0;
                uxWifiSensor.uxServerhostAddressTxtBox.Text = _Gateway.ServerHostAddress;
                uxWifiSensor.uxPortText.Text = _Gateway.Port.ToString();
                uxWifiSensor.staticIpAddressTextBox.Text = _Gateway.GatewayIP;
                uxWifiSensor.uxGatewaySubnet.Text = _Gateway.GatewaySubnet;
                uxWifiSensor.uxDefaultRouterIP.Text = _Gateway.DefaultRouterIP;
                uxWifiSensor.uxGatewayDNS.Text = _Gateway.GatewayDNS;
            }
            else
                uxWifiSensor.Visibility = Visibility.Collapsed;


            // Only the input controls are locked; the Save button stays enabled and still writes
            // the sensor.
            if (!Sensor.CanUpdate)
            {
                uxIsSensorActiveGrid.uxIsActive.IsEnabled = false;

                uxRecoveryGrid.uxLinkModeTransmission.IsReadOnly = true;
                uxRecoveryGrid.uxLinkModeTransmissionSlider.IsEnabled = false;

                uxReportIntervalGrid.uxReportInterval.IsReadOnly = true;
                uxReportIntervalGrid.uxReportIntervalSlider.IsEnabled = false;
                uxTimeOfDayGrid.uxEndTime.IsEnabled = false;
                uxTimeOfDayGrid.uxSensorOn.IsEnabled = false;
                uxTimeOfDayGrid.uxSensorTime.IsEnabled = false;
                uxTimeOfDayGrid.uxStartTime.IsEnabled = false;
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
        }

        private void uxSave_click(object sender, RoutedEventArgs e)
        {
            try
            {


                Sensor.SensorName = uxSensorNameGrid.uxSensorName.Text;

                // Offset is local time minus UTC. At UTC-5 the offset is -5 h, so a 08:00 start is
                // passed as 13:00. The result is not wrapped, so a 22:00 start is passed as 27:00.
                TimeSpan offset = DateTime.Now.Subtract(DateTime.UtcNow);
                Sensor.SetTimeOfDayActive(uxTimeOfDayGrid.uxStartTime.Time.Subtract(offset), uxTimeOfDayGrid.uxEndTime.Time.Subtract(offset));
                Sensor.MaximumNetworkHops = 1;

                if (uxSyncOffSetGrid.uxtogsync.IsChecked)
                    Sensor.TransmitOffset = 5;
                else
                    Sensor.TransmitOffset = 0;

                Belvador.Gateway _Gateway = Belvador.Gateway.LoadBySensorID(Sensor.SensorID);
                

                if (Sensor.IsWiFiSensor && _Gateway != null && _Gateway.GatewayType != null)
                {

                    // Every gateway field is taken from the panel, so a blank text box stores a
                    // blank value.
                    _Gateway.LedActiveTime = (uxWifiSensor.uxFlashLED.IsChecked) ? 1 : 0 ;
                    _Gateway.ServerHostAddress = uxWifiSensor.uxServerhostAddressTxtBox.Text;
                    _Gateway.Port = uxWifiSensor.uxPortText.Text.ToInt();
                    _Gateway.GatewayIP = uxWifiSensor.staticIpAddressTextBox.Text;
                    _Gateway.GatewaySubnet = uxWifiSensor.uxGatewaySubnet.Text;
                    _Gateway.DefaultRouterIP = uxWifiSensor.uxDefaultRouterIP.Text;
                    _Gateway.GatewayDNS = uxWifiSensor.uxGatewayDNS.Text;

                    // Credential slots 1 to 3 map in order to the SSID1–SSID3 boxes and the three
                    // security key fields.
                    Belvador.GatewayWIFICredential gwc1 = _Gateway.WifiCredential(1);
                    Belvador.GatewayWIFICredential gwc2 = _Gateway.WifiCredential(2);
                    Belvador.GatewayWIFICredential gwc3 = _Gateway.WifiCredential(3);

                    gwc1.SSID = uxWifiSensor.SSID1.Text;
                    gwc1.PassPhrase = uxWifiSensor.uxSecurityKey.Password;

                    gwc2.SSID = uxWifiSensor.SSID2.Text;
                    gwc2.PassPhrase = uxWifiSensor.uxSecurityKey2.Password;

                    gwc3.SSID = uxWifiSensor.SSID3.Text;
                    gwc3.PassPhrase = uxWifiSensor.uxSecurityKey3.Password;

                    // Credentials, gateway and sensor are saved one at a time, so if a later save
                    // throws, the earlier ones stay stored.
                    gwc1.Save();
                    gwc2.Save();
                    gwc3.Save();
                    _Gateway.Save();


                }

                Sensor.Save();
                
                // The desktop's cached copy is refreshed from the database before the details view
                // is built from FindSensor.
                DesktopInstance.UpdateSensorFromDatabase(Sensor.SensorID);
                MessageBox.Show("Success");
                DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(Sensor.SensorID)));



            }
            catch (Exception ex)
            {
                // The user sees a generic message, and only the log receives the exception text.
                MessageBox.Show("ERROR: Edit Not successful!");
                Desktop.Log("AdvancedEditNoAware: " + ex.Message);
            }
        }
    }
}
