/*
 * Shows the sensor's three calibration values in text boxes when loaded, each clamped to the range
 * the edit screen enforces on save, with Calibration2 limited to 1000 to 50000. The parent screen
 * reads and locks these boxes.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZalleDex
{
	public partial class _CalValSet62 : UserControl, ISensor
	{
		public _CalValSet62()
		{
			InitializeComponent();
		}

		public static readonly DependencyProperty SensorProperty =
			DependencyProperty.Register("Sensor", typeof(Belvador.Sensor), typeof(_CalValSet62), new UIPropertyMetadata(null));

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
        /// Clamps only what is shown: a stored Calibration1 of 35000 shows "30000". The sensor's
        /// own value is unchanged until the parent saves. Requires a sensor in the inherited
        /// DataContext when loaded.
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

            // Display range is 1000 to 50000; for example, a stored 200 shows "1000".
            if (Sensor.Calibration2 < 1000)
                uxCalibration2.Text = "1000";
            else if (Sensor.Calibration2 > 50000)
                uxCalibration2.Text = "50000";
            else
                uxCalibration2.Text = Sensor.Calibration2.ToString();

            // Display range is 10 to 250; for example, a stored 300 shows "250".
            if (Sensor.Calibration3 < 10)
                uxCalibration3.Text = "10";
            else if (Sensor.Calibration3 > 250)
                uxCalibration3.Text = "250";
            else
                uxCalibration3.Text = Sensor.Calibration3.ToString();

		}
	}
}
