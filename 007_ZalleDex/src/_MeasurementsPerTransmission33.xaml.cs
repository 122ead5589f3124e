#pragma warning disable HeapAnalyzerExplicitNewObjectRule // ExplicitNewObject
#pragma warning disable HeapAnalyzerImplicitCapture // Implicit lambda capture
using System.Windows;
using System.Windows.Controls;

namespace ZalleDex
{
	/// <summary>
	/// Interaction logic for _MeasurementsPerTransmission33.xaml
	/// </summary>
	public partial class _MeasurementsPerTransmission33 : UserControl, ISensor
	{
		public _MeasurementsPerTransmission33()
		{
			InitializeComponent();
		}

		private void Page_Load(object sender, RoutedEventArgs e)
		{
			uxCalibration1Slider.Minimum = 1;
			uxCalibration1Slider.Maximum = 60000;
			// Snapping with a tick frequency of 1 keeps the slider on whole numbers from 1 to
			// 60000.
			uxCalibration1Slider.IsSnapToTickEnabled = true;
			uxCalibration1Slider.TickFrequency = 1;
			// This throws if Sensor is null when Loaded fires.
			uxCalibration1.Text = Sensor.Calibration1.ToString();
		}

		public Belvador.Sensor Sensor
		{
			// Sensor is read from DataContext, so assigning DataContext elsewhere changes Sensor,
			// and it is null whenever DataContext is not a Belvador.Sensor.
			get { return this.DataContext as Belvador.Sensor; }
			set { this.DataContext = value; }
		}

		public readonly static DependencyProperty SensorProperty =
			DependencyProperty.Register("Sensor", typeof(Belvador.Sensor), typeof(_MeasurementsPerTransmission33), new UIPropertyMetadata(null));

	}
}
