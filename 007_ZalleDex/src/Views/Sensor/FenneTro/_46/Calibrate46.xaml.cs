/*
 * A wrapper control whose Sensor is its DataContext and whose DesktopInstance is forwarded to the
 * nested calibrate2 element.
 */
using Belvador;
using System.Windows;
using System.Windows.Controls;

namespace ZalleDex.Views.Sensor.FenneTro._46
{
    /// <summary>
    /// Interaction logic for Calibrate46.xaml
    /// </summary>
    public partial class Calibrate46 : UserControl, ISensor, IDesktopInstance
    {
        public Calibrate46()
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
            // Nothing is stored locally, so the desktop lives only on calibrate2.
            get { return calibrate2.DesktopInstance; }
            set { calibrate2.DesktopInstance = value; }
        }
    }
}
