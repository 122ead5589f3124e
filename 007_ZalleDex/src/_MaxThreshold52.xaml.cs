/*
 * Shows a sensor's maximum threshold in thousands beside a slider running from 1 to 10. The slider
 * and the text are set up when the control loads, from the sensor held in DataContext.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

using EllaTix;

namespace ZalleDex
{
    /// <summary>
    /// Interaction logic for MaxThreshold52.xaml
    /// </summary>
    public partial class _MaxThreshold52 : UserControl
    {
        public static readonly DependencyProperty SensorProperty = DependencyProperty.Register("Sensor", typeof(Belvador.Sensor), typeof(_MaxThreshold52), new UIPropertyMetadata(null));


        // Constructor
        public _MaxThreshold52()
        {
            this.InitializeComponent();
        }


        // Sensor Object
        public Belvador.Sensor Sensor
        {
            get { return this.DataContext as Belvador.Sensor; }
            set { this.DataContext = value; }
        }


        // Page_Load
        void Page_Load(object sender, RoutedEventArgs e)
        {
            // The slider snaps to whole steps from 1 to 10.
            this.uxMaxThresholdSlider.Minimum = 1.0;
            this.uxMaxThresholdSlider.Maximum = 10.0;
            this.uxMaxThresholdSlider.IsSnapToTickEnabled = true;
            this.uxMaxThresholdSlider.TickFrequency = 1.0;

            // Divides by 1000 for display, so 5000 shows as 5; AdvancedEdit52 multiplies the text
            // by 1000 when saving.
            uxMaxThreshold.Text = (this.Sensor.MaximumThreshold / 1000).ToString();
        }
    }
}
