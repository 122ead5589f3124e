/*
 * Wraps the AdvancedEdit43 editor for this sensor type. The sensor is kept in DataContext, and
 * DesktopInstance is forwarded to the inner editor, so nothing is stored here.
 */
using System.Windows;
using System.Windows.Controls;
using System.CodeDom.Compiler;

using ZalleDex.Views.Sensor;
using Belvador;


namespace ZalleDex.Views.Sensor.FenneTro._29
{
    /// <summary>
    /// Interaction logic for AdvancedEdit29.xaml
    /// </summary>
    public partial class AdvancedEdit29 : UserControl, ISensor, IDesktopInstance
    {
        public AdvancedEdit29()
        {
            InitializeComponent();
        }

        public Belvador.Sensor Sensor
        {
            get
            {
                // Returns null when DataContext holds anything other than a Sensor.
                return this.DataContext as Belvador.Sensor;
            }
            set
            {
                this.DataContext = value;
            }
        }

        public Desktop DesktopInstance
        {
            get
            {
                return this.advancedEdit.DesktopInstance;
            }
            set
            {
                this.advancedEdit.DesktopInstance = value;
            }
        }

        public void Page_Load(object sender, RoutedEventArgs e)
        {
            // Sensor must already be set before Loaded fires, because its SensorID is used to
            // fetch a fresh copy that replaces DataContext.
            this.Sensor = Belvador.Sensor.Load(this.Sensor.SensorID);
        }

    }
}
