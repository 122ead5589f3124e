/*
 * A wrapper control whose Sensor is its DataContext and whose DesktopInstance is passed straight
 * through to the nested uxAdvancedEdit46 element.
 */
using Belvador;
using System.Windows;
using System.Windows.Controls;

namespace ZalleDex.Views.Sensor.FenneTro._46
{
    /// <summary>
    /// Interaction logic for AdvancedEdit46.xaml
    /// </summary>
    public partial class AdvancedEdit46 : UserControl, ISensor, IDesktopInstance
    {
        public AdvancedEdit46()
        {
            InitializeComponent();
        }

        public Belvador.Sensor Sensor
        {
            get { return DataContext as Belvador.Sensor; }
            set { DataContext = value; }
        }

        public Desktop DesktopInstance
        {
            // No desktop is stored here, so reads and writes act on the inner editor.
            get { return uxAdvancedEdit46.DesktopInstance; }
            set { uxAdvancedEdit46.DesktopInstance = value; }
        }
    }
}
