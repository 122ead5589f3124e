/*
 * Sets up the minimum and maximum threshold editors for a sensor whose units come from the
 * Ultrasonic helpers. Page_Load fetches the stored thresholds as text and the default limits as
 * whole numbers. It scales both from millimetres into the sensor's unit. The converted limits
 * become the range of both sliders, and the converted stored values become the text box contents.
 * Both sliders share one range and one tick step.
 */
using System.Windows;
using System.Windows.Controls;
using Belvador;
using EllaTix;

namespace ZalleDex
{
    public partial class _Threshhold67 : UserControl, ISensor
    {
        /// <summary>
        /// Public results of Page_Load. minthresh and maxthresh bound the sliders, minUIVal and
        /// maxUIVal are the displayed values, and step is the tick spacing. A unit that matches no
        /// branch leaves whatever values these fields held before.
        /// </summary>
        public double minthresh = 0, maxthresh = 0, minUIVal = 0, maxUIVal = 0, step = 1;
        public _Threshhold67()
        {
            InitializeComponent();
        }

        public Sensor Sensor
        {
            get { return this.DataContext as Sensor; }
            set { this.DataContext = value;}
        }

        public static readonly DependencyProperty SensorProperty = DependencyProperty.Register(
                "Sensor",
                typeof(Sensor),
                typeof(_Threshhold67),
                new UIPropertyMetadata(null));

        private void Page_Load(object sender, RoutedEventArgs e)
        {
            #region get setting layout components
            string minthreshold = "";
            string maxthreshold = "";
            BelvadorApplicationBase.ProfileSettingsForIntervalUI(Sensor, out minthreshold, out maxthreshold);

            string measurement = Ultrasonic.AbreviatedMesaurement(Ultrasonic.GetUnits(Sensor.SensorID));
            uxAbbrLabelmax.Content = measurement;
            uxAbbrLabelmin.Content = measurement;
            
            long minthres = 0;
            long maxthres = 0;
            // The defaults are in millimetres, which is why the Millimeter branch passes them
            // through unscaled.
            BelvadorApplicationBase.DefaultThresholds(Sensor, out minthres, out maxthres);

            string currentunit = Ultrasonic.GetUnits(Sensor.SensorID).ToString();
            string abrevmeasurement = Ultrasonic.AbreviatedMesaurement(Ultrasonic.GetUnits(Sensor.SensorID));
            
            // Each branch multiplies by its millimetre-to-unit factor. For example, with Inch a
            // default maximum of 500 becomes 500 × 0.0393701 ≈ 19.69, and a stored "250" is shown
            // as 9.842525.
            if (currentunit == "Centimeter")
            {
                minthresh = minthres * .1; maxthresh = maxthres * .1; minUIVal = minthreshold.ToDouble() * .1; maxUIVal = maxthreshold.ToDouble() * .1; step = 1;
            }
            if (currentunit == "Meter")
            {
                minthresh = minthres * .001; maxthresh = maxthres * .001; minUIVal = minthreshold.ToDouble() * .001; maxUIVal = maxthreshold.ToDouble() * .001; step = .1;
            }
            if (currentunit == "Inch")
            {
                minthresh = minthres * 0.0393701; maxthresh = maxthres * .0393701; minUIVal = minthreshold.ToDouble() * .0393701; maxUIVal = maxthreshold.ToDouble() * .0393701; step = 1;
            }
            if (currentunit == "Foot")
            {
                minthresh = minthres * .00328084; maxthresh = maxthres * .00328084; minUIVal = minthreshold.ToDouble() * .00328084; maxUIVal = maxthreshold.ToDouble() * .00328084; step = .1;
            }
            if (currentunit == "Yard")
            {
                minthresh = minthres * .00109361; maxthresh = maxthres * .00109361; minUIVal = minthreshold.ToDouble() * .00109361; maxUIVal = maxthreshold.ToDouble() * .00109361; step = .1;
            }
            if (currentunit == "Millimeter")
            {
                // Millimetre values are used as they are, with a tick step of 10.
                minthresh = minthres; maxthresh = maxthres; minUIVal = minthreshold.ToDouble(); maxUIVal = maxthreshold.ToDouble(); step = 10;
            }
            #endregion

            #region map back end settings to ui
            uxMinThresholdSlide.Minimum = minthresh;
            // With snapping on, the thumb stops only at Minimum plus whole multiples of step, so a
            // Centimeter slider moves in whole centimetres.
            uxMinThresholdSlide.IsSnapToTickEnabled = true;
            uxMinThresholdSlide.TickFrequency = step;
            uxMinThresholdSlide.Maximum = maxthresh;

            uxMaxThresholdSlide.Minimum = minthresh;
            uxMaxThresholdSlide.Maximum = maxthresh;
            uxMaxThresholdSlide.IsSnapToTickEnabled = true;
            uxMaxThresholdSlide.TickFrequency = step;
            
            // The text boxes show the unrounded converted numbers, such as 9.842525, not a value
            // snapped to a tick.
            uxMaxThreshold.Text = maxUIVal.ToString();
            uxMinThreshold.Text = minUIVal.ToString();
            
            uxAbbrLabelmax.Content = abrevmeasurement;
            uxAbbrLabelmin.Content = abrevmeasurement;            
            #endregion
        }
    }
}
