/*
 * Shows the compass thresholds and hysteresis. On load it fills the three boxes with strings
 * prepared by the Compass UI helpers for the current sensor. It also sets the sliders to whole
 * steps: 0 to 5 for hysteresis and 0 to 359 for each threshold, the same ranges AdvancedEdit28
 * enforces on save.
 */
using EllaTix;
using System.Windows;
using System.Windows.Controls;


namespace ZalleDex
{
    /// <summary>
    /// Interaction logic for _MinMaxThreshold28.xaml
    /// </summary>
    public partial class _MinMaxThreshold28 : UserControl, ISensor
    {
        public static readonly DependencyProperty SensorProperty = DependencyProperty.Register("Sensor",
                               typeof(Belvador.Sensor), typeof(_MinMaxThreshold28),
                               new UIPropertyMetadata(null));

        public _MinMaxThreshold28()
        {
            InitializeComponent();
        }

        public void Page_Load(object sender, RoutedEventArgs e)
        {
            string hyst, minThresh, maxThresh;

            // The shown values come from the Compass helpers rather than straight from sensor
            // fields. The Sensor passed is whatever the inherited DataContext holds when Loaded
            // fires.
            hyst = Belvador.Compass.HystForUI(Sensor);
            minThresh = Belvador.Compass.MinThreshForUI(Sensor);
            maxThresh = Belvador.Compass.MaxThreshForUI(Sensor);

            uxHysterisis.Text = hyst;
            uxMaxThreshold.Text = maxThresh;
            uxMinThreshold.Text = minThresh;

            uxHysterisisSlide.Minimum = 0;
            uxHysterisisSlide.Maximum = 5;
            uxHysterisisSlide.IsSnapToTickEnabled = true;
            uxHysterisisSlide.TickFrequency = 1;

            uxMaxThresholdSlide.Minimum = 0;
            uxMaxThresholdSlide.Maximum = 359;
            uxMaxThresholdSlide.IsSnapToTickEnabled = true;
            uxMaxThresholdSlide.TickFrequency = 1;

            uxMinThresholdSlide.Minimum = 0;
            uxMinThresholdSlide.Maximum = 359;
            uxMinThresholdSlide.IsSnapToTickEnabled = true;
            uxMinThresholdSlide.TickFrequency = 1;
        }

        /// <summary>
        /// Same DataContext-backed pattern as the other helper controls: setting it replaces this
        /// control's data context.
        /// </summary>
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
    }
}
