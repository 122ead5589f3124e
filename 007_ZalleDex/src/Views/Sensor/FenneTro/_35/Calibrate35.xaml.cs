/*
 * Wraps the shared Calibrate2 editor. Sensor is this control's DataContext, which the inner editor
 * inherits unless it sets its own. DesktopInstance is kept only on the inner editor.
 */
#region Using Directives

using System.Windows;
using System.Windows.Controls;

using EllaTix;
using Belvador;

#endregion

namespace ZalleDex.Views.Sensor.FenneTro._35
{
	public partial class Calibrate35 : UserControl, ISensor, IDesktopInstance
	{
        public Belvador.Sensor Sensor
        {
            get { return this.DataContext as Belvador.Sensor; }
            set { this.DataContext = value; }
        }
        /// <summary>
        /// Forwards to the inner editor, which is created by InitializeComponent.
        /// </summary>
        public Desktop DesktopInstance
        {
            get
            {
                return calibration35.DesktopInstance;
            }

            set
            {
                calibration35.DesktopInstance = value;
            }
        }
		public Calibrate35()
		{
			this.InitializeComponent();
		}
	}
}
