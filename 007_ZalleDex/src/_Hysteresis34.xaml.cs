/*
 * On load, fills text boxes with the sensor's current hysteresis and minimum and maximum
 * thresholds for temperature, gas concentration and time-weighted average, all read through the
 * Gas_CO static helpers. Each min and max slider pair is then bounded by the type's default limits
 * and snapped to whole steps. Temperature figures are converted to Fahrenheit when the sensor is
 * set to that scale. Sensor comes from DataContext and must be bound before Loaded fires.
 */
using System.Windows;
using System.Windows.Controls;

using EllaTix;
using Belvador;

namespace ZalleDex
{
    /// <summary>
    /// Interaction logic for _Hysteresis34.xaml
    /// </summary>
    public partial class _Hysteresis34 : UserControl
    {
        /// <summary>
        /// The Sensor property below reads and writes DataContext rather than this registered
        /// property.
        /// </summary>
        public static readonly DependencyProperty SensorProperty = DependencyProperty.Register("Sensor", typeof(Belvador.Sensor), typeof(_Hysteresis34), new UIPropertyMetadata(null));

        public _Hysteresis34()
        {
            InitializeComponent();
        }

        public Belvador.Sensor Sensor
        {
            get { return this.DataContext as Belvador.Sensor; }
            set { this.DataContext = value; }
        }

        private void Page_Load(object sender, RoutedEventArgs e)
        {
            double tmpTempHyst = Belvador.Gas_CO.TemperatureHysteresis(Sensor);
            double tmpTempMin = Belvador.Gas_CO.TemperatureMinimumThreshold(Sensor);
            double tmpTempMax = Belvador.Gas_CO.TemperatureMaximumThreshold(Sensor);
            if (Belvador.Gas_CO.IsFahrenheit(Sensor.SensorID))
            {
                // Hysteresis is a difference, so it is only scaled by 9/5 with no offset: 2
                // becomes 3.6. The absolute thresholds go through ToFahrenheit instead.
                tmpTempHyst = tmpTempHyst * 9 / 5;
                tmpTempMin = tmpTempMin.ToFahrenheit();
                tmpTempMax = tmpTempMax.ToFahrenheit();
            }

            uxTempHyst.Text = tmpTempHyst.ToString();
            uxTempMinThreshold.Text = tmpTempMin.ToString();
            uxTempMaxThreshold.Text = tmpTempMax.ToString();

            // Concentration and average values are shown exactly as returned, with no unit
            // conversion.
            uxPPMHyst.Text = Belvador.Gas_CO.ConcentrationHysteresis(Sensor).ToString();
            uxPPMMinThreshold.Text = Belvador.Gas_CO.ConcentrationMinimumThreshold(Sensor).ToString();
            uxPPMMaxThreshold.Text = Belvador.Gas_CO.ConcentrationMaximumThreshold(Sensor).ToString();

            uxTWAHyst.Text = Belvador.Gas_CO.AverageHysteresis(Sensor).ToString();
            uxTWAMinThreshold.Text = Belvador.Gas_CO.AverageMinimumThreshold(Sensor).ToString();
            uxTWAMaxThreshold.Text = Belvador.Gas_CO.AverageMaximumThreshold(Sensor).ToString();

            // The double cast keeps the fraction that integer division by ten would drop, so a
            // stored 255 becomes 25.5.
            double tmpTempMinDefault = (double)Belvador.Gas_CO.TemperatureDefaultMinThreshold / 10;
            double tmpTempMaxDefault = (double)Belvador.Gas_CO.TemperatureDefaultMaxThreshold / 10;
            long tmpAvgMinDefault = Belvador.Gas_CO.AverageDefaultMinThreshold;
            long tmpAvgMaxDefault = Belvador.Gas_CO.AverageDefaultMaxThreshold;
            long tmpPPMMinDefault = Belvador.Gas_CO.ConcentrationDefaultMinThreshold;
            long tmpPPMMaxDefault = Belvador.Gas_CO.ConcentrationDefaultMaxThreshold;

            if (Belvador.Gas_CO.IsFahrenheit(Sensor.SensorID))
            {
                // Converted Fahrenheit defaults are passed through ToInt, giving whole-number
                // slider bounds that line up with the tick frequency of 1.
                int Min = tmpTempMinDefault.ToDouble().ToFahrenheit().ToInt();
                int Max = tmpTempMaxDefault.ToDouble().ToFahrenheit().ToInt();
                tmpTempMaxDefault = Max;
                tmpTempMinDefault = Min;
            }

            // Min and max sliders share the same range, so nothing here keeps the minimum below
            // the maximum.
            uxTempMinThresholdSlide.Minimum = tmpTempMinDefault;
            uxTempMinThresholdSlide.Maximum = tmpTempMaxDefault;
            uxTempMinThresholdSlide.IsSnapToTickEnabled = true;
            uxTempMinThresholdSlide.TickFrequency = 1;
            uxTempMaxThresholdSlide.Minimum = tmpTempMinDefault;
            uxTempMaxThresholdSlide.Maximum = tmpTempMaxDefault;
            uxTempMaxThresholdSlide.IsSnapToTickEnabled = true;
            uxTempMaxThresholdSlide.TickFrequency = 1;

            // Concentration and average sliders use the default limits directly, without scaling.
            uxPPMMinThresholdSlide.Minimum = tmpPPMMinDefault;
            uxPPMMinThresholdSlide.Maximum = tmpPPMMaxDefault;
            uxPPMMinThresholdSlide.IsSnapToTickEnabled = true;
            uxPPMMinThresholdSlide.TickFrequency = 1;
            uxPPMMaxThresholdSlide.Minimum = tmpPPMMinDefault;
            uxPPMMaxThresholdSlide.Maximum = tmpPPMMaxDefault;
            uxPPMMaxThresholdSlide.IsSnapToTickEnabled = true;
            uxPPMMaxThresholdSlide.TickFrequency = 1;

            uxTWAMinThresholdSlide.Minimum = tmpAvgMinDefault;
            uxTWAMinThresholdSlide.Maximum = tmpAvgMaxDefault;
            uxTWAMinThresholdSlide.IsSnapToTickEnabled = true;
            uxTWAMinThresholdSlide.TickFrequency = 1;
            uxTWAMaxThresholdSlide.Minimum = tmpAvgMinDefault;
            uxTWAMaxThresholdSlide.Maximum = tmpAvgMaxDefault;
            uxTWAMaxThresholdSlide.IsSnapToTickEnabled = true;
            uxTWAMaxThresholdSlide.TickFrequency = 1;
        }
    }
}
