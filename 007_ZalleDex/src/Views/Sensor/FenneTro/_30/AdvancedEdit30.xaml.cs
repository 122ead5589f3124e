/*
 * Hosts an AdvancedEdit2 control for these sensors and forwards the desktop instance to it.
 */
using System.Windows;
using System.Windows.Controls;
using Belvador;

namespace ZalleDex.Views.Sensor.FenneTro._30
{
    public partial class AdvancedEdit30 : ISensor, IDesktopInstance
    {
        public AdvancedEdit30()
        {
            InitializeComponent();
        }

        public Belvador.Sensor Sensor
        {
            get { return this.DataContext as Belvador.Sensor; }
            set { this.DataContext = value; }
        }

        /// <summary>
        /// Has no storage of its own: reads and writes go straight to the inner control, so this
        /// works only after InitializeComponent has created it.
        /// </summary>
        public Desktop DesktopInstance
        {
            get
            {
                return uxAdvancedEdit30.DesktopInstance;
            }
            set
            {
                uxAdvancedEdit30.DesktopInstance = value;
            }
        }
    }
}
