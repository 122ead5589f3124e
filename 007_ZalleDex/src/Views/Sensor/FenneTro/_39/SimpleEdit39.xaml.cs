/*
 * Edits one sensor and, for Wi-Fi sensors, the gateway record found by the sensor's ID. Page_Load
 * replaces the DataContext with a freshly loaded sensor, forces fixed transmission settings, pulls
 * displayed thresholds back into range and fills the Wi-Fi grid from the gateway. uxSave_Click
 * copies the form back, clamps thresholds, derives the minimum communication frequency, then saves
 * credential, gateway and sensor in that order. Sensor and DesktopInstance must be set before the
 * control loads or saves.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using Belvador;
using System.Windows.Media.Animation;
using EllaTix;


namespace ZalleDex.Views.Sensor.FenneTro._39
{
    public partial class SimpleEdit39 : UserControl, ISensor, IDesktopInstance
    {

        public SimpleEdit39()
        {
            InitializeComponent();
        }

        #region Public Properties

        /// <summary>
        /// Backed by DataContext, so setting it rebinds the child controls; the getter yields null
        /// when the DataContext is not a Sensor.
        /// </summary>
        public Belvador.Sensor Sensor
        {
            get { return this.DataContext as Belvador.Sensor; }
            set { this.DataContext = value; }
        }

        public Desktop DesktopInstance { get; set; }

        #endregion

        #region Controls Events

        private void Page_Load(object sender, RoutedEventArgs e)
        {
            // Reads SensorID from the sensor assigned before loading, so Sensor must not be null
            // here.
            Sensor = Belvador.Sensor.Load(Sensor.SensorID);
            Gateway gw = Belvador.Gateway.LoadBySensorID(Sensor.SensorID);

            // Fixed on the loaded object and persisted by Sensor.Save on the next save.
            this.Sensor.MeasurementsPerTransmission = 1;
            this.Sensor.Hysteresis = 0;

            // Only out-of-range values are overwritten in the text box, e.g. a stored minimum of
            // 300 shows as "250" and a maximum of 5000 as "3000".
            if (Sensor.MinimumThreshold < 0) uxMaxThreshold39Grid.uxMinThreshold.Text = "0";
            if (Sensor.MinimumThreshold > 250) uxMaxThreshold39Grid.uxMinThreshold.Text = "250";

            if (Sensor.MaximumThreshold < 20) uxMaxThreshold39Grid.uxMaxThreshold.Text = "20";
            if (Sensor.MaximumThreshold > 3000) uxMaxThreshold39Grid.uxMaxThreshold.Text = "3000";

            // The same three-part test gates saving in uxSave_Click, so the gateway is only read
            // and written for Wi-Fi sensors with a gateway type.
            if (Sensor.IsWiFiSensor && gw != null && gw.GatewayType != null)
            {
                this.uxWifiSensorGrid.Visibility = Visibility.Visible;
                // Any positive time, e.g. 5, just ticks the box; saving writes back 1 or 0.
                if (gw.LedActiveTime > 0)
                {
                    this.uxWifiSensorGrid.uxFlashLED.IsChecked = true;
                }
                else
                {
                    this.uxWifiSensorGrid.uxFlashLED.IsChecked = false;
                }
                this.uxWifiSensorGrid.uxServerhostAddressTxtBox.Text = gw.ServerHostAddress;
                this.uxWifiSensorGrid.uxPortText.Text = gw.Port.ToString();
                this.uxWifiSensorGrid.staticIpAddressTextBox.Text = gw.GatewayIP;
               
                if (this.uxWifiSensorGrid.staticIpAddressTextBox.Text.Equals("") || this.uxWifiSensorGrid.staticIpAddressTextBox.Text == null || this.uxWifiSensorGrid.staticIpAddressTextBox.Text.Equals("0.0.0.0"))
                {
                    this.uxWifiSensorGrid.uxToggleStatic.IsChecked = false;
                    this.uxWifiSensorGrid.staticIpAddressTextBox.Visibility = Visibility.Collapsed;
                }
                else
                    this.uxWifiSensorGrid.staticIpAddressTextBox.Visibility = Visibility.Visible;
                this.uxWifiSensorGrid.uxGatewaySubnet.Text = gw.GatewaySubnet;
                this.uxWifiSensorGrid.uxDefaultRouterIP.Text = gw.DefaultRouterIP;
                this.uxWifiSensorGrid.uxGatewayDNS.Text = gw.GatewayDNS;
                // WIFI Credentials

                this.uxWifiSensorGrid.SSID1.Text = gw.WifiCredential(1).SSID;
                // Only credential slot 1 is shown here and written on save.
                this.uxWifiSensorGrid.uxSecurityKey.Password = gw.WifiCredential(1).PassPhrase;
            }
            else
            {
                this.uxWifiSensorGrid.Visibility = Visibility.Collapsed;
            }
    
        }

        private void uxSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {


                String sensorName = this.uxSensorNameGrid.uxSensorName.Text;

                this.Sensor.SensorName = sensorName;

                this.Sensor.SetTimeOfDayActive(new TimeSpan(0, 0, 0), new TimeSpan(0, 0, 0));

                // Intervals under 30 give a fixed 60; otherwise twice the interval plus 5, e.g. 45
                // gives 45 * 2 + 5 = 95.
                if (Sensor.ReportInterval < 30)
                    this.Sensor.MinimumCommunicationFrequency = 60;
                else
                    this.Sensor.MinimumCommunicationFrequency = (Sensor.ReportInterval.ToInt() * 2) + 5;

                // Each check overrides the sensor value only when the typed text is out of range,
                // e.g. "-5" sets MinimumThreshold to 0 and "4000" sets MaximumThreshold to 3000;
                // in-range text is not copied here.
                if (this.uxMaxThreshold39Grid.uxMinThreshold.Text.ToInt() < 0)
                    this.Sensor.MinimumThreshold = 0;

                if (this.uxMaxThreshold39Grid.uxMinThreshold.Text.ToInt() > 250)
                    this.Sensor.MinimumThreshold = 250;

                if (this.uxMaxThreshold39Grid.uxMaxThreshold.Text.ToInt() < 20) 
                    this.Sensor.MaximumThreshold = 20;

                if (this.uxMaxThreshold39Grid.uxMaxThreshold.Text.ToInt() > 3000)
                    this.Sensor.MaximumThreshold = 3000;

                Gateway gw = Belvador.Gateway.LoadBySensorID(Sensor.SensorID);

                if (Sensor.IsWiFiSensor && gw != null && gw.GatewayType != null)
                {
                    gw.LedActiveTime = uxWifiSensorGrid.uxFlashLED.IsChecked == true ? 1 : 0;

                    gw.ServerHostAddress = uxWifiSensorGrid.uxServerhostAddressTxtBox.Text;
                    gw.Port = uxWifiSensorGrid.uxPortText.Text.ToInt();
                    gw.GatewayIP = uxWifiSensorGrid.staticIpAddressTextBox.Text;
                    gw.GatewaySubnet = this.uxWifiSensorGrid.uxGatewaySubnet.Text;
                    gw.DefaultRouterIP = this.uxWifiSensorGrid.uxDefaultRouterIP.Text;
                    gw.GatewayDNS = this.uxWifiSensorGrid.uxGatewayDNS.Text;

                    // WIFI Credentials
                    GatewayWIFICredential SSIDCRENTIALS1 = gw.WifiCredential(1);
                    SSIDCRENTIALS1.SSID = uxWifiSensorGrid.SSID1.Text;
                    SSIDCRENTIALS1.PassPhrase = uxWifiSensorGrid.uxSecurityKey.Password;

                    SSIDCRENTIALS1.Save();
                    gw.Save();
                }
                Sensor.Save();

                
                // Runs after Sensor.Save so the desktop's copy is refreshed before the details
                // view is built from FindSensor.
                DesktopInstance.UpdateSensorFromDatabase(Sensor.SensorID); 
                MessageBox.Show("Success");
                DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(this.Sensor.SensorID)));
            }
            catch (Exception ex)
            {
                // Any exception above, including a null DesktopInstance, shows a generic error and
                // logs its message; saves that already ran are not undone.
                MessageBox.Show("ERROR: Edit Not successful!");
                Desktop.Log("SimpleEdit39: " + ex.Message);
            }
        }

        #endregion
    }
}
