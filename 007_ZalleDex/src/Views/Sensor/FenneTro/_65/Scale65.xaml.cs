/*
 * A WPF control for editing a sensor's temperature scale. The sensor is held as the DataContext.
 * On save it puts the toggle state into a TempScale entry and passes it to
 * BelvadorApplicationBase.SensorScale. It then reloads the sensor from the database and shows a
 * details view of it. Any failure shows an error box and is logged.
 */
using Belvador;
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using ToggleSwitch;

namespace ZalleDex.Views.Sensor.FenneTro._65
{
    /// <summary>
    /// Interaction logic for Scale65.xaml
    /// </summary>
    public partial class Scale65 : UserControl, ISensor, IDesktopInstance
    {
        public Scale65()
        {
            InitializeComponent();

            
        }

        /// <summary>
        /// The Sensor wrapper below never reads this registered property; it uses DataContext
        /// instead.
        /// </summary>
        public static readonly DependencyProperty SensorProperty =
           DependencyProperty.Register("Sensor", typeof(Belvador.Sensor), typeof(Scale65), new UIPropertyMetadata(null));
        public Belvador.Sensor Sensor
        {
            // Null when the DataContext is not a Belvador.Sensor.
            get { return DataContext as Belvador.Sensor; }
            set { DataContext = value; }
        }

        private Desktop _DesktopInstance;
        /// <summary>
        /// Must be set before saving, since uxSave_Click uses it to refresh and navigate.
        /// </summary>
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

        public void Page_Load(object sender, RoutedEventArgs e)
        {
        }

       

        private void uxSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var getDictionary = new NameValueCollection();
                getDictionary.Add("TempScale", "");
                // Checked sends "on", unchecked sends "C".
                getDictionary["TempScale"] = uxTempScaleGrid.uxFOrC.IsChecked ? "on" : "C";

                NameValueCollection attributeList;
                Belvador.BelvadorApplicationBase.SensorScale(Sensor, getDictionary, out attributeList);
                
                // Reloading first means FindSensor hands the details view the refreshed sensor.
                DesktopInstance.UpdateSensorFromDatabase(Sensor.SensorID);
                MessageBox.Show("Success");
                DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(Sensor.SensorID)));
            }
            catch (Exception ex)
            {
                // Also reached if refresh or navigation throws after SensorScale succeeded.
                MessageBox.Show("ERROR: save not successful!");
                Desktop.Log("Scale2: " + ex.Message);
                return;
            }
        }
    }
}
