/*
 * Shows the sensor's Calibration3 setting as a toggle switch, turned on at load only when
 * Calibration3 equals 1. The sensor comes from DataContext, inherited from AdvancedEdit48, which
 * reads the toggle back and stores 1 or 0 on save.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Belvador;
using EllaTix;
namespace ZalleDex
{
    /// <summary>
    /// Interaction logic for _Calval3SetsAccumulation.xaml
    /// </summary>
    public partial class _Calval3SetsAccumulation : UserControl, ISensor
    {
        #region Sensor

        public static readonly DependencyProperty SensorProperty =
            DependencyProperty.Register("Sensor", typeof(Belvador.Sensor), typeof(_Calval3SetsAccumulation), new UIPropertyMetadata(null));
        public Belvador.Sensor Sensor
        {
            // Null when DataContext holds no Sensor, and Page_Load then throws.
            get { return this.DataContext as Belvador.Sensor; }
            set { this.DataContext = value; }
        }
        #endregion

        /// <summary>
        /// Constructor for the _Calval3SetsAccumulation method.
        /// </summary>
        public _Calval3SetsAccumulation()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Method  Page_Load.
        /// </summary>
        /// <param name="sender">sender parameter</param>
        /// <param name="e">RoutedEventArgs</param>
        private void Page_Load(object sender, RoutedEventArgs e)
        {
            // Any value other than 1, such as 0 or 2, leaves the toggle off.
            if (Sensor.Calibration3 == 1) uxCalibration3ChkBox.IsChecked = true;
            else uxCalibration3ChkBox.IsChecked = false;
        }
    }
}
