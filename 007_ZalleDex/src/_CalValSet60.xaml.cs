/*
 * Fills three text boxes with the sensor's calibration values when loaded, each clamped into the
 * range the edit screen accepts on save. The parent screen reads these boxes and locks them.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZalleDex
{
	public partial class _CalValSet60 : UserControl, ISensor
	{
		public _CalValSet60()
		{
			InitializeComponent();
		}

		public static readonly DependencyProperty SensorProperty =
			DependencyProperty.Register("Sensor", typeof(Belvador.Sensor), typeof(_CalValSet60), new UIPropertyMetadata(null));

		public Belvador.Sensor Sensor
		{
			get
			{
				return DataContext as Belvador.Sensor;
			}
			set
			{
				DataContext = value;
			}
		}

        /// <summary>
        /// Clamps for display only: a stored Calibration1 of 5 shows "20", and 40000 shows "30000".
        /// The sensor keeps its stored value until the parent saves the text. Needs a sensor in the
        /// inherited DataContext by load time.
        /// </summary>
        public void Page_Load(object sender, RoutedEventArgs e)
        {
            //Calibration
            if (Sensor.Calibration1 < 20)
                uxCalibration1.Text = "20";
            else if (Sensor.Calibration1 > 30000)
                uxCalibration1.Text = "30000";
            else
                uxCalibration1.Text = Sensor.Calibration1.ToString();

            // Display range is 1 to 500; for example, a stored 600 shows "500".
            if (Sensor.Calibration2 < 1)
                uxCalibration2.Text = "1";
            else if (Sensor.Calibration2 > 500)
                uxCalibration2.Text = "500";
            else
                uxCalibration2.Text = Sensor.Calibration2.ToString();

            // Display range is 10 to 250; for example, a stored 3 shows "10".
            if (Sensor.Calibration3 < 10)
                uxCalibration3.Text = "10";
            else if (Sensor.Calibration3 > 250)
                uxCalibration3.Text = "250";
            else
                uxCalibration3.Text = Sensor.Calibration3.ToString();

		}
	}
}
