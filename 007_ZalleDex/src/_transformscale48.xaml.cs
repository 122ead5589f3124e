/*
 * Loads a pulse counter's stored value per pulse and its label into two text boxes when the
 * control appears. The source depends on the application: 48 reads PulseCounter, 73 reads
 * FilteredPulseCounter, and any other ID leaves both boxes empty. Scale48 reads these same boxes
 * on Save.
 */
namespace ZalleDex
{
    using System.Windows;
    using System.Windows.Controls;
    using Belvador;

    public partial class _TransformScale48 : UserControl, ISensor
    {
        public static readonly DependencyProperty SensorProperty = DependencyProperty.Register("Sensor", typeof(Belvador.Sensor), typeof(_TransformScale48), new UIPropertyMetadata(null));

        public _TransformScale48()
        {
            InitializeComponent();
        }

        public Belvador.Sensor Sensor
        {
            get { return this.DataContext as Belvador.Sensor; }
            set { this.DataContext = value; }
        }

        public void Page_Load(object sender, RoutedEventArgs e)
        {
            // Any exception while loading is swallowed, so the boxes keep whatever they held and
            // the user sees no message.
            try
            {
                if (Sensor.BelvadorApplicationID == 48)
                {
                    uxPulseValue.Text = PulseCounter.GetTransform(Sensor.SensorID).ToString();
                    uxLabel.Text = PulseCounter.GetLabel(Sensor.SensorID);
                }
                else if (Sensor.BelvadorApplicationID == 73)
                {
                    uxPulseValue.Text = FilteredPulseCounter.GetTransform(Sensor.SensorID).ToString();
                    uxLabel.Text = FilteredPulseCounter.GetLabel(Sensor.SensorID);

                }
            }
            catch { }
        }
    }
}
