/*
 * Hosts a shared SimpleEdit2 editor, keeps the sensor in DataContext and passes the desktop
 * instance straight through to that inner editor.
 */
using System.Windows.Controls;

namespace ZalleDex.Views.Sensor.FenneTro._53
{
	public partial class SimpleEdit53 : UserControl, ISensor, IDesktopInstance
	{
		public Belvador.Sensor Sensor
		{
			get
			{
				// Yields null when DataContext holds no Belvador.Sensor.
				return (this.DataContext as Belvador.Sensor);
			}
			set
			{
				this.DataContext = value;
			}
		}

		public Desktop DesktopInstance
		{
			get { return this.simpleEdit53.DesktopInstance; }
			set { this.simpleEdit53.DesktopInstance = value; }
		}

		public SimpleEdit53()
		{
			InitializeComponent();
		}
	}
}
