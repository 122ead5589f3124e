/*
 * Edits measurements per transmission for the sensor held in DataContext. On load the slider is
 * set to whole steps from 1 to 250, and text outside that range is pulled back to the nearest
 * bound.
 */
using Belvador;
using EllaTix;
using System.Windows;
using System.Windows.Controls;

namespace ZalleDex
{
    public partial class _AssessmentsPerHeartBeat : UserControl
    {
        /// <summary>
        /// The Sensor property below keeps its value in DataContext and does not read or write this
        /// registered property.
        /// </summary>
        public static readonly DependencyProperty SensorProperty = DependencyProperty.Register("Sensor", typeof(Sensor), typeof(_AssessmentsPerHeartBeat), new UIPropertyMetadata(null));
        #region Constructor
        public _AssessmentsPerHeartBeat()
        {
            InitializeComponent();
        }
        #endregion
        #region Properties
        public Sensor Sensor
        {
            get { return this.DataContext as Sensor; }
            set { DataContext = value; }
        }
        #endregion
        #region Event Handling
        private void Page_Load(object sender, RoutedEventArgs e)
        {

            uxMesuremetnsPerTransmissionSlider.Minimum = 1;
            uxMesuremetnsPerTransmissionSlider.Maximum = 250;
            uxMesuremetnsPerTransmissionSlider.IsSnapToTickEnabled = true;
            uxMesuremetnsPerTransmissionSlider.TickFrequency = 1;
            
            // Clamps text already in the box: "300" becomes "250" and "0" becomes "1", while
            // values inside the range stay as they are.
            if (uxMesuremetnsPerTransmission.Text.ToInt() > uxMesuremetnsPerTransmissionSlider.Maximum)
            {
                uxMesuremetnsPerTransmission.Text = "250";
            }
            else if (uxMesuremetnsPerTransmission.Text.ToInt() < uxMesuremetnsPerTransmissionSlider.Minimum)
            {
                uxMesuremetnsPerTransmission.Text = "1";
            }
        }
        #endregion
    }
}
