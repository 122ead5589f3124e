/*
 * Sets up a sensitivity slider for a sensor held in DataContext. On load the slider is limited to
 * whole steps from 1 to 4.
 */
using Belvador;
using System.Windows;
using System.Windows.Controls;
using Windows = System.Windows;

namespace ZalleDex
{
    public partial class _Sensitivity42 : UserControl, ISensor
    {
        public _Sensitivity42()
        {
            InitializeComponent();
        }

        private void Page_Load(object sender, RoutedEventArgs e)
        {
            // Snapping with a tick frequency of 1 means the slider only lands on 1, 2, 3 or 4.
            uxCalibration1Slider.Minimum = 1;
            uxCalibration1Slider.Maximum = 4;
            uxCalibration1Slider.IsSnapToTickEnabled = true;
            uxCalibration1Slider.TickFrequency = 1;
        }
        public static readonly Windows::DependencyProperty SensorProperty = Windows::DependencyProperty.Register("Sensor", typeof(Sensor), typeof(_Sensitivity42), new Windows::UIPropertyMetadata(null));

        /// <summary>
        /// Works the same as the registered SensorProperty name suggests, but stores the value in
        /// DataContext so child bindings see it.
        /// </summary>
        public Sensor Sensor
        {
            get { return this.DataContext as Sensor; }
            set { DataContext = value; }
        }
    }
}
