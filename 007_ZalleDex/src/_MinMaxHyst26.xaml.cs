/*
 * Fills the hysteresis and threshold text boxes from the Sensor held in DataContext, using the
 * LiquidLevel formatters for application ID 26 and the LiquidLevel24 formatters for every other
 * ID.
 */
using System.Windows;
using System.Windows.Controls;
using Belvador;

namespace ZalleDex
{
    /// <summary>
    /// Interaction logic for _MinMaxHyst.xaml
    /// </summary>
    public partial class _MinMaxHyst26 : UserControl, ISensor
    {
        public static readonly DependencyProperty SensorProperty = DependencyProperty.Register("Sensor", typeof(Sensor), typeof(_MinMaxHyst26), new UIPropertyMetadata(null));

        /// <summary>
        /// Backed by DataContext: setting it replaces the control's data context, and reading gives
        /// null when the context holds no Sensor.
        /// </summary>
        public Sensor Sensor
        {
            get { return DataContext as Sensor; }
            set { DataContext = value; }
        }

        public _MinMaxHyst26()
        {
            this.InitializeComponent();
        }

        private void Page_Load(object sender, RoutedEventArgs e)
        {
            // Any ID other than 26, not only 24, takes the LiquidLevel24 branch.
            if (Sensor.BelvadorApplicationID == 26)
            {
                uxHysteresis.Text = LiquidLevel.HystForUI(Sensor);
                uxMaxThreshold.Text = LiquidLevel.MaxThreshForUI(Sensor);
                uxMinThreshold.Text = LiquidLevel.MinThreshForUI(Sensor);
            }
            else
            {
                uxHysteresis.Text = LiquidLevel24.HystForUI(Sensor);
                uxMaxThreshold.Text = LiquidLevel24.MaxThreshForUI(Sensor);
                uxMinThreshold.Text = LiquidLevel24.MinThreshForUI(Sensor);
            }
        }
    }
}
