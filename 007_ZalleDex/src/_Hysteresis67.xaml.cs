/*
 * Sets up the hysteresis editor for a sensor whose units come from the Ultrasonic helpers.
 * Page_Load reads the stored hysteresis text, chooses the slider range and tick step from the unit
 * family, and sets the unit label.
 */
using System.Windows;
using System.Windows.Controls;
using Belvador;

namespace ZalleDex
{
    public partial class _Hysteresis67 : UserControl, ISensor
    {
        /// <summary>
        /// Public slider limits. They keep these defaults, a 0 to 0 range with step 1, when the
        /// unit matches none of the six names tested below.
        /// </summary>
        public double minhyst = 0;
        public double maxhyst = 0;
        public double step = 1;

        public _Hysteresis67()
        {
            InitializeComponent();
        }

        public Sensor Sensor
        {
            get { return this.DataContext as Sensor; }
            set { this.DataContext = value; }
        }

        public static readonly DependencyProperty SensorProperty = DependencyProperty.Register(
                "Sensor",
                typeof(Sensor),
                typeof(_Hysteresis67),
                new UIPropertyMetadata(null));

        private void Page_Load(object sender, RoutedEventArgs e)
        {
            #region get setting layout components
            string hysterisis = "";
            BelvadorApplicationBase.ProfileSettingsForIntervalUI(Sensor, out hysterisis);
            string currentunit = Ultrasonic.GetUnits(Sensor.SensorID).ToString();
            string measurement = Ultrasonic.AbreviatedMesaurement(Ultrasonic.GetUnits(Sensor.SensorID));
            #endregion

            #region map back end settings to ui
            // Imperial units get a range of 0 to 3.9 in steps of 0.1, and metric units get 0 to
            // 100 in steps of 1.
            if (currentunit == "Inch" || currentunit == "Yard" || currentunit == "Foot")
            {
                minhyst = 0; maxhyst = 3.9; step = .1;
            }
            if (currentunit == "Millimeter" || currentunit == "Centimeter" || currentunit == "Meter")
            {
                minhyst = 0; maxhyst = 100; step = 1;
            }
            // Every metric abbreviation shows "mm" and everything else shows "in", so a centimetre
            // sensor is still labelled mm.
            uxAbbrLabel.Content = (measurement == "mm" || measurement == "cm" || measurement == "M") ? "mm" : "in";                
            uxHysterisis.Text = hysterisis;
            uxHysterisisSlide.Minimum = minhyst;
            uxHysterisisSlide.IsSnapToTickEnabled = true;
            uxHysterisisSlide.TickFrequency = step;
            uxHysterisisSlide.Maximum = maxhyst;
            #endregion
        }
    }
}
