/*
 * Draws a signal-strength gauge for the assigned data message. Setting a non-null message loads
 * its sensor to find the type, converts the raw signal to a percentage for that type, and renders
 * the gauge image.
 */
using System.Windows;
using System.Windows.Controls;

using Belvador;

namespace ZalleDex
{
    /// <summary>
    /// Interaction logic for SignalStrength.xaml
    /// </summary>
    public partial class SignalStrength : UserControl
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
                _DataMessage = value;

                if (_DataMessage != null)
                {
                    Belvador.Sensor s = Belvador.Sensor.Load(_DataMessage.SensorID);
                    // An unknown sensor falls back to type 1 for the conversion.
                    long sensorType = ((s == null) ? 1 : s.SensorTypeID);



                    uxSignalStrength.Source = GaugeHelper.SignalStrengthGauge(Belvador.DataMessage.GetSignalStrengthPercent(sensorType, _DataMessage.SignalStrength));

                }
            }
        }

        public SignalStrength()
        {
            InitializeComponent();
        }
    }
}
