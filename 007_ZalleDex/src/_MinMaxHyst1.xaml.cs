/*
 * Shows a sensor's interval thresholds and hysteresis. Page_Load has
 * BelvadorApplicationBase.ProfileSettingsForIntervalUI fill three strings for the Belvador.Sensor
 * in DataContext. It puts them into their text boxes and shows the sensor's analog label beside
 * each one.
 */
namespace ZalleDex
{
    using System.Windows;
    using System.Windows.Controls;
    using EllaTix;

    /// <summary>
    /// Interaction logic for _MinMaxHyst1.xaml
    /// </summary>
    public partial class _MinMaxHyst1 : UserControl, ISensor
    {
        public _MinMaxHyst1()
        {
            this.InitializeComponent();
        }

        public Belvador.Sensor Sensor
        {
            get
            {
                return DataContext as Belvador.Sensor;
            }
            set
            {
                DataContext = value;
            }
        }
        public static readonly DependencyProperty SensorProperty =
            DependencyProperty.Register("Sensor", typeof(Belvador.Sensor), typeof(_MinMaxHyst1), new UIPropertyMetadata(null));

        private void Page_Load(object sender, RoutedEventArgs e)
        {
            string thresholdOn = "";
            string thresholdOff = "";
            string hysteresis = "";

            // The arguments go in the order hysteresis, off, on. The on threshold fills the max
            // box and the off threshold fills the min box.
            Belvador.BelvadorApplicationBase.ProfileSettingsForIntervalUI(Sensor, ref hysteresis, ref thresholdOff, ref thresholdOn);

            uxHysteresis.Text = hysteresis;
            uxMaxThreshold.Text = thresholdOn;
            uxMinThreshold.Text = thresholdOff;

            // A single label lookup by SensorID serves all three fields, so they always show the
            // same text.
            string label = Belvador.Analog.GetLabel(Sensor.SensorID);

            uxMinLabel.Content = label;
            uxMaxLabel.Content = label;
            uxHystLabel.Content = label;

        }
    }
}
