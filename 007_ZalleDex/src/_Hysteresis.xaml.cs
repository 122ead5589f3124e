/*
 * Configures the aware-state buffer slider for the bound sensor when the control loads.
 */
using System.Windows;
using System.Windows.Controls;
using Belvador;

namespace ZalleDex
{
    public partial class _Hysteresis : UserControl, ISensor
    {
        public _Hysteresis()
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
            // Snapping with a tick of 1 limits the slider to the whole numbers 0 through 5; for
            // example, 2.6 snaps to 3.
            uxAwareStateBufferSlider.Minimum = 0;
            uxAwareStateBufferSlider.Maximum = 5;
            uxAwareStateBufferSlider.TickFrequency = 1;
            uxAwareStateBufferSlider.IsSnapToTickEnabled = true;
        }

        /// <summary>
        /// Registers Sensor as a dependency property with a null default, while the accessor goes
        /// through DataContext.
        /// </summary>
        public static readonly DependencyProperty SensorProperty = DependencyProperty.Register("Sensor", typeof(Sensor), typeof(_Hysteresis), new UIPropertyMetadata(null));
    }
}
