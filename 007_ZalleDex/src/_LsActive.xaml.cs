/*
 * Shows and toggles whether the bound sensor is active, after reloading the sensor by its ID when
 * the control loads.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Belvador;
using System.ComponentModel;

namespace ZalleDex
{
    public partial class _LsActive : UserControl, ISensor
    {
        public _LsActive()
        {
            InitializeComponent();
        }

        public Sensor Sensor
        {
            get { return DataContext as Sensor; }
            set { DataContext = value; }
        }

        private void Page_Load(object sender, RoutedEventArgs e)
        {
            if (!DesignerProperties.GetIsInDesignMode(new DependencyObject()))
            {
                // Assigning the reloaded Sensor replaces the DataContext, so the control's
                // bindings move to the newly loaded object, and the toggle handlers then change
                // that new instance.
                Sensor = Belvador.Sensor.Load(Sensor.SensorID); //make sure the enbabled field is updating from API
            }     
        }

        private void Active_Off(object sender, RoutedEventArgs e)
        {
            // Only IsActive on the in-memory sensor changes; nothing here saves it.
            Sensor.IsActive = false;
        }

        private void Active_On(object sender, RoutedEventArgs e)
        {
            Sensor.IsActive = true;
        }

        public static readonly DependencyProperty SensorProperty = DependencyProperty.Register("Sensor", typeof(Sensor), typeof(_LsActive), new UIPropertyMetadata(null));
    }
}
