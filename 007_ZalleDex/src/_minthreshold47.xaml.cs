/*
 * Shows a sensor's maximum threshold when the control loads, as text from
 * BelvadorApplicationBase.ProfileSettingsForIntervalUI. The minimum it also returns is not
 * displayed.
 */
namespace ZalleDex
{
    using System.Windows;
    using System.Windows.Controls;
    using Belvador;

    public partial class _MinThreshold47 : UserControl, ISensor
    {
        public static readonly DependencyProperty SensorProperty = DependencyProperty.Register("Sensor", typeof(Belvador.Sensor), typeof(_MinThreshold47), new UIPropertyMetadata(null));

        public _MinThreshold47()
        {
            InitializeComponent();
        }

        public Belvador.Sensor Sensor
        {
            get { return this.DataContext as Belvador.Sensor; }
            set { this.DataContext = value; }
        }        

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            string tempMin, tempMax;
            BelvadorApplicationBase.ProfileSettingsForIntervalUI(Sensor, out tempMin, out tempMax);

            uxMaxThreshold.Text = tempMax;

            // For application 48, the label beside the value becomes the counter's stored label
            // instead of the XAML default.
            if (Sensor.BelvadorApplicationID == 48) // pulse counter
                uxMaxLabel.Content = PulseCounter.GetLabel(Sensor.SensorID);
        }
    }
}
