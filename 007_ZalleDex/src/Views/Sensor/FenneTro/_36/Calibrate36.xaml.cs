/*
 * Wraps the CalibrateLiquidLevel editor. Sensor is held in DataContext for the inner editor to
 * inherit unless it sets its own. DesktopInstance is forwarded rather than stored here.
 */
#region Using Directives

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

using EllaTix;

using Belvador;

#endregion

namespace ZalleDex.Views.Sensor.FenneTro._36
{
	public partial class Calibrate36 : UserControl, ISensor, IDesktopInstance
	{
        public Belvador.Sensor Sensor
        {
            get { return this.DataContext as Belvador.Sensor; }
            set { this.DataContext = value; }
        }

        /// <summary>
        /// Reads and writes pass to the inner editor, which exists once InitializeComponent has
        /// run.
        /// </summary>
        public Desktop DesktopInstance
        {
            get
            {
                return calibrate36.DesktopInstance;
            }

            set
            {
                calibrate36.DesktopInstance = value;
            }
        }
		public Calibrate36()
		{
			this.InitializeComponent();
		}
	}
}
