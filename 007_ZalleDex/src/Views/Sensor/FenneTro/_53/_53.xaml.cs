/*
 * Wraps a child edit control, keeps the sensor as this control's DataContext and passes the
 * desktop reference straight through to the child.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZalleDex.Views.Sensor.FenneTro._53
{
    /// <summary>
    /// Interaction logic for AdvancedEdit53.xaml
    /// </summary>
    public partial class AdvancedEdit53 : UserControl, ISensor, IDesktopInstance
    {

        public AdvancedEdit53()
        {
            InitializeComponent();
        }

        public Belvador.Sensor Sensor
        {
            get { return DataContext as Belvador.Sensor; }
            set { DataContext = value; }
        }

        /// <summary>
        /// No field is kept here; the child uxAdvancedEdit53 stores the desktop reference.
        /// </summary>
        public Desktop DesktopInstance
        {
            get { return uxAdvancedEdit53.DesktopInstance; }
            set { uxAdvancedEdit53.DesktopInstance = value; }
        }
    }
}
