/*
 * Shows a sensor's stored hysteresis and minimum and maximum thresholds as values in thousandths,
 * for a parent form that reads the three boxes back on save.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZalleDex
{
    public partial class _MinMaxHyst59 : UserControl, ISensor
    {
        public _MinMaxHyst59()
        {
            InitializeComponent();
        }

        public static readonly DependencyProperty SensorProperty = DependencyProperty.Register("Sensor", typeof(Belvador.Sensor), typeof(_MinMaxHyst59), new UIPropertyMetadata(null));
        public Belvador.Sensor Sensor
        {
            get
            {
                return this.DataContext as Belvador.Sensor;
            }
            set
            {
                this.DataContext = value;
            }
        }

        private void Page_Load(object sender, RoutedEventArgs e)
        {
            // Stored values are in thousandths and shown with two decimals, so 2500 appears as
            // "2.50". The sensor comes from the inherited DataContext.
            uxHysteresis.Text = (this.Sensor.Hysteresis / 1000d).ToString("0.00");
            uxMaxThreshold.Text = (this.Sensor.MaximumThreshold / 1000d).ToString("0.00");
            uxMinThreshold.Text = (this.Sensor.MinimumThreshold / 1000d).ToString("0.00");
        }
    }
}
