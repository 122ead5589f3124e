using System.Windows;
using System.Windows.Controls;
using Belvador;

namespace ZalleDex
{
    public partial class _MinMaxThreshold : UserControl, ISensor
    {
        public _MinMaxThreshold()
        {
            InitializeComponent();
        }

        public Sensor Sensor
        {
            get { return DataContext as Sensor; }
            set { DataContext = value; }
        }

        private void uxMaxThresholdSlide_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
        }

        public static readonly DependencyProperty SensorProperty = DependencyProperty.Register("Sensor", typeof(Sensor), typeof(_MinMaxThreshold), new UIPropertyMetadata(null));
    }
}
