/*
 * User control that keeps its bound sensor in its DataContext and passes its desktop reference
 * straight through to the inner uxAdvancedEdit66 element.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Belvador;

namespace ZalleDex.Views.Sensor.FenneTro._66
{
	public partial class AdvancedEdit66 : UserControl, ISensor, IDesktopInstance
	{
		public AdvancedEdit66()
		{
			this.InitializeComponent();
		}


		public Belvador.Sensor Sensor
		{
			// Returns null whenever the DataContext holds anything other than a Belvador.Sensor.
			get { return this.DataContext as Belvador.Sensor; }
			set { this.DataContext = value; }
		}
        public Desktop DesktopInstance
        {
            get { return uxAdvancedEdit66.DesktopInstance; }
            set { uxAdvancedEdit66.DesktopInstance = value; }
        }

    }
}
