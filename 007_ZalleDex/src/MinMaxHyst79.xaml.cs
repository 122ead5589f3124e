/*
 * Code-behind for a user control that edits a sensor's minimum threshold, maximum threshold and
 * hysteresis. The sensor arrives as the DataContext. On load, the control reads the saved value,
 * transform factor and unit label from Pressure50PSI by sensor ID, fills the text boxes with the
 * current settings and sizes the three sliders.
 */
namespace ZalleDex
{
    /// <summary>
    /// Interaction logic for _MinMaxHyst79.xaml
    /// </summary>
    public partial class _MinMaxHyst79 : System.Windows.Controls.UserControl, ISensor
    {
        public _MinMaxHyst79()
        {
            InitializeComponent();
        }

        public static readonly System.Windows.DependencyProperty SensorProperty = System.Windows.DependencyProperty.Register("Sensor", typeof(Belvador.Sensor), typeof(_MinMaxHyst79), new System.Windows.UIPropertyMetadata(null));
        /// <summary>
        /// Reads and writes the DataContext, not the registered SensorProperty, so setting Sensor
        /// also changes what bindings inside the control resolve against; the getter returns null
        /// when the DataContext is not a Belvador.Sensor.
        /// </summary>
        public Belvador.Sensor Sensor
        {
            get
            {
                return (this.DataContext as Belvador.Sensor);
            }

            set
            {
                this.DataContext = value; ;
            }
        }

        private void Page_Load(object sender, System.Windows.RoutedEventArgs e)
        {
            double kconvert = Belvador.Pressure50PSI.GetTransform(Sensor.SensorID);
            int min = 0;
            // Upper bound for both threshold sliders is the saved value times the transform
            // factor. For example, a saved 50 with factor 2 gives sliders from 0 to 100 that snap
            // every 10.
            var savedprofilevalue =  (Belvador.Pressure50PSI.GetSavedValue(Sensor.SensorID) * kconvert);
            var savedscaledvalue = Belvador.Pressure50PSI.GetLabel(Sensor.SensorID);
            uxMinLabel.Content = savedscaledvalue;
            uxMaxLabel.Content = savedscaledvalue;
            uxHystLabel.Content = savedscaledvalue;
            uxMintxtbx.Text = Belvador.Pressure50PSI.MinThreshForUI(Sensor);
            uxMaxtxtbx.Text = (Belvador.Pressure50PSI.MaxThreshForUI(Sensor));
            uxHyst.Text = (Belvador.Pressure50PSI.HystForUI(Sensor));
            uxMinThresholdSlide.Minimum = min;
            uxMinThresholdSlide.Maximum = savedprofilevalue;
            uxMinThresholdSlide.TickFrequency = 10;
            uxMinThresholdSlide.IsSnapToTickEnabled = true;
            uxMaxThresholdSlide.TickFrequency = 10;
            uxMaxThresholdSlide.IsSnapToTickEnabled = true;
            uxMaxThresholdSlide.Minimum = min;
            uxMaxThresholdSlide.Maximum = savedprofilevalue;
            uxHystSlide.TickFrequency = 1;
            uxHystSlide.IsSnapToTickEnabled = true;
            uxHystSlide.Minimum = 0;
            uxHystSlide.Maximum = 5;
        }
    }
}
