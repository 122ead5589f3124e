/*
 * Calibrates a temperature sensor from an actual reading the user enters in Celsius or Fahrenheit.
 * The form shows only while the reloaded sensor can accept updates; otherwise a pending-changes
 * message replaces it. Calibrate sets Calibration1 by separate rules for Wi-Fi and other sensors,
 * saves, and returns to the sensor details; Default resets the sensor instead.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Belvador;
using EllaTix;
using ToggleSwitch;

namespace ZalleDex.Views.Sensor.FenneTro._65
{
    /// <summary>
    /// Interaction logic for Calibrate65.xaml
    /// </summary>
    public partial class Calibrate65 : UserControl, ISensor, IDesktopInstance
    {
        public static readonly DependencyProperty SensorProperty = DependencyProperty.Register("Sensor", typeof(Belvador.Sensor), typeof(Calibrate65), new UIPropertyMetadata(null));
        public Belvador.Sensor Sensor
        {
            get { return DataContext as Belvador.Sensor; }
            set
            {
                DataContext = value;
            }
        }

        private Desktop desktopInstance;
        /// <summary>
        /// Must be set before either button is used; both handlers refresh the sensor and switch
        /// content through it.
        /// </summary>
        public Desktop DesktopInstance { get { return desktopInstance; } set { desktopInstance = value; } }

        public Calibrate65()
        {
            InitializeComponent();
        }

        public void Page_Load(object sender, RoutedEventArgs e)
        {
            // Sensor must be assigned before Loaded fires, because its ID is read here to reload
            // it.
            var sensorID = Sensor.SensorID;
            Sensor = Belvador.Sensor.Load(sensorID);
            if (Sensor != null && Sensor.CanUpdate)
            {
                isDirty.Visibility = Visibility.Collapsed;
                isNotDirty.Visibility = Visibility.Visible;
            }
            else
            {
                isDirty.Visibility = Visibility.Visible;
                isNotDirty.Visibility = Visibility.Collapsed;
            }
            uxIsFahrenheit.CheckedContent = "Fahrenheit";
            uxIsFahrenheit.UncheckedContent = "Celsius";
            // The unit toggle starts at the unit recorded for this sensor.
            uxIsFahrenheit.IsChecked = Temperature.IsFahrenheit(sensorID);

        }
        private void Celscius(object sender, RoutedEventArgs e)
        {
            uxIsFahrenheit.IsChecked = false;
        }
        private void Fahrenheit(object sender, RoutedEventArgs e)
        {
            uxIsFahrenheit.IsChecked = true;
        }

        private void uxDefault_Click(object sender, RoutedEventArgs e)
        {
            Sensor.SetDefaults();
            Sensor.Save();
            DesktopInstance.UpdateSensorFromDatabase(Sensor.SensorID);
            DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(Sensor.SensorID)));
        }

        private void uxSave_Calibrate(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!Sensor.IsWiFiSensor)
                {
                    if (uxIsFahrenheit.IsChecked)
                    {
                        // Non-Wi-Fi sensors store the actual temperature as Celsius times 10: 98.6
                        // F gives (98.6 - 32) x 5/9 = 37, stored as 370, and 25 C is stored as
                        // 250.
                        Sensor.Calibration1 = ((uxActualDegree.Text.ToDouble() - 32) * 0.5555555555555556 * 10).ToLong(); // F to C
                    }
                    else
                    {
                        Sensor.Calibration1 = (uxActualDegree.Text.ToDouble() * 10).ToLong(); // C to C
                    }
                    Sensor.ProfileConfigDirty = false;
                    Sensor.ProfileConfig2Dirty = false;
                    Sensor.PendingActionControlCommand = true;
                }
                else
                {
                    // Wi-Fi sensors instead add to the existing calibration the gap between the
                    // entered temperature, converted to a whole Celsius number, and the last
                    // reading.
                    double lastReading = Sensor.LastDataMessage.Data.ToDouble();
                    double celsiusValue = 0;
                    if (uxIsFahrenheit.IsChecked)
                    {
                        // F to C
                        celsiusValue = ((uxActualDegree.Text.ToDouble() - 32) * 0.5555555555555556).ToLong();
                    }
                    else
                    {
                        celsiusValue = uxActualDegree.Text.ToDouble().ToLong();
                    }
                    // Entering 25 C with a last reading of 23.4 and Calibration1 at 0 gives (25 -
                    // 23.4) x 10 = 16, so Calibration1 becomes 16.
                    Sensor.Calibration1 = ((celsiusValue - lastReading) * 10).ToLong() + Sensor.Calibration1;
                }
                Sensor.Save();
                // The pending message is shown right after saving, though the navigation below
                // then replaces the screen.
                isDirty.Visibility = Visibility.Visible;
                isNotDirty.Visibility = Visibility.Collapsed;
                DesktopInstance.UpdateSensorFromDatabase(Sensor.SensorID);
                DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(Sensor.SensorID)));
            }
            catch (Exception exception)
            {
                MessageBox.Show("error: " + exception.Message);
            }
        }
    }
}
