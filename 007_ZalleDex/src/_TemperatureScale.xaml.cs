/*
 * The Fahrenheit/Celsius switch the Scale{id} screens embed: shows the sensor's stored scale (the
 * sensor comes from the DataContext) and leaves the choice in uxFOrC, which the screen saves.
 */
using System.Windows;
using System.Windows.Controls;
using Belvador;

namespace ZalleDex
{
    public partial class _TemperatureScale : UserControl, ISensor
    {
        public static readonly DependencyProperty SensorProperty = DependencyProperty.Register("Sensor", typeof(Sensor), typeof(_TemperatureScale), new UIPropertyMetadata(null));

        public _TemperatureScale()
        {
            InitializeComponent();
        }

        public Sensor Sensor
        {
            get { return DataContext as Sensor; }
            set { DataContext = value; }
        }

        private void Page_Load(object sender, RoutedEventArgs e)
        {
            if (Sensor != null)
                uxFOrC.IsChecked = Temperature.IsFahrenheit(Sensor.SensorID);
        }
    }
}
