/*
 * Lets a user view and edit an analog sensor's scaling: a low value for 0 volts, a high value for
 * 1.2 volts and a label. Page_Load fills the three text boxes from Belvador.Analog by sensor ID.
 * uxSave_Click validates the boxes and sends them to BelvadorApplicationBase.SensorScale. It then
 * refreshes the desktop's copy of the sensor from the database and switches the main content to
 * that sensor's details. Both methods need a Belvador.Sensor in DataContext, and saving also needs
 * DesktopInstance to be set.
 */
namespace ZalleDex.Views.Sensor.FenneTro._1
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Collections.Specialized;
    using EllaTix;
    using System.Windows.Media.Effects;

    /// <summary>
    /// Interaction logic for Scale1.xaml
    /// </summary>
    public partial class Scale1 : UserControl,ISensor, IDesktopInstance
    {
        /// <summary>
        /// Host desktop. uxSave_Click dereferences it to refresh the sensor and to change the main
        /// content, so it must be assigned before a save.
        /// </summary>
        Desktop _DesktopInstance;
        public Desktop DesktopInstance
        {
            get
            {
                return _DesktopInstance;
            }
            set
            {
                _DesktopInstance = value;
            }
        }

        #region Main

        public Scale1()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Reads and writes DataContext directly, so the view's bindings and this property see the
        /// same object. A DataContext of any other type reads as null.
        /// </summary>
        public Belvador.Sensor Sensor
        {
            get
            {
                return DataContext as Belvador.Sensor;
            }
            set
            {
                DataContext = value;
            }
        }
        public static readonly DependencyProperty SensorProperty =
        DependencyProperty.Register("Sensor", typeof(Belvador.Sensor), typeof(Scale1), new UIPropertyMetadata(null));

        #endregion

        #region Form Methods

        public void Page_Load(object sender, RoutedEventArgs e)
        {
            // Each field is fetched separately by SensorID and shown in the default ToString form.
            ux0Value.Text = Belvador.Analog.GetLowValue(Sensor.SensorID).ToString();
            ux1Value.Text = Belvador.Analog.GetHighValue(Sensor.SensorID).ToString();
            uxLabel.Text = Belvador.Analog.GetLabel(Sensor.SensorID);
        }
        #endregion

        #region Click Methods

        private void uxSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                // All three keys are added up front with empty values, so the collection always
                // has them. The checks below either overwrite each key or throw before SensorScale
                // is called.
                var collection = new System.Collections.Specialized.NameValueCollection();

                collection.Add("lowValue", "");
                collection.Add("highValue", "");
                collection.Add("label", "");

                double frequencyTest;
                if (!(String.IsNullOrWhiteSpace(ux0Value.Text)))
                {
                    // The text is parsed with the current culture and then written back with
                    // ToString, so the stored string is the parsed number's form: for example,
                    // "1.50" is sent as "1.5".
                    if (double.TryParse(ux0Value.Text, out frequencyTest))
                    {
                        collection["lowValue"] = frequencyTest.ToString();
                    }
                    else
                        throw new Exception("0 volt value Must be numeric.");
                }
                else
                    throw new Exception("0 volt value Must be numeric.");


                if (!(String.IsNullOrWhiteSpace(ux1Value.Text)))
                {
                    if (double.TryParse(ux1Value.Text, out frequencyTest))
                    {
                        collection["highValue"] = frequencyTest.ToString();
                    }
                    else
                        throw new Exception("1.2 volt value Must be numeric.");
                }
                else
                    throw new Exception("1.2 volt value Must be numeric.");

   
                if (!(String.IsNullOrWhiteSpace(uxLabel.Text)))
                    collection["label"] = uxLabel.Text;
                else
                    throw new Exception("Label value must contain at least any one character.");

                NameValueCollection _Result;
                // This runs only after all three fields pass validation. Any exception thrown here
                // falls to the catch below and shows the generic error.
                Belvador.BelvadorApplicationBase.SensorScale(Sensor, collection, out _Result);

                // The refresh comes before FindSensor below, so SensorDetails is built from the
                // sensor as updated in the database.
                DesktopInstance.UpdateSensorFromDatabase(Sensor.SensorID);

                System.Windows.MessageBox.Show("Success");
                DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(Sensor.SensorID)));

            }
            catch (Exception ex)
            {
                // Validation messages from this method are shown as they are, because each one
                // contains one of these words. Any other exception gets the generic message,
                // unless its text also contains one of them. Every failure is logged either way.
                if ((ex.Message.ToLower().Contains("label")) || (ex.Message.ToLower().Contains("1.2 volt")) || (ex.Message.ToLower().Contains("0 volt")))
                    System.Windows.MessageBox.Show("ERROR: " + ex.Message);
                else
                    System.Windows.MessageBox.Show("ERROR: save not successful!");
                Desktop.Log("Scale1: " + ex.Message);
            }
        }

        #endregion
    }
}
