/*
 * Edits a sensor's recovery transmission count with a text box and a slider, taking the sensor
 * through Sensor as DataContext; on load the slider range is set to 0 through 25.
 */
using System.Windows;
using System.Windows.Controls;
using Belvador;

namespace ZalleDex
{
    /// <summary>
    /// Interaction logic for _Recovery.xaml
    /// </summary>
    public partial class _Recovery : UserControl, ISensor
    {

        public _Recovery()
        {
            InitializeComponent();
        }

        private void Page_Load(object sender, RoutedEventArgs e)
        {
            // Zero is allowed here, and no snapping is set, so the slider can stop between whole
            // numbers.
            uxLinkModeTransmissionSlider.Minimum = 0;
            uxLinkModeTransmissionSlider.Maximum = 25;
        }

        public static readonly DependencyProperty SensorProperty = DependencyProperty.Register("Sensor", typeof(Belvador.Sensor), typeof(_Recovery), new UIPropertyMetadata(null));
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
    }
}
