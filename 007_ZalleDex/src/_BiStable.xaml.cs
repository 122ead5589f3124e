/*
 * Shows and toggles the BiStable setting of the bound sensor and relabels the toggle for one
 * application ID; the On and Off handlers write 1 or 0 to Sensor.BiStable.
 */
using System.Windows;
using System.Windows.Controls;
using Belvador;
using System.ComponentModel;

namespace ZalleDex
{
    public partial class _BiStable : UserControl, ISensor
    {
        public _BiStable()
        {
            InitializeComponent();
        }

        public Sensor Sensor
        {
            get { return DataContext as Sensor; }
            set { DataContext = value; }
        }

        private void Page_Load(object sender, RoutedEventArgs e)
        {
            if (!DesignerProperties.GetIsInDesignMode(new DependencyObject()))
            {
                // Any positive BiStable value shows as checked, while the handlers only ever store
                // 1 or 0.
                uxBiStableChk.IsChecked = Sensor.BiStable > 0;

                // For this application only the label, tooltip and toggle captions change; the
                // stored value still follows the same 1 or 0 rule.
                if (Sensor.BelvadorApplicationID == 23) //Check for (Aware State Heartbeat) parameter
                {
                    uxBiStablelbl.Content = "Aware to Not-Aware Time Modifier";
                    uxBiStableIMG.ToolTip = string.Format("If Aware Heartbeat is Selected, then the time between the message detecting motion and the message saying 'no motion' is 70 seconds (rearm time + aware state heartbeat).\r\n  If Rearm Time is active, then the time between the two messages is 20 seconds (rearm time + rearm time).");

                    uxBiStableChk.CheckedContent = "Aware Heartbeat";
                    uxBiStableChk.UncheckedContent = "Rearm Time";
                }
            }
        }

        private void BiStable_On(object sender, RoutedEventArgs e)
        {
            // Only the in-memory Sensor changes; nothing in this control saves it.
            Sensor.BiStable = 1;
        }

        private void BiStable_Off(object sender, RoutedEventArgs e)
        {
            Sensor.BiStable = 0;
        }

        public static readonly DependencyProperty SensorProperty = DependencyProperty.Register("Sensor", typeof(Sensor), typeof(_BiStable), new UIPropertyMetadata(null));
    }
}
