/*
 * Thin wrapper around a shared AdvancedEditNoAware panel. DesktopInstance is passed through to
 * that panel, and Sensor lives in DataContext, which the inner panel inherits.
 */
using System.Windows;
using System.Windows.Controls;
using Belvador;
using System.ServiceProcess;

namespace ZalleDex.Views.Sensor.FenneTro._16
{
    public partial class AdvancedEdit16 : UserControl, ISensor, IDesktopInstance
    {
        /// <summary>
        /// Has no storage of its own; getting and setting both go to the inner panel.
        /// </summary>
        public Desktop DesktopInstance
        {
            get { return this.uxAdvancedEdit16.DesktopInstance; }
            set { this.uxAdvancedEdit16.DesktopInstance = value; }

        }
        public AdvancedEdit16()
        {
            InitializeComponent();
        }

        public Belvador.Sensor Sensor
        {
            get { return DataContext as Belvador.Sensor; }
            set { DataContext = value; }
        }
    }
}
