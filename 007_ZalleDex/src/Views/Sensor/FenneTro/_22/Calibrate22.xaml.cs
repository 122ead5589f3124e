/*
 * Calibrates a current-loop sensor by scaling its Calibration1 value by the ratio of a reference
 * reading to the sensor's own reading. Page_Load seeds both entries from the last data message.
 * uxSave_Click converts both entries onto the sensor's low/high scale and rewrites Calibration1.
 * uxDefault_Click resets and saves instead, and both buttons then reload the sensor and open its
 * details screen.
 */
namespace ZalleDex.Views.Sensor.FenneTro._22;

using Belvador;
using EllaTix;
using System;
using System.Windows;
using System.Windows.Controls;

public partial class Calibrate22 : UserControl, ISensor, IDesktopInstance {
	public Desktop DesktopInstance { get; set; }

	public Calibrate22( ) {
		this.InitializeComponent( );
	}

	public Sensor Sensor {
		get => this.DataContext as Sensor;
		set => this.DataContext = value;
	}
	private void Page_Load( object sender, RoutedEventArgs eventArgse ) {
		if(this.Sensor.CanUpdate) {
			this.CanUpdate.Visibility = System.Windows.Visibility.Visible;
			this.CantUpdate.Visibility = System.Windows.Visibility.Collapsed;
			// Both boxes start at the last plotted value with two decimals, or at 0 when the
			// sensor has no data message.
			this.uxObservable.Text = this.Sensor.LastDataMessage != null ? this.Sensor.LastDataMessage.AppBase.PlotValue.ToDouble( ).ToString( "0.00" ) : "0";
			this.uxActual.Text = this.Sensor.LastDataMessage != null ? this.Sensor.LastDataMessage.AppBase.PlotValue.ToDouble( ).ToString( "0.00" ) : "0";
		}
		else {
			this.CanUpdate.Visibility = System.Windows.Visibility.Collapsed;
			this.CantUpdate.Visibility = System.Windows.Visibility.Visible;
		}
	}

	private void uxDefault_Click( object sender, RoutedEventArgs eventArgse ) {
		this.Sensor.SetDefaults( );
		this.Sensor.Save( );
		this.DesktopInstance.UpdateSensorFromDatabase( this.Sensor.SensorID );
		this.DesktopInstance.SetMainContent( new SensorDetails( this.DesktopInstance.FindSensor( this.Sensor.SensorID ) ) );
	}

	private void uxSave_Click( object sender, RoutedEventArgs eventArgse ) {
		if(new Version( this.Sensor.FirmwareVersion ) > new Version( "2.0.0.0" )) {
			try {
				double lowOBSValue = ZeroToTwentyMilliamp.GetLowValue( this.Sensor.SensorID );
				double highOBSValue = ZeroToTwentyMilliamp.GetHighValue( this.Sensor.SensorID );
				// Each entry is interpolated against the points (low, 0) and (high, 20). Example:
				// with a range of 0–100 and Calibration1 20470, an observed 50 and an actual 55
				// give 10 and 11, then Etao 510, Etaref 561 and Teff 510. The new Calibration1 is
				// 22517, the old value times 561/510.
				double OBSm = this.uxObservable.Text.ToDouble( ).LinearInterpolation( lowOBSValue, 0, highOBSValue, 20 );
				double ACTm = this.uxActual.Text.ToDouble( ).LinearInterpolation( lowOBSValue, 0, highOBSValue, 20 );
				int Etao = (OBSm * 100 * 51 / 100).ToInt( );
				int Etaref = (ACTm * 100 * 51 / 100).ToInt( );
				// A zero or negative count skips the update, but the screen still returns to the
				// details view.
				if(Etao > 0 && Etaref > 0) {
					int Teff = (Etao * 20470 / this.Sensor.Calibration1).ToInt( );
					this.Sensor.Calibration1 = (Etaref * 20470 / Teff);
					this.Sensor.Save( );
				}
				this.DesktopInstance.UpdateSensorFromDatabase( this.Sensor.SensorID );
				this.DesktopInstance.SetMainContent( new SensorDetails( this.DesktopInstance.FindSensor( this.Sensor.SensorID ) ) );
			}
			catch(Exception ex) {
				_ = MessageBox.Show( "error: " + ex.Message );
			}
		}
	}
}
