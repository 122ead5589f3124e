/*
 * Sets up the minimum threshold, maximum threshold and hysteresis inputs for one sensor when the
 * control loads. Sensors that VersionHelper reports as version 1.0 get no prefilled text. All
 * others get values formatted for display by Resistance. Both threshold sliders then receive the
 * same fixed range and step.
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
    /// Interaction logic for _MinMaxHyst.xaml
    /// </summary>
    public partial class _MinMaxHyst70 : UserControl, ISensor
    {
        public static readonly DependencyProperty SensorProperty = DependencyProperty.Register("Sensor", typeof(global::Belvador.Sensor), typeof(global::ZalleDex._MinMaxHyst70), new UIPropertyMetadata(null));
        /// <summary>
        /// Reads and writes DataContext and must be set before Page_Load runs.
        /// </summary>
        public Sensor Sensor
        {
            get { return this.DataContext as global::Belvador.Sensor; }
            set { this.DataContext = value; }
        }

        public _MinMaxHyst70()
        {
            InitializeComponent();
        }
        #region Page Events
        private void Page_Load(object sender, RoutedEventArgs e)
        {
            if (!VersionHelper.IsVersion_1_0(Sensor))
            {
                uxMintxtbx.Text = Belvador.Resistance.MinThreshForUI(Sensor);
                uxMaxtxtbx.Text = Belvador.Resistance.MaxThreshForUI(Sensor);
                uxHyst.Text = Belvador.Resistance.HystForUI(Sensor);
            }
            // Range 0 to 145000 with ticks every 10 and snapping on, so a dragged 1234 lands on
            // 1230 and 1236 on 1240. These slider settings apply whatever the sensor version.
            uxMinThresholdSlide.Minimum = 0;
            uxMinThresholdSlide.Maximum = 145000;
            uxMinThresholdSlide.TickFrequency = 10;
            uxMinThresholdSlide.IsSnapToTickEnabled = true;

            uxMaxThresholdSlide.TickFrequency = 10;
            uxMaxThresholdSlide.IsSnapToTickEnabled = true;
            uxMaxThresholdSlide.Minimum = 0;
            uxMaxThresholdSlide.Maximum = 145000;
        }
        #endregion


    }
}
