/*
 * Hosts a min/max/hysteresis editor bound to a sensor held in DataContext; its load handler runs
 * no code.
 */
using System.Windows;
using System.Windows.Controls;
using Belvador;
namespace ZalleDex
{
    /// <summary>
    /// Interaction logic for _MinMaxHyst.xaml
    /// </summary>
    public partial class _MinMaxHyst74 : UserControl, ISensor
    {
        public static readonly DependencyProperty SensorProperty = DependencyProperty.Register("Sensor", typeof(Belvador.Sensor), typeof(_MinMaxHyst74), new UIPropertyMetadata(null));

        public _MinMaxHyst74()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Stored as DataContext so the editor's bindings see it, and the getter gives null when
        /// DataContext is not a Sensor.
        /// </summary>
        public Belvador.Sensor Sensor
        {
            get { return DataContext as Belvador.Sensor; }
            set { DataContext = value; }
        }

        void Page_Load(object sender, RoutedEventArgs e)
        {

        }
    }

}
