/*
 * Shows the sensor's hysteresis setting as text, filled on load from the out value of
 * BelvadorApplicationBase.ProfileSettingsForIntervalUI.
 */
using System.Windows;
using System.Windows.Controls;
using Belvador;


namespace ZalleDex
{
    /// <summary>
    /// Interaction logic for _Hysteresis24.xaml
    /// </summary>
    public partial class _Hysteresis24 : UserControl, ISensor
    {
        public static readonly DependencyProperty SensorProperty = DependencyProperty.Register("Sensor", typeof(Belvador.Sensor), typeof(_Hysteresis24), new UIPropertyMetadata(null));

        public _Hysteresis24()
        {
            InitializeComponent();
        }

        public Belvador.Sensor Sensor
        {
            get { return this.DataContext as Belvador.Sensor; }
            set { this.DataContext = value; }
        }

        private void Page_Load(object sender, RoutedEventArgs e)
        {
            string temp;
            // The sensor comes from DataContext, so it must be set before the control loads; the
            // helper returns the display text through temp.
            BelvadorApplicationBase.ProfileSettingsForIntervalUI(this.Sensor, out temp);
            this.uxHysteresis.Text = temp;
        }
    }
}
