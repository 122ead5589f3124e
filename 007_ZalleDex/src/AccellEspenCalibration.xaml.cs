/*
 * Lets the user pick a sensor mode, stored as the raw list index in Calibration4. Loading selects
 * the stored index and shows the button only when the sensor can be updated. Clicking writes the
 * index back and sends the sensor's profile configuration over APN if that left the sensor dirty.
 */
using System.Windows;
using System.Windows.Controls;
using EllaTix;

namespace ZalleDex
{
    public partial class AccellEspenCalibration : UserControl
    {
        public Belvador.Sensor Sensor { get; set; } = null;

        public Belvador.RendaDex APN
        {
            get { return _APN; }

            set { _APN = value; }
        }
        private Belvador.RendaDex _APN = null;

        public AccellEspenCalibration()
        {
            InitializeComponent();
        }

        private void uxCalibrate_Click(object sender, RoutedEventArgs e)
        {
            // The list index itself is the stored value, so reordering the list items changes the
            // codes written to the sensor.
            Sensor.Calibration4 = this.uxMode.SelectedIndex.ToLong();
            if (Sensor.IsDirty) APN.SendGenericAPI(Sensor.ProfileConfig(29));

            this.uxCalibrationUnavailable.Visibility = System.Windows.Visibility.Visible;
            this.uxCalibrate.Visibility = System.Windows.Visibility.Hidden;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The stored value becomes the list index directly; the button stays hidden unless the
            // sensor reports CanUpdate.
            this.uxMode.SelectedIndex = Sensor.Calibration4.ToInt();

            this.uxCalibrationUnavailable.Visibility = System.Windows.Visibility.Visible;
            this.uxCalibrate.Visibility = System.Windows.Visibility.Hidden;

            if (Sensor != null && Sensor.CanUpdate)
            {
                this.uxCalibrationUnavailable.Visibility = System.Windows.Visibility.Hidden;
                this.uxCalibrate.Visibility = System.Windows.Visibility.Visible;
            }
        }
    }
}
