/*
 * Wraps an AdvancedEdit48 editor. The sensor reaches the embedded editor through inherited
 * DataContext, and the desktop is passed through to it.
 */
using System.Windows;
using System.Windows.Controls;
using Belvador;
using EllaTix;

namespace ZalleDex.Views.Sensor.FenneTro._47
{
    /// <summary>
    /// Interaction logic for AdvancedEdit47.xaml
    /// </summary>
    public partial class AdvancedEdit47 : UserControl, ISensor, IDesktopInstance
    {
        public AdvancedEdit47()
        {
            InitializeComponent();
        }

        public Belvador.Sensor Sensor
        {
            get { return this.DataContext as Belvador.Sensor; }
            set { this.DataContext = value; }
        }

        /// <summary>
        /// Passes the desktop through to the embedded AdvancedEdit48 editor, so both see the same
        /// instance.
        /// </summary>
        public Desktop DesktopInstance { get { return uxAdvancedEdit47.DesktopInstance; } set { uxAdvancedEdit47.DesktopInstance = value; } }




    }
}
