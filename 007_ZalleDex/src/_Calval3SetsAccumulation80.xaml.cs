/*
 * Sets up a sensor settings view on load: the Sensor property keeps the sensor as the DataContext,
 * and the Loaded handler reads its calibration values to preselect the pulse edge and show the
 * stabilization delay.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using EllaTix;
using Belvador;

namespace ZalleDex
{
    public partial class _Calval3SetsAccumulation80 : UserControl,ISensor
    {

        public static readonly DependencyProperty SensorProperty = DependencyProperty.Register("Sensor", typeof(Belvador.Sensor), typeof(_Calval3SetsAccumulation80), new UIPropertyMetadata(null));
                              
        public _Calval3SetsAccumulation80()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Backed by DataContext rather than SensorProperty, so the getter returns null whenever
        /// DataContext holds anything other than a Sensor.
        /// </summary>
        public Belvador.Sensor Sensor
        {
            get
            {
                return DataContext as Belvador.Sensor;
            }
            set
            {
                DataContext = value;
            }
        }

        /// <summary>
        /// Runs on Loaded, so Sensor must be set before then; a null Sensor makes the calibration
        /// reads throw.
        /// </summary>
        private void Page_Load(object sender, RoutedEventArgs e)
        {
            //adding items to the pulse edge caliburation.
            List<ComboboxPairs> edgeList = new List<ComboboxPairs>();

            edgeList.Add(new ComboboxPairs("Positive Edge", 0));
            edgeList.Add(new ComboboxPairs("Negative Edge", 1));
            uxPulseEdge.DisplayMemberPath = "Display";
            uxPulseEdge.SelectedValuePath = "Value";
            uxPulseEdge.ItemsSource = edgeList;
            // Calibration1 serves as the item index, with 0 selecting Positive Edge and 1 Negative
            // Edge; values outside the checked range fall back to index 0.
            uxPulseEdge.SelectedIndex = (Sensor.Calibration1 <= 1 && Sensor.Calibration1 >= 0) ? Sensor.Calibration1.ToInt() : 0;

            // Calibration4 is divided by 1000 for display, so a stored 5000 shows as 5.
            uxStabilizationDelaytxtbx.Text =  (Sensor.Calibration4 / 1000).ToStringSafe();
        }

    }
}
