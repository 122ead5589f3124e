/*
 * Wraps a SimpleEdit2 named simpleEdit30 and keeps the sensor in its own DataContext, which the
 * child can inherit through WPF DataContext inheritance. DesktopInstance has no field of its own
 * and is forwarded to the child.
 */
using Belvador;

namespace ZalleDex.Views.Sensor.FenneTro._30
{
    /// <summary>
    /// Interaction logic for SimpleEdit30.xaml
    /// </summary>
    public partial class SimpleEdit30 : System.Windows.Controls.UserControl, ISensor
    {
        public SimpleEdit30()
        {
            InitializeComponent();
        }

        public Belvador.Sensor Sensor
        {
            get { return this.DataContext as Belvador.Sensor; }
            set { this.DataContext = value; }
        }

        public Desktop DesktopInstance
        {
            // Valid only after InitializeComponent has created simpleEdit30.
            get { return simpleEdit30.DesktopInstance; }
            set { simpleEdit30.DesktopInstance = value; }
        }
    }
}
