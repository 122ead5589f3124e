/*
 * Saves the temperature unit picked on the embedded _TemperatureScale control and then switches
 * the main content to the sensor's detail view. The Sensor comes from DataContext. Save packs the
 * toggle into one form value for BelvadorApplicationBase.SensorScale, reloads that sensor from the
 * database, and builds SensorDetails from the refreshed object. DesktopInstance must be assigned
 * by the host before Save.
 */
namespace ZalleDex.Views.Sensor.FenneTro._53
{
    using System;
    using System.Collections.Specialized;
    using System.Windows;
    using System.Windows.Controls;
    using Belvador;

    public partial class Scale53 : UserControl, ISensor, IDesktopInstance
    {
        public static readonly DependencyProperty SensorProperty = DependencyProperty.Register("Sensor", typeof(Belvador.Sensor), typeof(Scale53), new UIPropertyMetadata(null));

        private Desktop _DesktopInstance;
        public Desktop DesktopInstance { get { return _DesktopInstance; } set { _DesktopInstance = value; } }
        public Scale53()
        {
            InitializeComponent();
        }

        public Belvador.Sensor Sensor
        {
            // Backed by DataContext, not by the registered SensorProperty.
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
                // Checked gives "on" and unchecked gives "C". The empty Add guarantees the key
                // exists before the indexer sets it.
                formValues["TempScale"] = uxTempScaleGrid.uxFOrC.IsChecked ? "on" : "C";

                NameValueCollection retValue;
                BelvadorApplicationBase.SensorScale(this.Sensor, formValues, out retValue);

                // Must run before FindSensor so the details view reflects the stored unit.
                DesktopInstance.UpdateSensorFromDatabase(this.Sensor.SensorID);

                MessageBox.Show("Success");
                DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(this.Sensor.SensorID)));
            }
            catch (Exception ex)
            {

                // Every failure shows the same message; only the log records the exception text.
                MessageBox.Show("ERROR: save not successful!");
                Desktop.Log("Scale2: " + ex.Message);
            }
        }
    }
}
