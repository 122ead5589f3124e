/*
 * Code-behind loading markup that wraps the shared Notification2 control.
 */
using EllaTix;
using System.Windows.Controls;

namespace ZalleDex.Views.Sensor.FenneTro._53
{
	public partial class Notification53 : UserControl
	{
		public Notification53()
		{
			this.InitializeComponent();
		}
	}
}
