/*
 * Sets up the measurements-per-transmission slider and text box for the bound sensor when the
 * control loads.
 */
using System.Windows;
using System.Windows.Controls;
using Belvador;

namespace ZalleDex
{
    public partial class _MeasurementsPerTransmission : UserControl, ISensor
    {
        public _MeasurementsPerTransmission()
        {
            InitializeComponent();
        }

        private void Page_Load(object sender, RoutedEventArgs e)
        {
            // Snapping with a tick of 1 limits the slider to whole counts from 1 to 250.
            uxMesurementsPerTransmissionSlider.Minimum = 1;
            uxMesurementsPerTransmissionSlider.Maximum = 250;
            uxMesurementsPerTransmissionSlider.IsSnapToTickEnabled = true;
            uxMesurementsPerTransmissionSlider.TickFrequency = 1;

            // The text box is filled from the sensor's current count. There is no design-mode
            // check, so a bound Sensor is required whenever this runs.
            uxMesurementsPerTransmission.Text = Sensor.MeasurementsPerTransmission.ToString();
        }

        public Sensor Sensor
        {
            get { return DataContext as Sensor; }
            set { DataContext = value; }
        }

        public static readonly DependencyProperty SensorProperty = DependencyProperty.Register("Sensor", typeof(Sensor), typeof(_MeasurementsPerTransmission), new UIPropertyMetadata(null));
    }
}
