/*
 * Shows the sensor's minimum and maximum thresholds when the panel loads. The threshold text and
 * unit label come from Belvador helpers, and both sliders are scaled by the sensor's transform
 * factor.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZalleDex
{
    public partial class _MinMaxThresh73 : UserControl, ISensor
    {
        public static readonly DependencyProperty SensorProperty = DependencyProperty.Register("Sensor", typeof(Belvador.Sensor), typeof(_MinMaxThresh73), new UIPropertyMetadata(null));

        public Belvador.Sensor Sensor { get { return DataContext as Belvador.Sensor; } set { DataContext = value; } }


        public _MinMaxThresh73()
        {
            InitializeComponent();
        }

        private void Page_Load(object sender, RoutedEventArgs e)
        {
            // label must already hold a value before it is passed by ref.
            string minvalue = ""; string maxvalue = ""; string label = "";

            Belvador.BelvadorApplicationBase.ProfileSettingsForIntervalUI(Sensor, out minvalue, out maxvalue);
            Belvador.BelvadorApplicationBase.ProfileLabelForScale(Sensor, ref label);

            // Every slider bound is a raw count times this factor. With 0.5, each slider runs from
            // 0.5 to 2147483647.5 in snapped steps of 0.5.
            double transform = Belvador.FilteredPulseCounter.GetTransform(Sensor.SensorID);

            uxMinSlide.Minimum = 1 * transform;
            uxMinSlide.IsSnapToTickEnabled = true;
            uxMinSlide.TickFrequency = 1 * transform;
            uxMinSlide.Maximum = uint.MaxValue * transform;

            uxMaxSlide.Minimum = 1 * transform;
            uxMaxSlide.Maximum = uint.MaxValue * transform;
            uxMaxSlide.IsSnapToTickEnabled = true;
            uxMaxSlide.TickFrequency = 1 * transform;

            // Only the text boxes receive the thresholds; the sliders' Value is left untouched
            // here.
            uxMaxThreshold.Text = maxvalue;
            uxMinThreshold.Text = minvalue;

            minLabel.Content = label;
            maxLabel.Content = label;
        }
    }
}
