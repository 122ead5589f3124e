/*
 * Wraps a SimpleEdit2 editor. The sensor set on this control reaches the embedded editor through
 * WPF's DataContext inheritance, and DesktopInstance is passed straight through to it.
 */
using System.Windows;
using System.Windows.Controls;
using Belvador;
using EllaTix;

namespace ZalleDex.Views.Sensor.FenneTro._46
{
    /// <summary>
    /// Interaction logic for SimpleEdit46.xaml
    /// </summary>
    public partial class SimpleEdit46 : UserControl, ISensor, IDesktopInstance
    {
        public SimpleEdit46()
        {
            InitializeComponent();
        }

        public Belvador.Sensor Sensor
        {
            get { return this.DataContext as Belvador.Sensor; }
            set { this.DataContext = value; }
        }

        /// <summary>
        /// Reads and writes the embedded editor's desktop, so this control keeps none of its own.
        /// </summary>
        public Desktop DesktopInstance { get { return simpleEdit46.DesktopInstance; } set { simpleEdit46.DesktopInstance = value; } }
    }
}
