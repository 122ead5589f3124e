/*
 * Stores a pressure figure derived from an altitude the user types, for the assigned Sensor.
 */
using Belvador;
using System.Windows;
using System.Windows.Controls;

using EllaTix;

namespace ZalleDex
{
    /// <summary>
    /// Interaction logic for humiditygppcalibration.xaml
    /// </summary>
    public partial class HumidityGPPCalibration : UserControl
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
        public HumidityGPPCalibration()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The altitude text is converted to an integer, turned into a pressure by
        /// HumidityGPP.CalcPressure and stored for the sensor ID. The attribute list is then reset,
        /// and the button stays hidden until the control loads again.
        /// </summary>
        private void uxCalibrate_Click(object sender, RoutedEventArgs e)
        {
            HumidityGPP.SetPressure(Sensor.SensorID, HumidityGPP.CalcPressure(uxAltidude.Text.ToInt()));
            SensorAttribute.ResetAttributeList(Sensor.SensorID);
            uxCalibrationUnavailable.Visibility = System.Windows.Visibility.Visible;
            uxCalibrate.Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// Loading always shows the button, without checking the sensor's state.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            uxCalibrationUnavailable.Visibility = System.Windows.Visibility.Hidden;
            uxCalibrate.Visibility = System.Windows.Visibility.Visible;
        }
    }
}
