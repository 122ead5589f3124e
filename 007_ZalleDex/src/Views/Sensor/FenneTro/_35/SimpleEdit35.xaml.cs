/*
 * Wraps the shared SimpleEdit2 editor. Sensor is held in DataContext for the inner editor to
 * inherit unless it sets its own. DesktopInstance is forwarded rather than stored here.
 */
#region Using Directives

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

using EllaTix;
using Belvador;

#endregion

namespace ZalleDex.Views.Sensor.FenneTro._35
{
	public partial class SimpleEdit35 : UserControl, ISensor, IDesktopInstance
	{
        public Belvador.Sensor Sensor
        {
            get { return this.DataContext as Belvador.Sensor; }
            set { this.DataContext = value; }
        }
		public SimpleEdit35()
		{
			this.InitializeComponent();
		}

        /// <summary>
        /// Reads and writes reach the inner editor created by InitializeComponent.
        /// </summary>
        public Desktop DesktopInstance
        {
            get
            {
                return simpleEdit35.DesktopInstance;
            }
            set
            {
                simpleEdit35.DesktopInstance = value;
            }
        }
	}
}
