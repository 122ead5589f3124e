/*
 * Hosts a liquid-level calibration control, exposes the sensor through its DataContext and hands
 * the desktop reference to the inner control.
 */
using System.Windows;
using System.Windows.Controls;
using Belvador;

namespace ZalleDex.Views.Sensor.FenneTro._26
{
	/// <summary>
	/// Interaction logic for Calibrate26.xaml
	/// </summary>
	public partial class Calibrate26 : UserControl, ISensor, IDesktopInstance
	{
		public Calibrate26()
		{
			InitializeComponent();
		}

		#region Implementation of ISensor

		public Belvador.Sensor Sensor
		{
			get { return this.DataContext as Belvador.Sensor; }
			set { this.DataContext = value; }
		}

		#endregion

		#region Implementation of IDesktopInstance

		/// <summary>
		/// There is no field here; the value is stored on calibrate26 and read back from it.
		/// </summary>
		public Desktop DesktopInstance
		{
			get
			{
				return this.calibrate26.DesktopInstance;
			}
			set
			{
				this.calibrate26.DesktopInstance = value;
			}
		}

		#endregion
	}
}
