/*
 * Shows a sensor's scaling range and label, read from ZeroToTwentyMilliamp by sensor ID once the
 * control loads.
 */
using Belvador;
using EllaTix;
using System.Windows;
using System.Windows.Controls;

namespace ZalleDex;

public partial class _LowHighLabel : UserControl, ISensor
{
	public static readonly DependencyProperty SensorProperty = DependencyProperty.Register( "Sensor", typeof( Sensor ), typeof( _LowHighLabel ), new UIPropertyMetadata( null ) );

	public _LowHighLabel( )
	{
		this.InitializeComponent( );
	}

	public Sensor Sensor
	{
		get => this.DataContext as Sensor;
		set => this.DataContext = value;
	}
	private void Page_Load( object sender, RoutedEventArgs eventArgs )
	{
		// Sensor must already be set through DataContext when Loaded fires. The boxes are filled
		// once and are not refreshed afterward.
		this.uxLowValue.Text = ZeroToTwentyMilliamp.GetLowValue( this.Sensor.SensorID ).ToDouble( ).ToString( );
		this.uxHighValue.Text = ZeroToTwentyMilliamp.GetHighValue( this.Sensor.SensorID ).ToDouble( ).ToString( );
		this.uxLabel.Text = ZeroToTwentyMilliamp.GetLabel( this.Sensor.SensorID ).ToString( );
	}
}
