/*
 * Shows a sensor's stored integer thresholds and hysteresis as display values, choosing a divisor
 * from the sensor's application ID. The three boxes are filled once on Loaded from the Sensor held
 * in DataContext, and nothing is written back.
 */
using Belvador;
using EllaTix;
using System.Windows;
using System.Windows.Controls;

namespace ZalleDex;

public partial class _MinMaxHyst : UserControl, ISensor
{
	public static readonly DependencyProperty SensorProperty = DependencyProperty.Register( "Sensor", typeof( Sensor ), typeof( _MinMaxHyst ), new UIPropertyMetadata( null ) );

	public _MinMaxHyst( )
	{
		this.InitializeComponent( );
	}

	public Sensor Sensor
	{
		get => this.DataContext as Sensor;
		set => this.DataContext = value;
	}
	private void Page_Load( object sender, RoutedEventArgs eventArgse )
	{
		// These IDs store thousandths, so a MaximumThreshold of 2550 shows as 2.55.
		if(this.Sensor.BelvadorApplicationID == 25 || this.Sensor.BelvadorApplicationID == 59 || this.Sensor.BelvadorApplicationID == 1 )
		{
			this.uxHysteresis.Text = (this.Sensor.Hysteresis / 1000.0).ToString( "0.00" );
			this.uxMaxThreshold.Text = (this.Sensor.MaximumThreshold / 1000.0).ToString( "0.00" );
			this.uxMinThreshold.Text = (this.Sensor.MinimumThreshold / 1000.0).ToString( "0.00" );
		}
		else if(this.Sensor.BelvadorApplicationID == 26 || this.Sensor.BelvadorApplicationID == 36 || this.Sensor.BelvadorApplicationID == 22 )
		{
			// These IDs store hundredths, so 2550 shows as 25.50, and the 0.00 format always keeps
			// two decimals.
			this.uxHysteresis.Text = (this.Sensor.Hysteresis / 100.0).ToString( "0.00" );
			this.uxMaxThreshold.Text = (this.Sensor.MaximumThreshold / 100.0).ToString( "0.00" );
			this.uxMinThreshold.Text = (this.Sensor.MinimumThreshold / 100.0).ToString( "0.00" );
		}
		else if(this.Sensor.BelvadorApplicationID == 32 || this.Sensor.BelvadorApplicationID == 41  )
		{
			this.uxHysteresis.Text = (this.Sensor.Hysteresis / 10.0).ToString( "0.00" );
			// These IDs store tenths, so a MaximumThreshold of 255 shows as 25.50.
			this.uxMaxThreshold.Text = (this.Sensor.MaximumThreshold / 10.0).ToString( "0.00" );
			this.uxMinThreshold.Text = (this.Sensor.MinimumThreshold / 10.0).ToString( "0.00" );
		}
		else if(this.Sensor.BelvadorApplicationID == 34 )
		{
			this.uxHysteresis.Text = (this.Sensor.Hysteresis >> 16).ToString( );
			this.uxMinThreshold.Text = ((this.Sensor.MinimumThreshold >> 16) - 65336).ToString( );
			this.uxMaxThreshold.Text = ((this.Sensor.MaximumThreshold >> 16) - 500).ToString( );
		}
		else // we cover all the rest here
		{
			// Values appear as raw integers, with no scaling or decimal format.
			this.uxHysteresis.Text = this.Sensor.Hysteresis.ToString( );
			this.uxMaxThreshold.Text = this.Sensor.MaximumThreshold.ToString( );
			this.uxMinThreshold.Text = this.Sensor.MinimumThreshold.ToString( );
		}
	}
}
