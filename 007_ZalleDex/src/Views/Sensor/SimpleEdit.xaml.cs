/*
 * Edit form for a sensor, with an extra Wi-Fi panel for Wi-Fi sensors that have a gateway record.
 * On load it reloads the sensor from storage, fixes the report-interval slider to whole steps from
 * 1 to 720, and forces a few settings to fixed values. It fills the Wi-Fi fields from the gateway
 * linked to the sensor. On save it derives timing settings from the report interval and writes the
 * gateway, its first Wi-Fi credential and the sensor. It then refreshes the desktop's copy and
 * navigates to the sensor's details view.
 */
namespace ZalleDex.Views.Sensor
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using Belvador;
    using EllaTix;

    /// <summary>
    /// Interaction logic for SimpleEdit.xaml
    /// </summary>
    public partial class SimpleEdit : UserControl, ISensor, IDesktopInstance
    {
        public SimpleEdit()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The sensor is kept as the DataContext, so the XAML bindings edit the same object that is
        /// saved later.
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

        public Desktop DesktopInstance { get; set; }

        private void Page_Load(object sender, RoutedEventArgs e)
        {
            // A Sensor with a SensorID must be assigned before the control loads. The freshly
            // loaded object then replaces the DataContext and discards any unsaved edits to the
            // old one.
            this.Sensor = Belvador.Sensor.Load(this.Sensor.SensorID);
            long defaultUpperValue;
            long defaultLowerValue;
            BelvadorApplicationBase.DefaultThresholds(this.Sensor, out defaultLowerValue, out defaultUpperValue);
            uxReportIntervalGrid.uxReportIntervalSlider.Minimum = 1;
            uxReportIntervalGrid.uxReportIntervalSlider.Maximum = 720;
            uxReportIntervalGrid.uxReportIntervalSlider.IsSnapToTickEnabled = true;
            uxReportIntervalGrid.uxReportIntervalSlider.TickFrequency = 1;
            // These are overwritten on every load, so this form always saves one measurement per
            // transmission and zero hysteresis.
            this.Sensor.MeasurementsPerTransmission = 1;
            this.Sensor.Hysteresis = 0;


            Gateway gatewayList = Gateway.LoadBySensorID(this.Sensor.SensorID);
            // The Wi-Fi panel stays in its XAML default state unless the sensor is a Wi-Fi sensor
            // and a gateway with a type is found.
            if (this.Sensor.IsWiFiSensor && gatewayList != null && gatewayList.GatewayType != null)
            {
                uxWiFiSensor.Visibility = System.Windows.Visibility.Visible;
                // Any positive LED active time shows as checked; on save, checked is written back
                // as 1.
                if (gatewayList.LedActiveTime > 0)
                {
                    uxWiFiSensor.uxFlashLED.IsChecked = true;
                }
                else
                {
                    uxWiFiSensor.uxFlashLED.IsChecked = false;
                }

                uxWiFiSensor.uxServerhostAddressTxtBox.Text = gatewayList.ServerHostAddress;
                uxWiFiSensor.uxPortText.Text = gatewayList.Port.ToString();
                uxWiFiSensor.staticIpAddressTextBox.Text = gatewayList.GatewayIP;

                // An empty stored IP leaves static addressing unchecked; otherwise the static IP
                // box is made visible.
                if (uxWiFiSensor.staticIpAddressTextBox.Text.Equals("") || uxWiFiSensor.staticIpAddressTextBox.Text == null)
                    uxWiFiSensor.uxToggleStatic.IsChecked = false;
                else
                    uxWiFiSensor.staticIpAddressTextBox.Visibility = System.Windows.Visibility.Visible;

                uxWiFiSensor.uxGatewaySubnet.Text = gatewayList.GatewaySubnet;
                uxWiFiSensor.uxDefaultRouterIP.Text = gatewayList.DefaultRouterIP;
                uxWiFiSensor.uxGatewayDNS.Text = gatewayList.GatewayDNS;
                uxWiFiSensor.SSID1.Text = gatewayList.WifiCredential(1).SSID; //retrieves SSID from database 
                uxWiFiSensor.uxSecurityKey.Password = gatewayList.WifiCredential(1).PassPhrase;//retrieves PassPhrase from database              
            }
        }

        private void uxSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string newName = uxSensorNameGrid.uxSensorName.Text;
                this.Sensor.SensorName = newName;

                TimeSpan diffTime = System.DateTime.Now.Subtract(System.DateTime.UtcNow);

                // Setting both ends of the active window to zero seconds.
                this.Sensor.SetTimeOfDayActive(TimeSpan.FromSeconds(0), TimeSpan.FromSeconds(0));


                // For example, a report interval of 10 gives 60. An interval of 30 gives 30 * 2 +
                // 5 = 65, and 300 gives 605.
                if (this.Sensor.ReportInterval < 30)
                    this.Sensor.MinimumCommunicationFrequency = 60;
                else
                    this.Sensor.MinimumCommunicationFrequency = this.Sensor.ReportInterval.ToInt() * 2 + 5;

                this.Sensor.ActiveStateInterval = this.Sensor.ReportInterval;

                this.Sensor.MaximumNetworkHops = 1;

                // The gateway is loaded again, so the saved values come only from the form fields
                // and not from the object read at page load.
                Gateway newgatewayList = Gateway.LoadBySensorID(this.Sensor.SensorID);
                if (this.Sensor.IsWiFiSensor && newgatewayList != null && newgatewayList.GatewayType != null)
                {

                    newgatewayList.LedActiveTime = (uxWiFiSensor.uxFlashLED.IsChecked) ? 1 : 0;
                    newgatewayList.ServerHostAddress = uxWiFiSensor.uxServerhostAddressTxtBox.Text;
                    newgatewayList.Port = uxWiFiSensor.uxPortText.Text.ToInt();
                    newgatewayList.GatewayIP = uxWiFiSensor.staticIpAddressTextBox.Text;
                    newgatewayList.GatewaySubnet = uxWiFiSensor.uxGatewaySubnet.Text;
                    newgatewayList.DefaultRouterIP = uxWiFiSensor.uxDefaultRouterIP.Text;
                    newgatewayList.GatewayDNS = uxWiFiSensor.uxGatewayDNS.Text;

                    var credential = newgatewayList.WifiCredential(1);
                    credential.SSID = uxWiFiSensor.SSID1.Text;
                    credential.PassPhrase = uxWiFiSensor.uxSecurityKey.Password;
                    // The credential is saved on its own before the gateway. If the gateway save
                    // then throws, the new credential stays stored.
                    credential.Save();

                    newgatewayList.Save();
                }

                this.Sensor.Save();
                // Refreshes the desktop's cached copy before the details view is built from
                // FindSensor, so that view shows the saved values.
                DesktopInstance.UpdateSensorFromDatabase(this.Sensor.SensorID);
                MessageBox.Show("Success");
                DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(this.Sensor.SensorID)));


            }
            catch (Exception o)
            {
                // Any failure in the steps above shows a generic error and logs only the message.
                // Saves that already finished are not undone.
                MessageBox.Show("Error");
                Desktop.Log(o.Message);
            }
        }
    }
}
