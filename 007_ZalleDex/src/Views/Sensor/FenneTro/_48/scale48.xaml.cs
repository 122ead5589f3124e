/*
 * Validates and saves a pulse counter's value per pulse and its label, entered on the embedded
 * _TransformScale48 control, then reloads the sensor and shows its details. Validation failures
 * are thrown as exceptions. The catch block recognizes them by their message text, so those
 * messages reach the user while any other error gets a generic message. The host must set
 * DesktopInstance before Save.
 */
namespace ZalleDex.Views.Sensor.FenneTro._48
{
    using System;
    using System.Collections.Specialized;
    using System.Windows;
    using System.Windows.Controls;
    using Belvador;

    public partial class Scale48 : UserControl, ISensor, IDesktopInstance
    {
        public static readonly DependencyProperty SensorProperty = DependencyProperty.Register("Sensor", typeof(Belvador.Sensor), typeof(Scale48), new UIPropertyMetadata(null));

        private Desktop _DesktopInstance;
        public Desktop DesktopInstance { get { return _DesktopInstance; } set { _DesktopInstance = value; } }
        public Scale48()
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

        }     
      
        private void uxSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // This only receives the parse result. The text itself is what gets saved, so
                // "2.50" is stored exactly as typed.
                double temp = 0;

                // save data
                NameValueCollection formValues = new NameValueCollection();

                // Both keys start empty and are filled only after their field passes its check.
                formValues.Add("transformValue", "");
                formValues.Add("label", "");   

                // Blank and non-numeric values raise the same message: "   " fails here and "abc"
                // fails TryParse. TryParse uses the current culture, so the accepted decimal
                // separator follows the machine's settings.
                if (!String.IsNullOrWhiteSpace(uxTransformScaleGrid.uxPulseValue.Text))
                {
                    if (double.TryParse(uxTransformScaleGrid.uxPulseValue.Text, out temp))
                    {
                        formValues["transformValue"] = uxTransformScaleGrid.uxPulseValue.Text;
                    }
                    else
                        throw new Exception("1 Pulse Value must be numeric");
                }
                else
                    throw new Exception("1 Pulse Value must be numeric");

                // Any non-blank label is accepted; only empty or whitespace-only text is rejected.
                if (!String.IsNullOrWhiteSpace(uxTransformScaleGrid.uxLabel.Text))
                {
                    formValues["label"] = uxTransformScaleGrid.uxLabel.Text;
                }
                else
                    throw new Exception("Label Value must be alphanumeric and have at least one character");
                 
                NameValueCollection retValue;
                BelvadorApplicationBase.SensorScale(this.Sensor, formValues, out retValue);
                 
                // Reloading before FindSensor makes the detail view show the values just saved.
                DesktopInstance.UpdateSensorFromDatabase(this.Sensor.SensorID);

                MessageBox.Show("Success");
                DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(this.Sensor.SensorID)));
            }
            catch (Exception ex)
            {
                // Matching is on lowercased message text. A reworded throw above must still
                // contain "1 pulse value" or "label value", or the user sees only the generic
                // error.
                if (ex.Message.ToLower().Contains("1 pulse value") || ex.Message.ToLower().Contains("label value"))
                    MessageBox.Show("ERROR: " + ex.Message);
                else
                    MessageBox.Show("ERROR: save not successful!"); 
                Desktop.Log("Scale48: " + ex.Message);
            }
        }
    }
}
