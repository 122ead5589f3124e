/*
 * Wraps the shared AdvancedEditNoAware control for this sensor type; the sensor goes in as
 * DataContext, which that inner control inherits.
 */
using Belvador;
using EllaTix;
using System.Windows;
using System.Windows.Controls;
using ToggleSwitch;
using DateTimePicker;


namespace ZalleDex.Views.Sensor.FenneTro._63
{
    /// <summary>
    /// Interaction logic for AdvancedEdit63.xaml
    /// </summary>
    public partial class AdvancedEdit63 : UserControl, ISensor
    {
        public Belvador.Sensor Sensor
        {
            get { return DataContext as Belvador.Sensor; }
            set
            {
                DataContext = value;
            }
        }

        /// <summary>
        /// Holds no value of its own: reads and writes go straight to the inner control, which does
        /// the editing.
        /// </summary>
        public Desktop DesktopInstance
        {
            get { return uxAdvancedEdit63.DesktopInstance; }
            set { uxAdvancedEdit63.DesktopInstance = value; }
        }

        public AdvancedEdit63()
        {
            InitializeComponent();
        }
    }
}
