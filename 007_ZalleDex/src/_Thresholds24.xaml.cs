/*
 * A threshold editor with minimum and maximum sliders, both limited on load to whole numbers from
 * 0 to 100.
 */
using System.Windows;
using System.Windows.Controls;

using Belvador;

namespace ZalleDex
{
	/// <summary>
	/// Interaction logic for _Thresholds24.xaml
	/// </summary>
	public partial class _Thresholds24 : UserControl, ISensor
	{
		public _Thresholds24()
		{
			InitializeComponent();
		}

		#region Implementation of ISensor

		public Belvador.Sensor Sensor
		{
			get { return this.DataContext as Belvador.Sensor; }
			set { this.DataContext = value; }
		}

		/// <summary>
		/// Registered under the name "Sensor", but the Sensor property above reads and writes the
		/// DataContext.
		/// </summary>
		public static readonly DependencyProperty SensorProperty =
								DependencyProperty.Register("Sensor",
								typeof(Belvador.Sensor), typeof(_Thresholds24));

		#endregion
	
		/// <summary>
		/// Runs on every Loaded event, so each time the control loads it sets these ranges again.
		/// </summary>
		private void Page_Load(object sender, RoutedEventArgs e)
		{
			uxMinThresholdSlider.Minimum = 0;
			uxMinThresholdSlider.Maximum = 100;

			uxMaxThresholdSlider.Minimum = 0;
			uxMaxThresholdSlider.Maximum = 100;

			uxMinThresholdSlider.IsSnapToTickEnabled = true;
			uxMinThresholdSlider.TickFrequency = 1;

			uxMaxThresholdSlider.IsSnapToTickEnabled = true;
			uxMaxThresholdSlider.TickFrequency = 1;

		}

	}
}
