/*
 * Edits a sensor's rearm time with a text box and a slider. The sensor passed in through Sensor
 * becomes the control's DataContext, and on load the slider is limited to whole values from 1 to
 * 600.
 */
using System.Windows;
using System.Windows.Controls;
using Belvador;

namespace ZalleDex
{
    /// <summary>
    /// Interaction logic for _RearmTime.xaml
    /// </summary>
    public partial class _RearmTime : UserControl, ISensor
    {

        public _RearmTime()
        {
            InitializeComponent();
        }

        public static readonly DependencyProperty SensorProperty = DependencyProperty.Register("Sensor", typeof(Belvador.Sensor), typeof(_RearmTime), new UIPropertyMetadata(null));
        public Belvador.Sensor Sensor
        {
            get
            {
                return this.DataContext as Belvador.Sensor;
            }
            set
            {
                this.DataContext = value;
            }
        }
        public void Page_Load(object sender, RoutedEventArgs e)
        {
            // Snapping with a tick frequency of 1 keeps the slider on integers, so a drag ends on
            // 37 and never on 37.4.
            uxRearmSlider.Minimum = 1;
            uxRearmSlider.Maximum = 600;
            uxRearmSlider.IsSnapToTickEnabled = true;
            uxRearmSlider.TickFrequency = 1;
        }
    }
}
