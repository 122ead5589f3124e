/*
 * Saves the temperature unit chosen on the embedded _TemperatureScale control for one sensor, then
 * returns the desktop to that sensor's detail view. The sensor travels as the DataContext. On
 * Save, the toggle state becomes a single form value that BelvadorApplicationBase.SensorScale
 * stores. The desktop then reloads the sensor from the database. DesktopInstance must be set by
 * the host before Save is clicked.
 */
namespace ZalleDex.Views.Sensor.FenneTro._46
{
    using System;
    using System.Collections.Specialized;
    using System.Windows;
    using System.Windows.Controls;
    using Belvador;

    public partial class Scale46 : UserControl, ISensor, IDesktopInstance
    {
        public static readonly DependencyProperty SensorProperty = DependencyProperty.Register("Sensor", typeof(Belvador.Sensor), typeof(Scale46), new UIPropertyMetadata(null));

        private Desktop _DesktopInstance;
        public Desktop DesktopInstance { get { return _DesktopInstance; } set { _DesktopInstance = value; } }
        public Scale46()
        {
            InitializeComponent();
        }

        public Belvador.Sensor Sensor
        {
            // Reads and writes DataContext rather than the registered SensorProperty, so the XAML
            // bindings see the same object.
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
                // save data
                NameValueCollection formValues = new NameValueCollection();

                formValues.Add("TempScale", "");
                // A checked toggle sends "on" and an unchecked one sends "C". The key is added
                // empty first, so the indexer always overwrites an existing entry.
                formValues["TempScale"] = uxTempScaleGrid.uxFOrC.IsChecked ? "on" : "C";

                NameValueCollection retValue;
                BelvadorApplicationBase.SensorScale(this.Sensor, formValues, out retValue);

                // The reload must come before FindSensor so that SensorDetails is built from the
                // stored settings rather than the old in-memory copy.
                DesktopInstance.UpdateSensorFromDatabase(this.Sensor.SensorID);

                MessageBox.Show("Success");
                DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(this.Sensor.SensorID)));
            }
            catch (Exception ex)
            {

                // Any failure in the steps above shows this one generic message. The exception
                // text goes only to the log.
                MessageBox.Show("ERROR: save not successful!");
                Desktop.Log("Scale2: " + ex.Message);
            }
        }
    }
}
