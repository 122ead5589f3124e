/*
 * Shows a sensor's calibration value beside a slider. When the control loads, it sets the slider's
 * range and fills the text from the sensor held in DataContext.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;


namespace ZalleDex
{
    /// <summary>
    /// Interaction logic for _AssessmentIntervalCalVal1_52.xaml
    /// </summary>
    public partial class _AssessmentIntervalCalVal1_52 : UserControl, ISensor
    {
        /// <summary>
        /// Registers a Sensor dependency property with a null default; the Sensor accessor below
        /// reads and writes DataContext instead.
        /// </summary>
        public static readonly DependencyProperty SensorProperty = DependencyProperty.Register("Sensor", typeof(Belvador.Sensor), typeof(_AssessmentIntervalCalVal1_52), new UIPropertyMetadata(null));


        // Constructor
        public _AssessmentIntervalCalVal1_52()
        {
            this.InitializeComponent();
        }


        // Sensor Object
        public Belvador.Sensor Sensor
        {
            get { return this.DataContext as Belvador.Sensor; }
            set { this.DataContext = value; }
        }



        // Page_Load
        void Page_Load(object sender, RoutedEventArgs e)
        {
            // The slider runs from 500 to 30000 and snaps to steps of 200 counted from the
            // minimum, such as 500, 700 and 900.
            this.uxCalibration1Slider.Minimum = 500.0;
            this.uxCalibration1Slider.Maximum = 30000.0;
            this.uxCalibration1Slider.IsSnapToTickEnabled = true;
            this.uxCalibration1Slider.TickFrequency = 200.0;    

            // The stored value is shown unscaled. Sensor must be set before load, or this line
            // throws.
            this.uxCalibration1.Text = this.Sensor.Calibration1.ToString();
        }
    }
}
