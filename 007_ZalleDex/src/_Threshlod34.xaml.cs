/*
 * On load, fixes both threshold sliders to the range 0 to 500 in whole steps and shows the
 * sensor's minimum and maximum thresholds taken from their upper bits.
 */
#region Using Directives

using System.Windows;
using System.Windows.Controls;

using EllaTix;

#endregion

namespace ZalleDex
{
	/// <summary>
	/// Interaction logic for _Threshold34.xaml
	/// </summary>

	public partial class _Threshold34 : UserControl, ISensor
	{
		
		/// <summary>
		/// The Sensor property below reads and writes DataContext rather than this registered
		/// property.
		/// </summary>
		public static readonly DependencyProperty SensorProperty = DependencyProperty.Register("Sensor", typeof(Belvador.Sensor), typeof(_Threshold34), new UIPropertyMetadata(null));

		public _Threshold34()
		{
			this.InitializeComponent();
		}

		public Belvador.Sensor Sensor
		{ get { return this.DataContext as Belvador.Sensor; } set { this.DataContext = value; } }

		private void Page_Load(object sender, RoutedEventArgs e)
		{
            uxMaxThresholdSlider.Maximum = 500;
            uxMaxThresholdSlider.Minimum = 0;
            uxMinThresholdSlider.Maximum = 500;
            uxMinThresholdSlider.Minimum = 0;
           
            uxMaxThresholdSlider.IsSnapToTickEnabled = true;
            uxMaxThresholdSlider.TickFrequency = 1;
            uxMinThresholdSlider.IsSnapToTickEnabled = true;
            uxMinThresholdSlider.TickFrequency = 1;

            // Shifting right by 16 drops the low 16 bits, so a stored 3276800 (50 << 16) is shown
            // as 50.
            uxMinThreshold.Text = (Sensor.MinimumThreshold >> 16).ToString();
            uxMaxThreshold.Text = (Sensor.MaximumThreshold >> 16).ToString();
                      
        }
	}
}
