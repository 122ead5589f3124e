/*
 * Shows a battery gauge image and a percentage label for a data message's battery value.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZalleDex
{
    /// <summary>
    /// Interaction logic for BatteryLevel.xaml
    /// </summary>
    public partial class BatteryLevel : UserControl
    {
        private Belvador.DataMessage _DataMessage;
        public Belvador.DataMessage DataMessage
        {
            get
            {
                return _DataMessage;
            }
            set
            {
                // Setting null keeps the old gauge and label on screen. Only a non-null message
                // redraws them.
                _DataMessage = value;
                if (_DataMessage != null)
                {
                    uxBatteryLevel.Source = GaugeHelper.BatteryGauge(_DataMessage.Battery);
                    uxBatteryLevelPercent.Content = _DataMessage.Battery.ToString() + "%";
                }
            }
        }
        public BatteryLevel()
        {
            InitializeComponent();


        }
    }
}
