/*
 * Stores a reference temperature, in tenths of a degree Celsius, as the sensor's first calibration
 * value and queues a control command. Each time the control loads, the entry box is cleared and
 * availability is rechecked.
 */
using Belvador;
using System.Windows;
using System.Windows.Controls;
using EllaTix;

namespace ZalleDex
{
    /// <summary>
    /// Interaction logic for TemperatureCalibration.xaml
    /// </summary>
    public partial class TemperatureCalibration : UserControl
    {
        private Sensor _Sensor = null;
        public Sensor Sensor
        {
            get { return _Sensor; }
            set { _Sensor = value; }
        }
        private RendaDex _APN = null;
        public RendaDex APN
        {
            get { return _APN; }
            set { _APN = value; }
        }
        public TemperatureCalibration()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Fahrenheit readings are converted first: 77 becomes (77 - 32) × 0.5556 × 10, about 250,
        /// the same as entering 25 for a Celsius sensor. A Celsius entry of 25.3 gives about 253.
        /// </summary>
        private void uxCalibrate_Click(object sender, RoutedEventArgs e)
        {
            if (Temperature.IsFahrenheit(Sensor.SensorID))
                Sensor.Calibration1 = ((uxActualReading.Text.ToDouble() - 32) * .5555555555555556 * 10).ToLong(); // convert farenheit to to celcius
            else
                Sensor.Calibration1 = (uxActualReading.Text.ToDouble() * 10).ToLong();//temp

            // Both profile dirty flags are cleared before the command is flagged and saved. The
            // button is then hidden until the control reloads.
            Sensor.ProfileConfigDirty = false;
            Sensor.ProfileConfig2Dirty = false;
            Sensor.PendingActionControlCommand = true;
            Sensor.Save();
            uxCalibrationUnavailable.Visibility = System.Windows.Visibility.Visible;
            uxCalibrate.Visibility = System.Windows.Visibility.Hidden;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            uxActualReading.Text = "";
            uxCalibrationUnavailable.Visibility = System.Windows.Visibility.Visible;
            uxCalibrate.Visibility = System.Windows.Visibility.Hidden;
            if (Sensor != null && Sensor.CanUpdate)
            {
                uxCalibrationUnavailable.Visibility = System.Windows.Visibility.Hidden;
                uxCalibrate.Visibility = System.Windows.Visibility.Visible;
            }
        }
    }
}
