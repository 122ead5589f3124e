/*
 * Wraps the SimpleEdit43 editor for this sensor type, holding the sensor in DataContext and
 * passing DesktopInstance straight through to the inner editor.
 */
using System.Windows;
using System.Windows.Controls;
using System.CodeDom.Compiler;

using ZalleDex.Views.Sensor;
using Belvador;

namespace ZalleDex.Views.Sensor.FenneTro._29
{
    /// <summary>
    /// Interaction logic for SimpleEdit29.xaml
    /// </summary>
    public partial class SimpleEdit29 : UserControl,  ISensor, IDesktopInstance
    {
        public SimpleEdit29()
        {
            InitializeComponent();
        }

        public Desktop DesktopInstance
        {
            get
            {
                return this.simpleEdit.DesktopInstance;
            }
            set
            {
                this.simpleEdit.DesktopInstance = value;
            }
        }

        public Belvador.Sensor Sensor
        {
            get
            {
                // Yields null if DataContext is unset or is not a Sensor.
                return this.DataContext as Belvador.Sensor;
            }
            set
            {
                this.DataContext = value;
            }
        }

        public void Page_Load(object sender, RoutedEventArgs e)
        {
            // Requires Sensor to be assigned before the control loads; its SensorID drives a
            // reload whose result replaces DataContext.
            this.Sensor = Belvador.Sensor.Load(this.Sensor.SensorID);
        }

    }
}
