/*
 * Sets up the threshold and hysteresis editors for a temperature sensor when the control loads. It
 * reads the stored profile strings for minimum, maximum and hysteresis and takes the sensor's
 * default thresholds as slider bounds. It scales those bounds down by ten and converts them to
 * Fahrenheit when the sensor uses that unit, then applies the ranges. The sensor comes from
 * DataContext and must be set before Loaded fires.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Belvador;
using EllaTix;

namespace ZalleDex
{
    public partial class _MinMaxThreshold2 : ISensor
    {
        public _MinMaxThreshold2()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Every branch below applies the same setup. The unit matters only through min and max,
        /// which are already converted by the time the branches run.
        /// </summary>
        public void Page_Load(object sender, RoutedEventArgs e)
        {
            // The helpers pass all three out, so they are always assigned.
            string strHys = "";
            string strMinT = "";
            string strMaxT = "";

            BelvadorApplicationBase.ProfileSettingsForIntervalUI(Sensor, out strMinT, out strMaxT);
            BelvadorApplicationBase.ProfileSettingsForIntervalUI(Sensor, out strHys);

            // get default values
            Int64 min, max;
            // The defaults become the bounds of both threshold sliders.
            BelvadorApplicationBase.DefaultThresholds(Sensor, out min, out max);
            // reduce
            min = min / 10;
            max = max / 10;

            // convert to Fahrenheit when needed
            if (Temperature.IsFahrenheit(Sensor.SensorID))
            {
                // Conversion runs after the division, so it works on whole degrees Celsius, and
                // the result is cast back to a whole number.
                min = ExtentionMethods.ToFahrenheit(min.ToDouble()).ToLong();
                max = ExtentionMethods.ToFahrenheit(max.ToDouble()).ToLong();
            }         


            // Application IDs 35 and 46 get their own branches; all other sensors share the last
            // one.
            if (Sensor.BelvadorApplicationID == 35)
            {
                if (Temperature.IsFahrenheit(Sensor.SensorID))
                {
                    // Both threshold sliders share the one range, min to max, and snap to whole
                    // degrees.
                    uxMinThresholdSlide.Minimum = min;
                    uxMinThresholdSlide.IsSnapToTickEnabled = true;
                    uxMinThresholdSlide.TickFrequency = 1;
                    uxMinThresholdSlide.Maximum = max;

                    uxMaxThresholdSlide.Minimum = min;
                    uxMaxThresholdSlide.Maximum = max;
                    uxMaxThresholdSlide.IsSnapToTickEnabled = true;
                    uxMaxThresholdSlide.TickFrequency = 1;

                    // Hysteresis runs from 0 to 5 in whole steps in either unit.
                    uxHysterisisSlide.Maximum = 5;
                    uxHysterisisSlide.Minimum = 0;
                    uxHysterisisSlide.IsSnapToTickEnabled = true;
                    uxHysterisisSlide.TickFrequency = 1;

                    // The text boxes take the stored profile strings as they are, without clamping
                    // them to the slider ranges.
                    uxHysterisis.Text = strHys;
                    uxMaxThreshold.Text = strMaxT;
                    uxMinThreshold.Text = strMinT;
                }
                else
                {
                    uxMinThresholdSlide.Minimum = min;
                    uxMinThresholdSlide.IsSnapToTickEnabled = true;
                    uxMinThresholdSlide.TickFrequency = 1;
                    uxMinThresholdSlide.Maximum = max;

                    uxMaxThresholdSlide.Minimum = min;
                    uxMaxThresholdSlide.Maximum = max;
                    uxMaxThresholdSlide.IsSnapToTickEnabled = true;
                    uxMaxThresholdSlide.TickFrequency = 1;

                    uxHysterisisSlide.Maximum = 5;
                    uxHysterisisSlide.Minimum = 0;
                    uxHysterisisSlide.IsSnapToTickEnabled = true;
                    uxHysterisisSlide.TickFrequency = 1;

                    uxHysterisis.Text = strHys;
                    uxMaxThreshold.Text = strMaxT;
                    uxMinThreshold.Text = strMinT;
                }

            }
            else if (Sensor.BelvadorApplicationID == 46)
            {
                if (Temperature.IsFahrenheit(Sensor.SensorID))
                {
                    uxMinThresholdSlide.Minimum = min;
                    uxMinThresholdSlide.IsSnapToTickEnabled = true;
                    uxMinThresholdSlide.TickFrequency = 1;
                    uxMinThresholdSlide.Maximum = max;

                    uxMaxThresholdSlide.Minimum = min;
                    uxMaxThresholdSlide.Maximum = max;
                    uxMaxThresholdSlide.IsSnapToTickEnabled = true;
                    uxMaxThresholdSlide.TickFrequency = 1;

                    uxHysterisisSlide.Maximum = 5;
                    uxHysterisisSlide.Minimum = 0;
                    uxHysterisisSlide.IsSnapToTickEnabled = true;
                    uxHysterisisSlide.TickFrequency = 1;

                    uxHysterisis.Text = strHys;
                    uxMaxThreshold.Text = strMaxT;
                    uxMinThreshold.Text = strMinT;
                }
                else
                {
                    uxMinThresholdSlide.Minimum = min;
                    uxMinThresholdSlide.IsSnapToTickEnabled = true;
                    uxMinThresholdSlide.TickFrequency = 1;
                    uxMinThresholdSlide.Maximum = max;

                    uxMaxThresholdSlide.Minimum = min;
                    uxMaxThresholdSlide.Maximum = max;
                    uxMaxThresholdSlide.IsSnapToTickEnabled = true;
                    uxMaxThresholdSlide.TickFrequency = 1;

                    uxHysterisisSlide.Maximum = 5;
                    uxHysterisisSlide.Minimum = 0;
                    uxHysterisisSlide.IsSnapToTickEnabled = true;
                    uxHysterisisSlide.TickFrequency = 1;

                    uxHysterisis.Text = strHys;
                    uxMaxThreshold.Text = strMaxT;
                    uxMinThreshold.Text = strMinT;
                }
            }
            else
            {
                // Fallback for every other application ID, with the same ranges as the branches
                // above.
                if (Temperature.IsFahrenheit(Sensor.SensorID))
                {
                    uxMinThresholdSlide.Minimum = min;
                    uxMinThresholdSlide.IsSnapToTickEnabled = true;
                    uxMinThresholdSlide.TickFrequency = 1;
                    uxMinThresholdSlide.Maximum = max;

                    uxMaxThresholdSlide.Minimum = min;
                    uxMaxThresholdSlide.Maximum = max;
                    uxMaxThresholdSlide.IsSnapToTickEnabled = true;
                    uxMaxThresholdSlide.TickFrequency = 1;

                    uxHysterisisSlide.Maximum = 5;
                    uxHysterisisSlide.Minimum = 0;
                    uxHysterisisSlide.IsSnapToTickEnabled = true;
                    uxHysterisisSlide.TickFrequency = 1;

                    uxHysterisis.Text = strHys;
                    uxMaxThreshold.Text = strMaxT;
                    uxMinThreshold.Text = strMinT;
                }
                else
                {
                    // Here Maximum is set before the snap settings, unlike the other branches; the
                    // final slider state is the same.
                    uxMinThresholdSlide.Minimum = min;
                    uxMinThresholdSlide.Maximum = max;
                    uxMinThresholdSlide.IsSnapToTickEnabled = true;
                    uxMinThresholdSlide.TickFrequency = 1;

                    uxMaxThresholdSlide.Minimum = min;
                    uxMaxThresholdSlide.Maximum = max;
                    uxMaxThresholdSlide.IsSnapToTickEnabled = true;
                    uxMaxThresholdSlide.TickFrequency = 1;

                    uxHysterisisSlide.Maximum = 5;
                    uxHysterisisSlide.Minimum = 0;
                    uxHysterisisSlide.IsSnapToTickEnabled = true;
                    uxHysterisisSlide.TickFrequency = 1;

                    uxHysterisis.Text = strHys;
                    uxMaxThreshold.Text = strMaxT;
                    uxMinThreshold.Text = strMinT;
                }
            }
        }

       /// <summary>
       /// Reads and writes DataContext, so binding a sensor to this control means setting its
       /// DataContext.
       /// </summary>
       public Sensor Sensor
        {
            get { return this.DataContext as Sensor; }
            set { this.DataContext = value; }
        }

        public static readonly DependencyProperty SensorProperty = DependencyProperty.Register("Sensor", typeof(Sensor), typeof(_MinMaxThreshold2), new UIPropertyMetadata(null));
    }   
}
