/*
 * Hosts the event detection period slider and exposes the edited sensor through DataContext. On
 * load, the slider is limited to 25 through 1000 in whole steps, the same range AdvancedEdit5
 * clamps to before saving.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;

namespace ZalleDex
{
    /// <summary>
    /// Interaction logic for _Sensitivity5.xaml
    /// </summary>
    public partial class _Sensitivity5 : UserControl
    {
        /// <summary>
        /// Registers "Sensor" as a dependency property on this type with a null default.
        /// </summary>
        public static readonly DependencyProperty SensorProperty =
           DependencyProperty.Register("Sensor", typeof(Belvador.Sensor), typeof(_Sensitivity5), new UIPropertyMetadata(null));
        #region _Constructors

        public _Sensitivity5()
        {
            InitializeComponent();
        }
        #endregion

        #region _Load

        private void Page_Load(object sender, RoutedEventArgs e)
        {
            uxEventDetectionPeriodSlider.Minimum = 25;
            uxEventDetectionPeriodSlider.Maximum = 1000;
            uxEventDetectionPeriodSlider.IsSnapToTickEnabled = true;
            uxEventDetectionPeriodSlider.TickFrequency = 1;
        }

        /// <summary>
        /// Reads and writes DataContext; returns null when it holds anything other than a Sensor.
        /// </summary>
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
        #endregion


    }
}
