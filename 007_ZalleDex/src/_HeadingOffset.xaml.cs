/*
 * Edits the heading offset. On load it copies the sensor's Calibration1 into the text box and
 * limits the slider to whole values from 0 to 359, the same range AdvancedEdit28 enforces on save.
 */
using EllaTix;
using System.Windows;
using System.Windows.Controls;

namespace ZalleDex
{
    /// <summary>
    /// Interaction logic for _HeadingOffset.xaml
    /// </summary>
    public partial class _HeadingOffset : UserControl, ISensor
    {
        public static readonly DependencyProperty SensorProperty = DependencyProperty.Register("Sensor",
                               typeof(Belvador.Sensor), typeof(_HeadingOffset),
                               new UIPropertyMetadata(null));

        public _HeadingOffset()
        {
            InitializeComponent();
        }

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

        public void Page_Load(object sender, RoutedEventArgs e)
        {
            // Reads the sensor from the inherited DataContext, so a sensor must be set before this
            // control loads.
            this.uxCalVal1.Text = this.Sensor.Calibration1.ToString();
            this.uxCalVal1Slider.Minimum = 0;
            this.uxCalVal1Slider.Maximum = 359;
            this.uxCalVal1Slider.IsSnapToTickEnabled = true;
            this.uxCalVal1Slider.TickFrequency = 1;
        }
    }
}
