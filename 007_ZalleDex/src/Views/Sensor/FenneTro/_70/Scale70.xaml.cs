/*
 * Edits the scale of a resistance sensor, which is a low value, a high value and a label.
 * Page_Load fills three text boxes from the Resistance helpers, keyed by the sensor's SensorID.
 * uxSave_Click checks those boxes and sends them through BelvadorApplicationBase.SensorScale. It
 * then reloads the sensor into the Desktop and switches the main content to that sensor's details
 * page. Sensor, which is held in DataContext, must be set before Page_Load runs, and
 * DesktopInstance must be set before a save.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Specialized;
using Belvador;

namespace ZalleDex.Views.Sensor.FenneTro._70
{
    /// <summary>
    /// Interaction logic for Scale70.xaml
    /// </summary>
    public partial class Scale70 : UserControl, ISensor, IDesktopInstance
    {
        /// <summary>
        /// Supplied from outside through IDesktopInstance. If it is null during a save, the
        /// exception is caught and shown as the generic save error.
        /// </summary>
        private Desktop _dInstance;
        public Desktop DesktopInstance { get { return this._dInstance; } set { this._dInstance = value; } }

        public Scale70()
        {
            InitializeComponent();
        }

        public Belvador.Sensor Sensor
        {
            // Returns null when DataContext holds anything other than a Belvador.Sensor.
            get { return this.DataContext as Belvador.Sensor; }
            set { this.DataContext = value; }
        }

        public void Page_Load(object sender, RoutedEventArgs e)
        {
            this.ux0Value.Text = Resistance.GetLowValue(Sensor.SensorID).ToString();
            this.ux1Value.Text = Resistance.GetHighValue(Sensor.SensorID).ToString();
            this.uxLabel.Text = Resistance.GetLabel(Sensor.SensorID);
        }

        public static readonly DependencyProperty SensorProperty = DependencyProperty.Register(
            "Sensor",
            typeof(Belvador.Sensor),
            typeof(Scale70),
            new UIPropertyMetadata(null));

        private void uxSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // All three keys are added empty first, so the indexer assignments below replace
                // one value instead of appending a second.
                NameValueCollection postParameters = new NameValueCollection();
                postParameters.Add("lowValue", "");
                postParameters.Add("highValue", "");
                postParameters.Add("label", "");

                double output;
                if (!string.IsNullOrWhiteSpace(this.ux0Value.Text))
                {
                    // The parsed number is formatted again before it is sent, so input such as
                    // "1e3" goes out as "1000". Blank text and non-numeric text raise the same
                    // message.
                    if (double.TryParse(this.ux0Value.Text, out output))
                        postParameters["lowValue"] = output.ToString();
                    else
                        throw new Exception("0 ohms value Must be numeric.");
                }
                else
                    throw new Exception("0 ohms value Must be numeric.");

                if (!string.IsNullOrWhiteSpace(this.ux1Value.Text))
                {
                    if (double.TryParse(this.ux1Value.Text, out output))
                        postParameters["highValue"] = output.ToString();
                    else
                        throw new Exception("145000 ohms value Must be numeric.");
                }
                else
                    throw new Exception("145000 ohms value Must be numeric.");

                if (!string.IsNullOrWhiteSpace(this.uxLabel.Text))
                    postParameters["label"] = this.uxLabel.Text;
                else
                    throw new Exception("Label value must contain at least any one character.");

                NameValueCollection result;
                BelvadorApplicationBase.SensorScale(this.Sensor, postParameters, out result);
                // The sensor is refreshed before FindSensor runs, so the details page receives the
                // updated copy.
                this.DesktopInstance.UpdateSensorFromDatabase(Sensor.SensorID);
                MessageBox.Show("Success");
                this.DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(Sensor.SensorID)));
            }
            catch (Exception ex)
            {
                // The validation messages above contain these substrings and are shown word for
                // word. Any message without them gets the generic text, and the full message is
                // logged in both cases.
                if (ex.Message.ToLower().Contains("label") || ex.Message.ToLower().Contains("145000 ohms") || ex.Message.ToLower().Contains("0 ohms"))
                    MessageBox.Show("ERROR: " + ex.Message);
                else
                    MessageBox.Show("ERROR: save not successful!");
                Desktop.Log("Scale1: " + ex.Message);
            }

        }

    }
}
