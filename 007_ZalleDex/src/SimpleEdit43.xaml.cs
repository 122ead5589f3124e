/*
 * Edits one sensor and, for a Wi-Fi sensor, the gateway that serves it. Page_Load reloads the
 * sensor, reads its unit and dew point settings, sets the report interval slider to 1–720 in steps
 * of 1, and fixes measurements per transmission at 1 and hysteresis at 0. When the sensor is Wi-Fi
 * and its gateway has a type, it shows the Wi-Fi panel and fills it from that gateway.
 * uxSave_Click writes the form back: the interval profile, the derived communication frequency,
 * the unit and dew point choices, then the gateway and credential, and last the sensor itself. Any
 * exception is caught, shown and logged, so writes made before the failure stay in place.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Belvador;
using EllaTix;

namespace ZalleDex
{
    /// <summary>
    /// Interaction logic for SimpleEdit43.xaml
    /// </summary>
    public partial class SimpleEdit43 : UserControl, ISensor, IDesktopInstance
    {
        Desktop desktopInstance;
        /// <summary>
        /// Host desktop that uxSave_Click uses to refresh its copy of the sensor and to open the
        /// details view; if it is unset, the save ends in the catch block.
        /// </summary>
        public Desktop DesktopInstance
        {
            get { return desktopInstance; }
            set { desktopInstance = value; }
        }

        public SimpleEdit43()
        {
            
            InitializeComponent();
        }

        public static readonly DependencyProperty SensorProperty = DependencyProperty.Register("Sensor", typeof(Sensor), typeof(SimpleEdit43), new UIPropertyMetadata(null));
        /// <summary>
        /// The sensor lives in DataContext, so the XAML bindings see it; this returns null when the
        /// context holds anything else.
        /// </summary>
        public Sensor Sensor
        {
            get { return this.DataContext as Sensor; }
            set { this.DataContext = value; }
        }

        /// <summary>
        /// Runs on Loaded and reads SensorID from the current context, so a sensor must be assigned
        /// before the control is shown.
        /// </summary>
        private void Page_Load(object sender, RoutedEventArgs e)
        {
            // Replaces the context with a freshly loaded copy, and both this method and the save
            // work on that copy.
            Sensor = Sensor.Load(this.Sensor.SensorID);
            Gateway gate = Gateway.LoadBySensorID(Sensor.SensorID);
            IsFahenheit.IsChecked = Temperature.IsFahrenheit(this.Sensor.SensorID);
            uxShowDewpoint.IsChecked = Humidity.ShowDewpoint(this.Sensor.SensorID);

            long min, max;
            BelvadorApplicationBase.DefaultThresholds(Sensor, out min, out max);

            this.uxReportIntervalGrid.uxReportIntervalSlider.Minimum = 1;
            this.uxReportIntervalGrid.uxReportIntervalSlider.Maximum = 720;
            this.uxReportIntervalGrid.uxReportIntervalSlider.IsSnapToTickEnabled = true;
            this.uxReportIntervalGrid.uxReportIntervalSlider.TickFrequency = 1;


            // These fixed values are what the save passes to the interval profile.
            this.Sensor.MeasurementsPerTransmission = 1;
            this.Sensor.Hysteresis = 0;


            IsFahenheit.CheckedContent = "Fahrenheit";
            IsFahenheit.UncheckedContent = "Celsius";
            if (Sensor.IsWiFiSensor && gate != null && gate.GatewayType != null)
            {
                uxWiFiSensor.Visibility = Visibility.Visible;
                // Any positive active time shows as on, and the save writes back only 1 or 0, so a
                // stored 5 becomes 1.
                if (gate.LedActiveTime > 0)
                {
                    this.uxWiFiSensor.uxFlashLED.IsChecked = true;
                }
                else
                {
                    this.uxWiFiSensor.uxFlashLED.IsChecked = false;
                }
                this.uxWiFiSensor.uxServerhostAddressTxtBox.Text = gate.ServerHostAddress;
                this.uxWiFiSensor.uxPortText.Text = gate.Port.ToString();

                     this.uxWiFiSensor.staticIpAddressTextBox.Text = gate.GatewayIP;
                       // An empty address turns the static toggle off; any other address leaves
                       // the toggle as it was and shows the address box.
                       if(uxWiFiSensor.staticIpAddressTextBox.Text.Equals("") || uxWiFiSensor.staticIpAddressTextBox.Text == null)
                      this.uxWiFiSensor.uxToggleStatic.IsChecked = false;
                       else
                       this.uxWiFiSensor.staticIpAddressTextBox.Visibility = Visibility.Visible;

                   
                    this.uxWiFiSensor.uxGatewaySubnet.Text = gate.GatewaySubnet;
                    this.uxWiFiSensor.uxDefaultRouterIP.Text = gate.DefaultRouterIP;
                    this.uxWiFiSensor.uxGatewayDNS.Text = gate.GatewayDNS;

                // Only credential slot 1 is shown and edited.
                this.uxWiFiSensor.SSID1.Text = gate.WifiCredential(1).SSID;
                this.uxWiFiSensor.uxSecurityKey.Password = gate.WifiCredential(1).PassPhrase;
            }
        }

        private void uxSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string Sensor_Name = this.uxSensorNameGrid.uxSensorName.Text;
                Sensor.SensorName = Sensor_Name;


                    TimeSpan utcOffset = DateTime.Now.Subtract(DateTime.UtcNow);
                    
                    Sensor.SetTimeOfDayActive(new TimeSpan(00, 00, 00), new TimeSpan(00, 00, 00));


                    // With the values fixed at load, the profile gets "1", "5", "0", the
                    // thresholds and the unit choice.
                    ApplicationControlBase.SaveIntervalProfileSettings(Sensor,
                        Sensor.MeasurementsPerTransmission.ToString(),
                        "5",
                        Sensor.Hysteresis.ToString(),
                        Sensor.MinimumThreshold.ToStringSafe(),
                        Sensor.MaximumThreshold.ToStringSafe(),
                        IsFahenheit.IsChecked);

                    // Example: interval 10 gives 60; interval 29 still gives 60; interval 30 gives
                    // 30*2+5 = 65; interval 120 gives 245.
                    if (Sensor.ReportInterval < 30)//low interval sensors reset every 30s to trigger any critical events well broadcast at most 30 seconds late, (old inverval/period) +5 should be more than enough.
                        Sensor.MinimumCommunicationFrequency = 60;//so ReportInterval (sleep) + 30(reboot time)+ padding of last transmission time and some.
                    else
                        Sensor.MinimumCommunicationFrequency = Sensor.ReportInterval.ToInt() * 2 + 5;

                    Sensor.ActiveStateInterval = Sensor.ReportInterval;

                    if (IsFahenheit.IsChecked == false)
                    {
                        Temperature.MakeCelsius(this.Sensor.SensorID);
                    }
                    else
                    {
                        Temperature.MakeFahrenheit(this.Sensor.SensorID);
                    }

                    if (uxShowDewpoint.IsChecked == false)
                    {
                       Humidity.HideDewpoint(this.Sensor.SensorID);
                    }
                    else
                    {
                        // Both calls run when dew point is checked.
                        Humidity.ShowDewpoint(this.Sensor.SensorID);
                        Humidity.MakeDewpointVisible(this.Sensor.SensorID);
                    }

                    Sensor.MaximumNetworkHops = 1;
                    
                     // The gateway is loaded again here instead of reusing the copy from
                     // Page_Load, so the same Wi-Fi checks are repeated against current data.
                     Gateway gate = Gateway.LoadBySensorID(Sensor.SensorID);

                if (Sensor.IsWiFiSensor && gate != null && gate.GatewayType != null)
                {
                   // The switch stores only 1 or 0, whatever active time the gateway had before.
                   if(this.uxWiFiSensor.uxFlashLED.IsChecked)
                   gate.LedActiveTime = 1;
                   else
                   gate.LedActiveTime = 0;

                    gate.ServerHostAddress = uxWiFiSensor.uxServerhostAddressTxtBox.Text;
                    gate.Port = uxWiFiSensor.uxPortText.Text.ToInt();
                    gate.GatewayIP = this.uxWiFiSensor.staticIpAddressTextBox.Text;


                    gate.GatewaySubnet = this.uxWiFiSensor.uxGatewaySubnet.Text;
                    gate.DefaultRouterIP = this.uxWiFiSensor.uxDefaultRouterIP.Text;
                    gate.GatewayDNS = this.uxWiFiSensor.uxGatewayDNS.Text;

                // The credential is saved before the gateway, and both before the sensor, so a
                // later failure can leave them saved while the sensor is not.
                GatewayWIFICredential wifi = gate.WifiCredential(1);
                wifi.SSID = this.uxWiFiSensor.SSID1.Text;
                wifi.PassPhrase = this.uxWiFiSensor.uxSecurityKey.Password;
                wifi.Save();

                 gate.Save();
                }

                Sensor.Save();
                // The desktop is refreshed from the database before navigating, so the details
                // view shows the values just saved.
                DesktopInstance.UpdateSensorFromDatabase(Sensor.SensorID);

                MessageBox.Show("Success");

                DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(Sensor.SensorID)));


            }
            catch (Exception ex)
            {
                // The user sees only a generic message; the exception text goes to the log.
                MessageBox.Show("ERROR: Edit Was not successful!");
                
                Desktop.Log("SimpleEdit43: " + ex.Message);
                
            }
        }



        
    }
}
