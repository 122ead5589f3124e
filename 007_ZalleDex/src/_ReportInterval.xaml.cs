/*
 * Edits a sensor's report interval with a text box and a slider, with the sensor placed in
 * DataContext by the Sensor property; loading fixes the slider to whole steps between 1 and 720.
 */
using System.Windows;
using System.Windows.Controls;
using Belvador;

namespace ZalleDex
{
    /// <summary>
    /// Interaction logic for _ReportInterval.xaml
    /// </summary>
    public partial class _ReportInterval : UserControl, ISensor
    {

        public _ReportInterval()
        {
            InitializeComponent();
        }

        public static readonly DependencyProperty SensorProperty = DependencyProperty.Register("Sensor", typeof(Belvador.Sensor), typeof(_ReportInterval), new UIPropertyMetadata(null));
        public Belvador.Sensor Sensor
        {
            get
            {
                // The as cast makes this return null whenever DataContext holds anything other
                // than a Belvador.Sensor.
                return this.DataContext as Belvador.Sensor;
            }
            set
            {
                this.DataContext = value;
            }
        }

        private void Page_Load(object sender, RoutedEventArgs e)
        {
            uxReportIntervalSlider.Minimum = 1;
            uxReportIntervalSlider.Maximum = 720;
            uxReportIntervalSlider.IsSnapToTickEnabled = true;
            uxReportIntervalSlider.TickFrequency = 1;
        }
    }
}
