/*
 * A basic edit page for one sensor. It holds the sensor as DataContext and reloads it from storage
 * when the page loads.
 */
using System.Windows;
using Sensor = Belvador.Sensor;

namespace ZalleDex.Views.Sensor.FenneTro._18
{
    /// <summary>
    /// Interaction logic for simpleedit18.xaml
    /// </summary>
    public partial class SimpleEdit18 : ISensor
    {
        public SimpleEdit18()
        {
            InitializeComponent();
        }

        public Belvador.Sensor Sensor
        {
            get { return DataContext as Belvador.Sensor; }
            set { DataContext = value; }
        }

        /// <summary>
        /// Precondition: Sensor must be set with a SensorID before load. The reload swaps in a
        /// fresh object, and the bindings pick it up.
        /// </summary>
        public void Page_Load(object sender, RoutedEventArgs e)
        {
            Sensor = Belvador.Sensor.Load(Sensor.SensorID);
        }

    }
}
