/*
 * Fills a threshold panel from the sensor in DataContext. A helper supplies the hysteresis,
 * minimum and maximum as text, and three sliders are bounded and set to snap to their ticks.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace ZalleDex
{
    /// <summary>
    /// Interaction logic for _MinMaxHyst44.xaml
    /// </summary>
    public partial class _MinMaxHyst44 : UserControl, ISensor
    {

        // This is the properties of a sensor used by WPF to bind values to columns

        public static readonly DependencyProperty SensorProperty = DependencyProperty.Register("Sensor", typeof(Belvador.Sensor), typeof(_MinMaxHyst44), new UIPropertyMetadata(null));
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

        public _MinMaxHyst44()
        {
            InitializeComponent();
        }

        public void Page_Load(object sender, RoutedEventArgs e)
        {
            string strHystValue = "";
            string strMinValue = "";
            string strMaxValue = "";
            // The three strings start empty and are passed by ref so the helper can replace them;
            // it also receives the sensor, so Sensor must be set before Page_Load runs.
            Belvador.BelvadorApplicationBase.ProfileSettingsForIntervalUI(Sensor, ref strHystValue, ref strMinValue, ref strMaxValue);

            Int64 default_min = 0;
            Int64 default_max = 0;
            Belvador.BelvadorApplicationBase.DefaultThresholds(Sensor, out default_min, out default_max);

            uxMaxThreshold.Text = strMaxValue;
            uxMinThreshold.Text = strMinValue;
            uxHysterisis.Text = strHystValue;

            // Ticks count from Minimum, so with a step of 10 this slider snaps to 1, 11, 21 and so
            // on.
            uxMinThresholdSlide.Minimum = 1;
            uxMinThresholdSlide.IsSnapToTickEnabled = true;
            uxMinThresholdSlide.TickFrequency = 10;
            // 65535 is the largest unsigned 16-bit value and is the top of both threshold ranges.
            uxMinThresholdSlide.Maximum = 65535;

            uxMaxThresholdSlide.Minimum = 0;
            uxMaxThresholdSlide.Maximum = 65535;
            uxMaxThresholdSlide.IsSnapToTickEnabled = true;
            uxMaxThresholdSlide.TickFrequency = 10;

            // Hysteresis snaps in whole steps from 1 to 30.
            uxHysterisisSlide.Maximum = 30;
            uxHysterisisSlide.Minimum = 1;
            uxHysterisisSlide.IsSnapToTickEnabled = true;
            uxHysterisisSlide.TickFrequency = 1;
        }
    }
}
