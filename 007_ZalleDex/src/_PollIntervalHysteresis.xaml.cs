/*
 * WPF user-control code-behind: Sensor wraps DataContext, and Page_Load, wired to Loaded in the
 * XAML, shows the sensor's Hysteresis divided by 60 and sets the slider's range.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace ZalleDex
{
    /// <summary>
    /// Interaction logic for _PollIntervalHysteresis.xaml
    /// </summary>
    public partial class _PollIntervalHysteresis : UserControl, ISensor
    {
        public static readonly DependencyProperty SensorProperty = DependencyProperty.Register("Sensor", typeof(Belvador.Sensor), typeof(_PollIntervalHysteresis), new UIPropertyMetadata(null));

        public _PollIntervalHysteresis()
        {
            InitializeComponent();
        }

        public Belvador.Sensor Sensor
        {
            // A Belvador.Sensor must be assigned before Loaded fires, since a null here makes
            // Page_Load's Hysteresis read throw.
            get { return this.DataContext as Belvador.Sensor; }
            set { this.DataContext = value; }
        }

        public void Page_Load(object sender, RoutedEventArgs e)
        {

            // The double cast keeps fractions, so a Hysteresis of 90 shows as 1.5.
            uxAwareStateBuffer.Text = ((double)Sensor.Hysteresis / 60.0).ToString();
            uxAwareStateBufferSlider.Minimum = .25;
            uxAwareStateBufferSlider.Maximum = 60;

        }
    }

}
