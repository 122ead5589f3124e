/*
 * Shows the low value, high value and label stored for one sensor, read through Resistance by the
 * sensor's ID when the control loads.
 */
using System.Windows;
using System.Windows.Controls;
using EllaTix;
using Belvador;
using System.Threading;
using Business;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;
using ToggleSwitch;
using System.Windows.Threading;
using System.Timers;
using Timer = System.Timers.Timer;

namespace ZalleDex
{
    /// <summary>
    /// Interaction logic for _LowHighLabel.xaml
    /// </summary>
    public partial class _LowHighLabel70 : UserControl, ISensor
    {
        public static readonly DependencyProperty SensorProperty = DependencyProperty.Register("Sensor", typeof(global::Belvador.Sensor), typeof(global::ZalleDex._LowHighLabel70), new UIPropertyMetadata(null));
        /// <summary>
        /// Backed by DataContext, not SensorProperty. Page_Load needs it set before the control
        /// loads.
        /// </summary>
        public Sensor Sensor
        {
            get { return this.DataContext as global::Belvador.Sensor; }
            set { this.DataContext = value; }
        }

        public _LowHighLabel70()
        {
            InitializeComponent();
        }
        #region Page Events
        private void Page_Load(object sender, RoutedEventArgs e)
        {
            // Each value is converted to a double and back to text, so the box shows the number in
            // the current culture's format.
            uxLowValue.Text = Resistance.GetLowValue(Sensor.SensorID).ToDouble().ToString();
            uxHighValue.Text = Resistance.GetHighValue(Sensor.SensorID).ToDouble().ToString();
            uxLabel.Text = Resistance.GetLabel(Sensor.SensorID).ToString();
        }
        #endregion
    }
}
