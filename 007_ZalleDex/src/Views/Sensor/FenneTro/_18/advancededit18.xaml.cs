/*
 * An advanced edit page for a sensor. It holds the sensor in DataContext and passes the desktop
 * reference to an inner advancedEdit control.
 */
using System.Windows;
using Belvador;
using ZalleDex.Views.UserControls;
using EllaTix;

namespace ZalleDex.Views.Sensor.FenneTro._18
{
    /// <summary>
    /// Interaction logic for AdvancedEdit18.xaml
    /// </summary>
    public partial class AdvancedEdit18 : ISensor, IDesktopInstance
    {
        /// <summary>
        /// Children inherit DataContext, so the inner control sees the same sensor.
        /// </summary>
        public Belvador.Sensor Sensor
        {
            get { return DataContext as Belvador.Sensor; }
            set { DataContext = value; }
        }
        
        public AdvancedEdit18()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Holds no state of its own; reads and writes go to the inner control.
        /// </summary>
        public Desktop DesktopInstance { get { return advancedEdit.DesktopInstance; } set { advancedEdit.DesktopInstance = value; } }
    }
}
