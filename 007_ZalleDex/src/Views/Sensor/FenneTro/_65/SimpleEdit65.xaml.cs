/*
 * Edits a sensor that is held as this control's DataContext, and passes its desktop through to the
 * inner uxSimpleEdit65 control.
 */
using System.Windows.Controls;

namespace ZalleDex.Views.Sensor.FenneTro._65
{
    public partial class SimpleEdit65 : UserControl, ISensor, IDesktopInstance
    {
        public SimpleEdit65()
        {
            InitializeComponent();
        }

        public Belvador.Sensor Sensor
        {
            // Yields null when the DataContext is not a Belvador.Sensor.
            get { return this.DataContext as Belvador.Sensor; }
            set { this.DataContext = value; }
        }

        public Desktop DesktopInstance
        {
            get { return uxSimpleEdit65.DesktopInstance; }
            set { uxSimpleEdit65.DesktopInstance = value; }
        }
    }
}
