/*
 * Binds a sensor through the DataContext and, once loaded, shows the name of the sensor's first
 * relay, which BasicControl looks up by sensor ID.
 */
using Belvador;
using System.Windows;
using System.Windows.Controls;

namespace ZalleDex
{
    public partial class RelayInfo76 : UserControl, ISensor
    {
        public RelayInfo76()
        {
            InitializeComponent();
        }

        public Belvador.Sensor Sensor
        {
            get { return DataContext as Belvador.Sensor; }
            set { DataContext = value; }
        }

        public static readonly DependencyProperty SensorProperty = DependencyProperty.Register("Sensor", typeof(Belvador.Sensor), typeof(RelayInfo76), new UIPropertyMetadata(null));

        public void Page_Load(object sender, RoutedEventArgs e)
        {
            // Sensor is null unless DataContext holds a Belvador.Sensor, so one must be assigned
            // before this handler runs.
            uxRelay1Name.Text = BasicControl.Relay1Name(Sensor.SensorID);
        }

      
    }
}
