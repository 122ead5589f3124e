/*
 * Simplified sensor edit form, plus _CTSize55, a calibration control that shows Calibration2
 * divided by 10. Page_Load reloads the sensor from the ID already in DataContext, sets the report
 * interval slider and forces two fixed defaults. When a WiFi gateway applies, it also fills in the
 * first WiFi credential. uxSave_Click derives communication frequency and active interval from the
 * report interval and multiplies the calibration text by 10. It then saves the WiFi credential,
 * the gateway and the sensor in that order and refreshes the desktop.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;

using static Belvador.BelvadorApplicationBase;
using EllaTix;

namespace ZalleDex.Views.Sensor.FenneTro._55
{
    public partial class SimpleEdit55 : UserControl, ISensor, IDesktopInstance
    {
        public Desktop DesktopInstance { get; set; }
        #region _Constructors

        public SimpleEdit55()
        {
            InitializeComponent();
        }
        #endregion

        #region ISensor Members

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

        #endregion

        #region _Events

        private void Page_Load(object sender, RoutedEventArgs e)
        {
            // Same reload as the advanced form: a Sensor with an ID must be in DataContext
            // beforehand, and it is replaced by the stored copy.
            this.Sensor = Belvador.Sensor.Load(Sensor.SensorID);
            Belvador.Gateway gateway = Belvador.Gateway.LoadBySensorID(this.Sensor.SensorID);

            long DefaultHighThreshhold;
            long DefaultLowThreshHold;

            Belvador.BelvadorApplicationBase.DefaultThresholds(this.Sensor, out DefaultHighThreshhold, out DefaultLowThreshHold);

            uxReportIntervalGrid.uxReportIntervalSlider.Minimum = 1.000000;
            uxReportIntervalGrid.uxReportIntervalSlider.Maximum = 720.000000;
            uxReportIntervalGrid.uxReportIntervalSlider.IsSnapToTickEnabled = true;
            uxReportIntervalGrid.uxReportIntervalSlider.TickFrequency = 1.000000;


            //Legacy W Default values
            Sensor.MeasurementsPerTransmission = 1;
            Sensor.Hysteresis = 0;


            //WiFi Sensors only!!
            if (Sensor.IsWiFiSensor && gateway != null && gateway.GatewayType != null)
            {
                uxWiFiSensor.Visibility = Visibility.Visible;
                if (gateway.LedActiveTime > 0)
                {
                    uxWiFiSensor.uxFlashLED.IsChecked = true;
                }
                else
                {
                    uxWiFiSensor.uxFlashLED.IsChecked = false;
                }
                uxWiFiSensor.uxServerhostAddressTxtBox.Text = gateway.ServerHostAddress;
                uxWiFiSensor.uxPortText.Text = gateway.Port.ToString();
                uxWiFiSensor.staticIpAddressTextBox.Text = gateway.GatewayIP;
                if (uxWiFiSensor.staticIpAddressTextBox.Text.Equals("") || uxWiFiSensor.staticIpAddressTextBox.Text == null)
                    uxWiFiSensor.uxToggleStatic.IsChecked = false;
                else
                    uxWiFiSensor.staticIpAddressTextBox.Visibility = Visibility.Visible;
                uxWiFiSensor.uxGatewaySubnet.Text = gateway.GatewaySubnet;
                uxWiFiSensor.uxDefaultRouterIP.Text = gateway.DefaultRouterIP;
                uxWiFiSensor.uxGatewayDNS.Text = gateway.GatewayDNS;
                uxWiFiSensor.SSID1.Text = gateway.WifiCredential(1).SSID;
                uxWiFiSensor.uxSecurityKey.Password = gateway.WifiCredential(1).PassPhrase;


            }
        }

        private void uxSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The text is multiplied by 10 before storing; a box showing 250 (from a stored
                // 2500, see _CTSize55) saves back as 2500.
                long t_calibration = (uxCalibration2Grid.uxCalibration2TxtBox.Text.ToLong() * 10).ToLong();

                string bSensorName = uxSensorNameGrid.uxSensorName.Text;


                Sensor.SensorName = bSensorName;

                TimeSpan close = DateTime.Now.Subtract(DateTime.UtcNow);
                // Both ends of the active window are cleared to zero. The minimum communication
                // frequency that follows is 60 for report intervals under 30, otherwise twice the
                // interval plus 5, so an interval of 60 gives 125.
                Sensor.SetTimeOfDayActive(new TimeSpan(0), new TimeSpan(0));
                // Start Report-by-note code
                if (Sensor.ReportInterval < 30)
                    Sensor.MinimumCommunicationFrequency = 60;
                else
                    Sensor.MinimumCommunicationFrequency = (Sensor.ReportInterval.ToInt() * 2) + 5;
                // ReportInterval is not assigned from a control in this method, so both derived
                // values use whatever the sensor holds at this point.
                Sensor.ActiveStateInterval = Sensor.ReportInterval;
                //End report-by-note code
                Sensor.Calibration2 = t_calibration;
                // Hop count is fixed at 1 on every save, as in the advanced form.
                Sensor.MaximumNetworkHops = 1;

                //Wifi Only options 
                Belvador.Gateway gateway = Belvador.Gateway.LoadBySensorID(this.Sensor.SensorID);

                Belvador.GatewayWIFICredential wifiSSID1;
                // Same WiFi guard as Page_Load; credential 1 is saved, then the gateway, then the
                // sensor below.
                if (Sensor.IsWiFiSensor && gateway != null && gateway.GatewayType != null)
                {
                    gateway.LedActiveTime = uxWiFiSensor.uxFlashLED.IsChecked ? 1 : 0;
                    gateway.ServerHostAddress = uxWiFiSensor.uxServerhostAddressTxtBox.Text;
                    gateway.Port = uxWiFiSensor.uxPortText.Text.ToInt();
                    gateway.GatewayIP = uxWiFiSensor.staticIpAddressTextBox.Text;
                    gateway.GatewaySubnet = uxWiFiSensor.uxGatewaySubnet.Text;
                    gateway.DefaultRouterIP = uxWiFiSensor.uxDefaultRouterIP.Text;
                    gateway.GatewayDNS = uxWiFiSensor.uxGatewayDNS.Text;
                    wifiSSID1 = gateway.WifiCredential(1);
                    wifiSSID1.SSID = uxWiFiSensor.SSID1.Text;
                    wifiSSID1.PassPhrase = uxWiFiSensor.uxSecurityKey.Password;
                    wifiSSID1.Save();
                    gateway.Save();
                }

                Sensor.Save();

                // The desktop reloads the saved sensor, and the details view is built from that
                // refreshed copy.
                DesktopInstance.UpdateSensorFromDatabase(Sensor.SensorID);
                MessageBox.Show("Success");
                DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(Sensor.SensorID)));
            }
            catch (Exception ex)
            {

                // Failures show a generic message and log only the exception message with a fixed
                // prefix.
                MessageBox.Show("ERROR: Edit Not successful!");

                Desktop.Log("AdvancedEdit55: " + ex.Message);
            }




        }

        #endregion
    }
}




namespace ZalleDex
{
    /// <summary>
    /// Interaction logic for _CTSize55.xaml
    /// </summary>
    public partial class _CTSize55 : UserControl, ISensor
    {


        /// <summary>
        /// Registers "Sensor" as a dependency property on this type with a null default.
        /// </summary>
        public static readonly DependencyProperty SensorProperty =
            DependencyProperty.Register("Sensor", typeof(Belvador.Sensor), typeof(_CTSize55), new UIPropertyMetadata(null));
        #region _constructors
        public _CTSize55()
        {
            InitializeComponent();
        }
        #endregion
        #region _Load
        /// <summary>
        /// Reads and writes DataContext, like the edit forms; null when DataContext is not a
        /// Sensor.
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
            // The slider spans 200 to 6000 and snaps in steps of 50.
            uxCalibration2Slider.Minimum = 200.000000;
            uxCalibration2Slider.Maximum = 6000.000000;
            uxCalibration2Slider.IsSnapToTickEnabled = true;
            uxCalibration2Slider.TickFrequency = 50.000000;

            // Stored calibration is divided by 10 for display: 2500 shows as 250, which
            // SimpleEdit55 multiplies back by 10 on save.
            uxCalibration2TxtBox.Text = (Sensor.Calibration2 / 10.0).ToString();
        }
        #endregion


    }
}
