/*
 * Sets the distance unit and calibration distance for a speed sensor through the VehicleSpeed
 * helpers, which key their settings by SensorID. Loading selects the stored unit and shows the
 * button only for sensors that can be updated. Clicking applies the unit and the distance, saves,
 * and sends the profile over APN if the sensor changed.
 */
using System.Windows;
using System.Windows.Controls;
using EllaTix;

namespace ZalleDex
{
    public partial class SpeedCalibration : UserControl
    {
        public Belvador.Sensor Sensor { get; set; } = null;

        public Belvador.RendaDex APN
        {
            get { return _APN; }

            set { _APN = value; }
        }
        private Belvador.RendaDex _APN = null;

        public SpeedCalibration()
        {
            InitializeComponent();
        }

        private void uxCalibrate_Click(object sender, RoutedEventArgs e)
        {
            // Index 0 means feet and any other index means meters, so the list order must match
            // this check.
            if (this.uxDistanceScale.SelectedIndex == 0) Belvador.VehicleSpeed.MakeFeet(Sensor.SensorID);
            else Belvador.VehicleSpeed.MakeMeters(Sensor.SensorID);

            // The distance is passed as typed, in whichever unit was just set.
            Belvador.VehicleSpeed.SetDistance(Sensor.SensorID, this.uxDistance.Text.ToDouble());
            Sensor.Save();

            if (Sensor.IsDirty) APN.SendGenericAPI(Sensor.ProfileConfig(29));

            this.uxCalibrationUnavailable.Visibility = System.Windows.Visibility.Visible;
            this.uxCalibrate.Visibility = System.Windows.Visibility.Hidden;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.uxCalibrationUnavailable.Visibility = System.Windows.Visibility.Visible;
            this.uxCalibrate.Visibility = System.Windows.Visibility.Hidden;

            if (Sensor != null && Sensor.CanUpdate)
            {
                this.uxCalibrationUnavailable.Visibility = System.Windows.Visibility.Hidden;
                this.uxCalibrate.Visibility = System.Windows.Visibility.Visible;
            }
            
            // Turns the IsMeters result into a list index, matching the click handler's order in
            // which index 0 is feet.
            this.uxDistanceScale.SelectedIndex = Belvador.VehicleSpeed.IsMeters(Sensor.SensorID).ToInt();
        }
    }
}
