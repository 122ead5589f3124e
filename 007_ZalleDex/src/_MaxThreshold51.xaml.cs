/*
 * Shows a sensor's maximum threshold in whole units beside a slider from 1 to 500. Page_Load
 * divides the stored thousandths by 1000, so 2000 shows "2", undoing AdvancedEdit51's times-1000
 * on save. Sensor comes from DataContext and must be set before the control loads.
 */
using System.Windows;
using System.Windows.Controls;
using EllaTix;

namespace ZalleDex
{
	/// <summary>
	/// Interaction logic for _MaxThreshold51.xaml
	/// </summary>
	public partial class _MaxThreshold51 : UserControl, ISensor
	{
		public static readonly DependencyProperty SensorProperty =
		DependencyProperty.Register("Sensor", typeof(Belvador.Sensor), typeof(_MaxThreshold51), new UIPropertyMetadata(null));

		public _MaxThreshold51()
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
			uxMaxThresholdSlider.Minimum = 1;
			uxMaxThresholdSlider.Maximum = 500;
			uxMaxThresholdSlider.IsSnapToTickEnabled = true;
			uxMaxThresholdSlider.TickFrequency = 1;

			uxMaxThreshold.Text = (Sensor.MaximumThreshold / 1000).ToString();
		}
	}
}
