/*
 * Hosts the minimum and maximum threshold sliders for a sensor bound through DataContext.
 * Page_Load sets each slider's range and snapping step, showing and logging any failure.
 */
using System.Windows;
using System.Windows.Controls;
using System;
using EllaTix;

namespace ZalleDex
{
    public partial class _MaxThreshold39 : UserControl, ISensor
    {
       
        public _MaxThreshold39()
        {
            InitializeComponent();
        }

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

        /// <summary>
        /// Registered as "Sensor" with a null default; the Sensor property above uses DataContext
        /// rather than this property.
        /// </summary>
        public static readonly DependencyProperty SensorProperty =
        DependencyProperty.Register("Sensor", typeof(Belvador.Sensor), typeof(_MaxThreshold39), new UIPropertyMetadata(null));


        private void Page_Load(object sender, RoutedEventArgs e)
        {
            try
            {
                // Setting Range and Steps on Slider Controls                                   
                uxMinThresholdSlide.Minimum = 0;
                uxMinThresholdSlide.Maximum = 100;
                uxMinThresholdSlide.IsSnapToTickEnabled = true;
                uxMinThresholdSlide.TickFrequency = 1.00;

                // Snapping with a step of 10 keeps the maximum on multiples of 10, e.g. a drag to
                // 1234 settles on 1230.
                uxMaxThresholdSlide.Minimum = 20;
                uxMaxThresholdSlide.Maximum = 3000;
                uxMaxThresholdSlide.IsSnapToTickEnabled = true;
                uxMaxThresholdSlide.TickFrequency = 10.00;
            }
            catch (Exception ex)
            {
                MessageBox.Show("ERROR: Page_Load Not successful!");
                Desktop.Log("_MaxThreshold39: " + ex.Message);
            }
        }
    }
}
