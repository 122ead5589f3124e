/*
 * Wraps the shared AdvancedEdit2 editor. The Sensor bound here reaches the inner editor through
 * DataContext inheritance unless that editor sets its own. DesktopInstance stores nothing locally
 * and is forwarded to the inner editor.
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
	public partial class AdvancedEdit35 : UserControl, ISensor, IDesktopInstance
	{
        public Belvador.Sensor Sensor
        {
            get { return this.DataContext as Belvador.Sensor; }
            set { this.DataContext = value; }
        }
        /// <summary>
        /// Reads and writes pass straight to the inner editor, which exists once
        /// InitializeComponent has run.
        /// </summary>
        public Desktop DesktopInstance
        {
            get
            {
                return uxAdvancedEdit35.DesktopInstance;
            }
            set
            {
                uxAdvancedEdit35.DesktopInstance = value;
            }
        }
		public AdvancedEdit35()
		{
			this.InitializeComponent();
		}
	}
}
