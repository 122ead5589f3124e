/*
 * Shows a sensor's Calibration1 in whole units beside a slider from 1 to 600. The stored value is
 * in thousandths, so Page_Load divides by 1000 (5000 shows 5), reversing the times-1000 that
 * AdvancedEdit51 applies on save. The Sensor property reads DataContext, not the registered
 * SensorProperty.
 */
using System.Windows;
using System.Windows.Controls;
using EllaTix;

namespace ZalleDex
{
	/// <summary>
	/// Interaction logic for _AssessmentIntervalCalVal1_51.xaml
	/// </summary>
	public partial class _AssessmentIntervalCalVal1_51 : UserControl, ISensor
	{
		public static readonly DependencyProperty SensorProperty =
		DependencyProperty.Register("Sensor", typeof(Belvador.Sensor), typeof(_AssessmentIntervalCalVal1_51), new UIPropertyMetadata(null));

		public _AssessmentIntervalCalVal1_51()
		{
			InitializeComponent();
		}

		public Belvador.Sensor Sensor
		{
			get { return DataContext as Belvador.Sensor; }
			set
			{
				DataContext = value;
			}
		}

		private void Page_Load(object sender, RoutedEventArgs e)
		{
			uxCalibration1Slider.Minimum = 1;
			uxCalibration1Slider.Maximum = 600;
			uxCalibration1Slider.IsSnapToTickEnabled = true;
			uxCalibration1Slider.TickFrequency = 1;

			uxCalibration1.Text = (Sensor.Calibration1 / 1000).ToDouble().ToString();
		}
	}
}
