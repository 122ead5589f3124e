/*
 * Holds a single text box for a sensor's name; the sensor assigned to Sensor is stored as
 * DataContext, so the elements inside inherit it as their binding source.
 */
using System.Windows;
using System.Windows.Controls;
using Belvador;

namespace ZalleDex
{
    /// <summary>
    /// Interaction logic for _SensorName.xaml
    /// </summary>
    public partial class _SensorName : UserControl, ISensor
    {

        public _SensorName()
        {
            InitializeComponent();
        }

        public static readonly DependencyProperty SensorProperty = DependencyProperty.Register("Sensor", typeof(Belvador.Sensor), typeof(_SensorName), new UIPropertyMetadata(null));
        public Belvador.Sensor Sensor
        {
            get
            {
                // as yields null rather than throwing when DataContext is not a sensor.
                return this.DataContext as Belvador.Sensor;
            }
            set
            {
                this.DataContext = value;
            }
        }
    }
}
