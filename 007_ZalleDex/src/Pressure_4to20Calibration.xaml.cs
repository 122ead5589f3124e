/*
 * Sets the gauge maximum, stored in tenths, for the assigned Sensor, and shows the current maximum
 * when the control loads.
 */
using Belvador;
using System.Windows;
using System.Windows.Controls;
using EllaTix;

namespace ZalleDex
{
    /// <summary>
    /// Interaction logic for Pressure_4to20Calibration.xaml
    /// </summary>
    public partial class Pressure_4to20Calibration : UserControl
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
        public Pressure_4to20Calibration()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The entry is scaled by 10 and then clamped so it is no lower than Calibration3 and no
        /// higher than 50000. With Calibration3 at 1500, an entry of 120 gives 1200 and is raised
        /// to 1500, while an entry of 6000 gives 60000 and is cut to 50000. No pending-command flag
        /// is set before Save.
        /// </summary>
        private void uxCalibrate_Click(object sender, RoutedEventArgs e)
        {
            Sensor.Calibration4 = uxGuageMax.Text.ToInt() * 10;
            if (Sensor.Calibration4 < Sensor.Calibration3)
                Sensor.Calibration4 = Sensor.Calibration3;
            if (Sensor.Calibration4 > 50000)
                Sensor.Calibration4 = 50000;
            Sensor.Save();
            uxCalibrationUnavailable.Visibility = System.Windows.Visibility.Visible;
            uxCalibrate.Visibility = System.Windows.Visibility.Hidden;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            uxCalibrationUnavailable.Visibility = System.Windows.Visibility.Visible;
            uxCalibrate.Visibility = System.Windows.Visibility.Hidden;
            if (Sensor != null && Sensor.CanUpdate)
            {
                uxCalibrationUnavailable.Visibility = System.Windows.Visibility.Hidden;
                uxCalibrate.Visibility = System.Windows.Visibility.Visible;
            }

            // The stored value is divided by 10 to show it in the units typed into the box.
            uxGuageMax.Text = (Sensor.Calibration4 / 10).ToString();
        }
    }
}
