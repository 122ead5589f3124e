/*
 * Basic settings screen for a temperature sensor: name, report interval and temperature unit.
 * Page_Load sets the interval slider range, reloads the sensor by ID and fixes some profile values
 * in memory. The save handler passes those values through the interval profile helper, sets the
 * communication intervals and unit, saves, and returns to the sensor details.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Belvador;
using EllaTix;


namespace ZalleDex
{
    public partial class SimpleEdit2 : ISensor, IDesktopInstance
    {
        public SimpleEdit2()
        {
            InitializeComponent();
        }


        public static readonly DependencyProperty SensorProperty = DependencyProperty.Register("Sensor", typeof(Sensor), typeof(SimpleEdit2), new UIPropertyMetadata(null));

        public Sensor Sensor
        {
            get { return this.DataContext as Sensor; }
            set { this.DataContext = value; }
        }
        
        Desktop _DesktopInstance;
        public Desktop DesktopInstance { get => _DesktopInstance; set => _DesktopInstance = value; }

        private void Page_Load(object sender, RoutedEventArgs e)
        {
            // The report interval slider runs from 1 to 720 in whole steps.
            uxReportIntervalGrid.uxReportIntervalSlider.Minimum = 1;
            uxReportIntervalGrid.uxReportIntervalSlider.Maximum = 720;
            uxReportIntervalGrid.uxReportIntervalSlider.IsSnapToTickEnabled = true;
            uxReportIntervalGrid.uxReportIntervalSlider.TickFrequency = 1;

            // Data loading is skipped in the designer, where there is no sensor to load.
            if (!DesignerProperties.GetIsInDesignMode(new System.Windows.DependencyObject()))
            {
                // Reloads the bound sensor by ID; the values set below change only this fresh copy
                // until Save.
                Sensor = Sensor.Load(Sensor.SensorID);

                Gateway selectedGateway = Gateway.LoadBySensorID(Sensor.SensorID);

                uxIsFahrenheit.IsChecked = Temperature.IsFahrenheit(Sensor.SensorID);

                Int64 min, max;
                BelvadorApplicationBase.DefaultThresholds(Sensor, out min, out max);

                // mpv - aka measurements per transmission - this seems consistent across all t-stick driver generation and hardware.
                Sensor.MeasurementsPerTransmission = 1;

                // Hysteresis is forced to zero, and the save handler passes that zero on to the
                // profile settings.
                Sensor.Hysteresis = 0;


                // The Wi-Fi panel stays collapsed unless the sensor is Wi-Fi and both its gateway
                // and gateway type are known.
                if (Sensor.IsWiFiSensor && selectedGateway != null && selectedGateway.GatewayType != null)
                {
                    uxWifiSensorGrid.Visibility = Visibility.Visible;
                }

            }
        }

        /// <summary>
        /// Saves name, profile, intervals and unit in one pass. The minimum communication frequency
        /// is 60 for report intervals under 30, otherwise twice the interval plus 5. An interval of
        /// 600 gives 1205, and one of 20 gives 60.
        /// </summary>
        private void uxSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string _val = uxSensorNameGrid.uxSensorName.Text;

                Sensor.SensorName = _val;

                TimeSpan localOffset = DateTime.Now.Subtract(DateTime.UtcNow);
                                
                // Both times are zero for the active time of day.
                Sensor.SetTimeOfDayActive(new TimeSpan(0, 0, 0), new TimeSpan(0, 0, 0));

                // Writes the values fixed in Page_Load together with the sensor's current
                // thresholds and the unit chosen on the toggle.
                ApplicationControlBase.SaveIntervalProfileSettings(Sensor, Sensor.MeasurementsPerTransmission.ToString(), "5", Sensor.Hysteresis.ToString(), Sensor.MinimumThreshold.ToStringSafe(), Sensor.MaximumThreshold.ToStringSafe(), (bool)uxIsFahrenheit.IsChecked);
                
                // Added to enable <30 sec report intervals
                if (Sensor.ReportInterval < 30) Sensor.MinimumCommunicationFrequency = 60;
                else Sensor.MinimumCommunicationFrequency = ((Sensor.ReportInterval.ToInt()) * 2) + 5;

                // Added to enable <30 second active and alerted report intervals
                Sensor.ActiveStateInterval = Sensor.ReportInterval;
                
                // The unit choice is stored per sensor ID through Temperature, apart from the
                // sensor record.
                if (!uxIsFahrenheit.IsChecked) Temperature.MakeCelsius(Sensor.SensorID);
                else Temperature.MakeFahrenheit(Sensor.SensorID);

                Sensor.MaximumNetworkHops = 1;

                // Everything set above stays in memory only until this save.
                Sensor.Save();

                // The desktop reloads its copy before the details screen looks the sensor up with
                // FindSensor.
                DesktopInstance.UpdateSensorFromDatabase(Sensor.SensorID);
                MessageBox.Show("Success");
                DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(Sensor.SensorID)));
            }
            catch (Exception ex)
            {
                // Failures show a generic message; the exception text goes only to the log.
                MessageBox.Show("ERROR: Edit Not successful!");
                Desktop.Log("SimpleEdit2: " + ex.Message);
            }
        }
    }
}
