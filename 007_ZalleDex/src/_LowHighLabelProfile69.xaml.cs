/*
 * Fills the scale and display-label boxes from the sensor's stored values on load; the owning page
 * writes them back on save.
 */
using System.Linq;
using System.Windows;

using Belvador;

namespace ZalleDex
{
    public partial class _LowHighLabelProfile69 : ISensor
    {
        public static readonly DependencyProperty SensorProperty = DependencyProperty.Register("Sensor", typeof(Sensor), typeof(_LowHighLabelProfile69), new UIPropertyMetadata(null));
        public Sensor Sensor
        {
            get => this.DataContext as Sensor; set => this.DataContext = value;
        }

        public _LowHighLabelProfile69()
        {
            InitializeComponent();
        }
        private void Page_Load(object sender, RoutedEventArgs e)
        {
            uxLabeltxtbx.Text = DualPulseCounter.GetLabel(Sensor.SensorID);
            uxPulsetxtbx.Text = DualPulseCounter.GetTransform(Sensor.SensorID).ToString();
            // A label containing "pulse" in any case forces the scale to 1, so "Pulses" shows 1
            // whatever transform is stored.
            if (uxLabeltxtbx.Text.ToLower().Contains("pulses") || uxLabeltxtbx.Text.ToLower().Contains("pulse"))
                uxPulsetxtbx.Text = "1";
        }
    }
}
