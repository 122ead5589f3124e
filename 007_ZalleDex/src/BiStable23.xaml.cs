/*
 * Shows a two-state toggle that reads and writes the BiStable value of the sensor held in
 * DataContext. Page_Load sets the initial toggle state from the sensor, and for application ID 23
 * it relabels the control and its tooltip. The on and off handlers then write 1 or 0 back to the
 * same sensor object without saving it.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ZalleDex
{
    /// <summary>
    /// Interaction logic for _BiStable.xaml
    /// </summary>

    public partial class _BiStable23 : UserControl, ISensor
    {
        /// <summary>
        /// The Sensor property below does not use this registered property; it reads and writes
        /// DataContext instead.
        /// </summary>
        public static readonly DependencyProperty SensorProperty =
            DependencyProperty.Register("Sensor", typeof(Belvador.Sensor), typeof(_BiStable23), new UIPropertyMetadata(null));

        public _BiStable23()
        {
            InitializeComponent();
        }

        public Belvador.Sensor Sensor
        {
            get { return this.DataContext as Belvador.Sensor; }
            set { this.DataContext = value; }
        }

        /// <summary>
        /// Exits early in the designer so that no sensor values are read there.
        /// </summary>
        private void Page_Load(object sender, RoutedEventArgs e)
        {
            //is this control only being loaded in the editor???
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(new DependencyObject()))
                return;

            //Set default values from from sensor obj
            uxBiStableChk.IsChecked = (Sensor.BiStable < 1) ? false : true;

            // For any other application ID, the labels set in XAML stay as they are.
            if(Sensor.BelvadorApplicationID == 23)
            {
                uxBiStablelbl.Content = "Aware to Not-Aware Time Modifier";
                // The two placeholders are filled with 70 and 20 seconds, computed inline as 60 +
                // 10 and 10 + 10.
                uxBiStableIMG.ToolTip = String.Format("If Aware Heartbeat is Selected, then the time between the message detecting motion "
                    + "and the message saying 'no motion' is {0} seconds (rearm time + aware state heartbeat).\r\n  "
                    + "If Rearm Time is active, then the time between the two messages is {1} seconds (rearm time + rearm time).",60 + 10,10 + 10);
                uxBiStableChk.CheckedContent = "Aware Heartbeat";
                uxBiStableChk.UncheckedContent = "Rearm Time";
            }
        }

        private void BiStable_On(object sender, RoutedEventArgs e)
        {
            Sensor.BiStable = 1;
        }

        private void BiStable_Off(object sender, RoutedEventArgs e)
        {
            Sensor.BiStable = 0;
        }



    }
}
