/*
 * Fills the threshold text boxes from the sensor's saved settings when the control loads, and
 * makes both sliders move in whole steps. The sensor is held as the DataContext.
 */
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows;
using Belvador;


namespace ZalleDex {
    /// <summary>
    /// Interaction logic for _MinMaxThreshold.xaml
    /// </summary>
    public partial class _MinMaxThresholdProfile69 : UserControl, ISensor {
        public static readonly DependencyProperty SensorProperty = DependencyProperty.Register("Sensor", typeof(Sensor), typeof(_MinMaxThresholdProfile69), new UIPropertyMetadata(null));
        public _MinMaxThresholdProfile69() {
            InitializeComponent();
        }

        public Sensor Sensor {
            // Null when the DataContext is unset or not a Sensor.
            get { return DataContext as Sensor; }
            set { DataContext = value; }
        }

        private void Page_Load(object sender, RoutedEventArgs e) {
            // For a sensor that VersionHelper reports as version 1.0, the text boxes keep their
            // existing text.
            if (!VersionHelper.IsVersion_1_0(Sensor)) {
                string max, min;
                BelvadorApplicationBase.ProfileSettingsForIntervalUI(Sensor, out min, out max);
                uxMintxtbx.Text = min;
                uxMaxtxtbx.Text = max;
            }

            // Snapping to ticks 1 apart keeps slider values whole, e.g. a drag to 12.6 settles at
            // 13.
            uxMaxThresholdSlide.TickFrequency = 1;
            uxMaxThresholdSlide.IsSnapToTickEnabled = true;
            uxMinThresholdSlide.TickFrequency = 1;
            uxMinThresholdSlide.IsSnapToTickEnabled = true;
        }
    }
}
