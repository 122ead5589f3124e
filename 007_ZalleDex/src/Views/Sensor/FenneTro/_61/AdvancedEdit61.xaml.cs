/*
 * Reuses the AdvancedEdit60 screen. DesktopInstance is forwarded to the inner control, which
 * inherits the Sensor placed in this control's DataContext.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZalleDex.Views.Sensor.FenneTro._61
{
	public partial class AdvancedEdit61 : UserControl, ISensor, IDesktopInstance
	{
		public AdvancedEdit61()
		{
			InitializeComponent();
		}
		
		public Desktop DesktopInstance
		{
			get	{ return uxAdvancedEdit60.DesktopInstance; }
			set	{ uxAdvancedEdit60.DesktopInstance = value; }
		}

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
	}
}
