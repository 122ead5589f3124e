/*
 * Wraps the shared AdvancedEdit2 control for this sensor type; the sensor goes in as DataContext,
 * which the inner control inherits.
 */
using Belvador;
using EllaTix;
using System.Windows;
using System.Windows.Controls;
using ToggleSwitch;
using DateTimePicker;

namespace ZalleDex.Views.Sensor.FenneTro._65
{
    /// <summary>
    /// Interaction logic for AdvancedEdit65.xaml
    /// </summary>
    public partial class AdvancedEdit65 : UserControl, ISensor, IDesktopInstance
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
        /// Stored only in the inner control; this wrapper keeps no copy of its own.
        /// </summary>
        public Desktop DesktopInstance
        {
            get { return uxAdvancedEdit65.DesktopInstance; }
            set { uxAdvancedEdit65.DesktopInstance = value; }
        }


        public AdvancedEdit65()
        {
            InitializeComponent();
        }
    }
}
