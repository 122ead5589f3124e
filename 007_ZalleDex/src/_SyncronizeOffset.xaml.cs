/*
 * Shows a time-sync toggle only for sensors that are not Wi-Fi sensors; for Wi-Fi sensors the
 * whole grid is collapsed when the control loads.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZalleDex
{
    /// <summary>
    /// Interaction logic for _SyncronizeOffset.xaml
    /// </summary>
    public partial class _SyncronizeOffset : UserControl, ISensor
    {

        public _SyncronizeOffset()
        {
            InitializeComponent();
        }
        public static readonly DependencyProperty SensorProperty = DependencyProperty.Register("Sensor", typeof(Belvador.Sensor), typeof(_SyncronizeOffset), new UIPropertyMetadata(null));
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
            // Sensor is read directly on load, so it must be set before the control appears.
            if (!Sensor.IsWiFiSensor)
                uxgSync.Visibility = Visibility.Visible;
            else
                uxgSync.Visibility = Visibility.Collapsed;

        }
    }
}
