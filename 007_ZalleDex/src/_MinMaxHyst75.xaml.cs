/*
 * Fills a pitch, roll and hysteresis editor from a sensor held in DataContext when it loads. It
 * also limits its four sliders to whole degrees between -180 and 180.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Belvador;

namespace ZalleDex
{
    /// <summary>
    /// Interaction logic for _MinMaxHyst.xaml
    /// </summary>
    public partial class _MinMaxHyst75 : UserControl, ISensor
    {
        public static readonly DependencyProperty SensorProperty = DependencyProperty.Register("Sensor", typeof(Belvador.Sensor), typeof(_MinMaxHyst75), new UIPropertyMetadata(null));

        public _MinMaxHyst75()
        {
            InitializeComponent();
        }

        public Belvador.Sensor Sensor
        {
            get { return DataContext as Belvador.Sensor; }
            set { DataContext = value; }
        }

        /// <summary>
        /// Needs Sensor to be set before loading. The four limits and the hysteresis text come from
        /// Tilt, and blank hysteresis text is shown as "0".
        /// </summary>
        void Page_Load(object sender, RoutedEventArgs e)
        {
            

            int pitchMin = Tilt.GetPitchMin(this.Sensor);
            int pitchMax = Tilt.GetPitchMax(this.Sensor);
            int rollMin= Tilt.GetRollMin(this.Sensor);
            int rollMax = Tilt.GetRollMax(this.Sensor);
            string ToDisplay = Tilt.HystForUI(Sensor);

            uxPitchMaxTxt.Text = pitchMax.ToString();
            uxPitchMinTxt.Text = pitchMin.ToString();
            uxRollMaxTxt.Text = rollMax.ToString();
            uxRollMinTxt.Text = rollMin.ToString();
            uxHystTxt.Text = (String.IsNullOrWhiteSpace(ToDisplay)) ? "0" : ToDisplay;

            // Each slider gets the same -180 to 180 range and snaps to steps of 1, so a dragged
            // value is always a whole degree within range.
            uxPitchMaxSlide.Minimum = -180;
            uxPitchMaxSlide.Maximum = 180;
            uxPitchMaxSlide.TickFrequency = 1;
            uxPitchMaxSlide.IsSnapToTickEnabled = true;

            uxPitchMinSlide.TickFrequency = 1;
            uxPitchMinSlide.IsSnapToTickEnabled = true;
            uxPitchMinSlide.Minimum = -180;
            uxPitchMinSlide.Maximum = 180;

            uxRollMinSlide.Minimum = -180;
            uxRollMinSlide.Maximum = 180;
            uxRollMinSlide.TickFrequency = 1;
            uxRollMinSlide.IsSnapToTickEnabled = true;

            uxRollMaxSlide.TickFrequency = 1;
            uxRollMaxSlide.IsSnapToTickEnabled = true;
            uxRollMaxSlide.Minimum = -180;
            uxRollMaxSlide.Maximum = 180;
        }
    }
}
